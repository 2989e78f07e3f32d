/*
 * Runs the edit list ListBox3 of Form3. It takes songs dropped from Explorer, copying audio files
 * into the owner's music folder, and songs dragged from ListBox2. It also handles single-row moves
 * within ListBox3 and can drag its own rows out as file paths and text. The mouse handlers keep a
 * mirror of the selection in selectedIndices3, anchorIndex3 and selectionCurrent3, and
 * ResetListBox3Selection resets that mirror whenever rows are moved, cut or cleared. The owner
 * Form1's dropSource is shared state: a left press on ListBox3 sets it to 3, a release sets it to
 * 10, and ListBox3_DragEnter refuses drops while it is 0 or 2. Menu handlers copy, cut and paste
 * through clipboardItems, sort or shuffle the rows, and save them as a playlist text file, after
 * which the playlist lists are rebuilt from the playlist folder on disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Mob
{
    public partial class Form3 : Form
    {
        /// <summary>
        /// Adds audio files dropped from outside the program. Names are captured before the worker
        /// starts, and the worker only touches the file system. List changes are queued as actions
        /// and run after the await, which resumes on the UI thread when the handler was entered
        /// there.
        /// </summary>
        private async void HandleExplorerDrop(DragEventArgs e)
        {
            if (Owner is not Form1 fm)
                return;

            var data = e.Data;
            if (data == null) return;

            // Only file drops are handled; any other data format returns before anything changes.
            if (data.GetData(DataFormats.FileDrop) is not string[] files)
                return;

            // Destination of the copies. The song lists hold bare file names, and the other
            // handlers here resolve those names against this same folder.
            string musicPath = Path.Combine(fm.appBasePath, "music");

            // リスト操作を分離した受け皿クラス
            var uiActions = new List<Action>();

            // Task.Runの外で必要なデータをキャプチャしておく
            var fileInfos = files.Select(f => new { Name = Path.GetFileName(f), FullPath = f }).ToList();

            // The rows added below arrive unselected, so ListBox3 has no selected row after the
            // drop.
            ListBox3.ClearSelected();

            await Task.Run(() =>
            {
                // The extension test ignores case, so ".MP3" qualifies; files with other
                // extensions are ignored.
                string[] exts = { ".mp3", ".wav", ".m4a", ".flac", ".aac" };
                foreach (var info in fileInfos)
                {
                    string ext = Path.GetExtension(info.Name);
                    if (exts.Contains(ext, StringComparer.OrdinalIgnoreCase))
                    {
                        string sourcePath = info.FullPath;
                        // A file already present in the music folder is not copied again but is
                        // still listed; the existing copy is kept even if the dropped file
                        // differs.
                        string destPath = Path.Combine(musicPath, info.Name);

                        // ファイルが存在しなければコピー
                        if (!File.Exists(destPath))
                        {
                            // If the copy throws, continue skips the queueing below, so a file
                            // that could not be copied reaches neither list.
                            try
                            {
                                File.Copy(sourcePath, destPath, true);
                            }
                            catch (Exception)
                            {
                                continue; // スキップして次のファイルへ
                            }
                        }
                        // Each name goes both to ListBox3 and through the owner's
                        // AddSongToSelectList. The local variable is captured separately for each
                        // file.
                        string songName = info.Name;
                        uiActions.Add(() => ListBox3.Items.Add(songName));
                        uiActions.Add(() => fm.AddSongToSelectList(songName));
                    }
                }

                // 最後に選択
                string? lastName = null;
                // Scans from the end for the last dropped path that has any extension, audio or
                // not; a path without an extension is passed over. Example: dropping a.mp3 and
                // then b.wav gives b.wav.
                for (int i = files.Length - 1; i >= 0; i--)
                {
                    if (Path.GetExtension(files[i]).Length > 0)
                    {
                        lastName = Path.GetFileName(files[i]);
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(lastName))
                {
                    // The owner's SelectListBox loses its selection either way. That name is
                    // selected only when IndexOf finds it there.
                    uiActions.Add(() =>
                    {
                        fm.SelectListBox.ClearSelected();
                        int lastIndex = fm.SelectListBox.Items.IndexOf(lastName);
                        if (lastIndex >= 0) fm.SelectListBox.SetSelected(lastIndex, true);
                    });
                }
            });

            // UIスレッド上で実行するアクションリスト
            foreach (var act in uiActions) act();

            // The owner's dropSource is set to 0, a value ListBox3_DragEnter treats as refusing
            // every drop.
            fm.dropSource = 0;
        }
        // Under Mono the list's own drag-select has moved the selection to the rows from the
        // pressed row to the pointer by the time of a drop, so each drop that reads it first sets
        // it back to the rows the drag carried.
        internal void RestoreDraggedSelection3()
        {
            ListBox3.ClearSelected();
            foreach (int i in selectedIndices3) ListBox3.SetSelected(i, true);
        }
        /// <summary>
        /// Moves the one selected row of ListBox3 to the row under the pointer; with more than one
        /// row selected, nothing happens. The moved song is first put in clipboardItems, replacing
        /// what a copy or cut stored there, so a later paste inserts that song.
        /// </summary>
        private void HandleInternalReorder()
        {
            RestoreDraggedSelection3();
            if (ListBox3.SelectedItems.Count == 1)
            {
                int oldIndex = ListBox3.SelectedIndex;
                clipboardItems.Clear();
                foreach (var item in ListBox3.SelectedItems)
                {
                    if (item is string songName && !string.IsNullOrWhiteSpace(songName))
                        clipboardItems.Add(songName);
                }
                // The drop row comes from the current pointer position in ListBox3 coordinates;
                // IndexFromPoint gives -1 below the last row.
                var point = Control.MousePosition;
                point = ListBox3.PointToClient(point);
                int dropIndex = ListBox3.IndexFromPoint(point);
                // clipboardItems holds one song here, so this runs once. When dropIndex equals
                // oldIndex, no branch applies and the list is unchanged.
                for (int i = clipboardItems.Count - 1; i >= 0; i--)
                {
                    var item = clipboardItems[i];
                    if (dropIndex == -1)
                    {
                        // Dropped below the rows: the song is appended and then the old row is
                        // removed. The append does not shift the rows above it, so oldIndex still
                        // points at the old row.
                        ListBox3.Items.Add(item);
                        ListBox3.SetSelected(ListBox3.Items.Count - 1, true);
                        ListBox3.Items.RemoveAt(oldIndex);
                    }
                    else if (oldIndex > dropIndex)
                    {
                        if (dropIndex >= 2)
                        {
                            if (dropIndex == ListBox3.Items.Count - 1)
                            {
                                ListBox3.Items.Add(item);
                                ListBox3.SetSelected(ListBox3.Items.Count - 1, true);
                                ListBox3.Items.RemoveAt(oldIndex);
                            }
                            else
                            {
                                // Moving up: the insert pushes the old row down by one, hence
                                // RemoveAt(oldIndex + 1). Example: with A B C D, dropping D (row
                                // 3) on row 1 gives A D B C D, and removing row 4 leaves A D B C.
                                ListBox3.Items.Insert(dropIndex, item);
                                ListBox3.SetSelected(dropIndex, true);
                                ListBox3.Items.RemoveAt(oldIndex + 1);
                            }
                        }
                        else if (dropIndex <= 1)
                        {
                            // Rows 0 and 1 take the same insert-then-remove-below step as the
                            // branch above.
                            ListBox3.Items.Insert(dropIndex, item);
                            ListBox3.SetSelected(dropIndex, true);
                            ListBox3.Items.RemoveAt(oldIndex + 1);
                        }
                    }
                    else if (oldIndex < dropIndex)
                    {
                        // Moving down: the song is inserted after the drop row, then the old row
                        // above it is removed, which brings the song to dropIndex. Example: with A
                        // B C D, dropping A (row 0) on row 2 gives A B C A D, then B C A D.
                        ListBox3.Items.Insert(dropIndex + 1, item);
                        ListBox3.SetSelected(dropIndex + 1, true);
                        ListBox3.Items.RemoveAt(oldIndex);
                    }
                }
                // Mono's Insert and RemoveAt leave the selection on the old row numbers, so the
                // moved row, now at the drop row or last, is selected again.
                ResetListBox3Selection(dropIndex == -1 ? ListBox3.Items.Count - 1 : dropIndex);
            }
        }
        /// <summary>
        /// Adds the songs selected in ListBox2 to ListBox3 at the row under the pointer, keeping
        /// only names whose file exists in the music folder. Unless RadioButton_Resume is checked,
        /// those songs are also taken out of ListBox2. Afterwards both selection mirrors are reset
        /// to one row, ListBox3 gets focus and dropMode returns to 0. Any exception is logged
        /// through Error and shown.
        /// </summary>
        private void HandleListBox2Drop()
        {
            if (this.Owner is not Form1 fm)
                return;

            try
            {
                // 📦リストボックス位置
                Point point = Control.MousePosition;
                point = ListBox3.PointToClient(point);
                int dropIndex = ListBox3.IndexFromPoint(point);

                // 📁フルパス取得（music配下前提）
                List<string> missingFiles = new List<string>();
                List<string> validFiles = new List<string>();
                foreach (string fileName in ListBox2.SelectedItems)
                {
                    if (string.IsNullOrWhiteSpace(fileName)) continue;

                    string filePath = Path.Combine(fm.appBasePath, "music", fileName);

                    // Missing files are kept apart so that they never reach ListBox3 and can be
                    // put back at the top of ListBox2.
                    if (!File.Exists(filePath))
                    {
                        missingFiles.Add(fileName);
                    }
                    else
                    {
                        validFiles.Add(fileName);
                    }
                }

                // 🔍 エラーチェック
                if (missingFiles.Count > 0)
                {
                    // With nothing playable, ListBox3 is left untouched and ListBox2's selection
                    // moves to its first row; dropMode is not reset on this path.
                    if (validFiles.Count == 0)
                    {
                        MessageBox.Show(
                            "選択された曲はすべて再生できないため、プレイリストに追加されませんでした。");
                        // プレイリストの選択を解除
                        ListBox2.ClearSelected();
                        if (ListBox2.Items.Count > 0)
                            ListBox2.SetSelected(0, true);
                        return;
                    }

                    // 一部だけ再生不可
                    MessageBox.Show(
                        $"再生できない曲が {missingFiles.Count} 曲含まれています。");
                }

                // ➕ ListBox3へ追加
                ListBox3.BeginUpdate();

                // Into an empty ListBox3 the songs go in order and only the first row is selected.
                if (ListBox3.Items.Count == 0)
                {
                    foreach (string fileName in validFiles)
                        ListBox3.Items.Add(fileName);

                    ListBox3.SetSelected(0, true);
                }
                else
                {
                    // Dropping below the rows or onto the last row appends the songs, selecting
                    // each appended row.
                    if (dropIndex == -1 ||
                        dropIndex == ListBox3.Items.Count - 1)
                    {
                        foreach (string fileName in validFiles)
                        {
                            ListBox3.Items.Add(fileName);
                            ListBox3.SetSelected(ListBox3.Items.Count - 1, true);
                        }
                    }
                    else
                    {
                        // Inserting at one index, from the last song back, keeps the block in its
                        // original order. Example: X and Y dropped on row 2 put Y at 2, then X at
                        // 2, giving X at row 2 and Y at row 3.
                        for (int i = validFiles.Count - 1; i >= 0; i--)
                        {
                            ListBox3.Items.Insert(dropIndex, validFiles[i]);
                            ListBox3.SetSelected(dropIndex, true);
                        }
                    }
                }

                ListBox3.EndUpdate();

                // Outside resume mode the songs are moved rather than copied, so they leave
                // ListBox2.
                if (!RadioButton_Resume.Checked)
                {
                    ListBox2.BeginUpdate();
                    // The row above the first moved song is selected afterwards, as ">>" does.
                    int prvIndex = ListBox2.SelectedIndex;

                    // Removing from the highest index down keeps the lower indices valid while
                    // rows disappear.
                    foreach (int index in ListBox2.SelectedIndices
                                                        .Cast<int>()
                                                        .OrderByDescending(x => x))
                    {
                        ListBox2.Items.RemoveAt(index);
                    }

                    // Each missing song is inserted at row 0, going from the last one back, which
                    // puts them at the top of ListBox2 in their original order.
                    for (int i = missingFiles.Count - 1; i >= 0; i--)
                    {
                        ListBox2.Items.Insert(0, missingFiles[i]);
                    }

                    ListBox2.ClearSelected();

                    if (ListBox2.Items.Count > 0)
                    {
                        // Example: if the first moved song was row 3, row 2 is selected after the
                        // removal; if it was row 0, row 0 is selected.
                        if (missingFiles.Count > 0)
                            ListBox2.SetSelected(0, true); // 落ちた曲が先頭にある場合
                        else
                            ListBox2.SetSelected(
                                Math.Max(0, prvIndex - 1),
                                true);
                    }

                    ListBox2.EndUpdate();
                }
                // SelectedIndex is the lowest selected row, so the multi-row selection made above
                // collapses to that one row in both the control and the mirror.
                ResetListBox3Selection(ListBox3.SelectedIndex);
                ResetListBox2Selection(ListBox2.SelectedIndex);
                ListBox3.Focus();
                dropMode = 0;
            }
            catch (Exception ex)
            {
                Error("Edit" + ListBox3.Text, "Drop", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Sets ListBox3 and its mirror to the single row newIndex, which also becomes the anchor
        /// and the current row. newIndex must be below the item count, or SetSelected throws. A
        /// negative value only empties the mirror and sets anchor and current to -1, leaving the
        /// control's own selection as it is.
        /// </summary>
        private void ResetListBox3Selection(int newIndex)
        {
            if (newIndex >= 0)
            {
                anchorIndex3 = newIndex;
                selectionCurrent3 = newIndex;
                selectedIndices3.Clear();
                selectedIndices3.Add(newIndex);
                ListBox3.ClearSelected();
                ListBox3.SetSelected(newIndex, true);
            }
            else
            {

                anchorIndex3 = -1;
                selectionCurrent3 = -1;
                selectedIndices3.Clear();
            }
            return;
        }

        /// <summary>
        /// Chooses the drop effect from the owner's dropSource and this form's dropMode. dropSource
        /// 0 or 2 refuses every drop, files included. Otherwise a file drop, or a dropMode of 0, 1
        /// or 2, gives Copy, and any other dropMode gives None.
        /// </summary>
        private void ListBox3_DragEnter(object sender, DragEventArgs e)
        {
            if (Owner is not Form1 fm) return;
            if (fm.dropSource == 0 || fm.dropSource == 2)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            var data = e.Data;
            if (data != null && data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
                return;
            }
            if (dropMode == 0)
            {
                e.Effect = DragDropEffects.Copy;
                return;
            }
            if (dropMode == 1)
            {
                e.Effect = DragDropEffects.Copy;
                return;
            }
            if (dropMode == 2)
            {
                e.Effect = DragDropEffects.Copy;
                return;
            }
            e.Effect = DragDropEffects.None;
        }
        private void ListBox3_DragLeave(object sender, EventArgs e)
        {
            if (Owner is not Form1 fm) return;
            // Marks that a drag left ListBox3; ListBox3_MouseDown clears the flag on the next left
            // press.
            fm.isDraggingOutsideList = true;
        }
        private void ListBox3_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // 右ボタンが押されたらドラッグを中止
            if ((e.KeyState & 0x02) == 0x02)
            {
                e.Action = DragAction.Cancel;
            }
        }
        /// <summary>
        /// Records a press that may start a drag and updates the selection mirror by hand for Ctrl,
        /// Shift and plain clicks. A non-left press clears mouseDownPoint3, so ListBox3_MouseMove
        /// starts no drag from it.
        /// </summary>
        private void ListBox3_MouseDown(object sender, MouseEventArgs e)
        {
            if (Owner is not Form1 fm) return;

            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                mouseDownPoint3 = Point.Empty;
                return;
            }

            // A left press marks ListBox3 as the owner's drag source and clears the flags left
            // from any earlier drag.
            dragStarted3 = false;
            fm.dropSource = 3;
            fm.isDraggingOutsideList = false;
            dropMode = 0; // ドロップモードをリセット

            var lb = (ListBox)sender;
            int index = lb.IndexFromPoint(e.X, e.Y);

            // A press below the rows copies the control's selection into the mirror, with the last
            // selected row as the anchor. It does not set mouseDownPoint3, so no drag starts from
            // it.
            if (index < 0)
            {
                selectedIndices3.Clear();
                foreach (int i in lb.SelectedIndices)
                    selectedIndices3.Add(i);
                anchorIndex3 = (selectedIndices3.Count > 0)
                    ? selectedIndices3[selectedIndices3.Count - 1]
                    : -1;
                return;
            }

            mouseDownPoint3 = e.Location;

            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;

            // |=================== Ctrl ===================|
            if (ctrl)
            {
                // Ctrl toggles the row in the mirror only. The anchor stays where it was, so a
                // later Shift-click still ranges from the earlier anchor.
                if (selectedIndices3.Contains(index))
                {
                    selectedIndices3.Remove(index);
                }
                else
                {
                    selectedIndices3.Add(index);
                }
            }
            // |=================== Shift ===================|
            else if (shift)
            {
                // Shift selects the inclusive range between the anchor and the clicked row, in
                // both the control and the mirror; with no anchor, the clicked row is its own
                // anchor. Example: with anchor 5, a click on row 2 selects rows 2 through 5.
                // TopIndex is saved and restored so the rewrite does not scroll the list.
                if (anchorIndex3 < 0)
                    anchorIndex3 = index;

                int min = Math.Min(anchorIndex3, index);
                int max = Math.Max(anchorIndex3, index);

                int topIndex = lb.TopIndex;

                lb.BeginUpdate();
                lb.SelectedIndices.Clear();
                selectedIndices3.Clear();

                for (int i = min; i <= max; i++)
                {
                    lb.SetSelected(i, true);
                    selectedIndices3.Add(i);
                }

                lb.EndUpdate();

                lb.TopIndex = topIndex;

                selectionCurrent3 = index;
            }
            // |=================== 通常クリック ===================|
            else
            {
                // A plain press inside a multi-row selection puts the whole mirrored selection
                // back on the control so the rows can be dragged together; ListBox3_MouseUp
                // collapses it to the clicked row if no drag starts. A press outside the selection
                // selects only that row.
                if (selectedIndices3.Count > 1)
                {
                    if (selectedIndices3.Contains(index))
                    {
                        int topIndex = lb.TopIndex;
                        lb.BeginUpdate();
                        lb.SelectedIndices.Clear();

                        foreach (int i in selectedIndices3) lb.SetSelected(i, true);
                        lb.EndUpdate();
                        lb.TopIndex = topIndex;

                        selectionCurrent3 = index;
                    }
                    else
                    {
                        anchorIndex3 = index;

                        selectedIndices3.Clear();
                        selectedIndices3.Add(index);

                        lb.SelectedIndices.Clear();
                        lb.SetSelected(index, true);

                        selectionCurrent3 = index;
                    }
                }
                else
                {
                    // With at most one row selected, only the mirror and the anchor are updated;
                    // the control's own click handling selects the row.
                    selectedIndices3.Clear();
                    selectedIndices3.Add(index);
                    anchorIndex3 = index;

                    selectionCurrent3 = index;
                }
            }
        }
        /// <summary>
        /// Starts a drag once the pointer leaves a DragSize box around the press. The box begins a
        /// third of its width and height left of and above the press, so the pointer must travel
        /// farther right or down than left or up. Example: with a 4 by 4 DragSize and a press at
        /// (10,10), the box covers x and y from 9 to 12.
        /// </summary>
        private void ListBox3_MouseMove(object sender, MouseEventArgs e)
        {
            if (Owner is not Form1) return;
            // Point.Empty means no press is pending, so a press exactly at (0,0) also counts as
            // none.
            if (mouseDownPoint3 == Point.Empty) return;

            Rectangle dragRect = new Rectangle(
                mouseDownPoint3.X - SystemInformation.DragSize.Width / 3,
                mouseDownPoint3.Y - SystemInformation.DragSize.Height / 3,
                SystemInformation.DragSize.Width,
                SystemInformation.DragSize.Height)
            ;

            if (dragRect.Contains(e.X, e.Y)) return;

            // dragStarted3 tells ListBox3_MouseUp to leave the selection alone.
            dragStarted3 = true;
            // The press is cleared before the drag: Mono's drag loop handles the pending mouse
            // moves, and a press still set there would start a second, nested drag.
            mouseDownPoint3 = Point.Empty;
            StartExternalDragFromListBox3();

            // DoDragDrop returns only when the drag ends, so this focus check runs after the drop.
            if (ListBox3.Focused) focusMode = 3;
        }
        /// <summary>
        /// Ends a press. After a drag it only clears the press state. After a plain left click on a
        /// row it collapses both the control and the mirror to that row, finishing what
        /// ListBox3_MouseDown deferred. The row comes from the current pointer position, not
        /// e.Location. Every path past the owner check sets dropSource to 10.
        /// </summary>
        private void ListBox3_MouseUp(object sender, MouseEventArgs e)
        {
            if (Owner is not Form1 fm) return;
            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;
            if (dragStarted3)
            {
                dragStarted3 = false;
                mouseDownPoint3 = Point.Empty;
                fm.dropSource = 10;
                return;
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Left && !ctrl && !shift)
            {
                var lb = (ListBox)sender;
                var clientPos = lb.PointToClient(Control.MousePosition);
                int index = lb.IndexFromPoint(clientPos);
                if (index >= 0)
                {
                    lb.SelectedIndices.Clear();
                    lb.SetSelected(index, true);
                    selectedIndices3.Clear();
                    selectedIndices3.Add(index);
                    anchorIndex3 = index;
                    selectionCurrent3 = index;

                    mouseDownPoint3 = Point.Empty;

                    fm.dropSource = 10;
                    return;
                }
            }

            mouseDownPoint3 = Point.Empty;
            fm.dropSource = 10;
        }
        /// <summary>
        /// While the form is visible, leaving ListBox3 keeps dropSource at 10 if it is already 10
        /// and otherwise sets it to 3.
        /// </summary>
        private void ListBox3_MouseLeave(object sender, EventArgs e)
        {
            if (Owner is not Form1 fm) return;
            if (this.Visible)
            {
                if (fm.dropSource == 10)
                {
                    fm.dropSource = 10;
                    return;
                }
                fm.dropSource = 3;
            }
        }
        /// <summary>
        /// Packs the mirrored selection into one data object. Full paths under the music folder go
        /// in as FileDrop and Mob.SourcePaths, the names as text lines, and 3 under Mob.Ddn. Rows
        /// follow the order of selectedIndices3, which is click order for Ctrl-clicks. Paths are
        /// built whether or not the files exist, and only the Copy effect is offered.
        /// </summary>
        private void StartExternalDragFromListBox3()
        {
            if (Owner is not Form1 fm) return;

            string musicPath = Path.Combine(fm.appBasePath, "music");

            // 選択中のファイル名をフルパスに変換
            string[] filePaths = selectedIndices3
                .Select(i => ListBox3.Items[i]?.ToString())
                .Where(name => !string.IsNullOrEmpty(name))
                .Select(name => Path.Combine(musicPath, name!))
                .ToArray();

            string[] textLines = selectedIndices3
                .Select(i => ListBox3.Items[i])
                .OfType<string>()
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .ToArray();

            var data = new DataObject();

            // A format is set only when there is something to put in it, so an empty selection
            // yields an object that carries only Mob.Ddn.
            if (filePaths.Length > 0)
                data.SetData(DataFormats.FileDrop, filePaths);

            if (textLines.Length > 0)
                data.SetData(DataFormats.Text, string.Join(Environment.NewLine, textLines));

            data.SetData("Mob.Ddn", 3);

            if (filePaths.Length > 0)
                data.SetData("Mob.SourcePaths", filePaths);

            // Started from ListBox3 itself: Mono ends the drag-select of the control that starts
            // the drag, and ListBox3_QueryContinueDrag is raised only on that control.
            ListBox3.DoDragDrop(data, DragDropEffects.Copy);
        }
        /// <summary>
        /// Gives focus to the first list with a selected row, checking ListBox3, then ListBox2, and
        /// falling back to ListBox1.
        /// </summary>
        private void RadioButton_Resume_Click(object sender, EventArgs e)
        {
            if (ListBox3.SelectedIndex != -1) ListBox3.Focus();
            else if (ListBox2.SelectedIndex != -1)
                ListBox2.Focus();
            else
                ListBox1.Focus();
        }
        /// <summary>
        /// Same focus order as the resume button: ListBox3, then ListBox2, then ListBox1.
        /// </summary>
        private void RadioButton_Clear_Click(object sender, EventArgs e)
        {
            if (ListBox3.SelectedIndex != -1)
                ListBox3.Focus();
            else if (ListBox2.SelectedIndex != -1)
                ListBox2.Focus();
            else
                ListBox1.Focus();
        }
        /// <summary>
        /// Replaces clipboardItems with the text of each selected row, storing a null row as an
        /// empty string. The rows stay in ListBox3.
        /// </summary>
        private void CopyCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ListBox3.SelectedItems.Count == 0)
                return;

            clipboardItems.Clear();
            foreach (var item in ListBox3.SelectedItems)
                clipboardItems.Add(item?.ToString() ?? string.Empty);

            canPaste = true;
        }
        /// <summary>
        /// Stores the selected rows as a copy does, then removes them. It selects the row now at
        /// the first removed position, or the last row if the cut ran to the end. Example: with
        /// five rows, cutting rows 3 and 4 leaves three rows, so row 2 is selected.
        /// </summary>
        private void CutXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (ListBox3.SelectedItems.Count == 0)
                    return;

                int oldIndex = ListBox3.SelectedIndex;
                cutIndices.Clear();
                foreach (int i in ListBox3.SelectedIndices)
                {
                    cutIndices.Add(i);
                }
                clipboardItems.Clear();
                foreach (var item in ListBox3.SelectedItems)
                    clipboardItems.Add(item?.ToString() ?? string.Empty);

                // Going from the end of cutIndices keeps the remaining indices valid as long as
                // they ascend. The range check skips any index already past the end.
                for (int i = cutIndices.Count - 1; i >= 0; i--)
                {
                    int idx = cutIndices[i];
                    if (idx >= 0 && idx < ListBox3.Items.Count)
                        ListBox3.Items.RemoveAt(idx);
                }
                if (ListBox3.Items.Count > 0)
                {
                    if (oldIndex >= ListBox3.Items.Count)
                        ListBox3.SetSelected(ListBox3.Items.Count - 1, true);
                    else if (oldIndex >= 0)
                        ListBox3.SetSelected(oldIndex, true);
                }
                // The mirror list, anchor and current follow the one reselected row, so a later
                // press does not restore the cut rows.
                ResetListBox3Selection(ListBox3.SelectedIndex);

                canPaste = true;
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Cut", ex.Message);
            }
        }
        /// <summary>
        /// Pastes clipboardItems above the selected row, or at the top when no row is selected.
        /// Into an empty list the items are added in order and the first is selected. Inserting
        /// from the last item back at one index keeps their order, and each inserted row is
        /// selected. canPaste is cleared, but clipboardItems keeps its contents.
        /// </summary>
        private void UToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                int oldIndex = ListBox3.SelectedIndex;
                if (clipboardItems.Count == 0)
                    return;

                if (ListBox3.Items.Count == 0)
                {
                    foreach (string item in clipboardItems)
                        ListBox3.Items.Add(item);
                    ListBox3.SetSelected(0, true);
                }
                else
                {
                    // With no row selected the block goes in at the top, as the paste below does.
                    if (oldIndex < 0) oldIndex = 0;
                    for (int i = clipboardItems.Count - 1; i >= 0; i--)
                    {
                        ListBox3.Items.Insert(oldIndex, clipboardItems[i]);
                        ListBox3.SetSelected(oldIndex, true);
                    }
                }

                canPaste = false;
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Up Insert", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Pastes below the selected row by inserting at oldIndex + 1. With no row selected
        /// oldIndex is -1, so the block goes in at row 0. Example: clipboard X, Y with row 2
        /// selected puts X at row 3 and Y at row 4.
        /// </summary>
        private void DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                int oldIndex = ListBox3.SelectedIndex;
                if (clipboardItems.Count == 0)
                    return;

                if (ListBox3.Items.Count == 0)
                {
                    foreach (string item in clipboardItems)
                        ListBox3.Items.Add(item);

                    ListBox3.SetSelected(0, true);
                }
                else
                {
                    for (int i = clipboardItems.Count - 1; i >= 0; i--)
                    {
                        ListBox3.Items.Insert(oldIndex + 1, clipboardItems[i]);
                        ListBox3.SetSelected(oldIndex + 1, true);
                    }
                }
                canPaste = false;
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Down Insert", ex.Message);
            }
        }
        /// <summary>
        /// Setting Sorted to true sorts the rows once. Setting it back to false keeps that order
        /// while letting later adds and inserts stay where they are put. The first row is then
        /// selected.
        /// </summary>
        private void AscendingAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ListBox3.Sorted = true;
            ListBox3.Sorted = false;
            ListBox3.ClearSelected();
            if (ListBox3.Items.Count > 0)
                ListBox3.SetSelected(0, true);
        }

        /// <summary>
        /// Sorts ascending in the same way, copies the rows out as strings and adds them back in
        /// reverse. Each row is replaced by its ToString text, and a null row becomes an empty
        /// string.
        /// </summary>
        private void DescendingDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ListBox3 == null || ListBox3.Items == null || ListBox3.Items.Count == 0)
                return;

            ListBox3.Sorted = true;
            ListBox3.Sorted = false;

            string[] snapshot = new string[ListBox3.Items.Count];
            for (int i = 0; i < ListBox3.Items.Count; i++)
            {
                var item = ListBox3.Items[i];
                snapshot[i] = item?.ToString() ?? string.Empty;
            }

            ListBox3.Items.Clear();

            for (int i = snapshot.Length - 1; i >= 0; i--)
                ListBox3.Items.Add(snapshot[i]);

            if (ListBox3.Items.Count > 0)
                ListBox3.SetSelected(0, true);
        }

        /// <summary>
        /// Shuffles the rows with a Fisher–Yates pass. Step i swaps position i with a random j from
        /// 0 to i, and the value then fixed at i is appended at once, so the new list is the
        /// shuffled array read from the end. Example: with three rows, the first step picks which
        /// row goes first out of all three, the next picks from the remaining two.
        /// </summary>
        private void RandomRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ListBox3 == null || ListBox3.Items == null || ListBox3.Items.Count == 0)
                return;

            string[] snapshot = new string[ListBox3.Items.Count];
            Random rnd = new Random();
            int[] indices = new int[ListBox3.Items.Count];
            for (int i = 0; i < ListBox3.Items.Count; i++)
            {
                var item = ListBox3.Items[i];
                snapshot[i] = item?.ToString() ?? string.Empty;
            }

            ListBox3.Items.Clear();

            // Positions hold i + 1, and the lookup below subtracts 1 again.
            for (int i = 0; i < indices.Length; i++) indices[i] = i + 1;

            for (int i = indices.Length - 1; i >= 0; i--)
            {
                int j = rnd.Next(i + 1);

                int tmp = indices[i];
                indices[i] = indices[j];
                indices[j] = tmp;

                ListBox3.Items.Add(snapshot[indices[i] - 1]);
            }
            if (ListBox3.Items.Count > 0)
                ListBox3.SetSelected(0, true);
        }
        /// <summary>
        /// After confirmation, removes every selected row, reading SelectedIndex again after each
        /// removal until none is left. oldIndex, the first selected row, can be at most the new
        /// count, because every removed row lies at or after it. Equal means the removal reached
        /// the end, so the last row is selected; otherwise the row now at oldIndex is. Example:
        /// with five rows and rows 2 and 4 selected, three rows remain and row 2 is selected.
        /// </summary>
        private void ClearDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ListBox3.Items.Count == 0)
                return;

            try
            {
                int oldIndex = ListBox3.SelectedIndex;

                DialogResult result = MessageBox.Show(
                    "選択曲をクリアしますか？", "", MessageBoxButtons.OKCancel, MessageBoxIcon.None);

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    while (ListBox3.SelectedIndex > -1)
                        ListBox3.Items.RemoveAt(ListBox3.SelectedIndex);
                }
                else return;

                if (ListBox3.Items.Count != 0)
                {
                    if (ListBox3.Items.Count == oldIndex)
                        ListBox3.SetSelected(ListBox3.Items.Count - 1, true);
                    else
                        ListBox3.SetSelected(oldIndex, true);
                }
                // As after a cut, the mirror list follows the one reselected row.
                ResetListBox3Selection(ListBox3.SelectedIndex);
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Clear", ex.Message);
            }
        }
        /// <summary>
        /// Empties ListBox3 after confirmation and resets the mirror to no selection; an empty list
        /// or Cancel does nothing.
        /// </summary>
        private void ClearAllAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ListBox3.Items.Count != 0)
            {
                DialogResult result = MessageBox.Show(
                    "リストをクリアしますか？", "", MessageBoxButtons.OKCancel, MessageBoxIcon.None);

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    ListBox3.Items.Clear();
                    ResetListBox3Selection(-1);
                }
                else return;
            }
            else return;
        }

        private void ExportEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExportSongs();
        }

        /// <summary>
        /// Writes ListBox3's rows, one per line, to a file chosen in a save dialog that starts at
        /// the playlist selected in ListBox1. The file is overwritten as UTF-8 with a byte order
        /// mark. The playlist lists are then rebuilt from disk, and the saved file is selected and
        /// loaded into ListBox2. Exceptions are only logged through Error.
        /// </summary>
        private void SaveSToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            if (!(Owner is Form1)) return;
            if (ListBox3.Items.Count == 0)
            {
                MessageBox.Show("リストに曲がありません");
                return;
            }

            try
            {
                // playlistPaths runs parallel to ListBox1's rows, so ListBox1's selected index
                // names the playlist file.
                string listName = System.IO.Path.GetFileName(playlistPaths[ListBox1.SelectedIndex]);
                SaveFileDialog saveFile = new SaveFileDialog();

                // 保存用ファイル名と保存先を明示的に指定
                saveFile.FileName = listName;
                saveFile.InitialDirectory = System.IO.Path.GetDirectoryName(playlistPaths[ListBox1.SelectedIndex]);
                saveFile.Filter = "テキストファイル (*.txt)|*.txt|すべてのファイル(*.*)|*.*";
                saveFile.Title = "Save";

                if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string filePath = saveFile.FileName;

                    // StreamWriter を使って BOM 付き UTF-8 で保存
                    var encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);
                    using (var writer = new System.IO.StreamWriter(filePath, false, encoding))
                    {
                        foreach (var item in ListBox3.Items)
                        {
                            writer.WriteLine(item.ToString());
                        }
                    }
                    MessageBox.Show("保存しました");
                    // The reload selects the first playlist. The saved file is reselected by name
                    // below and its songs are shown.
                    RefreshUIAfterSave();

                    // 保存したファイル名（パス無し）
                    string savedFileName = System.IO.Path.GetFileName(saveFile.FileName);

                    // playlistPaths から savedFileName と一致する位置を探す
                    int index = playlistPaths.FindIndex(path =>
                        string.Equals(System.IO.Path.GetFileName(path), savedFileName, StringComparison.OrdinalIgnoreCase));

                    // 見つかれば、ListBox 側でも対応するインデックスを選択する
                    if (index >= 0)
                    {
                        // The match is by file name alone, ignoring case. FindIndex takes the
                        // first path with that name in the order Directory.GetFiles listed them,
                        // and that path may lie in another subfolder.
                        ListBox1.SetSelected(index, true);
                        LoadPlaylistToListBox2(playlistPaths[index]);
                    }
                }
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Save", ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds ListBox1 from every file under the playlist folder, subfolders included, each
        /// shown as "[folder] name" with its full path at the same index in playlistPaths. The
        /// first playlist is selected and loaded into ListBox2 with no row selected and the list
        /// scrolled to the top. The ListBox2 mirror records row 0 as anchor and current, or -1 when
        /// the playlist is empty. With no playlists, playlistItems is emptied. Clear mode is
        /// checked and the search box gets focus; exceptions are logged and shown.
        /// </summary>
        public void RefreshUIAfterSave()
        {
            if (Owner is not Form1 fm) return;

            try
            {
                ListBox1.Items.Clear();
                ListBox2.Items.Clear();
                playlistPaths.Clear();

                var allPlaylistFiles = Directory.GetFiles(
                    Path.Combine(fm.appBasePath, "playlist"),
                    "*",
                    SearchOption.AllDirectories);

                foreach (var filePath in allPlaylistFiles)
                {
                    string fileName = Path.GetFileName(filePath);
                    string? dir = Path.GetDirectoryName(filePath);
                    // A file whose directory cannot be found is left out of both lists, so their
                    // indices stay aligned.
                    if (dir != null)
                    {
                        string folderName = new DirectoryInfo(dir).Name;
                        ListBox1.Items.Add($"[{folderName}] {fileName}");
                        playlistPaths.Add(filePath);
                    }
                }

                if (ListBox1.Items.Count > 0)
                    ListBox1.SetSelected(0, true);

                if (playlistPaths.Count > 0)
                {
                    // ListBox1 has a selection here because both lists were filled together and
                    // row 0 was selected.
                    string selectedPath = playlistPaths[ListBox1.SelectedIndex];

                    ListBox2.BeginUpdate();
                    LoadPlaylistToListBox2(selectedPath);

                    ListBox2.ClearSelected();
                    ResetRangeState2();

                    ListBox2.EndUpdate();

                    ListBox2.TopIndex = 0;

                    selectedIndices2.Clear();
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
                    playlistItems = Array.Empty<string>();

                    selectedIndices2.Clear();
                    selectionAnchor2 = -1;
                    selectionCurrent2 = -1;
                }

                RadioButton_Clear.Checked = true;
                RadioButton_Clear.TabStop = false;

                TextBox_search.Focus();
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Edit AfterSave", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Does the same rebuild as RefreshUIAfterSave, but selects playlist ind, falling back to 0
        /// when ind is outside the list (for example 7 with five playlists). It also skips blank
        /// paths and leaves focus where it is.
        /// </summary>
        public void Txt_Load(int ind)
        {
            if (Owner is not Form1 fm) return;

            try
            {
                ListBox1.Items.Clear();
                ListBox2.Items.Clear();
                playlistPaths.Clear();

                var allPlaylistFiles = Directory.GetFiles(
                    Path.Combine(fm.appBasePath, "playlist"),
                    "*",
                    SearchOption.AllDirectories);

                foreach (var filePath in allPlaylistFiles)
                {
                    // Blank paths and blank directories are skipped in both lists together, so
                    // ListBox1 row i still maps to playlistPaths[i].
                    if (string.IsNullOrWhiteSpace(filePath)) continue;

                    string fileName = Path.GetFileName(filePath);

                    string? dir = Path.GetDirectoryName(filePath);
                    if (string.IsNullOrWhiteSpace(dir)) continue;

                    string folderName = new DirectoryInfo(dir).Name;

                    ListBox1.Items.Add($"[{folderName}] {fileName}");
                    playlistPaths.Add(filePath);
                }

                if (ListBox1.Items.Count > 0)
                {
                    if (ind < 0 || ind >= ListBox1.Items.Count) ind = 0;

                    ListBox1.SetSelected(ind, true);
                }

                if (playlistPaths.Count > 0)
                {
                    string selectedPath = playlistPaths[ListBox1.SelectedIndex];

                    ListBox2.BeginUpdate();
                    LoadPlaylistToListBox2(selectedPath);

                    ListBox2.ClearSelected();
                    ResetRangeState2();

                    ListBox2.EndUpdate();

                    ListBox2.TopIndex = 0;

                    selectedIndices2.Clear();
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
                    playlistItems = Array.Empty<string>();

                    selectedIndices2.Clear();
                    selectionAnchor2 = -1;
                    selectionCurrent2 = -1;
                }

                RadioButton_Clear.Checked = true;
                RadioButton_Clear.TabStop = false;
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Txt_Load", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
