/*
 * Handles the playlist editor's File menu, context menus and item commands. These save the edited
 * list in ListBox3 to a text file, delete playlist files listed in ListBox1, copy selected songs
 * out of the music folder, and rename or remove a song line inside the playlist file shown in
 * ListBox2. Many handlers return early unless the owner is a Form1, which supplies appBasePath,
 * colorThemeMode and Button_Open. playlistPaths is kept index-for-index with ListBox1.Items, and
 * ListBox2 is reloaded from the playlist file on disk after each edit. Each ListBox2 edit ends by
 * rebuilding selectedIndices2, selectionAnchor2 and selectionCurrent2, with -1 meaning no anchor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Mob
{
    public partial class Form3 : Form
    {
        /// <summary>
        /// Writes every row of ListBox3, in list order, as one line of a text file the user picks,
        /// then tries to select the ListBox1 playlist with the same file name. Nothing happens
        /// without a Form1 owner, and an empty list only shows a message. Any exception from the
        /// dialog, the write or the reselection goes to Error with its message.
        /// </summary>
        private void SaveSToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            if (!(this.Owner is Form1))
            {
                return;
            }
            if (ListBox3.Items.Count == 0)
            {
                MessageBox.Show("リストに曲がありません");
                return;
            }
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.FileName = "*.txt";
                // The dialog opens in the folder of the playlist selected in ListBox1; with no
                // selection (-1) the dialog keeps its default folder.
                if (ListBox1.SelectedIndex >= 0)
                {
                    sfd.InitialDirectory = Path.GetDirectoryName(playlistPaths[ListBox1.SelectedIndex]);
                }
                sfd.Filter = "テキストファイル (*.txt)|*.txt|すべてのファイル(*.*)|*.*";
                sfd.Title = "Save as";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    string selectedPath = sfd.FileName;
                    // t3は「上書き」として機能する必要があるため、文字コードは固定のUTF8（BOM付き）にしておく
                    Encoding enc = new UTF8Encoding(true);
                    // Passing false truncates an existing file instead of appending, so the saved
                    // file holds exactly the current rows, each written as item.ToString()
                    // followed by a line break.
                    using (StreamWriter writer = new StreamWriter(selectedPath, false, enc))
                    {
                        foreach (var item in ListBox3.Items)
                        {
                            writer.WriteLine(item.ToString());
                        }
                    }
                    MessageBox.Show("保存しました");
                    // Reselection runs after RefreshUIAfterSave, so it searches playlistPaths in
                    // the state that call leaves it.
                    RefreshUIAfterSave();
                    // TXTファイル名と一致したPlaylistフォルダ内のファイルが選択される。
                    string savedFileName = Path.GetFileName(sfd.FileName);
                    // Only the file name is compared, ignoring case and folder: saving My.txt in
                    // any folder matches a playlist entry named my.TXT. With no match (-1),
                    // ListBox1 and ListBox2 are left as they are.
                    int playlistIndex = playlistPaths.FindIndex(path =>
                        string.Equals(
                            Path.GetFileName(path),
                            savedFileName,
                            StringComparison.OrdinalIgnoreCase));

                    if (playlistIndex >= 0)
                    {
                        // The matching row is marked selected and ListBox2 is loaded from that
                        // entry's path, not from the file just written, though the two are the
                        // same file when the save went into the playlist folder.
                        ListBox1.SetSelected(playlistIndex, true);
                        LoadPlaylistToListBox2(playlistPaths[playlistIndex]);
                    }
                }
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Save", ex.Message);
            }
        }

        /// <summary>
        /// Context-menu counterpart with the same steps as SaveSToolStripMenuItem_Click_1: the same
        /// guards, the same UTF-8 write with a byte order mark, and the same name-based reselection
        /// in ListBox1.
        /// </summary>
        private void SaveSToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (!(this.Owner is Form1))
            {
                return;
            }
            if (ListBox3.Items.Count == 0)
            {
                MessageBox.Show("リストに曲がありません");
                return;
            }
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.FileName = "*.txt";
                if (ListBox1.SelectedIndex >= 0)
                {
                    sfd.InitialDirectory = Path.GetDirectoryName(playlistPaths[ListBox1.SelectedIndex]);
                }
                sfd.Filter = "テキストファイル (*.txt)|*.txt|すべてのファイル(*.*)|*.*";
                sfd.Title = "Save as";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    string selectedPath = sfd.FileName;
                    // t3は「上書き」として機能する必要があるため、文字コードは固定のUTF8（BOM付き）にしておく
                    Encoding enc = new UTF8Encoding(true);
                    using (StreamWriter writer = new StreamWriter(selectedPath, false, enc))
                    {
                        foreach (var item in ListBox3.Items)
                        {
                            writer.WriteLine(item.ToString());
                        }
                    }
                    MessageBox.Show("保存しました");
                    RefreshUIAfterSave();
                    // TXTファイル名と一致したPlaylistフォルダ内のファイルが選択される。
                    string savedFileName = Path.GetFileName(sfd.FileName);
                    int playlistIndex = playlistPaths.FindIndex(path =>
                        string.Equals(
                            Path.GetFileName(path),
                            savedFileName,
                            StringComparison.OrdinalIgnoreCase));

                    if (playlistIndex >= 0)
                    {
                        ListBox1.SetSelected(playlistIndex, true);
                        LoadPlaylistToListBox2(playlistPaths[playlistIndex]);
                    }
                }
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Save", ex.Message);
            }
        }

        /// <summary>
        /// Permanently deletes the playlist files selected in ListBox1 after an OK/Cancel warning,
        /// removes their rows, and loads the nearest remaining playlist into ListBox2. Cancel or no
        /// selection changes nothing.
        /// </summary>
        private void DeleteDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ListBox1.SelectedItems.Count == 0)
            {
                return;
            }

            // ListBox1.Text is the text of the first selected row, so with several rows selected
            // the prompt names one of them and gives the total count.
            string message = ListBox1.SelectedItems.Count > 1 ? $"{ListBox1.Text} を含む {ListBox1.SelectedItems.Count} 個をPlaylistフォルダから完全に削除しますか?" : ListBox1.Text + " をPlaylistフォルダから完全に削除しますか?";
            if (MessageBox.Show(message, "", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // 下から削除する
                List<int> deleteIndices = ListBox1.SelectedIndices
                    .Cast<int>()
                    .OrderByDescending(i => i)
                    .ToList();

                // Indices are processed highest first so that each RemoveAt leaves the lower,
                // still pending indices valid: selecting 1 and 3 removes 3, then 1. A file is
                // deleted only if it exists, but its row and path are removed either way, which
                // keeps playlistPaths and ListBox1.Items aligned. If an exception stops the loop,
                // files and rows removed before it stay removed.
                foreach (int index in deleteIndices)
                {
                    string path = playlistPaths[index];

                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    playlistPaths.RemoveAt(index);
                    ListBox1.Items.RemoveAt(index);
                }

                // 直下の要素を選択する
                if (ListBox1.Items.Count > 0)
                {
                    // Because the list is sorted descending, Last() is the smallest deleted index,
                    // and clamping it picks the row that moved into its place. Deleting 1 and 3 of
                    // five rows leaves three, and Math.Min(1, 2) selects index 1. Deleting 3 and 4
                    // of five gives Math.Min(3, 2) = 2, the new last row.
                    int lastDeletedIndex =
                        deleteIndices.Last();

                    int newIndex = Math.Min( lastDeletedIndex, ListBox1.Items.Count - 1);

                    ListBox1.SetSelected(newIndex, true);

                    string playlistPath = playlistPaths[newIndex];

                    // BeginUpdate and EndUpdate bracket the reload, the clear and the range reset,
                    // so ListBox2 repaints once after all three.
                    ListBox2.BeginUpdate();

                    // TransferListboxの表示項目を更新する
                    LoadPlaylistToListBox2(playlistPath);

                    // TransferListboxの選択を白紙にする
                    ListBox2.ClearSelected();

                    // フラグ値を比較する基準を切り替える
                    ResetRangeState2();

                    ListBox2.EndUpdate();
                }
                else
                {
                    // With no playlists left, ListBox2 and the cached playlistItems are emptied
                    // and the tracked selection is reset to -1, so no anchor points into the
                    // cleared list.
                    ListBox2.Items.Clear();

                    playlistItems = Array.Empty<string>();

                    // TransferListboxの選択中アイテムのインデックスの一覧をリセットする
                    selectedIndices2.Clear();

                    // TransferListboxの選択中アイテムのインデックスのリストアップ開始点を打ち消す
                    selectionAnchor2 = -1;

                    selectionCurrent2 = -1;
                }
            }
            catch (Exception ex)
            {
                // The failure is passed to Error under the current ListBox1 text and also shown in
                // a message box.
                Error(ListBox1.Text, "Text Delete", ex.Message);
                MessageBox.Show(ex.Message);
            }

        }

        // リスト削除2
        private void DeleteDToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Performs the same deletion as DeleteDToolStripMenuItem_Click. The difference comes
            // after the reload: ListBox2 is scrolled to the top, and the tracked selection starts
            // at row 0, or at -1 when the loaded playlist has no rows.
            if (ListBox1.SelectedItems.Count == 0)
            {
                return;
            }

            string message = ListBox1.SelectedItems.Count > 1 ? $"{ListBox1.Text} を含む {ListBox1.SelectedItems.Count} 個をPlaylistフォルダから完全に削除しますか?" : ListBox1.Text + " をPlaylistフォルダから完全に削除しますか?";
            if (MessageBox.Show(message, "", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // 下から削除する
                List<int> deleteIndices = ListBox1.SelectedIndices
                    .Cast<int>()
                    .OrderByDescending(i => i)
                    .ToList();

                foreach (int index in deleteIndices)
                {
                    string path = playlistPaths[index];

                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    playlistPaths.RemoveAt(index);
                    ListBox1.Items.RemoveAt(index);
                }

                // 直下の要素を選択する
                if (ListBox1.Items.Count > 0)
                {
                    int lastDeletedIndex =
                        deleteIndices.Last();

                    int newIndex = Math.Min(
                        lastDeletedIndex,
                        ListBox1.Items.Count - 1);

                    ListBox1.SetSelected(newIndex, true);

                    string playlistPath = playlistPaths[newIndex];

                    ListBox2.BeginUpdate();

                    // TransferListboxの表示項目を更新する
                    LoadPlaylistToListBox2(playlistPath);

                    // TransferListboxの選択を白紙にする
                    ListBox2.ClearSelected();

                    // フラグ値を比較する基準を切り替える
                    ResetRangeState2();

                    ListBox2.EndUpdate();

                    // 最上位からスタートする
                    ListBox2.TopIndex = 0;

                    // TransferListboxの選択をリセットする
                    selectedIndices2.Clear();

                    // selectedIndices2 records only row 0, and the anchor and current index both
                    // start there, so a later range selection extends from the first row.
                    if (ListBox2.Items.Count > 0)
                    {
                        selectedIndices2.Add(0);

                        selectionAnchor2 = 0;
                        selectionCurrent2 = 0;
                    }
                    else
                    {
                        selectionAnchor2 = -1;
                        selectionCurrent2 = -1;
                    }
                }
                else
                {
                    ListBox2.Items.Clear();

                    playlistItems = Array.Empty<string>();

                    // TransferListboxの選択中アイテムのインデックスの一覧をリセットする
                    selectedIndices2.Clear();

                    // TransferListboxの選択中アイテムのインデックスのリストアップ開始点を打ち消す
                    selectionAnchor2 = -1;

                    selectionCurrent2 = -1;
                }
            }
            catch (Exception ex)
            {
                Error(ListBox1.Text, "Text Delete", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets the File menu header text back to white after its drop-down closes, only for
        /// colorThemeMode 1 to 4. Other modes keep their color. DropDownOpened sets it to black.
        /// </summary>
        private void FileFToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            if (!(this.Owner is Form1 form))
            {
                return;
            }

            if (form.colorThemeMode == 1 || form.colorThemeMode == 2 || form.colorThemeMode == 3 || form.colorThemeMode == 4)
            {
                FileFToolStripMenuItem.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// Sets which File menu items are usable each time the menu opens. Delete needs at least
        /// one playlist in ListBox1, and Save and Export need at least one row in ListBox3. Export
        /// can be enabled with no rows selected, in which case ExportSongs only shows a warning.
        /// </summary>
        private void FileFToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            if (!(this.Owner is Form1 form))
            {
                return;
            }

            if (ListBox1.Items.Count == 0)
            {
                DeleteDToolStripMenuItem.Enabled = false;
            }
            else
            {
                DeleteDToolStripMenuItem.Enabled = true;
            }

            // Rewrite and item Delete need exactly one index in selectedIndices2, this form's own
            // record of the ListBox2 selection, so they are off both for no selection and for a
            // range.
            RewriteRToolStripMenuItem.Enabled = selectedIndices2.Count == 1;
            DeleteIToolStripMenuItem.Enabled = selectedIndices2.Count == 1;

            if (ListBox3.Items.Count == 0)
            {
                SaveSToolStripMenuItem.Enabled = false;
                ExportEToolStripMenuItem1.Enabled = false;
            }
            else
            {
                SaveSToolStripMenuItem.Enabled = true;
                ExportEToolStripMenuItem1.Enabled = true;
            }

            // For theme modes 1 to 4 the header text turns black while the drop-down is open, and
            // DropDownClosed turns it white again.
            if (form.colorThemeMode == 1 || form.colorThemeMode == 2 || form.colorThemeMode == 3 || form.colorThemeMode == 4)
            {
                FileFToolStripMenuItem.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Form context menu: its playlist Delete is enabled when ListBox1 has rows, and its Save
        /// when ListBox3 has rows.
        /// </summary>
        private void FormContextMenuStrip_Opened(object sender, EventArgs e)
        {
            if (!(this.Owner is Form1))
            {
                return;
            }
            if (ListBox1.Items.Count == 0)
            {
                DeleteDToolStripMenuItem1.Enabled = false;
            }
            else
            {
                DeleteDToolStripMenuItem1.Enabled = true;
            }

            if (ListBox3.Items.Count == 0)
            {
                SaveSToolStripMenuItem1.Enabled = false;
                return;
            }
            SaveSToolStripMenuItem1.Enabled = true;
        }

        /// <summary>
        /// Enables the list context menu by ListBox3's row count, and Insert always follows
        /// canPaste. With zero rows every other item is off. With one row, Copy, Clear, Clear All,
        /// Export and Save are on but Cut and Sort stay off. With two or more rows every item is
        /// on.
        /// </summary>
        private void ListContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (!(this.Owner is Form1))
            {
                return;
            }
            if (ListBox3.Items.Count == 0)
            {
                InsertIToolStripMenuItem.Enabled = canPaste;
                CopyCToolStripMenuItem.Enabled = false;
                CutXToolStripMenuItem.Enabled = false;
                SortSToolStripMenuItem.Enabled = false;
                ClearDToolStripMenuItem.Enabled = false;
                ClearAllAToolStripMenuItem.Enabled = false;
                ExportEToolStripMenuItem.Enabled = false;
                SaveSToolStripMenuItem2.Enabled = false;
                return;
            }
            if (ListBox3.Items.Count == 1)
            {
                InsertIToolStripMenuItem.Enabled = canPaste;
                CopyCToolStripMenuItem.Enabled = true;
                CutXToolStripMenuItem.Enabled = false;
                SortSToolStripMenuItem.Enabled = false;
                ClearDToolStripMenuItem.Enabled = true;
                ClearAllAToolStripMenuItem.Enabled = true;
                ExportEToolStripMenuItem.Enabled = true;
                SaveSToolStripMenuItem2.Enabled = true;
                return;
            }
            InsertIToolStripMenuItem.Enabled = canPaste;
            CopyCToolStripMenuItem.Enabled = true;
            CutXToolStripMenuItem.Enabled = true;
            SortSToolStripMenuItem.Enabled = true;
            ClearDToolStripMenuItem.Enabled = true;
            ClearAllAToolStripMenuItem.Enabled = true;
            ExportEToolStripMenuItem.Enabled = true;
            SaveSToolStripMenuItem2.Enabled = true;
        }

        private void ExportEToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ExportSongs();
        }

        /// <summary>
        /// Copies the songs selected in ListBox3 from the music folder under the owner's
        /// appBasePath into a folder the user picks, never overwriting, and reports the counts.
        /// Each row's text serves as the file name for both source and destination.
        /// </summary>
        private void ExportSongs()
        {
            if (ListBox3.SelectedItems.Count == 0)
            {
                MessageBox.Show("エクスポートする曲が選択されていません。", "Mob", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!(this.Owner is Form1 form1))
            {
                return;
            }

            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = "曲の保存先フォルダを選択してください";
                fbd.ShowNewFolderButton = true;

                // The dialog starts at the last export folder stored in Settings, or at the
                // Desktop when none is stored or the stored folder no longer exists.
                string initialFolder =
                    string.IsNullOrEmpty(Settings.Default.LastExportFolder)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    : Settings.Default.LastExportFolder;

                // フォルダが存在しない場合はデスクトップを使用
                if (!Directory.Exists(initialFolder))
                {
                    initialFolder =
                        Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }

                fbd.SelectedPath = initialFolder;

                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    string exportFolder = fbd.SelectedPath;

                    // The chosen folder is saved to Settings before any copy, so it is remembered
                    // even if every copy then fails.
                    Settings.Default.LastExportFolder = exportFolder;
                    Settings.Default.Save();

                    int successCount = 0;
                    int duplicateCount = 0;
                    int errorCount = 0;
                    List<string> duplicateFiles = new List<string>();

                    // Each selected song lands in exactly one counter. A missing source is an
                    // error, an existing destination is a skipped duplicate, and a copy either
                    // succeeds or is an error. With three selected, one missing and one already
                    // present, the report gives 1 success, 1 duplicate and 1 failure.
                    foreach (var item in ListBox3.SelectedItems)
                    {
                        // A null row yields an empty name, so the source path becomes the music
                        // folder itself; File.Exists is false for a folder, so the row counts as
                        // an error.
                        string fileName = item?.ToString() ?? "";
                        string sourceFilePath = Path.Combine(form1.appBasePath, "music", fileName);
                        string destFilePath = Path.Combine(exportFolder, fileName);

                        // コピー元ファイル
                        if (!File.Exists(sourceFilePath))
                        {
                            Program.Error("Export", fileName, "コピー元ファイルが存在しません");
                            errorCount++;
                            continue;
                        }

                        // エクスポート先に同名ファイルがあればスキップ
                        if (File.Exists(destFilePath))
                        {
                            duplicateCount++;
                            duplicateFiles.Add(fileName);
                            Program.Error("Export", fileName, "同名ファイルが存在するためスキップしました");
                            continue;
                        }

                        try
                        {
                            // The false argument makes File.Copy throw rather than overwrite if a
                            // file with this name appeared after the check above; that case lands
                            // in the catch and counts as a failure.
                            File.Copy(sourceFilePath, destFilePath, false);
                            successCount++;
                        }
                        catch (Exception ex)
                        {
                            Program.Error("Export", fileName, "エクスポート失敗: " + ex.Message);
                            errorCount++;
                        }
                    } // foreach

                    // 完了メッセージ
                    string message =
                        $"エクスポート完了：\n" +
                        $"成功：{successCount} 件\n" +
                        $"重複スキップ：{duplicateCount} 件\n" +
                        $"失敗：{errorCount} 件";

                    // Only duplicate names are listed. Missing and failed files show up only in
                    // the counts and in the Program.Error log.
                    if (duplicateFiles.Count > 0)
                    {
                        message +=
                            "\n\n【重複したファイル】\n" +
                            string.Join("\n", duplicateFiles);
                    }

                    MessageBox.Show(message,
                        "Mob",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// On gaining focus, sets Form3Active, colors the owner's Button_Open orange-red and
        /// repaints all three lists after the flag changes.
        /// </summary>
        private void Form3_Activated(object sender, EventArgs e)
        {
            if (!(this.Owner is Form1 form))
            {
                return;
            }

            Form3Active = true;
            form.Button_Open.BackColor = Color.OrangeRed;
            ListBox1.Refresh();
            ListBox2.Refresh();
            ListBox3.Refresh();
        }

        /// <summary>
        /// Clears Form3Active, sets Button_Open back to black and repaints the three lists after
        /// the flag changes.
        /// </summary>
        private void Form3_Deactivate(object sender, EventArgs e)
        {
            if (!(this.Owner is Form1 form))
            {
                return;
            }

            Form3Active = false;
            form.Button_Open.BackColor = Color.Black;
            ListBox1.Refresh();
            ListBox2.Refresh();
            ListBox3.Refresh();
        }

        private void RewriteRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // 書き換え
            Rewrite();
        }

       
        private void RewriteRToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // 書き換え
            Rewrite();
        }

        /// <summary>
        /// Renames a song line in the playlist shown in ListBox2. The first selected row and the
        /// music file names are passed to RewriteTrackDialog, and the dialog returns its choice in
        /// Tag. A cancelled dialog, or a Tag that is not a RewriteResult (the as cast gives null),
        /// ends with no changes.
        /// </summary>
        private void Rewrite()
        {
            if (ListBox2.SelectedItems.Count == 0)
            {
                return;
            }

            string currentName =
                ListBox2.SelectedItems[0]?.ToString() ?? "";

            if (!(this.Owner is Form1 fm))
            {
                return;
            }

            // LoadMusicFiles may rename files on disk while listing them, so that effect happens
            // here even if the dialog is then cancelled.
            string[] files = LoadMusicFiles(fm);

            using RewriteTrackDialog dialog =
                new RewriteTrackDialog(
                    currentName,
                    ListBox2.Width,
                    files,
                    this,   // owner
                    fm      // ThemeApplier
                );

            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            RewriteResult result = dialog.Tag as RewriteResult;

            if (result == null)
            {
                return;
            }

            // 旧名と一致するアイテム数を調べる
            int matchCount = 0;

            // Matches are counted among the rows now in ListBox2, which may be a filtered view,
            // and against result.OldName rather than the name read above. Zero or one match
            // rewrites directly; two or more ask whether to change only the selected occurrence or
            // all of them.
            foreach (var item in ListBox2.Items)
            {
                if (item?.ToString() == result.OldName)
                {
                    matchCount++;
                }
            }

            // 同一アイテムが1つだけならそのまま反映する
            if (matchCount <= 1)
            {
                RewriteSingle(result);
                return;
            }

            // 同名アイテムが複数ある場合は選択
            using RewriteChoiceDialog choice =
                new RewriteChoiceDialog(
                    result.OldName,
                    result.NewName,
                    matchCount
                );

            // Cancelling the choice dialog leaves the playlist file untouched.
            if (choice.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            // Any result other than SelectOnly rewrites every matching line in the open playlist.
            if (choice.Result == RewriteChoiceDialog.RewriteChoice.SelectOnly)
            {
                // 選択項目のみ置換
                RewriteSingle(result);
            }
            else
            {
                // 一括置換
                RewriteAll(result);
            }
        }

        /// <summary>
        /// Transferboxアイテム名「選択項目のみ置換」処理
        /// </summary>

        private void RewriteSingle(RewriteResult result)
        {
            // Replaces only the occurrence of OldName that the selected row stands for. It counts
            // same-text rows above the selection, then changes the file line with that rank. With
            // lines A, B, A, C and row 2 selected, the count is 1, so the second A becomes
            // NewName. Ranks are counted over ListBox2 rows but applied to file lines, so they
            // line up as long as ListBox2 lists the file's lines in order.
            try
            {
                // ref：未選択時が-1
                int selectedIndex = ListBox2.SelectedIndex;

                if (selectedIndex < 0)
                {
                    return;
                }

                string oldName = result.OldName;
                string newName = result.NewName;

                // Filterの解除を防ぐ
                string keyword = TextBox_MusicSearch.Text;

                int playlistIndex = ListBox1.SelectedIndex;

                if (playlistIndex < 0)
                {
                    return;
                }

                string playlistPath = playlistPaths[playlistIndex];

                // The file is read fresh rather than taken from playlistItems, so the edit applies
                // to the saved content.
                List<string> lines = File.ReadAllLines(playlistPath).ToList();

                // 選択中のアイテムが何番目に現れているかカウント
                int occurrenceIndex = 0;

                // Only rows before the selection are counted, so the selected row is rank 0 when
                // it is the first match.
                for (int i = 0; i < selectedIndex; i++)
                {
                    if (ListBox2.Items[i]?.ToString() == oldName)
                    {
                        occurrenceIndex++;
                    }
                }

                int currentCount = 0;

                // The break stops after one replacement. If the file holds fewer matching lines
                // than the rank, no line changes, but the file is still rewritten.
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i] == oldName)
                    {
                        if (currentCount == occurrenceIndex)
                        {
                            lines[i] = newName;
                            break;
                        }

                        currentCount++;
                    }
                }

                // File.WriteAllLines with Encoding.UTF8 writes a byte order mark and replaces the
                // whole file with the edited list.
                File.WriteAllLines(playlistPath, lines, System.Text.Encoding.UTF8);

                // playlistItems is set before the filter runs, because FilterListBox2ForRewrite
                // rebuilds ListBox2 from playlistItems, not from the file.
                playlistItems = lines.ToArray();

                // TransferListboxの表示項目を更新する
                LoadPlaylistToListBox2(playlistPath);

                if (!string.IsNullOrEmpty(keyword))
                {
                    // TransferListboxのFilterを再度かける
                    FilterListBox2ForRewrite(keyword);
                }

                // 編集した文字列が何番目にあるのかを調べる
                int newIndex = -1;

                // Selection goes to the first row equal to NewName, not necessarily the one just
                // rewritten: if NewName already appeared higher up, that earlier row is selected.
                for (int i = 0; i < ListBox2.Items.Count; i++)
                {
                    if (ListBox2.Items[i]?.ToString() == newName)
                    {
                        newIndex = i;
                        break;
                    }
                }

                // ref:一致しない場合は先頭から
                if (newIndex >= 0)
                {
                    ResetSelectionAnchor2(newIndex);
                }
                else if (ListBox2.Items.Count > 0)
                {
                    ResetSelectionAnchor2(0);
                }
                else
                {
                    ListBox2.ClearSelected();
                }
                // リストが空になった場合は検索ボックスにフォーカスする
                if (ListBox2.Items.Count == 0)
                {
                    TextBox_MusicSearch.Focus();
                }
            }
            catch (Exception ex)
            {
                // Read and write failures are passed to Error and shown. If the failure happens
                // during the refresh, the file has already been written.
                Error("Rewrite", "RewriteSinglePlaylist", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Transferboxアイテム名「一括置換」処理
        /// </summary>
        private void RewriteAll(RewriteResult result)
        {
            // Replaces every line exactly equal to OldName in the playlist file, including lines
            // the current filter hides, then refreshes ListBox2 the same way RewriteSingle does. A
            // selected row is required, but its index serves only as that guard.
            try
            {
                if (ListBox2.SelectedIndex < 0)
                {
                    return;
                }

                string oldName = result.OldName;
                string newName = result.NewName;

                // 検索条件を保存
                string keyword = TextBox_MusicSearch.Text;

                int playlistIndex = ListBox1.SelectedIndex;

                if (playlistIndex < 0)
                {
                    return;
                }

                string playlistPath = playlistPaths[playlistIndex];

                List<string> lines =
                    File.ReadAllLines(playlistPath).ToList();

                // 全行検索して置換
                for (int i = 0; i < lines.Count; i++)
                {
                    // The comparison is ordinal and covers the whole line, so a line differing in
                    // case or surrounding spaces is left alone.
                    if (lines[i] == oldName)
                    {
                        lines[i] = newName;
                    }
                }

                File.WriteAllLines(playlistPath, lines, System.Text.Encoding.UTF8);

                playlistItems = lines.ToArray();

                // TransferListboxの表示項目を更新する
                LoadPlaylistToListBox2(playlistPath);

                if (!string.IsNullOrEmpty(keyword))
                {
                    // TransferListboxのFilterを再度かける
                    FilterListBox2ForRewrite(keyword);
                }

                // 編集した文字列が何番目にあるのかを調べる
                int newIndex = -1;

                for (int i = 0; i < ListBox2.Items.Count; i++)
                {
                    if (ListBox2.Items[i]?.ToString() == newName)
                    {
                        newIndex = i;
                        break;
                    }
                }

                // 編集した文字列に一致しない場合は先頭から
                if (newIndex >= 0)
                {
                    ResetSelectionAnchor2(newIndex);
                }
                else if (ListBox2.Items.Count > 0)
                {
                    ResetSelectionAnchor2(0);
                }
                else
                {
                    ListBox2.ClearSelected();
                }
                // リストが空になった場合は検索ボックスにフォーカスする
                if (ListBox2.Items.Count == 0)
                {
                    TextBox_MusicSearch.Focus();
                }
            }
            catch (Exception ex)
            {
                Error("Rewrite", "RewriteAllPlaylists", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Makes newIndex the only selected row, both in the ListBox and in the tracked state,
        /// scrolls it to the top and clears the range direction, so the next range selection starts
        /// from it. newIndex must be a valid row because SetSelected throws otherwise, which is why
        /// callers pass 0 only when the list has rows.
        /// </summary>
        private void ResetSelectionAnchor2(int newIndex)
        {
            ListBox2.ClearSelected();
            ListBox2.SetSelected(newIndex, true);
            ListBox2.TopIndex = newIndex;

            selectionAnchor2 = newIndex;
            selectionCurrent2 = newIndex;
            selectionDirection2 = SelectionDirection2.None;

            selectedIndices2.Clear();
            selectedIndices2.Add(newIndex);
        }

        /// <summary>
        /// Rebuilds ListBox2 from the cached playlistItems in their original order. It keeps every
        /// item when the keyword is empty, and otherwise each item SearchNormalizer.IsFuzzyMatch
        /// accepts for it. Both the empty and the normal path end with nothing selected and the
        /// tracked state at -1, which RewriteSingle and RewriteAll then replace.
        /// </summary>
        private void FilterListBox2ForRewrite(string keyword)
        {
            ListBox2.Items.Clear();

            if (playlistItems == null ||
                playlistItems.Length == 0)
            {
                ListBox2.ClearSelected();

                ResetRangeState2();

                selectedIndices2.Clear();
                selectionAnchor2 = -1;
                selectionCurrent2 = -1;

                return;
            }

            foreach (string item in playlistItems)
            {
                if (string.IsNullOrEmpty(keyword) ||
                    SearchNormalizer.IsFuzzyMatch(item, keyword))
                {
                    ListBox2.Items.Add(item);
                }
            }

            // 非選択化
            ListBox2.ClearSelected();

            // フラグ値を比較する基準を切り替える
            ResetRangeState2();

            // 一括編集TransferListboxの選択中アイテムのインデックスの一覧
            selectedIndices2.Clear();

            // 一括編集TransferListboxの選択中アイテムのリストアップ開始点
            selectionAnchor2 = -1;
            selectionCurrent2 = -1;
        }

        /// <summary>
        /// Returns bare file names, not paths, of the audio files directly in the music folder. If
        /// appBasePath already ends in a folder named music (any case, trailing backslash ignored),
        /// it is used as is; otherwise music is appended. A missing folder gives an empty array.
        /// </summary>
        private string[] LoadMusicFiles(Form1 fm)
        {
            string basePath = Path.GetFileName(fm.appBasePath.TrimEnd('\\')).Equals("music", StringComparison.OrdinalIgnoreCase)
                ? fm.appBasePath
                : Path.Combine(fm.appBasePath, "music");

            List<string> fileNames = new List<string>();

            if (Directory.Exists(basePath))
            {
                // The "*" pattern with the default search option lists only the top folder, not
                // subfolders.
                var files = Directory.GetFiles(basePath, "*");

                foreach (var path in files)
                {
                    string name = Path.GetFileName(path);

                    string ext = Path.GetExtension(name);

                    // Files with no extension are skipped. The rest are kept only if
                    // NAudioFileValidator accepts the extension, which Path.GetExtension returns
                    // with its leading dot.
                    if (!string.IsNullOrWhiteSpace(ext))
                    {
                        ext = ext.Trim();

                        if (Form2.NAudioFileValidator.IsSupportedExtension(ext))
                        {
                            // Listing has a side effect: any file name not in Unicode composed
                            // form is renamed on disk to its composed form. The list then carries
                            // the new name; a file that cannot be renamed (its composed twin
                            // exists, or the folder cannot be written) keeps its own.
                            if (!name.IsNormalized())
                            {
                                // 合成済みファイル名に書き換える
                                string newName = name.Normalize();

                                // Normalize() without arguments uses Form C. Only IOException and
                                // UnauthorizedAccessException are swallowed, and name then keeps
                                // the spelling that still exists on disk.
                                try
                                {
                                    File.Move(Path.Combine(basePath, name), Path.Combine(basePath, newName));

                                    name = newName;
                                }
                                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                                {
                                }
                            }

                            // Names are added in Directory.GetFiles order, which is not guaranteed
                            // to be sorted.
                            fileNames.Add(name);
                        }
                    }
                }
            }

            return fileNames.ToArray();
        }

        private void DeleteIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // アイテム削除
            Item_Delete();
        }

        private void DeleteIToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // アイテム削除
            Item_Delete();
        }

        /// <summary>
        /// Removes the selected song line from the playlist file. As in Rewrite, matches are
        /// counted among the rows shown in ListBox2: one or none deletes directly, while more ask
        /// through RewriteChoiceDialog, built here from the name and count only.
        /// </summary>
        private void Item_Delete()
        {
            if (ListBox2.SelectedItems.Count == 0)
            {
                return;
            }

            string currentName =
                ListBox2.SelectedItems[0]?.ToString() ?? "";

            // 一致するアイテム数を調べる
            int matchCount = 0;

            foreach (var item in ListBox2.Items)
            {
                if (item?.ToString() == currentName)
                {
                    matchCount++;
                }
            }

            // 1件だけならそのまま削除
            if (matchCount <= 1)
            {
                DeleteSingle(currentName);
                return;
            }

            // 複数件ある場合は確認
            using RewriteChoiceDialog choice =
                new RewriteChoiceDialog(
                    currentName,
                    matchCount
                );

            // Cancelling here deletes nothing.
            if (choice.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            // As in Rewrite, any choice other than SelectOnly removes every line with this name.
            if (choice.Result == RewriteChoiceDialog.RewriteChoice.SelectOnly)
            {
                DeleteSingle(currentName);
            }
            else
            {
                DeleteAll(currentName);
            }
        }

        /// <summary>
        /// Deletes the one file line that the selected ListBox2 row stands for, then reloads the
        /// list and reselects near the old position. This method has no catch and neither does
        /// Item_Delete, so a failed read or write propagates out of the menu handler.
        /// </summary>
        private void DeleteSingle(string targetName)
        {
            // ref：未選択時が-1
            int index = ListBox2.SelectedIndex;

            if (index < 0)
            {
                return;
            }

            // Filterの解除を防ぐ
            string keyword = TextBox_MusicSearch.Text;

            int playlistIndex = ListBox1.SelectedIndex;

            if (playlistIndex < 0)
            {
                return;
            }

            string path = playlistPaths[playlistIndex];

            if (string.IsNullOrEmpty(path)) return;

            // The whole file is read into memory first, because the StreamWriter below opens the
            // same path with append false and truncates it. That writer uses StreamWriter's
            // default UTF-8 without a byte order mark, unlike the rewrite and DeleteAll paths,
            // which pass Encoding.UTF8.
            List<string> lines = File.ReadAllLines(path).ToList();

            // 何番目に現れているかカウント
            int occurrenceIndex = 0;

            // The occurrence count works the same way as in RewriteSingle. Rows A, B, A
            // with row 2 selected give occurrenceIndex 1, so only the second "A" line is dropped.
            for (int i = 0; i < index; i++)
            {
                if (ListBox2.Items[i]?.ToString() == targetName)
                {
                    occurrenceIndex++;
                }
            }

            // 実際のファイル行から削除
            int currentCount = 0;

            using (StreamWriter sw = new StreamWriter(path, false))
            {
                foreach (string line in lines)
                {
                    // Every line is written except the match whose rank equals occurrenceIndex.
                    // currentCount still advances for the skipped line, so later matches keep
                    // their ranks and are written.
                    if (line == targetName)
                    {
                        if (currentCount == occurrenceIndex)
                        {
                            currentCount++;
                            continue;
                        }

                        currentCount++;
                    }

                    sw.WriteLine(line);
                }
            }

            // 表示更新
            LoadPlaylistToListBox2(path);

            // 一度Filterリハーサル
            if (!string.IsNullOrEmpty(keyword))
            {
                FilterListBox2ByKeyword(keyword);
            }

            // 今までのリストの位置に近い場所で選択し直す
            // 非選択化
            ListBox2.SelectedIndex = -1;

            // After the clear above, the old row index is kept, clamped to the last row: deleting
            // row 3 of four leaves three rows and selects row 2.
            if (ListBox2.Items.Count == 0)
            {
                ListBox2.SelectedIndex = -1;
            }
            else
            {
                int newIndex = Math.Min(index, ListBox2.Items.Count - 1);
                ListBox2.SelectedIndex = newIndex;
            }

            // リストが空になった場合は検索ボックスにフォーカスする
            if (ListBox2.Items.Count == 0)
            {
                TextBox_MusicSearch.Focus();
            }

            // The anchor and current index are read back from the ListBox, so afterwards they hold
            // the one selected row, or -1 when the list is empty. selectedIndices2 is not changed
            // in this method.
            if (ListBox2.SelectedIndices.Count > 0)
            {
                selectionAnchor2 = ListBox2.SelectedIndices[0];

                selectionCurrent2 = ListBox2.SelectedIndices[ListBox2.SelectedIndices.Count - 1];
            }
            else
            {
                selectionAnchor2 = -1;

                selectionCurrent2 = -1;
            }

            selectionDirection2 = SelectionDirection2.None;
        }

        /// <summary>
        /// Removes every line equal to the name from the playlist file, including lines the current
        /// filter hides, rewrites the file with Encoding.UTF8, and reselects near the old row.
        /// Unlike DeleteSingle, this method catches errors and reports them through Error and a
        /// message box.
        /// </summary>
        private void DeleteAll(string targetName)
        {
            try
            {
                // ref：未選択時が-1
                int index = ListBox2.SelectedIndex;

                // Filterの解除を防ぐ
                string keyword = TextBox_MusicSearch.Text;

                int playlistIndex = ListBox1.SelectedIndex;

                if (playlistIndex < 0)
                {
                    return;
                }

                string path = playlistPaths[playlistIndex];

                List<string> lines =
                    File.ReadAllLines(path)
                        .ToList();

                // 一致した行だけ削除
                lines = lines
                    .Where(line => line != targetName)
                    .ToList();

                // ファイル更新
                File.WriteAllLines(
                    path,
                    lines,
                    System.Text.Encoding.UTF8);

                // 表示更新
                LoadPlaylistToListBox2(path);

                // 一度Filterリハーサル
                if (!string.IsNullOrEmpty(keyword))
                {
                    // With a filter active, the selection left after filtering is cleared before
                    // the clamped reselection below.
                    FilterListBox2ByKeyword(keyword);

                    // Filter後のリストに対して選択解除
                    ListBox2.SelectedIndex = -1;
                }

                // 今までのリストの位置に近い場所で選択し直す
                if (ListBox2.Items.Count == 0)
                {
                    ListBox2.SelectedIndex = -1;
                }
                else
                {
                    // index is the row selected before deletion, so clamping keeps the same
                    // position or moves to the new last row: index 5 in a list shrunk to three
                    // rows selects row 2.
                    int newIndex =
                        Math.Min(
                            index,
                            ListBox2.Items.Count - 1);

                    ListBox2.SelectedIndex = newIndex;
                }

                // リストが空になった場合は検索ボックスにフォーカスする
                if (ListBox2.Items.Count == 0)
                {
                    TextBox_MusicSearch.Focus();
                }

                if (ListBox2.SelectedIndices.Count > 0)
                {
                    selectionAnchor2 = ListBox2.SelectedIndices[0];

                    selectionCurrent2 = ListBox2.SelectedIndices[ListBox2.SelectedIndices.Count - 1];
                }
                else
                {
                    selectionAnchor2 = -1;

                    selectionCurrent2 = -1;
                }

                selectionDirection2 = SelectionDirection2.None;
            }
            catch (Exception ex)
            {
                Error("Delete", "DeleteAll", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
