/*
 * Shows the audio files in a music folder under the owning Form1's base path as a searchable list,
 * and copies, imports, exports, deletes or drag-drops them, adding chosen rows to the owner's
 * playlist. Load places the window beside the owner and switches the list to owner-drawn rows.
 * Shown fills the list and takes the allTrackNames snapshot that every search rebuilds from.
 * Keyboard and mouse handlers mark ListBox1 rows themselves and keep a copy in selectedIndices,
 * plus two anchor indices that share one moving end, selectionCurrent. Nearly every handler first
 * checks that Owner is a Form1 and does nothing, or only the default, when it is not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using NAudio.Wave;

namespace Mob
{
    public class Form2 : Form
    {
        /// <summary>
        /// Set by the first Ctrl+A key-down and cleared when A is released in either KeyUp handler,
        /// so holding Ctrl+A and getting key repeats selects all only once.
        /// </summary>
        private bool ctrlAHandled = false;
        /// <summary>
        /// True between a ShiftKey press in ListBox1_KeyDown and its release in ListBox1_KeyUp;
        /// Form2_Shown sets it back to false.
        /// </summary>
        private bool shiftMode = false;
        private SelectionDirection selectionDirection = SelectionDirection.None;
        private enum SelectionDirection { None, Up, Down }

        // 全曲名リスト（検索用）
        public string[] allTrackNames = Array.Empty<string>();

        /// <summary>
        /// Set when a drag leaves the list through DoDragDrop; cleared on each left-button press
        /// and again when the drag returns None.
        /// </summary>
        private bool wasDraggingToExplorer = false;


        /// <summary>
        /// Point.Empty means no drag is armed. A left press over a row stores its point, and
        /// MouseMove only tests the drag threshold while it holds a value. A press at client point
        /// (0,0) equals Point.Empty and so arms nothing.
        /// </summary>
        private Point mouseDownPoint = Point.Empty;

        /// <summary>
        /// Full music-folder paths of the rows in selectedIndices, rebuilt each time a drag starts
        /// and set to null when the drag ends with no effect.
        /// </summary>
        public string[]? draggedFilePaths = Array.Empty<string>();

        /// <summary>
        /// True from the moment MouseMove starts a drag until MouseUp, which skips its plain-click
        /// reselection while this is set.
        /// </summary>
        private bool dragStarted = false;
        private bool dragSuppressSelection = false;

        /// <summary>
        /// Keyboard range state: the Ctrl+arrow and Ctrl+Page methods treat -1 as unset and seed it
        /// from SelectedIndex on their first step.
        /// </summary>
        private int selectionAnchor = -1;   // 基準
        private int selectionCurrent = -1;  // 確定済みの先端位置

        /// <summary>
        /// A hand-kept copy of ListBox1's selected rows. MouseDown reads it to toggle rows with
        /// Ctrl and to keep a multi-row selection, and MouseMove builds the drag payload from it,
        /// so it must be refreshed, for example with SyncSelectedIndices, whenever ListBox1's
        /// selection changes.
        /// </summary>
        private List<int> selectedIndices = new List<int>();

        /// <summary>
        /// Anchor for Shift-clicks and the mouse, kept apart from selectionAnchor used by the
        /// keyboard; both pair with selectionCurrent as the moving end.
        /// </summary>
        private int anchorIndex = -1;
        /// <summary>
        /// After a Shift-click the next press resolves its row with IndexFromPoint instead of
        /// GetClickedIndex, and the flag is then cleared.
        /// </summary>
        private bool lastActionWasShift = false;

        /// <summary>
        /// Set true in Form2_Activated and false in Form2_Deactivate.
        /// </summary>
        public bool Form2Active = true;

        /// <summary>
        /// KeyPreview lets the form's OnKeyDown see each key before the focused control, so F6 and
        /// F8 reach the owner even from the list or the search box.
        /// </summary>
        public Form2()
        {
            InitializeComponent();
            this.KeyPreview = true;
        }

        /// <summary>
        /// Places the window relative to the owner and turns on owner-drawn rows, both only when
        /// Owner is a Form1; otherwise it shows a warning and the list keeps default drawing.
        /// </summary>
        private void Form2_Load(object sender, EventArgs e)
        {
            if(this.Owner is Form1 fm)
            {
                this.KeyPreview = true;
                this.StartPosition = FormStartPosition.Manual;
                var workingArea = Screen.FromControl(fm).WorkingArea;

                // A tall owner, with a client height of 700 or more, gets this window inset inside
                // it; a shorter owner gets it moved to the left and clamped to the screen's
                // working area.
                if(fm.ClientSize.Height >= 700)
                {
                    // Form1よりひとまわり小さく表示
                    this.Location = new Point(fm.Location.X + 120, fm.Location.Y + 180);
                }
                else
                {
                    // Form1の横にずらす（左側に表示）
                    int offsetX = fm.Location.X - 200; // 横にずらす量
                    int offsetY = fm.Location.Y + 60;  // 下に少しずらす

                    // Clamp to the left edge. Example: owner at X=100 on a screen whose working
                    // area starts at 0 gives 100-200=-100, which is left of 0, so X becomes 20.
                    if(offsetX < workingArea.Left)
                        offsetX = workingArea.Left + 20;

                    // Clamp to the bottom. Example: owner at Y=800, working-area bottom 1040 and
                    // form height 402 give 860+402=1262, which is past 1040, so Y becomes
                    // 1040-402-20=618.
                    if(offsetY + this.Height > workingArea.Bottom)
                        offsetY = workingArea.Bottom - this.Height - 20;

                    this.Location = new Point(offsetX, offsetY);
                }

                // The fixed 18-pixel height is what GetClickedIndex and the page-size sums divide
                // by, so the rows they compute line up with the rows DrawItem paints.
                ListBox1.ItemHeight = 18;
                ListBox1.DrawMode = DrawMode.OwnerDrawFixed;
                ListBox1.DrawItem += ListBox1_DrawItem;
            }
            else
            {
                MessageBox.Show("Form1が親フォームとして設定されていません。", "Mob", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Paints one row: a selected row gets a filled rectangle with white text, any other row
        /// the default background with the list's fore colour. Index -1 arrives when an empty list
        /// is painted and draws nothing.
        /// </summary>
        private void ListBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            if(e.Index < 0)
                return;

            var text = ListBox1.Items[e.Index]?.ToString() ?? "";
            bool isSelected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;

            // 選択色（Form2アクティブなら指定色、非アクティブなら薄い青）
            var activeColor = SystemColors.Highlight;
            var inactiveColor = Color.FromArgb(170, 200, 230); // 薄い青
            // True when the form or any of its child controls has focus; Activated and Deactivate
            // invalidate the list so selected rows switch between the two colours.
            bool isFocused = this.Focused || this.ContainsFocus;

            // 背景描画
            if(isSelected)
            {
                // The brush is created per row and disposed at once, so painting many rows does
                // not build up GDI objects.
                using(var brush = new SolidBrush(isFocused ? activeColor : inactiveColor))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
            else
            {
                e.DrawBackground();
            }

            // 文字描画
            var brushText = isSelected ? Brushes.White : new SolidBrush(ListBox1.ForeColor);
            // Brushes.White is a shared system brush and must not be disposed, so only the brush
            // made for an unselected row is released.
            var font = e.Font ?? ListBox1.Font;
            e.Graphics.DrawString(text, font, brushText, e.Bounds);
            if(!isSelected)
                brushText.Dispose();

            // 選択枠
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// F6 and F8 go to the owner's HandleDelegatedKey and stop there; other keys take the base
        /// path. ListBox1_KeyDown and TextBox1_KeyDown also call this directly.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if(this.Owner is Form1 fm)
            {
                if(e.KeyCode == Keys.F6 || e.KeyCode == Keys.F8)
                {
                    fm.HandleDelegatedKey(e.KeyCode);
                    e.Handled = true;
                    return;
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Runs before the focused control sees the key. Escape and Ctrl+1 are checked before the
        /// owner is asked, so the owner can never take them; any other key the owner's
        /// HandleDelegatedKey claims returns true and never reaches the list or search-box
        /// handlers.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if(this.Owner is Form1 fm)
            {
                // Esc：この画面を閉じて MainForm の ListBox か TextBox にフォーカス
                if(keyData == Keys.Escape)
                {
                    // Close raises Form2_FormClosing, which makes the same choice between the
                    // playlist and TextBox_Fo; it is repeated here after the close.
                    this.Close();
                    if(fm.ListBox_PlayList != null &&
                       fm.ListBox_PlayList.CanFocus &&
                       fm.ListBox_PlayList.Items.Count > 0)
                    {
                        fm.ListBox_PlayList.Focus();
                    }
                    else
                    {
                        fm.TextBox_Fo.Focus();
                    }
                    return true;
                }

                // Ctrl + 1：Button_Add_Click を呼び出す
                if(keyData == (Keys.D1 | Keys.Control))
                {
                    // Goes through the button so Ctrl+1 runs the same checks as a click on Add.
                    Button_Add.PerformClick();
                    return true;
                }
                if(fm.HandleDelegatedKey(keyData))
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        /// <summary>
        /// Applies the owner's theme, then lists each file in the music folder whose extension
        /// NAudioFileValidator accepts, renaming names not in Unicode composed form (FormC, the
        /// default of IsNormalized and Normalize) on disk first. It finishes by seeding the count
        /// label and every selection field from the first row.
        /// </summary>
        private void Form2_Shown(object sender, EventArgs e)
        {
            var fm = this.Owner as Form1;
            if(fm == null)
                return;

            ApplyTheme(fm.colorThemeMode);

            // Uses the base path itself when its last folder is already named music, matched
            // without case, else appends music. Example: "C:\App\music\" trims to "C:\App\music",
            // whose file name is "music", so it is used as is; "C:\App" becomes "C:\App\music".
            string folderPath = Path.GetFileName(fm.appBasePath.TrimEnd('\\')).Equals("music", StringComparison.OrdinalIgnoreCase)
            ? fm.appBasePath
            : Path.Combine(fm.appBasePath, "music");

            ListBox1.Items.Clear();

            if(Directory.Exists(folderPath))
            {
                foreach(string filePath in Directory.GetFiles(folderPath, "*"))
                {
                    string name = Path.GetFileName(filePath);
                    string ext = Path.GetExtension(name);
                    // Files with no extension, or one that is only whitespace, are never listed.
                    if(!string.IsNullOrWhiteSpace(ext))
                    {
                        string trimmedExt = ext.Trim();
                        if(Form2.NAudioFileValidator.IsSupportedExtension(trimmedExt))
                        {
                            // A decomposed name, where a letter and its accent mark are stored as
                            // separate code points, is renamed on disk to its composed form so
                            // later lookups by the listed name match the file.
                            if(!name.IsNormalized())
                            {
                                string normalized = name.Normalize();
                                string src = Path.Combine(folderPath, name);
                                string dst = Path.Combine(folderPath, normalized);
                                try
                                {
                                    File.Move(src, dst);
                                    name = normalized; // 表示とリストも更新
                                }
                                catch(Exception ex)
                                {
                                    // When the rename fails, the message is shown and the name is
                                    // still listed in its original, decomposed form.
                                    MessageBox.Show("ファイル名の正規化に失敗しました:\n" + name + "\n" + ex.Message);
                                }
                            }

                            ListBox1.Items.Add(name);
                        }
                    }
                }
            }

            // Only the first row is selected after loading; an empty folder disables both add
            // paths instead.
            if(ListBox1.Items.Count > 0)
                ListBox1.SelectedIndex = 0;                       // 1曲目をアクティブにする
            else
            {
                // TextBox1_TextChanged re-enables Button_Add once a search has results.
                // ListContextMenuStrip_Opened sets AddOToolStripMenuItem from the item count each
                // time the menu opens.
                Button_Add.Enabled = false;
                AddOToolStripMenuItem.Enabled = false;
            }

            // 初期状態を保存
            allTrackNames = ListBox1.Items.Cast<string>().ToArray();

            // With an empty list SelectedIndex is -1, so the counter reads "0 / 0"; with 12 files
            // it reads "1 / 12".
            Label_Status.Text = "";
            Label_All.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";

            // All selection state starts from the first row (or -1), so the first Shift-click or
            // Ctrl+arrow ranges from row 0.
            anchorIndex = ListBox1.SelectedIndex;
            selectionCurrent = anchorIndex;
            selectedIndices.Clear();
            if(ListBox1.SelectedIndex >= 0)
                selectedIndices.Add(ListBox1.SelectedIndex);

            // 範囲選択用は初期化
            selectionDirection = SelectionDirection.None;
            shiftMode = false;
        }

        /// <summary>
        /// Maps the owner's theme number to colours: 0 and any unknown number use system colours
        /// with popup buttons; 1 to 4 share white text on a dark-blue list with flat buttons and
        /// differ only in the form background.
        /// </summary>
        private void ApplyTheme(int mode)
        {
            Color back, fore, label, textBack, textFore;
            FlatStyle btnStyle;

            switch(mode)
            {
                case 0: // Default
                    back = SystemColors.Control;
                    fore = SystemColors.ControlText;
                    label = Color.OrangeRed;
                    textBack = SystemColors.Window;
                    textFore = SystemColors.WindowText;
                    btnStyle = FlatStyle.Popup;
                    break;
                case 1: // Black
                    back = Color.Black;
                    fore = Color.White;
                    label = Color.Aqua;
                    textBack = Color.FromArgb(0, 0, 64);
                    textFore = Color.White;
                    btnStyle = FlatStyle.Flat;
                    break;
                case 2: // Brown
                    back = Color.SaddleBrown;
                    fore = Color.White;
                    label = Color.Aqua;
                    textBack = Color.FromArgb(0, 0, 64);
                    textFore = Color.White;
                    btnStyle = FlatStyle.Flat;
                    break;
                case 3: // Blue
                    back = Color.MidnightBlue;
                    fore = Color.White;
                    label = Color.Aqua;
                    textBack = Color.FromArgb(0, 0, 64);
                    textFore = Color.White;
                    btnStyle = FlatStyle.Flat;
                    break;
                case 4: // Green
                    back = Color.DarkSlateGray;
                    fore = Color.White;
                    label = Color.Aqua;
                    textBack = Color.FromArgb(0, 0, 64);
                    textFore = Color.White;
                    btnStyle = FlatStyle.Flat;
                    break;
                default:
                    back = SystemColors.Control;
                    fore = SystemColors.ControlText;
                    label = Color.OrangeRed;
                    textBack = SystemColors.Window;
                    textFore = SystemColors.WindowText;
                    btnStyle = FlatStyle.Popup;
                    break;
            }

            // 全体
            this.BackColor = back;
            MenuStrip1.BackColor = back;
            EditEToolStripMenuItem.BackColor = back;
            EditEToolStripMenuItem.ForeColor = fore;
            Label_Search.ForeColor = fore;
            TextBox1.BackColor = textBack;
            TextBox1.ForeColor = textFore;
            TextBox1.BorderStyle = BorderStyle.FixedSingle;
            ListBox1.BackColor = textBack;
            ListBox1.ForeColor = textFore;
            ListBox1.BorderStyle = BorderStyle.FixedSingle;
            Button_Add.ForeColor = fore;
            Button_Add.FlatStyle = btnStyle;
            Label_Status.ForeColor = fore;

        }

        /// <summary>
        /// Gives focus back to the owner when this window closes: its playlist if it can take focus
        /// and has rows, otherwise TextBox_Fo.
        /// </summary>
        private void Form2_FormClosing(object sender, FormClosingEventArgs e)
        {
            if(this.Owner is Form1 fm)
            {
                var playList = fm.ListBox_PlayList;
                if(playList != null && playList.CanFocus && playList.Items.Count > 0)
                    playList.Focus();
                else
                    fm.TextBox_Fo?.Focus();
            }
        }

        // Add追加ボタン ########################################################################################     
        private void Button_Add_Click(object sender, EventArgs e)
        {
            // Checks each selected name and appends those that pass to the owner's playlist by
            // file name. A failed file goes to invalidPaths: .mp4 and .mov with a message, other
            // unsupported extensions silently, files under 5000 bytes, and files IsValidDuration
            // rejects. Passed rows leave this list, failed ones return at its top, and the owner's
            // selection and play fields are then rebuilt.
            if(ListBox1.SelectedItems.Count == 0)
            {
                MessageBox.Show("移動できる曲がありません");
                return;
            }

            if(this.Owner is Form1 fm)
            {
                // The count before adding gives the playlist indices of the new rows. Example: 3
                // rows plus 2 added songs puts them at 3 and 4.
                int oldCount = fm.ListBox_PlayList.Items.Count;

                try
                {
                    var selectedFilenames = ListBox1.SelectedItems.Cast<string>().ToList();
                    var validPaths = new List<string>();
                    var invalidPaths = new List<string>();

                    foreach(string name in selectedFilenames)
                    {
                        string ext = Path.GetExtension(name).ToLowerInvariant();
                        string filename = Path.GetFileName(name);
                        // Every file is resolved in appBasePath\music by its bare name.
                        string fullPath = Path.Combine(fm.appBasePath, "music", filename);

                        // FileInfo.Length throws for a file that no longer exists; that exception
                        // leaves the loop for the outer catch, so none of the selected songs are
                        // added.
                        var info = new FileInfo(fullPath);

                        // 拡張子または動画ファイルチェック
                        if(ext == ".mp4" || ext == ".mov")
                        {
                            MessageBox.Show($"{filename} は再生できません");
                            invalidPaths.Add(fullPath);
                            continue;
                        }

                        // Unsupported extensions are dropped without a message, unlike .mp4 and
                        // .mov above.
                        if(!NAudioFileValidator.IsSupportedExtension(ext))
                        {
                            invalidPaths.Add(fullPath);
                            continue;
                        }


                        // 最小サイズチェック
                        if(info.Length < 5000)
                        {
                            MessageBox.Show($"{filename} は壊れている可能性があります");
                            invalidPaths.Add(fullPath);
                            continue;
                        }

                        // 時間チェック（0.1秒以下ならスキップ）
                        try
                        {
                            // IsValidDuration returns false both for audio of 100 ms or less and
                            // for a file it cannot open, so either case shows the duration
                            // message.
                            if(!NAudioFileValidator.IsValidDuration(fullPath))
                            {
                                MessageBox.Show($"{filename} は曲の時間が0.1秒以下です");
                                invalidPaths.Add(fullPath);
                                continue;
                            }
                        }
                        catch
                        {
                            MessageBox.Show($"{filename} は壊れている可能性があります");
                            invalidPaths.Add(fullPath);
                            continue;
                        }

                        // 通過したら PlayList に登録
                        validPaths.Add(fullPath);
                    }

                    // Rows are appended in the order they were selected, which is list order, so
                    // the new indices run from oldCount upward.
                    foreach(var path in validPaths)
                    {
                        fm.ListBox_PlayList.Items.Add(Path.GetFileName(path));
                    }

                    // Nothing passed, so this list is left as it was and only the owner's display
                    // is refreshed.
                    if(validPaths.Count == 0)
                    {
                        fm.ListBox_PlayList.Refresh();
                        ListCount();
                        fm.ListBox_PlayList.Focus();
                        return;
                    }

                    // SelectedIndex is the lowest selected row; after removal that position holds
                    // a following row, and reselecting it keeps the cursor near where the user
                    // was.
                    int oldAnchor = ListBox1.SelectedIndex;

                    // 成功したものだけ削除
                    RemoveSelectedItems();

                    // 無効なものはリストに戻す
                    RestoreInvalidItems(invalidPaths.Select(Path.GetFileName).ToList());

                    // 有効なアイテムを再選択
                    if(oldAnchor >= 0 && oldAnchor < ListBox1.Items.Count)
                    {
                        ListBox1.SetSelected(oldAnchor, true);
                    }
                    else if(ListBox1.Items.Count > 0)
                    {
                        // 範囲外になった場合は最下部を選択
                        ListBox1.SetSelected(ListBox1.Items.Count - 1, true);
                    }

                    // Anchor と Current をリセット
                    ResetForm2AnchorAfterMove();

                    // The owner's selection list is rebuilt from scratch for each case below.
                    fm.selectedIndices.Clear(); // ← 必ず空にするのが安全

                    // While playing, the playing row is listed first and the new rows after it.
                    // Example: PlayIndex 1 and oldCount 3 with two songs added gives [1, 3, 4].
                    if(fm.isPlaying)
                    {
                        // 再生中なら元の位置を維持
                        fm.selectedIndices.Add(fm.PlayIndex);
                        for(int i = 0; i < validPaths.Count; i++)
                            fm.selectedIndices.Add(oldCount + i);
                    }
                    else if(!fm.isPlaying)
                    {
                        // 停止中 → 追加した曲をすべて選択状態にする
                        for(int i = 0; i < validPaths.Count; i++)
                            fm.selectedIndices.Add(oldCount + i);

                        // 再生準備も最初の曲をセット
                        fm.PlayIndex = fm.selectedIndices[0];
                        // When stopped, selectedIndices[0] is oldCount, the first added row, so
                        // play and next both point at it.
                        fm.NextIndex = fm.selectedIndices[0];
                    }

                    // The owner's visible selection is cleared and then set again from
                    // selectedIndices, or from row 0, in the branches below.
                    fm.ListBox_PlayList.ClearSelected();

                    if(!fm.isPlaying)
                    {
                        // A playlist that was empty gets only row 0 selected, however many songs
                        // were added. Example: adding 3 songs to an empty list selects row 0 and
                        // sets anchor, current and NextIndex to 0.
                        if(oldCount == 0)
                        {
                            // プレイリスト空だった → 一曲目を選択
                            if(fm.ListBox_PlayList.Items.Count > 0)
                                fm.ListBox_PlayList.SetSelected(0, true);

                            fm.selectedIndices.Clear();
                            fm.selectedIndices.Add(0);
                            fm.selectionAnchor = 0;
                            fm.selectionCurrent = 0;
                            fm.NextIndex = 0;
                        }
                        else
                        {
                            // Marks every new row; the range runs from the first added row to the
                            // last. Example: oldCount 3 and two songs added gives anchor 3,
                            // current 4, NextIndex and PlayIndex 3.
                            foreach(int idx in fm.selectedIndices)
                            {
                                if(idx >= 0 && idx < fm.ListBox_PlayList.Items.Count)
                                    fm.ListBox_PlayList.SetSelected(idx, true);
                            }

                            int start = fm.selectedIndices.First();
                            int end = fm.selectedIndices.Last();
                            fm.selectionAnchor = start;
                            fm.selectionCurrent = end;
                            fm.NextIndex = start; // 再生開始地点
                            fm.PlayIndex = start;
                            fm.isShiftDown = false;

                        }
                        // Loaded once its row is selected, so the waveform is that row's.
                        fm.LoadTrackAtNextIndex();
                        // Called after LoadTrackAtNextIndex so the newly loaded track stays
                        // stopped.
                        fm.Stop(false);
                    }
                    else
                    {
                        // 再生中 → もとの曲を維持したまま、追加された曲を選択
                        foreach(int idx in fm.selectedIndices)
                        {
                            // The playing row and the new rows are all marked, but the anchor is
                            // the first new row, not the playing one.
                            if(idx >= 0 && idx < fm.ListBox_PlayList.Items.Count)
                                fm.ListBox_PlayList.SetSelected(idx, true);
                        }

                        int anchor = oldCount;
                        int current = fm.selectedIndices.Last();
                        fm.selectionAnchor = anchor;
                        fm.selectionCurrent = current;
                        fm.NextIndex = anchor;

                        // The first added song is shown as next; with oldCount 3 that is playlist
                        // row 3.
                        fm.Label_NextMusic.Text = fm.ListBox_PlayList.Items[anchor].ToString();
                        fm.isShiftDown = false;
                        fm.isFirstUpAfterAdd = true;
                        fm.BottomCurrent = current;
                    }

                    // Raised after any successful add, whether playing or not.
                    fm.isChangeList = true;

                    fm.ListBox_PlayList.Refresh();
                    fm.UpdateVolumeMeter(0);
                    fm.Hakei_Hyoji(); // 描画
                    ListCount(); //件数表示更新
                    fm.ListBox_PlayList.Focus();
                }
                catch(Exception ex)
                {
                    MessageBox.Show("エラー: " + ex.Message);
                    Error("error", "Add", ex.Message);
                }
            }
        }

        /// <summary>
        /// Collapses the selection to SelectedIndex, the lowest selected row, and sets the keyboard
        /// pair selectionAnchor and selectionCurrent to it; with no selection both become -1 and
        /// the mirror is emptied. anchorIndex, the mouse anchor, is left as it was.
        /// </summary>
        public void ResetForm2AnchorAfterMove()
        {

            int currentIndex = ListBox1.SelectedIndex;
            ListBox1.ClearSelected(); // 選択状態はリセット

            if(currentIndex >= 0)
            {
                ListBox1.SetSelected(currentIndex, true); // フォーカスされた位置を選択状態に
                selectedIndices.Clear();
                selectedIndices.Add(currentIndex);
                selectionAnchor = currentIndex;
                selectionCurrent = currentIndex;
            }
            else
            {
                selectedIndices.Clear();
                selectionAnchor = -1;
                selectionCurrent = -1;
            }
        }

        /// <summary>
        /// Sets the mouse anchor anchorIndex and selectionCurrent to SelectedIndex and rebuilds the
        /// mirror from it; selectionAnchor is left as it was.
        /// </summary>
        public void ResetSelectionAfterDrop()
        {
            int currentIndex = ListBox1.SelectedIndex;
            anchorIndex = currentIndex;       // Anchorをリセット
            selectionCurrent = currentIndex;  // Currentをリセット

            selectedIndices.Clear();
            if(currentIndex >= 0)
                selectedIndices.Add(currentIndex);
        }

        /// <summary>
        /// Each name goes in at index 0, so the names end up above all other rows in reverse order.
        /// Example: ["a", "b"] leaves the list starting "b", "a".
        /// </summary>
        private void RestoreInvalidItems(List<string> items)
        {
            foreach(var item in items)
            {
                ListBox1.Items.Insert(0, item);
            }
        }

        /// <summary>
        /// Removes from the highest index down so each removal leaves the lower indices still to
        /// remove in place. Example: rows 1 and 3 in ascending order would remove 1 and then hit
        /// the former row 4 at index 3.
        /// </summary>
        private void RemoveSelectedItems()
        {
            foreach(var index in ListBox1.SelectedIndices.Cast<int>().OrderByDescending(i => i))
            {
                ListBox1.Items.RemoveAt(index);
            }
        }

        /// <summary>
        /// Writes the playlist count and the one-based NextIndex number to the owner's labels.
        /// Example: NextIndex 4 shows "5". While playing, the number goes to Label_Sel only when
        /// play and next are the same row; otherwise it goes to Label_SelNxt and Label_Sel keeps
        /// its text.
        /// </summary>
        private void ListCount()
        {
            if(this.Owner is Form1 fm)
            {
                fm.Label_Cnt.Text = fm.ListBox_PlayList.Items.Count.ToString(); // 件数
                int nextNumber = fm.NextIndex + 1;

                if(fm.isPlaying)
                {
                    if(fm.PlayIndex == fm.NextIndex)
                    {
                        fm.Label_Sel.Text = nextNumber.ToString(); // 選択
                        fm.Label_SelNxt.Text = "";
                    }
                    else
                    {
                        fm.Label_SelNxt.Text = nextNumber.ToString(); // Next
                    }
                }
                else
                {
                    fm.Label_Sel.Text = nextNumber.ToString(); // 選択
                    fm.Label_SelNxt.Text = "";
                }
            }
        }

        /// <summary>
        /// Appends one UTF-8 line "[time] [name] [mode] [err] -&gt;" to log\error.txt under the
        /// owner's base path, creating the folder when needed. Without a Form1 owner nothing is
        /// written; a failure to write is shown in a message box instead.
        /// </summary>
        public void Error(string name, string mode, string err)
        {
            try
            {
                var fm = this.Owner as Form1;
                if(fm == null) return;

                string folder = Path.Combine(fm.appBasePath, "log");
                Directory.CreateDirectory(folder);

                string filePath = Path.Combine(folder, "error.txt");
                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                using(var writer = new StreamWriter(filePath, append: true, System.Text.Encoding.UTF8))
                {
                    writer.WriteLine($"[{time}] [{name}] [{mode}] [{err}] ->");
                }
            }
            catch(Exception logEx)
            {
                MessageBox.Show("ログ保存に失敗しました: " + logEx.Message, "Error Logging", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        // ListBox1 上限下限調節 ###################################################################
        private void ListBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // Runs the F6/F8 forwarding first; afterwards the handler goes on, and those keys fall
            // through the switch to the label update.
            OnKeyDown(e);
            if(!(this.Owner is Form1 fm) || ListBox1.Items.Count == 0)
                return;

            if(e.KeyCode == Keys.ShiftKey)
                shiftMode = true;

            // Every key is marked handled so the list's own navigation never moves the selection;
            // all movement is done by hand below. On an empty list the method returns before this
            // point, so the built-in handling stays.
            e.Handled = true;

            if(ListBox1.Items.Count == 0)
                return;

            // Read from ModifierKeys, the modifier state at this moment, rather than from the
            // event.
            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;


            switch(e.KeyCode)
            {
                // Ctrl+Up grows or shrinks the keyboard range; a plain Up drops the range, moves
                // one row with wrap-around and sends focus back to the search box so typing goes
                // on there.
                case Keys.Up:
                    if(ctrl)
                    {
                        AddSelectionUp();
                        SyncSelectedIndices(); // ← ★必ず呼ぶ
                    }
                    else
                    {
                        ResetRangeState();
                        ButtonUP();
                        TextBox1.Focus();
                    }
                    break;

                case Keys.Down:
                    if(ctrl)
                    {
                        AddSelectionDown();
                        SyncSelectedIndices(); // ← ★必ず呼ぶ
                    }
                    else
                    {
                        ResetRangeState();
                        ButtonDown();
                        TextBox1.Focus();
                    }
                    break;

                case Keys.PageUp:
                case Keys.PageDown:

                    // Rows that fit in the list's height, at least 1. Example: a 292-pixel list
                    // with 18-pixel rows gives 16; PageUp from row 5 goes to max(0, 5-16) = 0.
                    int pageSize = Math.Max(1, ListBox1.Height / ListBox1.ItemHeight);
                    if(ctrl)
                    {
                        // 疑似範囲選択モード
                        if(e.KeyCode == Keys.PageUp)
                            AddSelectionPageUp();
                        else
                            AddSelectionPageDown();
                    }
                    else
                    {
                        // 通常モード：擬似選択も state もリセット
                        ResetRangeState();
                        int current = ListBox1.SelectedIndex;
                        int newIndex = e.KeyCode == Keys.PageUp
                            ? Math.Max(0, current - pageSize)                      // 上端で止まる
                            : Math.Min(ListBox1.Items.Count - 1, current + pageSize); // 下端で止まる

                        ListBox1.ClearSelected();
                        ListBox1.SetSelected(newIndex, true);
                        // Scrolls so the new row is at the top of the view.
                        ListBox1.TopIndex = newIndex;

                        // 擬似選択リセット
                        anchorIndex = newIndex;
                        selectionCurrent = newIndex;
                        selectionDirection = SelectionDirection.None;

                        TextBox1.Focus(); // フォーカスも戻す
                    }


                    SyncSelectedIndices();
                    Label_All.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";

                    break;

                // Ctrl+A selects every row; afterwards SelectedIndex, the lowest selected row, is
                // 0, so the mouse anchor and selectionCurrent become 0.
                case Keys.A:
                    if(ctrl && !ctrlAHandled)
                    {
                        ctrlAHandled = true;
                        ListBox1.ClearSelected();
                        for(int i = 0; i < ListBox1.Items.Count; i++)
                        {
                            ListBox1.SetSelected(i, true);
                        }
                        SyncSelectedIndices();

                        // 擬似範囲選択もリセット
                        anchorIndex = ListBox1.SelectedIndex;
                        selectionCurrent = anchorIndex;
                        selectionDirection = SelectionDirection.None;
                    }

                    break;
            }
            // Refreshed after every key, including ones no case handles.
            Label_All.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
        }

        /// <summary>
        /// Rebuilds the mirror from ListBox1's SelectedIndices, which lists rows in ascending
        /// order.
        /// </summary>
        private void SyncSelectedIndices()
        {
            selectedIndices.Clear();
            foreach(int idx in ListBox1.SelectedIndices)
            {
                selectedIndices.Add(idx);
            }
        }
        /// <summary>
        /// Moves the keyboard range's moving end up one row and repaints the whole range from the
        /// anchor. Example: anchor 5 and current 5 select 4-5, then 3-5; had Down first moved
        /// current to 7, Up would shrink the range to 5-6. Lists with one row or none are left
        /// alone.
        /// </summary>
        private void AddSelectionUp()
        {
            if(ListBox1.Items.Count <= 1)
                return;

            if(selectionAnchor == -1)
                selectionAnchor = ListBox1.SelectedIndex;

            if(selectionCurrent == -1)
                selectionCurrent = ListBox1.SelectedIndex;

            // At the top row the range stops growing and nothing is repainted.
            if(selectionCurrent <= 0)
                return; // リストの先頭

            selectionCurrent--;

            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            ListBox1.ClearSelected();
            for(int i = start; i <= end; i++)
            {
                ListBox1.SetSelected(i, true);
            }

            ListBox1.SelectedIndex = selectionCurrent;
        }

        /// <summary>
        /// With several rows selected, a plain Up only collapses to the lowest selected row without
        /// moving. Otherwise it moves up one, wrapping from row 0 to the last; with 5 rows, 0
        /// becomes 4. Both anchors and selectionCurrent follow the new row.
        /// </summary>
        private void ButtonUP()
        {
            if(ListBox1.SelectedIndices.Count > 1)
            {
                // 通常選択時の複数選択状態を先端のアイテムにリセット
                int firstIndex = ListBox1.SelectedIndices[0];

                ListBox1.ClearSelected();
                ListBox1.SetSelected(firstIndex, true);
                ListBox1.SelectedIndex = firstIndex;

                // anchor や selectionCurrent もリセット
                anchorIndex = firstIndex;
                selectionAnchor = firstIndex;
                selectionCurrent = firstIndex;
                selectionDirection = SelectionDirection.None;

                return; // 以降の上昇選択処理はスキップ
            }
            ResetRangeState();
            int current = ListBox1.SelectedIndex;
            int count = ListBox1.Items.Count;

            if(count <= 1)
                return;

            int newIndex = (current == 0) ? count - 1 : current - 1;

            ListBox1.ClearSelected();
            ListBox1.SetSelected(newIndex, true);
            ListBox1.SelectedIndex = newIndex;

            anchorIndex = newIndex;
            selectionAnchor = newIndex;
            selectionCurrent = newIndex;
            selectionDirection = SelectionDirection.None;
        }

        /// <summary>
        /// Mirror of AddSelectionUp: the moving end steps down one and stops at the last row, and
        /// the range from the anchor is repainted.
        /// </summary>
        private void AddSelectionDown()
        {
            int count = ListBox1.Items.Count;
            if(count <= 1)
                return;

            // 最初の位置で基準を記録
            if(selectionAnchor == -1)
                selectionAnchor = ListBox1.SelectedIndex;

            if(selectionCurrent == -1)
                selectionCurrent = ListBox1.SelectedIndex;

            // リスト下端に到達したら何もしない
            if(selectionCurrent >= count - 1)
                return;

            // 1段下に進める
            selectionCurrent++;

            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            ListBox1.ClearSelected();
            for(int i = start; i <= end; i++)
            {
                ListBox1.SetSelected(i, true);
            }

            // Currentの行にフォーカス移動
            ListBox1.SelectedIndex = selectionCurrent;
        }

        /// <summary>
        /// With several rows selected, a plain Down collapses to the highest selected row.
        /// Otherwise it moves down one, wrapping from the last row to 0; with no selection it
        /// counts from row 0, so the first Down selects row 1.
        /// </summary>
        private void ButtonDown()
        {
            if(ListBox1.SelectedIndices.Count > 1)
            {
                // 通常選択時の複数選択状態を末端のアイテムにリセット
                int lastIndex = ListBox1.SelectedIndices[ListBox1.SelectedIndices.Count - 1];

                ListBox1.ClearSelected();
                ListBox1.SetSelected(lastIndex, true);
                ListBox1.SelectedIndex = lastIndex;

                // anchor や selectionCurrent もリセット
                anchorIndex = lastIndex;
                selectionAnchor = lastIndex;
                selectionCurrent = lastIndex;
                selectionDirection = SelectionDirection.None;

                return; // 以降の下降選択処理はスキップ
            }

            ResetRangeState();
            int count = ListBox1.Items.Count;
            if(count <= 1)
                return;

            int current = ListBox1.SelectedIndex;
            if(current < 0)
                current = 0;

            int newIndex = (current == count - 1) ? 0 : current + 1;

            ListBox1.ClearSelected();
            ListBox1.SetSelected(newIndex, true);
            ListBox1.SelectedIndex = newIndex;

            anchorIndex = newIndex;
            selectionAnchor = newIndex;
            selectionCurrent = newIndex;
            selectionDirection = SelectionDirection.None;
        }

        /// <summary>
        /// Setting both to -1 makes the next Ctrl+arrow or Ctrl+Page seed the range again from
        /// SelectedIndex.
        /// </summary>
        private void ResetRangeState()
        {
            selectionAnchor = -1;
            selectionCurrent = -1;
        }

        /// <summary>
        /// Stops the list's type-to-jump, where a letter key moves to the next row starting with
        /// it.
        /// </summary>
        private void ListBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 文字キーによる処理をすべてキャンセル
            e.Handled = true;
        }

        /// <summary>
        /// On key release: Tab goes to HandleSharedKeyUp; with rows present, PageUp/PageDown
        /// refresh the counter and focus the list, releasing A re-arms Ctrl+A, and releasing Shift
        /// clears shiftMode.
        /// </summary>
        private void ListBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if(this.Owner is Form1 fm)
            {
                HandleSharedKeyUp(e, fm, TextBox1);

                if(ListBox1.Items.Count > 0)
                {
                    // PageUp / PageDown 対応
                    if(e.KeyData == Keys.PageUp || e.KeyData == Keys.PageDown)
                    {
                        e.Handled = false;
                        Label_All.Text = (ListBox1.SelectedIndex + 1).ToString() + " / " + ListBox1.Items.Count.ToString();
                        ListBox1.Focus();
                    }

                    if(e.KeyCode == Keys.A)
                    {
                        ctrlAHandled = false;
                    }

                    if(e.KeyCode == Keys.ShiftKey)
                        shiftMode = false;
                }
            }
        }

        /// <summary>
        /// Only a bare Tab counts, since KeyData must equal Tab with no modifiers. It sets the
        /// owner's ChangeForm to 1 and focuses the playlist when it has rows, else TextBox_Fo.
        /// </summary>
        private void HandleSharedKeyUp(KeyEventArgs e, Form1 fm, Control targetFocus)
        {
            if(e.KeyData == Keys.Tab)
            {
                fm.ChangeForm = 1;

                if(fm.ListBox_PlayList.Items.Count > 0)
                {
                    fm.ListBox_PlayList.Focus();
                }
                else
                {
                    fm.TextBox_Fo.Focus();
                }
            }
        }


        // ListBox1 ドラッグドロップ #############################################################
        private async void ListBox1_DragDrop(object sender, DragEventArgs e)
        {
            // Handles two kinds of drop. A drag from this list carries the Mob.Ddn marker 2 with
            // newline-joined names and is handled by name. A file drop from elsewhere is renamed
            // and copied on a worker task, and its list and message-box work is queued and run
            // back on the UI thread after the await.
            if(this.Owner is not Form1 fm)
                return;
            if(e.Data == null)
                return;

            string musicFolder = Path.Combine(fm.appBasePath, "music");

            // ListBox間ドラッグ（Mob.Ddn == 2）の場合
            if(e.Data.GetDataPresent("Mob.Ddn") && e.Data.GetData("Mob.Ddn") is int ddn && ddn == 2)
            {
                // ドラッグされたファイル名の一覧
                if(e.Data.GetData(DataFormats.Text) is string droppedText && !string.IsNullOrEmpty(droppedText))
                {
                    var lines = droppedText.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    // Paired with the text lines by position; MouseMove builds both from
                    // selectedIndices in the same order.
                    var sourcePaths = e.Data.GetData("Mob.SourcePaths") as string[];

                    for(int i = 0; i < lines.Length; i++)
                    {
                        var fileName = lines[i];
                        var destPath = Path.Combine(musicFolder, fileName);

                        // A name already in the music folder is only selected. A drag from this
                        // list dropped back onto it therefore just reselects the dragged rows.
                        if(File.Exists(destPath))
                        {
                            // すでに存在するファイル名 → 選択だけ
                            int idx = ListBox1.Items.IndexOf(fileName);
                            if(idx >= 0) ListBox1.SetSelected(idx, true);
                            continue;
                        }

                        // musicフォルダに存在しないファイル名 → 物理ファイルが sourcePaths にあるなら復元（コピー）
                        if(sourcePaths != null && i < sourcePaths.Length && File.Exists(sourcePaths[i]))
                        {
                            try
                            {
                                File.Copy(sourcePaths[i], destPath, overwrite: true);
                                ListBox1.Items.Add(fileName);
                                ListBox1.SetSelected(ListBox1.Items.Count - 1, true);
                            }
                            catch(Exception ex)
                            {
                                MessageBox.Show("コピーに失敗しました: " + ex.Message);
                            }
                        }
                        else
                        {
                            // 物理ファイルがなくてもファイル名だけ表示・選択
                            ListBox1.Items.Add(fileName);
                            ListBox1.SetSelected(ListBox1.Items.Count - 1, true);
                        }
                    }

                    // Both branches set the owner's dropSource back to 0 once the drop is handled.
                    fm.dropSource = 0;

                    // The mouse anchor and mirror restart from the lowest selected row, keeping
                    // only that row in selectedIndices.
                    if(ListBox1.SelectedIndex >= 0)
                    {
                        anchorIndex = ListBox1.SelectedIndex;
                        selectionCurrent = anchorIndex;
                        selectedIndices.Clear();
                        selectedIndices.Add(anchorIndex);
                        selectionDirection = SelectionDirection.None;
                    }
                }

                return;
            }

            if(!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            if(e.Data.GetData(DataFormats.FileDrop) is not string[] files)
                return;

            // Cleared first so that, after the queued actions run, only rows touched by this drop
            // are selected.
            ListBox1.ClearSelected();

            var fileInfos = files.Select(f => new { OriginalPath = f, FileName = Path.GetFileName(f) }).ToList();
            // Filled on the worker thread and only read after the await, which resumes on the UI
            // thread, so list and message-box calls run where the controls live.
            var uiActions = new List<Action>();

            await Task.Run(() =>
            {
                foreach(var file in fileInfos)
                {
                    string fileName = file.FileName;
                    string sourcePath;

                    // 正規化処理
                    if(!fileName.IsNormalized())
                    {
                        string normalized = fileName.Normalize();
                        // The rename happens in the dropped file's own folder, so the user's
                        // original file gets the composed name.
                        string newPath = Path.Combine(Path.GetDirectoryName(file.OriginalPath) ?? "", normalized);
                        try
                        {
                            File.Move(file.OriginalPath, newPath);
                        }
                        catch(Exception ex)
                        {
                            // The message text goes into a local, so the queued action holds only
                            // the string.
                            string errorMessage = ex.Message;
                            uiActions.Add(() => MessageBox.Show("ファイル名の正規化に失敗しました: " + errorMessage));
                            continue;
                        }

                        fileName = normalized;
                        sourcePath = newPath;
                    }
                    else
                    {
                        sourcePath = file.OriginalPath;
                    }


                    string? ext = Path.GetExtension(fileName)?.Trim();
                    // Dropped files whose extension the validator rejects are skipped without a
                    // message.
                    if(!string.IsNullOrWhiteSpace(ext) && NAudioFileValidator.IsSupportedExtension(ext))
                    {
                        string filePath = Path.Combine(musicFolder, fileName);
                        // A name that already exists queues an overwrite prompt instead of
                        // copying.
                        if(File.Exists(filePath))
                        {
                            uiActions.Add(() =>
                            {
                                var result = MessageBox.Show(fileName + " はファイルが存在します\n上書きしますか？", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                // Looks the name up in the rows currently shown, which may be
                                // filtered by the search; a hidden name gives -1 and is not
                                // selected.
                                var index = Array.IndexOf(ListBox1.Items.Cast<string>().ToArray(), fileName);
                                if(index >= 0)
                                    ListBox1.SetSelected(index, true);

                                if(result == DialogResult.Yes)
                                {
                                    // On Yes the copy runs on another task that is not awaited, so
                                    // it can finish after this handler returns; the row already
                                    // exists, so the list is not changed.
                                    Task.Run(() =>
                                    {
                                        try
                                        {
                                            File.Copy(sourcePath, filePath, true);
                                        }
                                        catch(Exception ex)
                                        {
                                            // The failure comes back to the UI thread through
                                            // BeginInvoke, since this code runs on the pool.
                                            this.BeginInvoke(new Action(() => MessageBox.Show("コピーに失敗しました: " + ex.Message)));
                                        }
                                    });
                                }
                            });

                        }
                        else
                        {
                            try
                            {
                                // A new name is copied on the worker; only the row, the search
                                // snapshot and the selection are deferred to the UI thread.
                                File.Copy(sourcePath, filePath, true);
                                uiActions.Add(() =>
                                {
                                    ListBox1.Items.Add(fileName);
                                    allTrackNames = allTrackNames.Append(fileName).ToArray();
                                    ListBox1.SetSelected(ListBox1.Items.Count - 1, true);
                                });
                            }
                            catch(Exception ex)
                            {
                                string errorMessage = ex.Message;
                                uiActions.Add(() => MessageBox.Show("コピーに失敗しました: " + errorMessage));
                            }
                        }
                    }
                }
            });

            // Prompts and messages run in drop order, one at a time, before the anchor is reset
            // below.
            foreach(var action in uiActions)
                action();

            fm.dropSource = 0;

            // The mouse anchor and mirror restart from the lowest selected row, or all become -1
            // and empty when nothing is selected.
            if(ListBox1.SelectedIndex >= 0)
            {
                int current = ListBox1.SelectedIndex;
                anchorIndex = current;
                selectionCurrent = current;
                selectedIndices.Clear();
                selectedIndices.Add(current);
            }
            else
            {
                anchorIndex = -1;
                selectionCurrent = -1;
                selectedIndices.Clear();
            }
        }

        /// <summary>
        /// Accepts only file drops. A drop carrying the Mob.Ddn marker is allowed only when the
        /// marker is the integer 2, and any other marker value is refused; a plain file drop from
        /// another program is allowed as Move.
        /// </summary>
        private void ListBox1_DragEnter(object sender, DragEventArgs e)
        {
            if(e.Data == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // ファイル（Explorerなど）ドロップ
            if(e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // カスタムマーカーがある場合は Ddn == 2 のときのみ許可
                if(e.Data.GetDataPresent("Mob.Ddn"))
                {
                    var marker = e.Data.GetData("Mob.Ddn");
                    if(marker is int ddn && ddn == 2)
                        e.Effect = DragDropEffects.Move;
                    else
                        e.Effect = DragDropEffects.None;
                }
                else
                {
                    // 通常のエクスプローラードロップは許可（ドロップでファイル追加）
                    e.Effect = DragDropEffects.Move;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
        /// <summary>
        /// Sets the owner's isDraggingOutsideList each time a drag leaves the list.
        /// </summary>
        private void ListBox1_DragLeave(object sender, EventArgs e)
        {
            if(this.Owner is not Form1 fm)
                return;

            fm.isDraggingOutsideList = true;
        }
        private void ListBox1_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // 右ボタンが押されたらドラッグ中止
            if((e.KeyState & 2) == 2)
            {
                e.Action = DragAction.Cancel;
            }
        }
        /// <summary>
        /// The list gets alphanumeric IME input; TextBox1_Enter instead sets the form's ImeMode to
        /// On for typing search text.
        /// </summary>
        private void ListBox1_Enter(object sender, EventArgs e)
        {
            ListBox1.ImeMode = ImeMode.Alpha;
        }

        /// <summary>
        /// Prepares a possible drag and applies Shift/Ctrl click rules. A non-left button disarms
        /// any drag. A left press tags the owner's dropSource with 2 for the drag marker, resolves
        /// the row, and then chooses Shift range, Ctrl toggle, keeping an existing multi-selection,
        /// or a single-row click.
        /// </summary>
        private void ListBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if(e.Button != MouseButtons.Left)
            {
                mouseDownPoint = Point.Empty;
                return;
            }
            dragStarted = false;
            wasDraggingToExplorer = false;

            if(this.Owner is not Form1 fm)
                return;

            fm.dropSource = 2;

            int clickedIndex;

            if(lastActionWasShift)
            {
                // Shift操作直後 → Location位置を正確に取得（ドラッグ対応）
                clickedIndex = ListBox1.IndexFromPoint(e.Location);
                lastActionWasShift = false;
            }
            else
            {
                // GetClickedIndex works out the row from the Y coordinate; IndexFromPoint asks the
                // control instead.
                clickedIndex = GetClickedIndex(ListBox1, e);
            }

            if(clickedIndex >= 0)
            {
                mouseDownPoint = new Point(e.X, e.Y);
            }

            // A click below the last row keeps the current selection so it can still be dragged,
            // copying it into the mirror and anchoring on its last row.
            if(clickedIndex < 0)
            {
                // 空白をクリック → 既存選択を維持（ドラッグ用）
                selectedIndices.Clear();
                foreach(int i in ListBox1.SelectedIndices)
                    selectedIndices.Add(i);
                anchorIndex = selectedIndices.Count > 0 ? selectedIndices[selectedIndices.Count - 1] : -1;
                return;
            }

            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;

            // Shift without Ctrl selects from anchorIndex to the clicked row and saves and
            // restores TopIndex so the view does not scroll. Example: anchor 3 and a click on 7
            // select 3-7; a later Shift-click on 1 selects 1-3.
            if(shift && !ctrl)
            {
                if(anchorIndex < 0)
                    anchorIndex = clickedIndex;

                int start = Math.Min(anchorIndex, clickedIndex);
                int end = Math.Max(anchorIndex, clickedIndex);
                int topIndex = ListBox1.TopIndex;

                ListBox1.BeginUpdate();
                ListBox1.SelectedIndices.Clear();
                selectedIndices.Clear();
                for(int i = start; i <= end; i++)
                {
                    ListBox1.SetSelected(i, true);
                    selectedIndices.Add(i);
                }
                ListBox1.EndUpdate();
                ListBox1.TopIndex = topIndex;

                selectionCurrent = clickedIndex;

                lastActionWasShift = true;
                return;
            }
            else if(ctrl)
            {
                // Ctrl flips just the clicked row in both the list and the mirror; the anchor
                // stays put.
                if(selectedIndices.Contains(clickedIndex))
                {
                    ListBox1.SetSelected(clickedIndex, false);
                    selectedIndices.Remove(clickedIndex);
                }
                else
                {
                    ListBox1.SetSelected(clickedIndex, true);
                    selectedIndices.Add(clickedIndex);
                }
                return;
            }
            else if(selectedIndices.Count > 1)
            {
                // ✅ 複数選択されていて、クリックされたのが選択済みなら範囲変更しない
                if(selectedIndices.Contains(clickedIndex))
                {
                    // 選択範囲を維持しつつフォーカスだけ移動
                    int topIndex = ListBox1.TopIndex;
                    ListBox1.BeginUpdate();
                    ListBox1.SelectedIndices.Clear();
                    foreach(int idx in selectedIndices)
                    {
                        ListBox1.SetSelected(idx, true);
                    }
                    ListBox1.EndUpdate();
                    ListBox1.TopIndex = topIndex;

                    selectionCurrent = clickedIndex;
                    return;
                }

                selectedIndices.Clear();
                selectedIndices.Add(clickedIndex);
                anchorIndex = clickedIndex;
                selectionCurrent = clickedIndex;
            }
            else
            {
                anchorIndex = clickedIndex;
                selectedIndices.Clear();
                selectedIndices.Add(clickedIndex);
                selectionCurrent = clickedIndex;
            }
        }

        /// <summary>
        /// Works out the row from the pointer's Y: rows counted down from TopIndex, each ItemHeight
        /// tall. Example: ItemHeight 18, TopIndex 10 and Y=40 give 40/18 = 2, so row 12. A result
        /// past the last row returns -1.
        /// </summary>
        private int GetClickedIndex(ListBox lbx, MouseEventArgs e)
        {
            int itemHeight = lbx.ItemHeight;
            int topIndex = lbx.TopIndex;

            int visibleIndex = e.Y / itemHeight;
            int actualIndex = topIndex + visibleIndex;

            if(actualIndex < 0 || actualIndex >= lbx.Items.Count)
                return -1;

            return actualIndex;
        }

        /// <summary>
        /// Starts a drag once the pointer leaves a small box around the press point, and only while
        /// the pointer is still over a row. It builds a data object with FileDrop paths for other
        /// programs, newline-joined names for the playlist, the Mob.Ddn marker and the source
        /// paths, then blocks in DoDragDrop until the drop ends.
        /// </summary>
        private void ListBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if(this.Owner is not Form1 fm)
                return;

            string musicFolder = Path.Combine(fm.appBasePath, "music");

            if(mouseDownPoint != Point.Empty)
            {
                // The box starts a third of the system drag size up and to the left and spans the
                // full size, so it reaches further right and down. Example: a width of 6 gives 6/3
                // = 2, so the box runs from 2 pixels left to 3 pixels right, since Contains leaves
                // out the right edge.
                Rectangle dragBox = new Rectangle(
                    mouseDownPoint.X - SystemInformation.DragSize.Width / 3,
                    mouseDownPoint.Y - SystemInformation.DragSize.Height / 3,
                    SystemInformation.DragSize.Width,
                    SystemInformation.DragSize.Height);

                if(!dragBox.Contains(e.X, e.Y))
                {
                    // A press point with no row under it returns here without disarming, so each
                    // later move repeats this check.
                    int pressedIndex = ((ListBox)sender).IndexFromPoint(mouseDownPoint);
                    if(pressedIndex < 0)
                        return;
                    Point listPoint = Control.MousePosition;
                    listPoint = ListBox1.PointToClient(listPoint);
                    int pointerIndex = ListBox1.IndexFromPoint(listPoint);
                    if(pointerIndex != -1)
                    {
                        dragStarted = true;
                        dragSuppressSelection = true;

                        // ★ドラッグ用ファイル情報の構築（ここで行うのが確実）
                        draggedFilePaths = selectedIndices
                            .Select(i => ListBox1.Items[i]?.ToString())
                            .Where(name => !string.IsNullOrEmpty(name))
                            .Select(name => Path.Combine(musicFolder, name))
                            .ToArray();
                        // 選択中のファイル名リスト
                        var fileNames = selectedIndices
                            .Select(i => ListBox1.Items[i])
                            .OfType<string>()
                            .Where(s => !string.IsNullOrWhiteSpace(s))
                            .ToArray();

                        // The FileDrop paths and the Text names come from the same selectedIndices
                        // in the same order and skip the same empty names, which is why DragDrop
                        // can pair line i with source path i.
                        if(draggedFilePaths.Length != 0 || fileNames.Length != 0)
                        {
                            wasDraggingToExplorer = true;
                            DataObject dataObject = new DataObject();
                            if(draggedFilePaths.Length > 0)
                                dataObject.SetData(DataFormats.FileDrop, draggedFilePaths);        // Explorer対応
                            if(fileNames.Length > 0)
                                dataObject.SetData(DataFormats.Text, string.Join(Environment.NewLine, fileNames)); // ListBox_PlayList対応
                            dataObject.SetData("Mob.Ddn", fm.dropSource);                                  // Ddn判別
                            if(draggedFilePaths.Length > 0)
                                dataObject.SetData("Mob.SourcePaths", draggedFilePaths);           //# ドラッグ中ファイル（Form2内部移動時に利用）
                            // DoDragDrop blocks until the drop ends. A result of None, which
                            // includes a drag cancelled with the right button in
                            // ListBox1_QueryContinueDrag, discards the drag state and the mirrored
                            // selection.
                            // Started from ListBox1 itself: Mono ends the drag-select of the control
                            // that starts the drag.
                            if(ListBox1.DoDragDrop(dataObject, DragDropEffects.Move) == DragDropEffects.None)
                            {
                                draggedFilePaths = null; // 念のためクリア
                                selectedIndices.Clear();
                                dragStarted = false;
                                wasDraggingToExplorer = false;
                            }
                        }
                    }
                    // Once the pointer has left the box the press is used up, whether a drag ran
                    // or not, so one press starts at most one drag.
                    mouseDownPoint = Point.Empty; // リセット
                }
            }
        }
        /// <summary>
        /// A plain left click that did not start a drag collapses the selection to the clicked row.
        /// Otherwise selectionCurrent is moved to the mirror's single row or its last row, or both
        /// fields are reset when the mirror is empty. Every button release then sets the owner's
        /// dropSource to 10 and disarms dragging.
        /// </summary>
        private void ListBox1_MouseUp(object sender, MouseEventArgs e)
        {
            if(this.Owner is not Form1 fm)
                return;

            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;

            if(e.Button == MouseButtons.Left && !dragStarted && !ctrl && !shift)
            {
                int clickedIndex = GetClickedIndex(ListBox1, e);
                if(clickedIndex >= 0)
                {
                    ListBox1.SelectedIndices.Clear();
                    ListBox1.SetSelected(clickedIndex, true);

                    selectedIndices.Clear();
                    selectedIndices.Add(clickedIndex);
                    anchorIndex = clickedIndex;
                    selectionCurrent = clickedIndex;
                }
            }
            else if(selectedIndices.Count == 1)
            {
                anchorIndex = selectedIndices[0];
                selectionCurrent = selectedIndices[0];
            }
            else if(selectedIndices.Count > 1)
            {
                // 複数選択時は先頭選択を維持（anchorは保持）
                selectionCurrent = selectedIndices[selectedIndices.Count - 1]; // 最終位置は選択中の最後
            }
            else
            {
                anchorIndex = -1;
                selectionCurrent = -1;
            }

            Label_All.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";

            fm.dropSource = 10;
            dragStarted = false;
            dragSuppressSelection = false;
            mouseDownPoint = Point.Empty;
        }
        private void ListBox1_MouseLeave(object sender, EventArgs e)
        {
            if(this.Owner is not Form1 fm)
                return;

            if(this.Visible)
            {
                if(fm.dropSource == 10)
                {
                    fm.dropSource = 10;
                }
            }
        }

        // TextBox検索 ################################################################################
        private void TextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // Forwards F6/F8, then lets the owner's HandleDelegatedKey claim the full key with
            // modifiers; a claimed key stops here. With an owner that is not a Form1, the search
            // box keeps its default handling.
            OnKeyDown(e);
            if(this.Owner is Form1 fm)
            {
                // まず共通のショートカット処理（F6 / F8）を呼ぶ
                bool handled = fm.HandleDelegatedKey(e.KeyData);

                // 共通処理が処理したら e.Handled にしてここで終了
                if(handled)
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                // Owner が想定外だったら、ここでは処理スキップ
                return;
            }
            // The key is marked handled so the TextBox does not move the caret itself. Left and
            // Right are therefore applied by hand below, Delete, Home and End are released there,
            // and Back is released again at the end.
            e.Handled = true; // キーイベントは処理済みとしてマーク

            switch(e.KeyCode)
            {
                case Keys.Left:
                    // Since the key is marked handled, Left and Right would not move the caret, so
                    // it is moved one character here within 0 and the text length.
                    if(TextBox1.SelectionStart > 0)
                        TextBox1.SelectionStart--;
                    break;
                case Keys.Right:
                    if(TextBox1.SelectionStart < TextBox1.Text.Length)
                        TextBox1.SelectionStart++;
                    break;
                case Keys.Delete:
                case Keys.Home:
                case Keys.End:
                    e.Handled = false;
                    break;
            }

            // With no rows only the caret handling above applies.
            if(ListBox1.Items.Count == 0)
            {
                return;
            }

            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;
            bool isMultiSelected = ListBox1.SelectedIndices.Count > 1;

            // Shift keys go back to default handling and focus moves to the list, whose KeyDown
            // and KeyUp handlers then see the following keys.
            if(shift)
            {
                e.Handled = false;
                ListBox1.Focus();                                      // Shift操作は ListBox1 に任せる
                return;
            }

            // Up and Down here steer the list from the search box. With Ctrl, focus moves to the
            // list and the keyboard range grows or shrinks. Without Ctrl, a multi-row selection
            // steps from SelectedIndex, its lowest row: with rows 3-5 selected, Up selects 2 and
            // Down selects 4. A single row uses ButtonUP or ButtonDown. Focus then returns to the
            // search box.
            switch(e.KeyCode)
            {
                case Keys.Up:
                    if(ctrl)
                    {
                        ListBox1.Focus();
                        AddSelectionUp();
                        SyncSelectedIndices();
                    }
                    else if(!ctrl)
                    {
                        if(isMultiSelected)
                        {
                            // 複数選択時は、単独の上にフォーカスのみ移動
                            int current = ListBox1.SelectedIndex;
                            int count = ListBox1.Items.Count;
                            int newIndex = (current == 0) ? count - 1 : current - 1;
                            ListBox1.ClearSelected();
                            ListBox1.SetSelected(newIndex, true);
                            ListBox1.SelectedIndex = newIndex;
                        }
                        else
                        {
                            ButtonUP();
                        }

                        TextBox1.Focus();
                    }

                    Label_All.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
                    break;

                case Keys.Down:
                    if(ctrl)
                    {
                        ListBox1.Focus();
                        AddSelectionDown();
                        SyncSelectedIndices();
                    }
                    else if(!ctrl)
                    {
                        if(isMultiSelected)
                        {
                            // 複数選択時は、単独の下にフォーカスのみ移動
                            int current = ListBox1.SelectedIndex;
                            int count = ListBox1.Items.Count;
                            int newIndex = (current == count - 1) ? 0 : current + 1;
                            ListBox1.ClearSelected();
                            ListBox1.SetSelected(newIndex, true);
                            ListBox1.SelectedIndex = newIndex;
                        }
                        else
                        {
                            ButtonDown();
                        }
                        TextBox1.Focus();
                    }
                    Label_All.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
                    break;

                case Keys.PageUp:
                case Keys.PageDown:

                    ListBox1.Focus();
                    if(ctrl)
                    {
                        // 疑似範囲選択モード
                        if(e.KeyCode == Keys.PageUp)
                            AddSelectionPageUp();
                        else
                            AddSelectionPageDown();
                    }
                    else
                    {
                        // 通常モード：擬似選択もリセット
                        int current = ListBox1.SelectedIndex;
                        // Same page size as in ListBox1_KeyDown; PageDown from row 2 with 16 rows
                        // per page in a 10-row list stops at row 9.
                        int pageSize = Math.Max(1, ListBox1.Height / ListBox1.ItemHeight);
                        int newIndex = e.KeyCode == Keys.PageUp
                            ? Math.Max(0, current - pageSize)                      // 上端で止まる
                            : Math.Min(ListBox1.Items.Count - 1, current + pageSize); // 下端で止まる

                        ListBox1.ClearSelected();
                        ListBox1.SetSelected(newIndex, true);
                        ListBox1.TopIndex = newIndex;

                        // 擬似選択リセット
                        anchorIndex = newIndex;
                        selectionCurrent = newIndex;
                        selectionDirection = SelectionDirection.None;
                    }

                    SyncSelectedIndices();
                    Label_All.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";

                    break;

                case Keys.A:
                    if(ctrl && !ctrlAHandled)
                    {
                        ctrlAHandled = true;
                        ListBox1.ClearSelected();
                        for(int i = 0; i < ListBox1.Items.Count; i++)
                        {
                            ListBox1.SetSelected(i, true);
                        }
                        SyncSelectedIndices();

                        // 擬似範囲選択もリセット
                        anchorIndex = ListBox1.SelectedIndex;
                        selectionCurrent = anchorIndex;
                        selectionDirection = SelectionDirection.None;

                    }
                    break;
            }

            if(e.KeyCode == Keys.Back)
                e.Handled = false;
        }
        /// <summary>
        /// Like AddSelectionUp but steps a page at a time and stops at row 0. Example: anchor 20
        /// and a 16-row page select 4-20, and the next press selects 0-20.
        /// </summary>
        private void AddSelectionPageUp()
        {
            int pageSize = Math.Max(1, ListBox1.Height / ListBox1.ItemHeight);

            if(selectionAnchor == -1)
                selectionAnchor = ListBox1.SelectedIndex;

            if(selectionCurrent == -1)
                selectionCurrent = ListBox1.SelectedIndex;

            selectionCurrent = Math.Max(0, selectionCurrent - pageSize);

            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            ListBox1.ClearSelected();
            for(int i = start; i <= end; i++)
            {
                ListBox1.SetSelected(i, true);
            }

            ListBox1.SelectedIndex = selectionCurrent;
        }

        /// <summary>
        /// Like AddSelectionDown but steps a page at a time and stops at the last row.
        /// </summary>
        private void AddSelectionPageDown()
        {
            int pageSize = Math.Max(1, ListBox1.Height / ListBox1.ItemHeight);

            if(selectionAnchor == -1)
                selectionAnchor = ListBox1.SelectedIndex;

            if(selectionCurrent == -1)
                selectionCurrent = ListBox1.SelectedIndex;

            selectionCurrent = Math.Min(ListBox1.Items.Count - 1, selectionCurrent + pageSize);

            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            ListBox1.ClearSelected();
            for(int i = start; i <= end; i++)
            {
                ListBox1.SetSelected(i, true);
            }

            ListBox1.SelectedIndex = selectionCurrent;
        }
        /// <summary>
        /// Marks the rows from the mouse anchor anchorIndex to selectionCurrent; both must be valid
        /// rows for SetSelected.
        /// </summary>
        private void ApplyRangeSelection()
        {
            int start = Math.Min(anchorIndex, selectionCurrent);
            int end = Math.Max(anchorIndex, selectionCurrent);

            ListBox1.ClearSelected();
            for(int i = start; i <= end; i++)
            {
                ListBox1.SetSelected(i, true);
            }
            ListBox1.SelectedIndex = selectionCurrent;
        }

        /// <summary>
        /// Comma and period never reach the search text.
        /// </summary>
        private void TextBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // カンマまたはピリオドが押されたら処理をキャンセル
            if(e.KeyChar == ',' || e.KeyChar == '.')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same as ListBox1_KeyUp for Tab, PageUp/PageDown and releasing A; Shift release is not
        /// tracked here.
        /// </summary>
        private void TextBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if(this.Owner is Form1 fm)
            {
                HandleSharedKeyUp(e, fm, ListBox1);

                if(ListBox1.Items.Count > 0)
                {
                    // PageUp / PageDown 対応
                    if(e.KeyData == Keys.PageUp || e.KeyData == Keys.PageDown)
                    {
                        e.Handled = false;
                        Label_All.Text = (ListBox1.SelectedIndex + 1).ToString() + " / " + ListBox1.Items.Count.ToString();
                        ListBox1.Focus();
                    }

                    if(e.KeyCode == Keys.A)
                    {
                        ctrlAHandled = false;
                    }
                }
            }
        }

        private void TextBox1_TextChanged(object sender, EventArgs e)
        {
            // Trim turns a keyword of only spaces into an empty string.
            string keyword = TextBox1.Text.Trim();

            // The list is always rebuilt from the allTrackNames snapshot taken in Form2_Shown, not
            // from the current rows; Delete, Import and the Explorer drop update the snapshot. An
            // empty or whitespace-only keyword shows every name.
            ListBox1.Items.Clear();

            if(string.IsNullOrEmpty(keyword))
            {
                foreach(string name in allTrackNames)
                    ListBox1.Items.Add(name);
            }
            else
            {
                foreach(string name in allTrackNames)
                {
                    // SearchNormalizer.IsFuzzyMatch decides each match; names keep their snapshot
                    // order.
                    if(SearchNormalizer.IsFuzzyMatch(name, keyword))
                        ListBox1.Items.Add(name);
                }
            }

            // Clearing the rows drops any selection, so the first match is selected again. When
            // nothing matches, Button_Add keeps whatever state it had and the counter reads "0 /
            // 0".
            if(ListBox1.Items.Count > 0)
            {
                ListBox1.SetSelected(0, true);
                Button_Add.Enabled = true;
            }


            Label_All.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
        }

        // -------------------------------------------------------------------------------------
        private void EditEToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            // In the dark themes 1 to 4 the menu text is black while the drop-down is open (set in
            // DropDownOpened) and turns white again here.
            if(this.Owner is not Form1 fm)
                return;
            if(fm.colorThemeMode == 1 || fm.colorThemeMode == 2 || fm.colorThemeMode == 3 || fm.colorThemeMode == 4)
                EditEToolStripMenuItem.ForeColor = Color.White;
        }

        /// <summary>
        /// Export is on unless the list is empty while stopped; Delete is off while playing or when
        /// the list is empty. While playing, the empty-list case is not reached, so Export stays
        /// on.
        /// </summary>
        private void EditEToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            if(this.Owner is not Form1 fm)
                return;

            ExportEToolStripMenuItem.Enabled = true;
            if(fm.isPlaying)
            {
                DeleteDToolStripMenuItem.Enabled = false;
            }
            else if(ListBox1.Items.Count == 0)
            {
                ExportEToolStripMenuItem.Enabled = false;
                DeleteDToolStripMenuItem.Enabled = false;
            }
            else
            {
                DeleteDToolStripMenuItem.Enabled = true;
            }

            if(fm.colorThemeMode == 1 || fm.colorThemeMode == 2 || fm.colorThemeMode == 3 || fm.colorThemeMode == 4)
                EditEToolStripMenuItem.ForeColor = Color.Black;
        }

        /// <summary>
        /// Copies chosen audio files into the music folder under the application's base directory.
        /// It starts in the last import folder, or the desktop when none is stored or the folder is
        /// gone, and remembers the folder of the first file picked. Each file is filtered by
        /// extension, renamed to composed form in its own folder if needed, and either copied as a
        /// new row or, when it exists, copied only after a Yes. Errors are reported and logged per
        /// file and the loop moves on.
        /// </summary>
        private void ImportIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string initDir;
            if(string.IsNullOrEmpty(Settings.Default.LastImportFolder) || !Directory.Exists(Settings.Default.LastImportFolder))
            {
                // 空またはフォルダが存在しない場合はデスクトップをデフォルトに
                initDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            else
            {
                initDir = Settings.Default.LastImportFolder;
            }

            OpenFileDialog dialog = new OpenFileDialog
            {
                InitialDirectory = initDir,
                Filter = "オーディオファイル (*.wav;*.mp3;*.m4a;*.aac)|*.wav;*.mp3;*.m4a;*.aac", // Filterを使って対象とする拡張子を指定
                Title = "Import",
                Multiselect = true // 複数ファイルの選択を許可
            };

            // Any result other than Cancel goes on, and FileNames then has at least one entry.
            if(dialog.ShowDialog() == DialogResult.Cancel)
                return; //ファイルが選択されなかった場合は終了          

            string? selectedFolder = Path.GetDirectoryName(dialog.FileNames[0]);
            if(!string.IsNullOrEmpty(selectedFolder))
            {
                Settings.Default.LastImportFolder = selectedFolder;
                Settings.Default.Save();
            }

            string musicFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "music"); // 目的地のディレクトリ

            ListBox1.ClearSelected();

            // Only these four extensions are imported; the validator also accepts .aiff and .aif.
            var allowedExtensions = new[] { ".wav", ".mp3", ".m4a", ".aac" };

            foreach(string selectedFile in dialog.FileNames)
            {
                try
                {
                    string name = Path.GetFileName(selectedFile);
                    string ext = Path.GetExtension(name).ToLower();
                    if(!allowedExtensions.Contains(ext))
                        continue;

                    string filePath = selectedFile;

                    // 正規化（Mac ユーザー対応）
                    if(!name.IsNormalized())
                    {
                        string normalized = name.Normalize();
                        string? directory = Path.GetDirectoryName(selectedFile);
                        if(string.IsNullOrEmpty(directory))
                        {
                            MessageBox.Show("ファイルのディレクトリが取得できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            continue;
                        }

                        string newPath = Path.Combine(directory, normalized);
                        File.Move(selectedFile, newPath);
                        name = normalized;
                        filePath = newPath;
                    }

                    string destPath = Path.Combine(musicFolder, name);
                    // Looked up among the rows currently shown, so a name hidden by the search
                    // gives -1 and is not selected.
                    var index = ListBox1.Items.Cast<string>().ToList().IndexOf(name);

                    if(File.Exists(destPath)) // ファイルが存在するか
                    {
                        var result = MessageBox.Show(name + " は既に存在します。\n上書きしますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if(result == DialogResult.Yes)
                        {
                            File.Copy(filePath, destPath, overwrite: true);
                            if(index >= 0)
                                ListBox1.SetSelected(index, true);
                        }
                        else
                        {
                            if(index >= 0)
                                ListBox1.SetSelected(index, true);
                        }
                    }
                    else
                    {
                        // A new name is added as a row and to the search snapshot, so later
                        // searches find it too.
                        File.Copy(filePath, destPath, overwrite: true);
                        ListBox1.Items.Add(name);
                        allTrackNames = allTrackNames.Append(name).ToArray();
                        ListBox1.SetSelected(ListBox1.Items.Count - 1, true);
                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show("ファイルの処理中にエラーが発生しました:\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Error(ListBox1.Text, "Import", ex.Message);
                }
            }
        }
        private void ExportEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExportSelectedSong();
        }
        /// <summary>
        /// Copies each selected name from appBasePath\music into a folder the user picks,
        /// overwriting files of the same name, and then reports the success and failure counts.
        /// Missing sources and failed copies are passed to Program.Error and counted as failures.
        /// The chosen folder is stored for next time; the desktop is used when none is stored or
        /// the stored one is gone.
        /// </summary>
        private void ExportSelectedSong()
        {
            if(ListBox1.SelectedItems.Count == 0)
            {
                MessageBox.Show("エクスポートする曲が選択されていません。", "Mob", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if(this.Owner is not Form1 fm)
                return;

            using(FolderBrowserDialog dlg = new())
            {
                dlg.Description = "曲の保存先フォルダを選択してください";
                dlg.ShowNewFolderButton = true;

                string defaultPath = Settings.Default.LastExportFolder;
                if(string.IsNullOrEmpty(defaultPath) || !Directory.Exists(defaultPath))
                {
                    defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }
                dlg.SelectedPath = defaultPath;


                if(dlg.ShowDialog() == DialogResult.OK)
                {
                    string destFolder = dlg.SelectedPath;
                    Settings.Default.LastExportFolder = destFolder;
                    Settings.Default.Save();

                    int exportCount = 0;
                    int failCount = 0;

                    foreach(var item in ListBox1.SelectedItems)
                    {
                        string fileName = item?.ToString() ?? "";

                        string sourcePath = Path.Combine(fm.appBasePath, "music", fileName);
                        string destPath = Path.Combine(destFolder, fileName);

                        if(!File.Exists(sourcePath))
                        {
                            Program.Error("Export", fileName, $"コピー元ファイルが存在しません");
                            failCount++;
                            continue;
                        }

                        try
                        {
                            File.Copy(sourcePath, destPath, overwrite: true);
                            Console.WriteLine($"Export成功: {fileName}");
                            exportCount++;
                        }
                        catch(Exception ex)
                        {
                            Program.Error("Export", fileName, $"エクスポート失敗: {ex.Message}");
                            failCount++;
                        }
                    }

                    MessageBox.Show($"エクスポート完了：\n成功：{exportCount} 件\n失敗：{failCount} 件", "Mob", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void DeleteDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Delete();
        }
        /// <summary>
        /// Deletes the selected songs from disk after confirmation, refusing while the owner has a
        /// player and is playing. It releases the owner's player and reader, removes every matching
        /// row from the owner's playlist and from this list and the snapshot, and deletes the
        /// files. It then picks a new playlist position, loads that track without playing, or
        /// resets the owner's display when the playlist ends up empty.
        /// </summary>
        private void Delete()
        {
            if(this.Owner is not Form1 fm)
                return;

            if(fm.waveOut != null && fm.isPlaying) //Null許容
            {
                MessageBox.Show("再生中の曲は削除できません。");
                return;
            }

            string youso;

            if(ListBox1.SelectedItems.Count > 1)
            {
                // ListBox1.Text gives the text of one selected row; with several rows the prompt
                // names it plus the total count.
                youso = ListBox1.Text + " を含む" + ListBox1.SelectedItems.Count.ToString() + "曲";
            }
            else
            {
                youso = ListBox1.Text;
            }

            var result = MessageBox.Show(
                $"{youso} をmusicフォルダから完全に削除しますか?",
                "",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning);
            if(result == DialogResult.OK)
            {
                try
                {
                    List<string> targetSongs = new List<string>();
                    foreach(var item in ListBox1.SelectedItems)
                    {
                        if(item is string s && !string.IsNullOrWhiteSpace(s))
                        {
                            targetSongs.Add(s);
                        }
                    }

                    // index is the lowest selected row of this list and is used to pick a row
                    // after deletion; oldSel is the owner's play position before any row is
                    // removed.
                    int index = ListBox1.SelectedIndex;
                    int oldSel = fm.PlayIndex;
                    List<int> removedIndices = new List<int>();

                    // The player and reader are released before File.Delete, since an open
                    // AudioFileReader keeps its file open.
                    fm.waveOut?.Stop();
                    fm.waveOut?.Dispose();
                    fm.waveOut = null;

                    fm.audioFileReader?.Dispose();
                    fm.audioFileReader = null;

                    foreach(string selectedSong in targetSongs)
                    {
                        // Every occurrence is removed, so a name listed several times in the
                        // playlist disappears entirely. removedIndices gets each position as it
                        // was before any removal, as PlayIndex still counts: each earlier removal
                        // at or above it had moved it up by one.
                        while(true)
                        {
                            int P_index = fm.ListBox_PlayList.Items.IndexOf(selectedSong);
                            if(P_index == -1) break;

                            // Example: playlist [a, b, a, c] and deleting a. The first match is at
                            // 0, so 0 is recorded and the list becomes [b, a, c]. The next match
                            // is at 1; the earlier 0 is at or below it, so 2 is recorded, giving
                            // [0, 2] in the original positions.
                            removedIndices.Add(removedIndices.OrderBy(r => r).Aggregate(P_index, (pos, r) => r <= pos ? pos + 1 : pos));
                            fm.ListBox_PlayList.Items.RemoveAt(P_index);
                        }
                    }

                    foreach(string selectedSong in targetSongs)
                    {
                        while(true)
                        {
                            int L_index = ListBox1.Items.IndexOf(selectedSong);
                            if(L_index == -1) break;

                            ListBox1.Items.RemoveAt(L_index);
                        }
                    }
                    // The snapshot loses the names too, so a later search does not bring the
                    // deleted songs back.
                    allTrackNames = allTrackNames.Where(n => !targetSongs.Contains(n)).ToArray();

                    foreach(var songName in targetSongs)
                    {
                        string deletePath = Path.Combine(fm.appBasePath, "music", songName);
                        // A name with no file on disk is still removed from both lists.
                        if(File.Exists(deletePath))
                        {
                            File.Delete(deletePath);
                        }
                    }

                    int newCount = fm.ListBox_PlayList.Items.Count;

                    // With the playlist now empty, this list's selection is set, the owner's
                    // indices, play flags, labels and waveform are reset, and nothing is loaded.
                    if(newCount == 0)
                    {
                        if(ListBox1.Items.Count == 0)
                        {
                            ListBox1.ClearSelected();
                        }
                        else if(index < ListBox1.Items.Count)
                        {
                            ListBox1.ClearSelected();
                            ListBox1.SelectedIndex = index;
                        }
                        else
                        {
                            ListBox1.ClearSelected();
                            ListBox1.SelectedIndex = ListBox1.Items.Count - 1;
                        }

                        fm.PlayIndex = 0;
                        fm.NextIndex = 0;

                        fm.isPlaying = false;
                        fm.isPaused = false;

                        fm.Hakei_Reset();

                        fm.Label_PlayMusic.Text = "";
                        fm.Label_Sel.Text = "0";
                        fm.Label_Cnt.Text = "0";
                        fm.Label_PlayTime.Text = "0:00:000";
                        fm.Label_LengthTime.Text = "0:00:000";
                        fm.Label_TotalTime.Text = "0:00:000";

                        if(fm.waveformPanel != null)
                        {
                            fm.waveformPanel.WaveformData = null;
                        }

                        return;
                    }

                    removedIndices.Sort();

                    int newIndex;
                    // A removed play row moves the position to the lowest removed row, capped at
                    // the new last row; otherwise it moves up by the number of removed rows before
                    // it. Example: PlayIndex 5 with rows 1 and 3 removed gives 3; 7 rows with 2, 5
                    // and 6 removed leave 4 rows and give min(2, 3) = 2.
                    if(removedIndices.Contains(oldSel))
                    {
                        newIndex = Math.Min(removedIndices[0], newCount - 1);
                    }
                    else
                    {
                        int removedBefore = removedIndices.Count(i => i < oldSel);
                        if(removedBefore > 0)
                            newIndex = oldSel - removedBefore;
                        else
                            newIndex = oldSel;
                    }
                    fm.ListBox_PlayList.ClearSelected();
                    fm.ListBox_PlayList.SelectedIndex = newIndex;
                    fm.PlayIndex = newIndex;
                    fm.NextIndex = newIndex;

                    // This list keeps the same row number when it still exists, else the last row.
                    if(ListBox1.Items.Count == 0)
                    {
                        ListBox1.ClearSelected();
                    }
                    else if(index < ListBox1.Items.Count)
                    {
                        ListBox1.ClearSelected();
                        ListBox1.SelectedIndex = index;
                    }
                    else
                    {
                        ListBox1.ClearSelected();
                        ListBox1.SelectedIndex = ListBox1.Items.Count - 1;
                    }

                    // The track at the new position is opened and set up in a new WaveOutEvent but
                    // not started.
                    string fileName = fm.ListBox_PlayList.Items[newIndex].ToString();
                    string fullPath = Path.Combine(fm.appBasePath, "music", fileName);

                    fm.audioFileReader = new AudioFileReader(fullPath);
                    fm.waveOut = new WaveOutEvent();
                    fm.waveOut.Init(fm.audioFileReader);

                    int totalMilliseconds = (int)fm.audioFileReader.TotalTime.TotalMilliseconds;

                    // 波形再取得して反映
                    if(fm.waveformPanel != null)
                    {
                        // 再生時間と表示幅から波形のピクセル数を算出
                        int totalPX = (int)((totalMilliseconds / 1000f) * fm.waveformPanel.ClientSize.Width);

                        // The sample count asked for is seconds times the panel's width in pixels.
                        // Example: a 3.5-second track on a 400-pixel panel asks
                        // Form1.GetWaveformData for 1400.
                        fm.waveformPanel.WaveformData = Form1.GetWaveformData(fullPath, totalPX);
                    }

                    fm.Hakei_Reset();


                    fm.Label_PlayMusic.Text = fileName;
                    fm.Label_PlayTime.Text = fm.IntToTime(0);
                    // Length and total time both show the loaded track's duration in milliseconds,
                    // formatted by IntToTime.
                    fm.Label_LengthTime.Text = fm.IntToTime(totalMilliseconds);
                    fm.Label_TotalTime.Text = fm.IntToTime(totalMilliseconds);

                    fm.Hakei_Hyoji();
                    fm.ApplyVolumeChange();
                    fm.UpdateVolumeMeter(0);   // ← これで音量バーも復元
                    fm.Arrow();
                    ListCount(); //件数表示更新
                }
                catch(Exception ex)
                {
                    Error(ListBox1.Text, "Delete", ex.Message);
                    MessageBox.Show(ex.Message);

                }
            }
        }

        private void AddOToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Goes through Button_Add so the menu item runs the same checks as the button.
            Button_Add.PerformClick();
        }

        /// <summary>
        /// Add is enabled only when the list has rows and Delete only while nothing plays; Export
        /// is left as it is.
        /// </summary>
        private void ListContextMenuStrip_Opened(object sender, EventArgs e)
        {
            if(this.Owner is not Form1 fm)
                return;

            AddOToolStripMenuItem.Enabled = ListBox1.Items.Count > 0;

            if(fm.isPlaying)
            {
                DeleteDToolStripMenuItem1.Enabled = false;
            }
            else
            {
                DeleteDToolStripMenuItem1.Enabled = true;
            }
        }

        private void ExportEToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ExportSelectedSong();
        }

        /// <summary>
        /// Colours the owner's Button_Open while this window is active and repaints the list so
        /// selected rows take the active colour.
        /// </summary>
        private void Form2_Activated(object sender, EventArgs e)
        {
            if(this.Owner is not Form1 fm)
                return;

            Form2Active = true;
            fm.Button_Open.BackColor = Color.OrangeRed;
            ListBox1.Invalidate();
        }

        /// <summary>
        /// Turns Button_Open black and repaints the list so selected rows switch to the inactive
        /// light blue.
        /// </summary>
        private void Form2_Deactivate(object sender, EventArgs e)
        {
            if(this.Owner is not Form1 fm)
                return;

            Form2Active = false;
            fm.Button_Open.BackColor = Color.Black;
            ListBox1.Invalidate();
        }

        private void DeleteDToolStripMenuItem1_Click_1(object sender, EventArgs e)
        {
            Delete();
        }

        private void ListBox1_DragOver(object sender, DragEventArgs e)
        {
            // The same filter as DragEnter, so data it refuses stays refused over the list.
            ListBox1_DragEnter(sender, e);
        }

        private void TextBox1_Enter(object sender, EventArgs e)
        {
            // Sets the form's ImeMode, not the search box's, each time the search box gains focus.
            this.ImeMode = ImeMode.On;
        }

        /// <summary>
        /// Releases the designer's component container, which owns the context menu, then the form
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer? components;
        public TextBox TextBox1;
        public Label Label_All;
        public ListBox ListBox1;
        public Label Label_Search;
        private ToolStripMenuItem ImportIToolStripMenuItem;
        private ToolStripMenuItem DeleteDToolStripMenuItem;
        private ContextMenuStrip ListContextMenuStrip;
        private ToolStripMenuItem ExportEToolStripMenuItem;
        public MenuStrip MenuStrip1;
        public ToolStripMenuItem EditEToolStripMenuItem;
        public Button Button_Add;
        public ToolStripMenuItem AddOToolStripMenuItem;
        public Label Label_Status;
        private ToolStripMenuItem ExportEToolStripMenuItem1;
        private ToolStripMenuItem DeleteDToolStripMenuItem1;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ListBox1 = new ListBox();
            ListContextMenuStrip = new ContextMenuStrip(components);
            AddOToolStripMenuItem = new ToolStripMenuItem();
            ExportEToolStripMenuItem1 = new ToolStripMenuItem();
            DeleteDToolStripMenuItem1 = new ToolStripMenuItem();
            TextBox1 = new TextBox();
            Button_Add = new Button();
            Label_All = new Label();
            Label_Search = new Label();
            MenuStrip1 = new MenuStrip();
            EditEToolStripMenuItem = new ToolStripMenuItem();
            ImportIToolStripMenuItem = new ToolStripMenuItem();
            ExportEToolStripMenuItem = new ToolStripMenuItem();
            DeleteDToolStripMenuItem = new ToolStripMenuItem();
            Label_Status = new Label();
            ListContextMenuStrip.SuspendLayout();
            MenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // ListBox1
            // 
            ListBox1.AllowDrop = true;
            ListBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ListBox1.ContextMenuStrip = ListContextMenuStrip;
            ListBox1.Font = new Font("MS UI Gothic", 13.8F);
            ListBox1.FormattingEnabled = true;
            ListBox1.Location = new Point(9, 54);
            ListBox1.Name = "ListBox1";
            ListBox1.SelectionMode = SelectionMode.MultiExtended;
            ListBox1.Size = new Size(244, 292);
            ListBox1.TabIndex = 0;
            ListBox1.DragDrop += ListBox1_DragDrop;
            ListBox1.DragEnter += ListBox1_DragEnter;
            ListBox1.DragOver += ListBox1_DragOver;
            ListBox1.DragLeave += ListBox1_DragLeave;
            ListBox1.QueryContinueDrag += ListBox1_QueryContinueDrag;
            ListBox1.Enter += ListBox1_Enter;
            ListBox1.KeyDown += ListBox1_KeyDown;
            ListBox1.KeyPress += ListBox1_KeyPress;
            ListBox1.KeyUp += ListBox1_KeyUp;
            ListBox1.MouseDown += ListBox1_MouseDown;
            ListBox1.MouseLeave += ListBox1_MouseLeave;
            ListBox1.MouseMove += ListBox1_MouseMove;
            ListBox1.MouseUp += ListBox1_MouseUp;
            // 
            // ListContextMenuStrip
            // 
            ListContextMenuStrip.Items.AddRange(new ToolStripItem[] { AddOToolStripMenuItem, ExportEToolStripMenuItem1, DeleteDToolStripMenuItem1 });
            ListContextMenuStrip.Name = "ListContextMenuStrip";
            ListContextMenuStrip.Size = new Size(127, 70);
            ListContextMenuStrip.Opened += ListContextMenuStrip_Opened;
            // 
            // AddOToolStripMenuItem
            // 
            AddOToolStripMenuItem.Name = "AddOToolStripMenuItem";
            AddOToolStripMenuItem.Size = new Size(126, 22);
            AddOToolStripMenuItem.Text = "Add (&O)";
            AddOToolStripMenuItem.Click += AddOToolStripMenuItem_Click;
            // 
            // ExportEToolStripMenuItem1
            // 
            ExportEToolStripMenuItem1.Name = "ExportEToolStripMenuItem1";
            ExportEToolStripMenuItem1.Size = new Size(126, 22);
            ExportEToolStripMenuItem1.Text = "Export (&E)";
            ExportEToolStripMenuItem1.Click += ExportEToolStripMenuItem1_Click;
            // 
            // DeleteDToolStripMenuItem1
            // 
            DeleteDToolStripMenuItem1.Name = "DeleteDToolStripMenuItem1";
            DeleteDToolStripMenuItem1.Size = new Size(126, 22);
            DeleteDToolStripMenuItem1.Text = "Delete (&D)";
            DeleteDToolStripMenuItem1.Click += DeleteDToolStripMenuItem1_Click_1;
            // 
            // TextBox1
            // 
            TextBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TextBox1.Location = new Point(60, 28);
            TextBox1.Name = "TextBox1";
            TextBox1.Size = new Size(192, 23);
            TextBox1.TabIndex = 1;
            TextBox1.TextChanged += TextBox1_TextChanged;
            TextBox1.Enter += TextBox1_Enter;
            TextBox1.KeyDown += TextBox1_KeyDown;
            TextBox1.KeyPress += TextBox1_KeyPress;
            TextBox1.KeyUp += TextBox1_KeyUp;
            // 
            // Button_Add
            // 
            Button_Add.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Button_Add.BackColor = Color.Transparent;
            Button_Add.Location = new Point(169, 362);
            Button_Add.Name = "Button_Add";
            Button_Add.Size = new Size(85, 33);
            Button_Add.TabIndex = 2;
            Button_Add.TabStop = false;
            Button_Add.Text = "Add";
            Button_Add.UseVisualStyleBackColor = false;
            Button_Add.Click += Button_Add_Click;
            // 
            // Label_All
            // 
            Label_All.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            Label_All.AutoSize = true;
            Label_All.BackColor = Color.Transparent;
            Label_All.Font = new Font("MS UI Gothic", 9F, FontStyle.Bold);
            Label_All.ForeColor = Color.Magenta;
            Label_All.Location = new Point(11, 371);
            Label_All.Name = "Label_All";
            Label_All.Size = new Size(41, 12);
            Label_All.TabIndex = 3;
            Label_All.Text = "label1";
            // 
            // Label_Search
            // 
            Label_Search.AutoSize = true;
            Label_Search.BackColor = Color.Transparent;
            Label_Search.Font = new Font("MS UI Gothic", 10.2F);
            Label_Search.Location = new Point(8, 32);
            Label_Search.Margin = new Padding(2, 0, 2, 0);
            Label_Search.Name = "Label_Search";
            Label_Search.Size = new Size(48, 14);
            Label_Search.TabIndex = 4;
            Label_Search.Text = "Search";
            // 
            // MenuStrip1
            // 
            MenuStrip1.Items.AddRange(new ToolStripItem[] { EditEToolStripMenuItem });
            MenuStrip1.Location = new Point(0, 0);
            MenuStrip1.Name = "MenuStrip1";
            MenuStrip1.Size = new Size(262, 24);
            MenuStrip1.TabIndex = 5;
            MenuStrip1.Text = "menuStrip1";
            // 
            // EditEToolStripMenuItem
            // 
            EditEToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ImportIToolStripMenuItem, ExportEToolStripMenuItem, DeleteDToolStripMenuItem });
            EditEToolStripMenuItem.Name = "EditEToolStripMenuItem";
            EditEToolStripMenuItem.Size = new Size(56, 20);
            EditEToolStripMenuItem.Text = "Edit (&E)";
            EditEToolStripMenuItem.DropDownClosed += EditEToolStripMenuItem_DropDownClosed;
            EditEToolStripMenuItem.DropDownOpened += EditEToolStripMenuItem_DropDownOpened;
            // 
            // ImportIToolStripMenuItem
            // 
            ImportIToolStripMenuItem.Name = "ImportIToolStripMenuItem";
            ImportIToolStripMenuItem.Size = new Size(126, 22);
            ImportIToolStripMenuItem.Text = "Import (&I)";
            ImportIToolStripMenuItem.Click += ImportIToolStripMenuItem_Click;
            // 
            // ExportEToolStripMenuItem
            // 
            ExportEToolStripMenuItem.Name = "ExportEToolStripMenuItem";
            ExportEToolStripMenuItem.Size = new Size(126, 22);
            ExportEToolStripMenuItem.Text = "Export (&E)";
            ExportEToolStripMenuItem.Click += ExportEToolStripMenuItem_Click;
            // 
            // DeleteDToolStripMenuItem
            // 
            DeleteDToolStripMenuItem.Name = "DeleteDToolStripMenuItem";
            DeleteDToolStripMenuItem.Size = new Size(126, 22);
            DeleteDToolStripMenuItem.Text = "Delete (&D)";
            DeleteDToolStripMenuItem.Click += DeleteDToolStripMenuItem_Click;
            // 
            // Label_Status
            // 
            Label_Status.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            Label_Status.AutoSize = true;
            Label_Status.BackColor = Color.Transparent;
            Label_Status.Font = new Font("MS UI Gothic", 9F, FontStyle.Bold);
            Label_Status.Location = new Point(93, 371);
            Label_Status.Name = "Label_Status";
            Label_Status.Size = new Size(41, 12);
            Label_Status.TabIndex = 7;
            Label_Status.Text = "label1";
            // 
            // Form2
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(262, 402);
            Controls.Add(Label_Status);
            Controls.Add(Label_Search);
            Controls.Add(Label_All);
            Controls.Add(Button_Add);
            Controls.Add(TextBox1);
            Controls.Add(ListBox1);
            Controls.Add(MenuStrip1);
            MainMenuStrip = MenuStrip1;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form2";
            ShowIcon = false;
            Text = "Form2";
            Activated += Form2_Activated;
            Deactivate += Form2_Deactivate;
            FormClosing += Form2_FormClosing;
            Load += Form2_Load;
            Shown += Form2_Shown;
            ListContextMenuStrip.ResumeLayout(false);
            MenuStrip1.ResumeLayout(false);
            MenuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Answers whether a file extension is playable audio and whether an audio file is longer
        /// than 100 ms. The extension set ignores case and expects the leading dot: ".MP3" matches,
        /// "mp3" does not.
        /// </summary>
        public static class NAudioFileValidator
        {
            private static readonly HashSet<string> SupportedExtensions = new(StringComparer.OrdinalIgnoreCase)
                {
                    ".mp3", ".wav", ".aac", ".m4a", ".aiff", ".aif"
                };

            public static bool IsSupportedExtension(string ext)
            {
                return SupportedExtensions.Contains(ext);
            }

            /// <summary>
            /// Opens the file with NAudio's AudioFileReader and requires a length strictly over 100
            /// ms, so exactly 100 ms fails. Any open or read error is written to the console and
            /// also gives false, so callers cannot tell a short file from an unreadable one.
            /// </summary>
            public static bool IsValidDuration(string filePath)
            {
                try
                {
                    using var reader = new AudioFileReader(filePath);
                    return reader.TotalTime.TotalMilliseconds > 100; // 0.1秒以下は無効とみなす
                }
                catch(Exception ex)
                {
                    Console.WriteLine($"[NAudioFileValidator] Duration check failed for '{filePath}': {ex.Message}");
                    return false;
                }
            }
        }
    }
}
