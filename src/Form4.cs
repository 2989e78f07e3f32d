/*
 * Shows a searchable list of the audio files in the application's music folder and hands the names
 * the user picks to whoever subscribes to TracksAdded, either on Add, Enter or Ctrl+1 or when
 * ConfirmSelection is called. Form4_Shown fills AllFiles once, renaming files to Unicode composed
 * form on disk, and each change of the search text rebuilds the visible list from AllFiles. Key
 * handlers on the search box and the list either move a single cursor with wrap-around or grow a
 * Shift range from selectionAnchor to selectionCurrent, and the list sends focus back to the
 * search box when a key is released. Mouse handlers keep selectedIndices as a mirror of the
 * intended selection, so a multi-row selection survives a press that may turn into a drag, and a
 * drag carries the pressed file name as text. The form also writes drag-related state on its Form1
 * and Form3.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Mob
{
    public partial class Form4 : Form
    {
        // 内部状態
        private Form1 _fm1;
        /// <summary>
        /// Together with _fm1 above, set once in the constructor: _fm1 is used for Button_Open's
        /// colour and isDraggingOutsideList, this one for dropMode; Form4_Shown and
        /// ListBox1_MouseLeave instead find a Form1 through Owner.
        /// </summary>
        private Form3 _fm3;
        private int DdNo;
        private enum SelectionDirection { None, Up, Down }
        private SelectionDirection selectionDirection = SelectionDirection.None;
        /// <summary>
        /// -1 marks an end of the range as unset, and the AddSelection methods then seed it from
        /// SelectedIndex; most single-row moves set both ends to the same row, so the next Shift
        /// step grows from that row.
        /// </summary>
        private int selectionAnchor = -1;   // Shift 範囲選択の起点
        private int selectionCurrent = -1;  // Shift 範囲選択の現在位置 

        /// <summary>
        /// Refilled by Button_Add_Click and passed to TracksAdded as this same instance, so a
        /// handler that keeps the reference sees it cleared and refilled on the next Add.
        /// </summary>
        public List<string> SelectedTracks { get; private set; } = new List<string>();
        // 全フォルダファイル一覧を保持
        private List<string> AllFiles = new List<string>();

        // Ctrl+A重複防止用
        private bool ctrlAHandled = false;
        private int lastExplicitSelection = -1;
        private bool shiftMode;

        // ドラッグ状態
        private bool dragStarted = false;
        // ドラッグ処理による選択化をストップさせるフラグ
        private bool dragSuppressSelection = false;
        // マウス押下位置
        private Point mouseDownPoint = Point.Empty;

        // クリック・Shift+Click・Ctrl+Click状態保存
        // 複数選択した状態をドラッグすると解除されるバグへの対応 2025/12/14
        private List<int> selectedIndices = new List<int>();


        /// <summary>
        /// Nothing is loaded here; the file list is built in Form4_Shown, where the owner chain is
        /// used to find the base path.
        /// </summary>
        public Form4(Form1 fm1, Form3 fm3)
        {
            InitializeComponent();
            _fm1 = fm1;
            _fm3 = fm3;
            // 複数選択
            ListBox1.SelectionMode = SelectionMode.MultiExtended;
        }

        /// <summary>
        /// Runs before the focused control's key events, so Escape, Enter and Ctrl+1 are taken here
        /// whichever control has focus, and Enter never reaches the search box. PerformClick does
        /// nothing while Button_Add is disabled, so Enter with an empty list adds nothing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Esc → Close
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            // Ctrl+1 → Add と同じ
            if (keyData == (Keys.Control | Keys.D1))
            {
                Button_Add.PerformClick();
                return true;
            }

            // Enter → Add と同じ
            if (keyData == Keys.Enter)
            {
                Button_Add.PerformClick();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }


        // --- Form4 を開いた瞬間 → 全ファイル表示（空のまま） ---
        private void Form4_Shown(object sender, EventArgs e)
        {
            // Form1 is found as the owner of the owning Form3; when this form is not owned by a
            // Form3, fm1 is null.
            Form1 fm1 = this.Owner as Form3 != null
                ? (this.Owner as Form3).Owner as Form1
                : null;

            // Without a Form1 there is no theme or base path, so the list stays empty and the
            // count label keeps its designer text.
            if (fm1 == null) return;

            // テーマ適用
            ApplyTheme(fm1.colorThemeMode);

            // A base path whose last folder is named music, in any letter case and with or without
            // a trailing backslash, is used as it is; any other base path gets a music subfolder
            // appended.
            string musicPath = Path.GetFileName(fm1.appBasePath.TrimEnd('\\')).Equals("music", StringComparison.OrdinalIgnoreCase)
                ? fm1.appBasePath
                : Path.Combine(fm1.appBasePath, "music");

            ListBox1.Items.Clear();
            AllFiles.Clear();

            if (Directory.Exists(musicPath))
            {
                // Only files directly in the folder are read, in the order Directory.GetFiles
                // returns them; nothing sorts AllFiles, and that order becomes the list order.
                string[] files = Directory.GetFiles(musicPath, "*");

                foreach (var f in files)
                {
                    string name = Path.GetFileName(f);
                    string ext = Path.GetExtension(name);

                    // Files with no extension, or whose name ends in a dot, give an empty
                    // extension and are skipped.
                    if (string.IsNullOrWhiteSpace(ext)) continue;

                    // Form2.NAudioFileValidator decides which extensions are listed; the extension
                    // is passed with its leading dot.
                    if (Form2.NAudioFileValidator.IsSupportedExtension(ext.Trim()))
                    {
                        // --- NormalizationForm.C に自動統一 2026/02/10 ---
                        if (!name.IsNormalized())
                        {
                            // Normalize() with no argument gives Form C. The file is renamed on
                            // disk so the listed name matches the file it names. If a file with
                            // the composed name already exists, or the folder cannot be written,
                            // the file keeps its name and is listed under it.
                            string normalized = name.Normalize();
                            try
                            {
                                File.Move(Path.Combine(musicPath, name), Path.Combine(musicPath, normalized));

                                // リネーム後に差し替え
                                name = normalized;
                            }
                            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                            {
                            }
                        }

                        // Only the file name is kept, not the path, so TracksAdded and the drag
                        // carry bare names.
                        AllFiles.Add(name);
                    }
                }
            }

            // --- 一覧に反映（最初は全部出す） ---
            foreach (var f in AllFiles)
                ListBox1.Items.Add(f);

            // Addボタン活性制御
            Button_Add.Enabled = ListBox1.Items.Count > 0;

            // With at least one file, row 0 becomes the cursor and the range ends and mouse mirror
            // start from it; with none, SelectedIndex stays -1.
            if (ListBox1.Items.Count > 0)
            {
                // カーソルを 0 に置いて、件数を reset=0, 件数 に反映
                ListBox1.SelectedIndex = 0;
                selectionAnchor = 0;
                selectionCurrent = 0;

                selectedIndices.Clear();
                selectedIndices.Add(0);
            }
            // The label shows the 1-based cursor row against the row count, for example 1 / 12
            // after loading twelve files, or 0 / 0 for an empty folder.
            Label_Count.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";

            // 検索欄にフォーカス
            TextBox_Search.Focus();
        }


        // 配色テーマ Style
        private void ApplyTheme(int mode)
        {
            Color bg;
            Color fg;
            Color accent;
            Color listBg;
            Color listFg;
            FlatStyle buttonFlat;

            // Modes 1 to 4 differ only in the form background and share white text, a dark blue
            // list and flat button; mode 0 and any value not listed use system colours.
            switch (mode)
            {
                case 0: // 標準（OSデフォルト）
                    bg = SystemColors.Control;
                    fg = SystemColors.ControlText;
                    accent = Color.OrangeRed;
                    listBg = SystemColors.Window;
                    listFg = SystemColors.WindowText;
                    buttonFlat = FlatStyle.Standard;
                    break;

                case 1: // 標準（ブラック）
                    bg = Color.Black;
                    fg = Color.White;
                    accent = Color.Aqua;
                    listBg = Color.FromArgb(0, 0, 64);
                    listFg = Color.White;
                    buttonFlat = FlatStyle.Flat;
                    break;

                case 2: // こげ茶背景 + 白文字 + 水色ボタン
                    bg = Color.SaddleBrown;
                    fg = Color.White;
                    accent = Color.Aqua;
                    listBg = Color.FromArgb(0, 0, 64);
                    listFg = Color.White;
                    buttonFlat = FlatStyle.Flat;
                    break;

                case 3: // 深青（MidnightBlue）
                    bg = Color.MidnightBlue;
                    fg = Color.White;
                    accent = Color.Aqua;
                    listBg = Color.FromArgb(0, 0, 64);
                    listFg = Color.White;
                    buttonFlat = FlatStyle.Flat;
                    break;

                case 4: // 墨グリーン（DarkSlateGray）
                    bg = Color.DarkSlateGray;
                    fg = Color.White;
                    accent = Color.Aqua;
                    listBg = Color.FromArgb(0, 0, 64);
                    listFg = Color.White;
                    buttonFlat = FlatStyle.Flat;
                    break;

                default:
                    bg = SystemColors.Control;
                    fg = SystemColors.ControlText;
                    accent = Color.OrangeRed;
                    listBg = SystemColors.Window;
                    listFg = SystemColors.WindowText;
                    buttonFlat = FlatStyle.Standard;
                    break;
            }

            // フォーム背景
            this.BackColor = bg;

            // ListBox
            ListBox1.BackColor = listBg;
            ListBox1.ForeColor = listFg;

            // 検索欄
            TextBox_Search.BackColor = listBg;
            // The search box takes the list colours so both input areas match.
            TextBox_Search.ForeColor = listFg;

            // Addボタン
            Button_Add.ForeColor = fg;
            // Only the Add button's text colour and flat style change; its background and
            // Label_Count keep their designer colours.
            Button_Add.FlatStyle = buttonFlat;

            // 「Search」ラベル
            Label_Search.ForeColor = fg;
        }


        // --- 検索入力でリスト更新 ---
        private void TextBox_Search_TextChanged(object sender, EventArgs e)
        {
            // Leading and trailing spaces are trimmed, so a search of only spaces shows every
            // file.
            string keyword = TextBox_Search.Text.Trim();

            // The list is rebuilt from AllFiles on each change, which also drops any selection
            // made before.
            ListBox1.Items.Clear();

            IEnumerable<string> filtered;

            if (string.IsNullOrEmpty(keyword))
            {
                // 部分文字列検索：何も入力されていない場合 → すべてのファイルを表示する
                filtered = AllFiles;
            }
            else
            {
                // 部分文字列検索
                filtered = AllFiles.Where(f => SearchNormalizer.IsFuzzyMatch(f, keyword));
            }

            // SearchNormalizer.IsFuzzyMatch is tested against each stored name as the rows are
            // added, and the order of AllFiles is kept.
            foreach (var f in filtered)
                ListBox1.Items.Add(f);

            // Addボタン活性制御
            Button_Add.Enabled = ListBox1.Items.Count > 0;

            if (ListBox1.Items.Count > 0)
            {
                // The first match becomes the cursor so the arrow keys and Add work at once.
                ListBox1.SelectedIndex = 0;
            }
            // The Shift anchor, current end and mirror list restart from that row (or from none),
            // as the rows they named are gone.
            ResetRangeState();
            // With no match SelectedIndex is -1, so the label reads 0 / 0 and Button_Add is
            // disabled.
            Label_Count.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";

        }

        // トラック追加イベント
        public event Action<List<string>> TracksAdded;

        // --- Addボタン ---
        private void Button_Add_Click(object sender, EventArgs e)
        {
            // A click with nothing selected leaves SelectedTracks as it was and raises nothing.
            if (ListBox1.SelectedItems.Count == 0) return;

            SelectedTracks.Clear();
            foreach (var item in ListBox1.SelectedItems)
            {
                if (item is string name)
                    SelectedTracks.Add(name);
            }

            // Subscribers get SelectedTracks itself; with none attached the selection is still
            // copied into it.
            TracksAdded?.Invoke(SelectedTracks);

            // ダブルクリック状態を解除（Shift 操作が永遠に動かない問題の修正）
            lastExplicitSelection = -1;
            shiftMode = false;

            // 連続追加を可能にするのはこれが残されている為 2026/01/12)
            TextBox_Search.Focus();
        }


        // ---  Button_Add と同等の処理を安全に実行するメソッド---
        // 削除前に選択項目を確定させる処理
        public void ConfirmSelection()
        {
            // Unlike Button_Add_Click it builds a new list each call, leaves SelectedTracks and
            // focus alone, and raises TracksAdded even when nothing is selected, with an empty
            // list.
            List<string> tracks = new List<string>();

            foreach (int selectedIndex in ListBox1.SelectedIndices)
            {
                var item = ListBox1.Items[selectedIndex] as string;
                // Rows that are not strings or are empty are skipped.
                if (item == null || string.IsNullOrEmpty(item))
                {
                    continue;
                }
                tracks.Add(item);
            }
            TracksAdded?.Invoke(tracks);

        }


        /// <summary>
        /// Each exit leaves e.Handled false, so the text box still gets the key itself; the arrow
        /// and page keys are also acted on here, moving the list selection while focus stays in the
        /// search box.
        /// </summary>
        private void TextBox_Search_KeyDown(object sender, KeyEventArgs e)
        {
            // 一覧が空なら何もしない
            if (ListBox1.Items.Count == 0)
                return;

            // フォーカスが ListBox に固定されるのを防ぐ
            e.Handled = true;

            // 何も選択されていなければ何もしない
            if (ListBox1.Items.Count == 0)
                return;

            // Ctrl / Shift の状態
            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;


            // Ctrl+A = 全曲選択（ListBox にフォーカスがあるとき）
            if (ctrl)
            {
                // フォーカスを ListBox に移してから Ctrl+A を処理させる
                e.Handled = false;   // KeyUp に渡す
                // Pressing Ctrl moves focus to the list, so an A pressed while Ctrl is held
                // arrives at ListBox1_KeyDown, which selects every row; ListBox1_KeyUp then
                // returns focus here.
                ListBox1.Focus();
                return;              // KeyDown は終了
            }

            switch (e.KeyCode)
            {
                case Keys.Up:
                    // Plain Up goes through ButtonUP, which wraps from the first row to the last;
                    // Shift+Up grows or shrinks the range from selectionAnchor.
                    if (shift)
                        AddSelectionUp();
                    else
                    {
                        ButtonUP();
                        TextBox_Search.Focus();
                    }
                    Label_Count.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
                    break;

                case Keys.Down:
                    if (shift)
                        AddSelectionDown();
                    else
                    {
                        // Rebases the range ends and mouse mirror on the cursor row first,
                        // including when ButtonDown then only collapses a multi-row selection.
                        ResetRangeState();
                        ButtonDown();
                        TextBox_Search.Focus();
                    }
                    Label_Count.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
                    break;

                case Keys.PageUp:
                case Keys.PageDown:
                    if (shift)
                    {
                        // After the range changes, focus moves to the list, whose KeyUp then
                        // returns focus to the search box.
                        if (e.KeyCode == Keys.PageUp)
                            AddSelectionPageUp();
                        else
                            AddSelectionPageDown();

                        // ここが重要：フォーカスを戻す（KeyCombo 消滅を防ぐ）
                        ListBox1.Focus();
                    }
                    else
                    {
                        // Shift なし = 単一選択
                        int current = ListBox1.SelectedIndex;
                        // visible is the number of whole rows the list height holds, at least 1,
                        // so a list shorter than one row still moves by one.
                        int visible = Math.Max(1, ListBox1.Height / ListBox1.ItemHeight);

                        // Example with 20 visible rows and 30 rows: PageDown from row 5 goes to
                        // row 25, from row 25 it is clamped to row 29, and PageUp from row 5 stops
                        // at row 0.
                        int newIndex =
                            (e.KeyCode == Keys.PageUp)
                            ? Math.Max(0, current - visible)
                            : Math.Min(ListBox1.Items.Count - 1, current + visible);

                        // 複数選択クリア
                        ListBox1.ClearSelected();

                        // 単一選択を復活させる
                        ListBox1.SetSelected(newIndex, true);

                        // スクロール位置も合わせる
                        ListBox1.TopIndex = newIndex;

                        // 範囲選択状態を初期化（←ここが抜けると範囲選択が壊れる）
                        selectionAnchor = newIndex;
                        selectionCurrent = newIndex;
                    }
                    Label_Count.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
                    break;

                case Keys.A:
                    if ((ModifierKeys & Keys.Control) == Keys.Control && !ctrlAHandled)
                    {
                        ctrlAHandled = true; // 一度だけ処理
                        ListBox1.ClearSelected();
                        for (int i = 0; i < ListBox1.Items.Count; i++)
                            ListBox1.SetSelected(i, true);

                        // 範囲選択用の状態をリセット（重要）
                        selectionAnchor = ListBox1.SelectedIndex;
                        selectionCurrent = selectionAnchor;
                    }
                    break;
            }

            // 既定のキー処理を継続させる
            e.Handled = false;
        }

        // ',' と '.' の入力を抑止
        private void TextBox_Search_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only these two characters are dropped; the check runs per typed character, so pasted
            // text is not filtered.
            if (e.KeyChar == ',' || e.KeyChar == '.')
            {
                e.Handled = true;
            }

        }


        /// <summary>
        /// Up and Down return at once after putting focus back on the search box, so nothing below
        /// runs for them.
        /// </summary>
        private void TextBox_Search_KeyUp(object sender, KeyEventArgs e)
        {
            // テキストボックスで上下矢印が押された場合にのみ Focus を戻す
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                TextBox_Search.Focus();
                return;
            }

            // ListBox1に表示分があり、キーが「Page Up」又は「Page Dowm」の時に実行
            if (ListBox1.Items.Count > 0 && (e.KeyData == Keys.PageUp || e.KeyData == Keys.PageDown))
            {
                e.Handled = false;
                Label_Count.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
                ListBox1.Focus();

                // あとで Up/Down を使えるように Anchor と Current を更新
                selectionAnchor = ListBox1.SelectedIndex;
                selectionCurrent = selectionAnchor;

                // Up/Down が Down になる不具合修正 2025/12/14
                selectionDirection = SelectionDirection.None;
            }
            // Shiftキー離したらダブルクリック状態を解除(直前のWindowsエクスプローラーと同一動作)
            if (e.KeyCode == Keys.ShiftKey)
            {
                lastExplicitSelection = -1;
            }
            shiftMode = false;
        }

        /// <summary>
        /// Moves the moving end of the Shift range up by one page and reselects anchor through that
        /// end. Example with 20 visible rows: anchor 30, current 30 gives current 10 and rows 10 to
        /// 30; a second press stops at row 0.
        /// </summary>
        private void AddSelectionPageUp()
        {
            int visible = Math.Max(1, ListBox1.Height / ListBox1.ItemHeight);

            // 初期化：Shift+PageUp が初めて押されたとき
            if (selectionAnchor == -1)
                selectionAnchor = ListBox1.SelectedIndex;

            if (selectionCurrent == -1)
                selectionCurrent = ListBox1.SelectedIndex;

            // 上方向に visible 行分移動
            selectionCurrent = Math.Max(0, selectionCurrent - visible);

            // Anchor〜Current をすべて選択
            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            // The whole range is cleared and reselected each time, so rows passed over when moving
            // back toward the anchor lose their selection.
            ListBox1.ClearSelected();
            for (int i = start; i <= end; i++)
                ListBox1.SetSelected(i, true);

            // Shift+PageUp が累積するよう、SelectedIndex を最新位置に保つ
            ListBox1.SelectedIndex = selectionCurrent;
        }

        /// <summary>
        /// Same steps as AddSelectionPageUp in the other direction, clamped at the last row.
        /// Example with 20 visible rows and 30 rows: anchor 10, current 25 moves current to 29 and
        /// selects rows 10 to 29.
        /// </summary>
        private void AddSelectionPageDown()
        {
            int visible = Math.Max(1, ListBox1.Height / ListBox1.ItemHeight);

            if (selectionAnchor == -1)
                selectionAnchor = ListBox1.SelectedIndex;

            if (selectionCurrent == -1)
                selectionCurrent = ListBox1.SelectedIndex;

            // 下方向に visible 行分移動
            selectionCurrent = Math.Min(ListBox1.Items.Count - 1, selectionCurrent + visible);

            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            ListBox1.ClearSelected();
            for (int i = start; i <= end; i++)
                ListBox1.SetSelected(i, true);

            // Shift+PageDown が累積するよう、SelectedIndex を最新位置に保つ
            ListBox1.SelectedIndex = selectionCurrent;
        }

        /// <summary>
        /// Needs at least two rows. Example: anchor 3, current 3 gives current 2 and rows 2 to 3;
        /// from anchor 3, current 5 it gives rows 3 to 4, shrinking the range.
        /// </summary>
        private void AddSelectionUp()
        {
            if (ListBox1.Items.Count <= 1) return;

            if (selectionAnchor == -1)
                selectionAnchor = ListBox1.SelectedIndex;

            if (selectionCurrent == -1)
                selectionCurrent = ListBox1.SelectedIndex;

            // At row 0 the range stays as it is; unlike plain Up, Shift+Up does not wrap.
            if (selectionCurrent <= 0) return;

            selectionCurrent--;

            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            // Clearing and reselecting start to end drops any rows chosen with Ctrl+click outside
            // the range.
            ListBox1.ClearSelected();

            // start〜end を明示的に選択
            for (int i = start; i <= end; i++)
                ListBox1.SetSelected(i, true);

            // SelectedIndex を常に最新位置に合わせる
            ListBox1.SelectedIndex = selectionCurrent;
        }


        //上カーソル
        private void ButtonUP()
        {
            // Ctrl Click で複数選択された状態では範囲選択初期状態をリセットで単一選択に戻す 2025/12/14
            if (ListBox1.SelectedIndices.Count > 1)
            {
                // 現在選択されている最初のインデックスを取得
                int idx = ListBox1.SelectedIndices[0];

                // 複数選択解除 → 単一選択だけを残す
                ListBox1.ClearSelected();
                // With several rows selected, Up only collapses to the first entry of
                // SelectedIndices and does not move; the next Up moves from there.
                ListBox1.SetSelected(idx, true);
                ListBox1.SelectedIndex = idx;

                // 範囲選択の起点と位置もリセット
                selectionAnchor = idx;
                selectionCurrent = idx;

                return;
            }

            // On the single-row path the range ends and mirror restart from the current row before
            // it moves.
            ResetRangeState();

            int currentIndex = ListBox1.SelectedIndex;
            int count = ListBox1.Items.Count;

            // With one row or none there is nothing to move to, so the selection stays.
            if (count <= 1) return;

            // 上キー押下で-1 or 初期状態だったら最後の要素に
            int prevIndex = (currentIndex <= 0) ? count - 1 : currentIndex - 1;

            // prevIndex wraps: with 5 rows, Up from row 0 or from no selection gives row 4.
            ListBox1.ClearSelected();
            ListBox1.SetSelected(prevIndex, true);
            // SelectedIndex is set after SetSelected so this row is the cursor that the count
            // label and the next move read.
            ListBox1.SelectedIndex = prevIndex;

            // 範囲選択
            selectionAnchor = prevIndex;
            selectionCurrent = prevIndex;
        }

        //Shift+下カーソル
        private void AddSelectionDown()
        {
            int count = ListBox1.Items.Count;

            // Needs at least two rows; an unset range end is seeded from the cursor row.
            if (count <= 1) return;

            // 範囲開始が未設定ならば現在位置
            if (selectionAnchor == -1)
                selectionAnchor = ListBox1.SelectedIndex;

            // 範囲終了が未設定ならば現在位置
            if (selectionCurrent == -1)
                selectionCurrent = ListBox1.SelectedIndex;

            // 末尾より下に行かないようにする
            if (selectionCurrent >= count - 1)
                return;

            selectionCurrent++;

            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            ListBox1.ClearSelected();

            // start〜end を明示的に選択
            for (int i = start; i <= end; i++)
                ListBox1.SetSelected(i, true);

            // SelectedIndex を常に最新位置に合わせる
            ListBox1.SelectedIndex = selectionCurrent;
        }


        // 下カーソル
        private void ButtonDown()
        {
            // Ctrl Click で複数選択された状態では範囲選択初期状態をリセットで単一選択に戻す 2025/12/14
            if (ListBox1.SelectedIndices.Count > 1)
            {
                // 現在選択されている最後のインデックスを取得
                int idx = ListBox1.SelectedIndices[ListBox1.SelectedIndices.Count - 1];

                // 複数選択解除 → 単一選択だけを残す
                ListBox1.ClearSelected();
                // With several rows selected, Down collapses to the last entry of SelectedIndices
                // and does not move.
                ListBox1.SetSelected(idx, true);
                ListBox1.SelectedIndex = idx;

                // 範囲選択の起点と位置もリセット
                selectionAnchor = idx;
                selectionCurrent = idx;

                return;
            }

            ResetRangeState();

            int count = ListBox1.Items.Count;
            // With one row or none there is nothing to move to.
            if (count <= 1) return;

            int currentIndex = ListBox1.SelectedIndex;

            // 初期状態が -1 ならば先頭にする
            if (currentIndex < 0)
                currentIndex = 0;

            // 下キー押下で末尾を超えたら先頭に戻す
            int next = (currentIndex == count - 1) ? 0 : currentIndex + 1;

            // Example with 5 rows: Down from row 4 goes to row 0, and from no selection, taken as
            // row 0, to row 1.
            ListBox1.ClearSelected();
            ListBox1.SetSelected(next, true);
            ListBox1.SelectedIndex = next;

            // 範囲選択
            selectionAnchor = next;
            selectionCurrent = next;
        }



        // 操作開始時に常に実行（上下キー・PageUp/PageDown・通常クリック）
        private void ResetRangeState()
        {
            // Both range ends become SelectedIndex and the mirror holds only that row, or nothing
            // when SelectedIndex is -1.
            int idx = ListBox1.SelectedIndex;

            selectionAnchor = idx;
            selectionCurrent = idx;

            selectedIndices.Clear();
            if (idx >= 0)
                selectedIndices.Add(idx);

            // これで Ctrl+Click → 上下キー → 選択解除 が完全に直る
        }



        /// <summary>
        /// Every key is marked handled, which keeps the list's own key handling from running, so
        /// the arrow, page and Ctrl+A moves below are the only ones that take place.
        /// </summary>
        private void ListBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
                shiftMode = true;

            // フォーカスが ListBox に固定されるのを防ぐ
            e.Handled = true;

            // 一覧が空なら何もしない
            if (ListBox1.Items.Count == 0)
                return;


            // Ctrl / Shift の状態
            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;

            switch (e.KeyCode)
            {
                case Keys.Up:
                    if (shift)
                        AddSelectionUp();
                    else
                    {
                        // Plain Up or Down moves the single cursor and returns focus to the search
                        // box so typing can continue.
                        ResetRangeState();
                        ButtonUP();
                        TextBox_Search.Focus();
                    }
                    break;

                case Keys.Down:
                    if (shift)
                        AddSelectionDown();
                    else
                    {
                        ResetRangeState();
                        ButtonDown();
                        TextBox_Search.Focus();
                    }
                    break;

                case Keys.PageUp:
                case Keys.PageDown:
                    // visible is the number of whole rows the list height holds, at least 1, as in
                    // the search box handler.
                    int visible = Math.Max(1, ListBox1.Height / ListBox1.ItemHeight);
                    if (shift)
                    {
                        if (e.KeyCode == Keys.PageUp)
                            AddSelectionPageUp();
                        else
                            AddSelectionPageDown();
                    }
                    else
                    {
                        // Shift なし = 単一選択
                        int current = ListBox1.SelectedIndex;

                        int newIndex =
                            (e.KeyCode == Keys.PageUp)
                            ? Math.Max(0, current - visible)
                            : Math.Min(ListBox1.Items.Count - 1, current + visible);

                        // 複数選択クリア
                        ListBox1.ClearSelected();

                        // 単一選択を復活させる
                        ListBox1.SetSelected(newIndex, true);

                        // スクロール位置も合わせる
                        ListBox1.TopIndex = newIndex;

                        // 範囲選択状態を初期化（←ここが抜けると範囲選択が壊れる）
                        selectionAnchor = newIndex;
                        selectionCurrent = newIndex;
                    }
                    Label_Count.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
                    break;

                case Keys.A:
                    if ((ModifierKeys & Keys.Control) == Keys.Control && !ctrlAHandled)
                    {
                        // ctrlAHandled stops key repeat from reselecting every row while A is
                        // held; ListBox1_KeyUp clears it when A is released.
                        ctrlAHandled = true; // 一度だけ処理
                        ListBox1.ClearSelected();
                        for (int i = 0; i < ListBox1.Items.Count; i++)
                            ListBox1.SetSelected(i, true);

                        // 範囲選択用の状態をリセット（重要）
                        selectionAnchor = ListBox1.SelectedIndex;
                        selectionCurrent = selectionAnchor;
                    }
                    break;
            }
            // The label is refreshed after every key, including ones no case above handles.
            Label_Count.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";
        }

        /// <summary>
        /// Marking each character handled keeps it from reaching the list's own jump to a row by
        /// typed letter.
        /// </summary>
        private void ListBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // ListBoxに続けて入力する場合、正しく働かないので無効化する
            e.Handled = true;
        }

        /// <summary>
        /// Each key release with rows present sends focus back to the search box, so the list keeps
        /// focus only while a key is down; with an empty list nothing here runs, ctrlAHandled
        /// included.
        /// </summary>
        private void ListBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (ListBox1.Items.Count > 0)
            {
                if (e.KeyData == Keys.PageUp || e.KeyData == Keys.PageDown)
                {
                    e.Handled = false;
                    Label_Count.Text = (ListBox1.SelectedIndex + 1).ToString() + " / " + ListBox1.Items.Count.ToString();
                }
                // Ctrl+Aもクリアしておく
                if (e.KeyCode == Keys.A) ctrlAHandled = false;

                // Shiftキー離したらダブルクリック状態を解除(直前のWindowsエクスプローラーと同一動作)
                if (e.KeyCode == Keys.ShiftKey)
                {
                    lastExplicitSelection = -1;
                }
                shiftMode = false;
                TextBox_Search.Focus();
            }
        }

        private void ListBox1_MouseDown(object sender, MouseEventArgs e)
        {
            // Every press, of any button and anywhere in the list, sets dropMode to 2 and clears
            // isDraggingOutsideList before any other check.
            _fm3.dropMode = 2;

            _fm1.isDraggingOutsideList = false;

            if (e.Button != MouseButtons.Left)
            {
                // Clearing mouseDownPoint keeps ListBox1_MouseMove from starting a drag with any
                // button but the left one.
                mouseDownPoint = Point.Empty;
                return;
            }

            ListBox listbox = (ListBox)sender;

            int clickedIndex = listbox.IndexFromPoint(e.X, e.Y);
            // A press below the last row starts no drag here and leaves the mirror unchanged.
            if (clickedIndex < 0)
                return; // 空白クリック

            // ドラッグ開始位置を保存
            dragStarted = false;
            dragSuppressSelection = false;

            mouseDownPoint = new Point(e.X, e.Y);

            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;


            // --- Ctrl+Click（選択トグル）---
            if (ctrl)
            {
                // The list toggles its own selection on Ctrl+click; this only keeps the mirror in
                // step, and the range ends are left as they were.
                if (selectedIndices.Contains(clickedIndex))
                    selectedIndices.Remove(clickedIndex);
                else
                    selectedIndices.Add(clickedIndex);
                return;
            }

            // --- Shift+Click（範囲選択）---
            if (shift)
            {

                // Anchor が未設定なら今回クリックを Anchor にする
                if (selectionAnchor < 0)
                    selectionAnchor = clickedIndex;
                // 範囲
                int start = Math.Min(selectionAnchor, clickedIndex);
                // Example: anchor 2 and a Shift+click on row 6 select rows 2 to 6 in the list and
                // the mirror; the anchor stays 2, so a further Shift+click on row 4 gives rows 2
                // to 4.
                int end = Math.Max(selectionAnchor, clickedIndex);

                int top = listbox.TopIndex;   // ← 表示位置を保存

                // BeginUpdate and EndUpdate hold redrawing while rows are selected one by one, and
                // TopIndex is put back afterwards so the selection does not scroll the list.
                listbox.BeginUpdate();
                listbox.SelectedIndices.Clear();
                selectedIndices.Clear();

                for (int i = start; i <= end; i++)
                {
                    listbox.SetSelected(i, true);
                    selectedIndices.Add(i);
                }
                listbox.EndUpdate();

                listbox.TopIndex = top;       // fixes the jump

                selectionCurrent = clickedIndex;

                return;
            }

            // 通常クリック（複数選択保護） 2025/12/14
            if (selectedIndices.Count > 1)
            {
                // 選択済みの中をクリック → そのままドラッグへ
                if (selectedIndices.Contains(clickedIndex))
                {
                    // Pressing inside a multi-row selection reapplies the mirror so those rows
                    // stay selected for a drag; if no drag follows, ListBox1_MouseUp collapses to
                    // the clicked row.
                    int top = listbox.TopIndex;   // ← 表示位置を保存

                    listbox.BeginUpdate();
                    listbox.SelectedIndices.Clear();
                    foreach (int idx in selectedIndices)
                        listbox.SetSelected(idx, true);
                    listbox.EndUpdate();

                    listbox.TopIndex = top;       // fixes the jump

                    selectionCurrent = clickedIndex;
                    return;
                }
                else
                {
                    // 未選択の項目 → 単一選択に切り替え
                    selectionAnchor = clickedIndex;
                    // Pressing outside the multi-row selection starts a new single selection and
                    // range at that row.
                    selectionCurrent = clickedIndex;
                    selectedIndices.Clear();
                    selectedIndices.Add(clickedIndex);

                    listbox.SelectedIndices.Clear();
                    listbox.SetSelected(clickedIndex, true);

                }
            }
            else
            {
                // With one row or none in the mirror it becomes the pressed row; the range ends
                // are set later by ListBox1_MouseUp.
                selectedIndices.Clear();
                selectedIndices.Add(clickedIndex);
            }
        }

        private void ListBox1_MouseMove(object sender, MouseEventArgs e)
        {
            // Point.Empty means no left press is pending, so a press exactly at (0, 0) starts no
            // drag.
            if (mouseDownPoint == Point.Empty)
                return;

            // The box has the system drag size with the press point a third of the way in from its
            // left and top. Example with a 6 by 6 drag size and a press at (60, 100): it covers x
            // 58 to 63 and y 98 to 103.
            Rectangle dragBox = new Rectangle(
                mouseDownPoint.X - SystemInformation.DragSize.Width / 3,
                mouseDownPoint.Y - SystemInformation.DragSize.Height / 3,
                SystemInformation.DragSize.Width,
                SystemInformation.DragSize.Height
            );

            if (!dragBox.Contains(e.Location))
            {
                // ドラッグ開始
                dragStarted = true;
                dragSuppressSelection = true;   // ← selection を止める

                var lb = (ListBox)sender;
                // The row comes from the press point, not the pointer now, so the dragged name is
                // the row pressed even after the pointer has moved onto another row.
                int index = lb.IndexFromPoint(mouseDownPoint);

                // 状態リセット
                // Before DoDragDrop: Mono's drag loop handles the pending mouse moves, and a press
                // still set there would start a second, nested drag.
                mouseDownPoint = Point.Empty;

                if (index >= 0)
                {
                    // Only that one file name is sent, as text, even when several rows are
                    // selected; DoDragDrop returns once the drop ends or is cancelled.
                    if (lb.Items[index] is string filename &&
                        !string.IsNullOrWhiteSpace(filename))
                    {
                        // ドラッグ実行
                        lb.DoDragDrop(filename, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll);
                    }
                }
            }
        }

        private void ListBox1_MouseUp(object sender, MouseEventArgs e)
        {
            // Clearing the press point ends any pending drag.
            mouseDownPoint = Point.Empty;

            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;

            // Ctrl / Shift が押されていたら何もしない
            if (e.Button == MouseButtons.Left && !dragStarted && !ctrl && !shift)
            {
                // A plain left click with no drag collapses to the single row under the pointer,
                // which also undoes a multi-row selection kept by ListBox1_MouseDown; Ctrl and
                // Shift releases keep what MouseDown built.
                var lb = (ListBox)sender;

                // *** 座標方式にして、GetItemRectangle は使用しない ***
                Point clientPoint = lb.PointToClient(Control.MousePosition);
                // The row is taken from the pointer position now, converted to list coordinates,
                // rather than from the event's own location.
                int index = lb.IndexFromPoint(clientPoint);

                if (index >= 0)
                {
                    lb.SelectedIndices.Clear();
                    lb.SetSelected(index, true);

                    selectedIndices.Clear();
                    selectedIndices.Add(index);

                    selectionAnchor = index;
                    selectionCurrent = index;
                }
            }

            // dragStarted is cleared only here, after the check above, so a release that ends a
            // drag skips the collapse and the next press starts fresh.
            Label_Count.Text = $"{ListBox1.SelectedIndex + 1} / {ListBox1.Items.Count}";

            // リセット
            dragStarted = false;
            dragSuppressSelection = false;
        }



        //ドラッグ時に抜けた時の出力ファイルを切替えるのに必要不可欠
        private void ListBox1_MouseLeave(object sender, EventArgs e)
        {
            // The Form1 is reached through the Form3 owner, as in Form4_Shown.
            Form1 fm1 = base.Owner?.Owner as Form1;
            // When this form is not owned by a Form3 that has a Form1 owner, leaving the list
            // changes nothing.
            if (fm1 == null) return;

            // 自分のフォーム内部から戻ったらリストに戻す
            if (this.Visible && fm1.dropSource != 11)
            {
                // Leaving the list sets dropSource to 10 unless it already holds 11, which this
                // handler never overwrites.
                fm1.dropSource = 10; // ListBox
            }
        }


        /// <summary>
        /// Button_Open on the Form1 passed to the constructor is OrangeRed while this window is
        /// active and turns Black when it loses activation.
        /// </summary>
        private void Form4_Activated(object sender, EventArgs e)
        {
            _fm1.Button_Open.BackColor = Color.OrangeRed;
        }

        private void Form4_Deactivate(object sender, EventArgs e)
        {
            _fm1.Button_Open.BackColor = Color.Black;
        }

        // ドラッグ時の挙動
        private void ListBox1_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // 右ボタンが押されたか確認
            if ((e.KeyState & 2) == 2)
            {
                // ドラッグ操作をキャンセル
                e.Action = DragAction.Cancel;
            }
        }

        private void TextBox_Search_Enter(object sender, EventArgs e)
        {
            // Set each time the search box gains focus, so input composition is on when typing a
            // search.
            this.ImeMode = ImeMode.On; // IME をオンにする
        }
    }
}
