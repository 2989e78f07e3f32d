/*
 * Lets the user browse playlist files found under the application's playlist folder in ListBox1,
 * view the songs of the chosen playlist in ListBox2, stage songs into ListBox3, and append the
 * staged songs to the owning Form1's play list. Form3_Shown fills ListBox1 together with the
 * parallel playlistPaths list and loads the first playlist, and ListBox1_Click reloads ListBox2
 * for whichever entry is clicked. Button_Right_Click moves the selected songs that exist on disk
 * from ListBox2 to ListBox3, optionally removing them from ListBox2. Button_Add_Click validates
 * the staged songs, appends them to Form1's list, rebuilds Form1's selection and next-track state,
 * and empties ListBox3. Player state lives on Form1 and is reached through Owner, and the
 * owner-draw handlers color selected rows by form activity and by which control has focus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Mob
{
    public partial class Form3 : Form
    {
        private bool canPaste;
        private string[] playlistItems = Array.Empty<string>();
        private List<string> clipboardItems = new List<string>(); //クリップボード
        private List<int> cutIndices = new List<int>(); //切り取り/コピー番号
        /// <summary>
        /// Holds the full path of each playlist file at the same index as its ListBox1 entry;
        /// Form3_Shown adds to both in the same step, and ListBox1_Click indexes this list with
        /// ListBox1.SelectedIndex.
        /// </summary>
        private List<string> playlistPaths = new List<string>();
        /// <summary>
        /// Public so other code can read it; Form3_Load sets it to 1.
        /// </summary>
        public int dropMode;
        /// <summary>
        /// Public; set to 2 after songs are appended to Form1's play list and back to 0 when this
        /// form closes.
        /// </summary>
        public int focusMode;
        private Form4? f4Instance;
        /// <summary>
        /// Set from the constructor argument; the handlers in this form reach the parent through
        /// Owner instead.
        /// </summary>
        private Form1? _fm1;
        private bool ctrlAHandled_ListBox2 = false;
        private Point mouseDownPoint = Point.Empty;
        /// <summary>
        /// Anchor and current row of ListBox2's keyboard range selection, with -1 meaning none;
        /// they are set to 0 after a playlist loads and to one row or -1 by ResetListBox2Selection.
        /// </summary>
        private int selectionAnchor2 = -1;
        private int selectionCurrent2 = -1;
        private List<int> selectedIndices2 = new();
        // 選択移動の方向
        private enum SelectionDirection2
        {
            None = 0,
            Up = 1,
            Down = 2,
        }
        private SelectionDirection2 selectionDirection2;
        private bool shiftMode = false;
        private bool dragStarted2;
        private bool ctrlAHandled = false;
        /// <summary>
        /// Public selection state for ListBox3, with -1 meaning no anchor; Button_Right_Click
        /// points anchor and current at the last selected staged row, and ListBox1_Click resets
        /// them to row 0 or -1.
        /// </summary>
        public List<int> selectedIndices3 = new List<int>();
        public int anchorIndex3 = -1;
        public int selectionCurrent3 = -1;
        private Point mouseDownPoint3 = Point.Empty;
        private bool dragStarted3;
        /// <summary>
        /// Read by both draw handlers; only while true can a focused list show its selection in the
        /// system highlight color, otherwise selected rows get the pale blue fill.
        /// </summary>
        public bool Form3Active = true;
        private List<int> listBox2ToMCIndex = new();

        private System.ComponentModel.IContainer components;
        public ListBox ListBox1;
        public ListBox ListBox2;
        public ListBox ListBox3;
        private ContextMenuStrip FormContextMenuStrip;
        private ToolStripMenuItem SaveSToolStripMenuItem1;
        private ToolStripMenuItem DeleteDToolStripMenuItem1;
        private ContextMenuStrip ListContextMenuStrip;
        private ToolStripMenuItem CopyCToolStripMenuItem;
        private ToolStripMenuItem CutXToolStripMenuItem;
        private ToolStripMenuItem InsertIToolStripMenuItem;
        private ToolStripMenuItem UToolStripMenuItem;
        private ToolStripMenuItem DToolStripMenuItem;
        private ToolStripMenuItem SortSToolStripMenuItem;
        private ToolStripMenuItem AscendingAToolStripMenuItem;
        private ToolStripMenuItem DescendingDToolStripMenuItem;
        private ToolStripMenuItem RandomRToolStripMenuItem;
        private ToolStripMenuItem ClearDToolStripMenuItem;
        private ToolStripMenuItem ClearAllAToolStripMenuItem;
        public Button Button_Add;
        public TextBox TextBox_search;
        public TextBox TextBox_MusicSearch;
        public RadioButton RadioButton_Resume;
        public RadioButton RadioButton_Clear;
        public ToolStripMenuItem FileFToolStripMenuItem;
        public Button Button_Right;
        public MenuStrip MenuStrip1;
        private ToolStripMenuItem ExportEToolStripMenuItem;
        private ToolStripMenuItem SaveSToolStripMenuItem2;
        private ToolStripMenuItem PlaylistTToolStripMenuItem;
        private ToolStripMenuItem SaveSToolStripMenuItem;
        private ToolStripMenuItem MusicMToolStripMenuItem;
        private ToolStripMenuItem DeleteDToolStripMenuItem;
        private ToolStripMenuItem ExportEToolStripMenuItem1;
        private ContextMenuStrip RewriteContextMenuStrip;
        private ToolStripMenuItem PlaylistItemWToolStripMenuItem;
        private ToolStripMenuItem RewriteRToolStripMenuItem;
        private ToolStripMenuItem RewriteRToolStripMenuItem1;
        private ToolStripMenuItem DeleteIToolStripMenuItem;
        private ToolStripMenuItem DeleteIToolStripMenuItem1;
        private ToolStripMenuItem AddMusicMToolStripMenuItem;
        private ToolStripMenuItem AddMusicMToolStripMenuItem1;

        public Form3(Form1 fm1)
        {
            InitializeComponent();
            _fm1 = fm1;

            // ここで Form3 のコントロールに対して Invalidate を登録
            ListBox1.LostFocus += (_, __) => ListBox1.Invalidate();
            // Selected-row colors depend on which control has focus, and a focus change does not
            // repaint the lists by itself, so each of these handlers forces a repaint of the list
            // whose colors may have changed.
            ListBox2.GotFocus += (_, __) => ListBox1.Invalidate();
            ListBox3.GotFocus += (_, __) => ListBox1.Invalidate();
            ListBox3.GotFocus += (_, __) => ListBox2.Invalidate();
            TextBox_MusicSearch.GotFocus += (_, __) => ListBox1.Invalidate();
            TextBox_MusicSearch.GotFocus += (_, __) => ListBox2.Invalidate();
            ListBox1.GotFocus += (_, __) => ListBox1.Invalidate();
            TextBox_search.GotFocus += (_, __) => ListBox1.Invalidate();

            // Activating or deactivating the form changes which selection color ListBox1 should
            // use, so it is repainted on both.
            Activated += (_, __) => ListBox1.Invalidate();
            Deactivate += (_, __) => ListBox1.Invalidate();
        }

        private void Form3_Load(object sender, EventArgs e)
        {
            // Everything after this needs the parent, so without a Form1 owner the warning is
            // shown and layout, owner-draw setup and theme are all skipped.
            if (Owner is not Form1 fm1)
            {
                MessageBox.Show("Form1が親フォームとして設定されていません。",
                                "Mob",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }
            KeyPreview = true;
            StartPosition = FormStartPosition.Manual;
            // The form is placed at a fixed offset from the parent and then pushed back inside the
            // parent's screen working area.
            var workingArea = Screen.FromControl(fm1).WorkingArea;
            int left, top;
            if (fm1.WindowState == FormWindowState.Maximized)
            {
                left = fm1.Location.X + 770;
                top = fm1.Location.Y + 200;
            }
            else
            {
                left = fm1.Location.X + 350;
                top = fm1.Location.Y + 30;
            }
            // Example: working area right edge 1920, form width 600, computed left 1500; 1500 +
            // 600 = 2100 exceeds 1920, so left becomes 1920 - 600 - 20 = 1300.
            if (left + this.Width > workingArea.Right)
            {
                left = workingArea.Right - this.Width - 20;
            }
            if (top + this.Height > workingArea.Bottom)
            {
                top = workingArea.Bottom - this.Height - 20;
            }
            // These checks run after the right and bottom ones, so for a form larger than the
            // working area the left and top edges win and sit 20 pixels inside it.
            if (left < workingArea.Left)
            {
                left = workingArea.Left + 20;
            }
            if (top < workingArea.Top)
            {
                top = workingArea.Top + 20;
            }
            Location = new Point(left, top);
            // ListBox2 gets its own draw handler because it also checks each song's file on disk;
            // ListBox1 and ListBox3 share the common one.
            if (ListBox2 is not null)
            {
                ListBox2.DrawMode = DrawMode.OwnerDrawFixed;
                ListBox2.Font = new Font("MS UI Gothic", 13.8f);
                // Fixed 20-pixel rows, since OwnerDrawFixed gives every row the same height.
                ListBox2.ItemHeight = 20;
                ListBox2.DrawItem += ListBox2_DrawItem;
            }

            foreach (var lb in new[] { ListBox1, ListBox3 })
            {
                lb.DrawMode = DrawMode.OwnerDrawFixed;
                lb.Font = new Font("MS UI Gothic", 13.8f);
                lb.ItemHeight = 20;
                lb.DrawItem += ListBox_Common_DrawItem;
            }
            dropMode = 1;

            // テーマ適用
            ApplyColorScheme(fm1.colorThemeMode);
        }
        /// <summary>
        /// Mode 0 uses system colors; modes 1 to 4 share white text, a dark navy list background
        /// and aqua radio buttons, and differ only in the form, menu and text-box background. Any
        /// other mode returns before a single property is set, so the designer colors stay.
        /// </summary>
        private void ApplyColorScheme(int mode)
        {
            Color bg, menuBg, listBg, listFg, textBg, textFg;
            BorderStyle txtBorder;
            Color btnFore;
            FlatStyle btnFlat;
            Color radioFore;

            switch (mode)
            {
                case 0: // ライト
                    bg = SystemColors.Control; menuBg = SystemColors.Control; listBg = SystemColors.Window; listFg = SystemColors.WindowText;
                    textBg = SystemColors.Window; textFg = SystemColors.WindowText; txtBorder = BorderStyle.Fixed3D; btnFore = Color.FromArgb(64, 64, 64); btnFlat = FlatStyle.Standard; radioFore = Color.Blue;
                    break;
                case 1:
                    bg = Color.Black; menuBg = Color.Black; listBg = Color.FromArgb(0, 0, 64); listFg = Color.White;
                    textBg = Color.Black; textFg = Color.White; txtBorder = BorderStyle.FixedSingle; btnFore = Color.White; btnFlat = FlatStyle.Popup; radioFore = Color.Aqua;
                    break;
                case 2:
                    bg = Color.SaddleBrown; menuBg = Color.SaddleBrown; listBg = Color.FromArgb(0, 0, 64); listFg = Color.White;
                    textBg = Color.SaddleBrown; textFg = Color.White; txtBorder = BorderStyle.FixedSingle; btnFore = Color.White; btnFlat = FlatStyle.Popup; radioFore = Color.Aqua;
                    break;
                case 3:
                    bg = Color.MidnightBlue; menuBg = Color.MidnightBlue; listBg = Color.FromArgb(0, 0, 64); listFg = Color.White;
                    textBg = Color.MidnightBlue; textFg = Color.White; txtBorder = BorderStyle.FixedSingle; btnFore = Color.White; btnFlat = FlatStyle.Popup; radioFore = Color.Aqua;
                    break;
                case 4:
                    bg = Color.DarkSlateGray; menuBg = Color.DarkSlateGray; listBg = Color.FromArgb(0, 0, 64); listFg = Color.White;
                    textBg = Color.DarkSlateGray; textFg = Color.White; txtBorder = BorderStyle.FixedSingle; btnFore = Color.White; btnFlat = FlatStyle.Popup; radioFore = Color.Aqua;
                    break;
                default:
                    return;
            }

            BackColor = bg;
            MenuStrip1.BackColor = menuBg;
            FileFToolStripMenuItem.BackColor = menuBg;
            FileFToolStripMenuItem.ForeColor = listFg;

            foreach (var lb in new[] { ListBox1, ListBox2, ListBox3 })
            {
                lb.BackColor = listBg;
                lb.ForeColor = listFg;
                // The list border is FixedSingle in every theme, unlike the text boxes whose
                // border follows the theme.
                lb.BorderStyle = BorderStyle.FixedSingle;
            }

            foreach (var tb in new[] { TextBox_search, TextBox_MusicSearch })
            {
                tb.BackColor = textBg;
                tb.ForeColor = textFg;
                tb.BorderStyle = txtBorder;
            }

            Button_Right.ForeColor = btnFore;
            Button_Right.FlatStyle = btnFlat;
            Button_Add.ForeColor = btnFore;
            Button_Add.FlatStyle = btnFlat;

            RadioButton_Resume.ForeColor = radioFore;
            RadioButton_Clear.ForeColor = radioFore;
        }
        /// <summary>
        /// Keys are only intercepted while the owner is a Form1. Returning true marks the key as
        /// consumed, so neither this form's controls nor base processing see it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.Owner is Form1 fm1)
            {
                // Escape closes this form and returns focus to Form1's play list when it can take
                // focus and has rows, otherwise to TextBox_Fo.
                if (keyData == Keys.Escape)
                {
                    this.Close();
                    if (fm1.ListBox_PlayList != null && fm1.ListBox_PlayList.CanFocus && fm1.ListBox_PlayList.Items.Count > 0)
                    {
                        fm1.ListBox_PlayList.Focus();
                    }
                    else
                    {
                        fm1.TextBox_Fo.Focus();
                    }
                    return true;
                }
                // 親フォームにデリゲート
                if (fm1.HandleDelegatedKey(keyData))
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        private void ListBox2_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when the list has no rows, and there is nothing to draw.
            if (e.Index < 0) return;
            if (this.Owner is not Form1 fm1) return;
            String item = ListBox2.Items[e.Index] as String;
            // Blank rows are left completely undrawn, not even their background.
            if (string.IsNullOrWhiteSpace(item)) return;

            // Songs are looked up by name in the music folder under appBasePath; this check runs
            // on every repaint of every visible row, and a missing file turns the text red.
            bool invalidFile = !System.IO.File.Exists(System.IO.Path.Combine(fm1.appBasePath, "music", item));
            e.DrawBackground();

            // 選択状態
            bool isSelected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;

            // Focus in the music search box counts as list focus, so the selection keeps the
            // strong highlight while the user types a filter.
            bool searchBoxFocused = (this.ActiveControl == TextBox_MusicSearch);

            Color highlightColor = SystemColors.Highlight; // Win11で変色
            Color graySelectBack = Color.FromArgb(170, 200, 230); // 落ち着いた薄青

            // Unselected rows keep the plain background painted by DrawBackground.
            if (isSelected)
            {
                if (Form3Active && (ListBox2.Focused || searchBoxFocused))
                {
                    using (var selBrush = new SolidBrush(highlightColor))
                    {
                        e.Graphics.FillRectangle(selBrush, e.Bounds);
                    }
                }
                else
                {
                    using (var selBrush = new SolidBrush(graySelectBack))
                    {
                        e.Graphics.FillRectangle(selBrush, e.Bounds);
                    }
                }
            }

            // テキスト色
            Brush textBrush = invalidFile
                ? Brushes.Red
                : (fm1.colorThemeMode == 0
                    ? (isSelected ? Brushes.White : Brushes.Black)
                    : Brushes.White);

            var font = e.Font ?? this.Font;

            e.Graphics.DrawString(item, font, textBrush, e.Bounds);
        }
        private void ListBox_Common_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Any non-ListBox sender, or the -1 index of an empty list, draws nothing.
            if (e.Index < 0 || sender is not ListBox lb) return;

            string item = lb.Items[e.Index]?.ToString() ?? "";
            if (string.IsNullOrWhiteSpace(item)) return;

            bool isSelected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;

            Form3? form3 = lb.FindForm() as Form3;
            if (form3 == null) return;
            // Null when the owner is not a Form1; the text color below then falls back to the
            // light-theme rule.
            Form1? fm1 = form3.Owner as Form1;

            // ListBox1 判定
            bool isListBox1 = (lb.Name == "ListBox1");
            // Only ListBox1 treats focus in TextBox_search as its own; ListBox3 uses the strong
            // highlight only while it has focus itself.
            bool searchBoxFocused = (form3.ActiveControl == form3.TextBox_search);

            Color highlightColor = SystemColors.Highlight;
            Color graySelectBack = Color.FromArgb(170, 200, 230);

            e.DrawBackground();

            if (isListBox1 && isSelected)
            {
                if (form3.Form3Active && (lb.Focused || searchBoxFocused))
                {
                    using (var back = new SolidBrush(highlightColor))
                        e.Graphics.FillRectangle(back, e.Bounds);
                }
                else
                {
                    using (var back = new SolidBrush(graySelectBack))
                        e.Graphics.FillRectangle(back, e.Bounds);
                }
            }
            if (!isListBox1 && isSelected)
            {
                if (form3.Form3Active && lb.Focused)
                {
                    using (var back = new SolidBrush(highlightColor))
                        e.Graphics.FillRectangle(back, e.Bounds);
                }
                else
                {
                    using (var back = new SolidBrush(graySelectBack))
                        e.Graphics.FillRectangle(back, e.Bounds);
                }
            }

            // 文字色
            Brush textBrush = (fm1 != null && fm1.colorThemeMode != 0)
                ? Brushes.White
                : (isSelected ? Brushes.White : Brushes.Black);

            // Text is vertically centered in the 20-pixel row and left-aligned.
            using (var sf = new StringFormat
            {
                LineAlignment = StringAlignment.Center,
                Alignment = StringAlignment.Near
            })
            {
                e.Graphics.DrawString(item, lb.Font, textBrush, e.Bounds, sf);
                // The focus rectangle is drawn last so it sits on top of the fill and the text.
                e.DrawFocusRectangle();
            }
        }
        /// <summary>
        /// Rebuilds ListBox1 and playlistPaths from disk each time the form is shown, then loads
        /// the first playlist into ListBox2.
        /// </summary>
        private void Form3_Shown(object sender, EventArgs e)
        {
            if (Owner is not Form1 fm1) return;
            try
            {
                string playlistRoot = Path.Combine(fm1.appBasePath, "playlist");

                playlistPaths.Clear();
                ListBox1.Items.Clear();
                ListBox2.Items.Clear();

                // Every file of any extension in the playlist folder and all its subfolders is
                // listed; a missing folder throws, which the catch below logs and shows.
                var files = Directory.GetFiles(playlistRoot, "*", SearchOption.AllDirectories);
                foreach (var f in files)
                {
                    var fileName = Path.GetFileName(f);
                    var directoryPath = Path.GetDirectoryName(f);

                    if (!string.IsNullOrEmpty(directoryPath))
                    {
                        // The label carries the file's immediate parent folder in brackets, for
                        // example playlist/rock/a.txt shows as "[rock] a.txt" and a file directly
                        // in the root shows "[playlist] a.txt".
                        var dirName = new DirectoryInfo(directoryPath).Name;
                        ListBox1.Items.Add($"[{dirName}] {fileName}");
                        playlistPaths.Add(Path.Combine(directoryPath, fileName));
                    }
                }
                if (ListBox1.Items.Count > 0)
                    ListBox1.SetSelected(0, true);

                // 選ばれているプレイリストで ListBox2 を更新
                if (playlistPaths.Count > 0)
                {
                    string playlistFile = playlistPaths[ListBox1.SelectedIndex];
                    ListBox2.BeginUpdate();
                    LoadPlaylistToListBox2(playlistFile);
                    ListBox2.ClearSelected();
                    ResetRangeState2();
                    ListBox2.EndUpdate();

                    // Anchor and current are set to row 0 while selectedIndices2 is left empty,
                    // because ClearSelected left no row selected.
                    ListBox2.TopIndex = 0;
                    selectedIndices2.Clear();
                    selectionAnchor2 = 0;
                    selectionCurrent2 = 0;
                }

                // Clear mode is the default, so moving songs to ListBox3 removes them from
                // ListBox2 unless Resume is chosen.
                RadioButton_Clear.Checked = true;
                RadioButton_Clear.TabStop = false;
                TextBox_search.Focus();
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Edit Open", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        private void Form3_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Public value reset to 0 whenever the form closes.
            this.focusMode = 0;
        }
        /// <summary>
        /// Appends one line per call to log/error.txt under appBasePath, creating the folder if
        /// needed, in the form "[time] [name] [mode] [err] -&gt;". Nothing is written when the
        /// owner is not a Form1, and a failure to write shows a warning instead of throwing.
        /// </summary>
        public void Error(string name, string mode, string err)
        {
            try
            {
                if (this.Owner is not Form1 fm1) return;
                string logDir = Path.Combine(fm1.appBasePath, "log");
                Directory.CreateDirectory(logDir);

                string logPath = Path.Combine(logDir, "error.txt");
                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                using (StreamWriter writer = new StreamWriter(logPath, append: true, Encoding.UTF8))
                {
                    writer.WriteLine($"[{time}] [{name}] [{mode}] [{err}] ->");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ログ保存に失敗しました: " + ex.Message,
                                    "Error Logging",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
            }
        }

        private void Button_Right_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.Owner is not Form1 fm1) return;
                // For a multi-selection SelectedIndex is the lowest selected row; it is read
                // before any removal and decides which row is selected afterwards.
                int prvIndex = ListBox2.SelectedIndex;

                var playableFiles = new List<string>();
                var unplayableFiles = new List<string>();
                // Selected songs are split by whether their file exists in the music folder; blank
                // rows are ignored.
                foreach (string item in ListBox2.SelectedItems)
                {
                    if (string.IsNullOrWhiteSpace(item)) continue;

                    if (!File.Exists(Path.Combine(fm1.appBasePath, "music", item)))
                    {
                        unplayableFiles.Add(item);
                    }
                    else
                    {
                        playableFiles.Add(item);
                    }
                }
                if (unplayableFiles.Count > 0)
                {
                    // When no selected song exists on disk nothing is staged and ListBox2
                    // selection falls back to its first row.
                    if (playableFiles.Count == 0)
                    {
                        MessageBox.Show("選択された曲はすべて再生できないため、プレイリストに追加されませんでした。");
                        ListBox2.ClearSelected();
                        if (ListBox2.Items.Count > 0)
                        {
                            ListBox2.SetSelected(0, true);
                        }
                        return;
                    }
                    // With a mix, the user is told how many songs are skipped and only the
                    // playable ones are staged.
                    MessageBox.Show($"再生できない曲が {unplayableFiles.Count} 曲含まれています。");
                }
                // With nothing selected in ListBox2 there is nothing to stage.
                if (playableFiles.Count == 0) return;
                // Index where the first staged row lands; with 3 rows already in ListBox3 and 2
                // added, the new rows are 3 and 4 and row 3 is selected below.
                int beforeAdd = ListBox3.Items.Count;
                foreach (var track in playableFiles)
                {
                    ListBox3.Items.Add(track);
                }
                ListBox2.BeginUpdate();
                // In Resume mode ListBox2 keeps its rows and selection, and only the collapse to
                // one row at the end applies.
                if (RadioButton_Clear.Checked == true)
                {
                    // ListBox2 内で選択された項目を削除
                    foreach (int index in ListBox2.SelectedIndices.Cast<int>().OrderByDescending(x => x))
                    {
                        ListBox2.Items.RemoveAt(index);
                    }

                    // 再生不可曲を ListBox2 の先頭に追加
                    for (int i = unplayableFiles.Count - 1; i >= 0; i--)
                    {
                        ListBox2.Items.Insert(0, unplayableFiles[i]);
                    }

                    // Clear選択
                    ListBox2.ClearSelected();

                    if (ListBox2.Items.Count > 0)
                    {
                        // Otherwise the row just above the old position is chosen, for example a
                        // first selected row of 4 leads to row 3 being selected.
                        if (prvIndex == 0 || unplayableFiles.Count > 0)
                        {
                            // 先頭を選んでいた場合 or 再生不可曲がある場合 → 先頭を選択
                            ListBox2.SetSelected(0, true);
                        }
                        else
                        {
                            // 最後に選んでいた位置の1つ前を選択
                            ListBox2.SetSelected(Math.Max(0, prvIndex - 1), true);
                        }
                    }
                }

                ListBox2.EndUpdate();
                if (ListBox3.Items.Count == 0)
                {
                    TextBox_MusicSearch.Focus();
                }
                else
                {
                    ListBox3.SetSelected(beforeAdd, true);
                    ListBox3.Focus();
                    // 選択状態を記録
                    selectedIndices3.Clear();
                    // selectedIndices3 is rebuilt from the control's actual selection, so it also
                    // holds any rows that were already selected in ListBox3.
                    foreach (int i in ListBox3.SelectedIndices)
                    {
                        selectedIndices3.Add(i);
                    }
                    // Anchor/Current を「末尾」にリセット
                    if (selectedIndices3.Count > 0)
                    {
                        int lastIdx = selectedIndices3[^1];
                        this.anchorIndex3 = lastIdx;
                        this.selectionCurrent3 = lastIdx;
                    }
                    else
                    {
                        this.anchorIndex3 = -1;
                        this.selectionCurrent3 = -1;
                    }
                }
                // Collapses ListBox2 to a single selected row, the lowest one selected, so the
                // range-selection fields match what is shown.
                ResetListBox2Selection(ListBox2.SelectedIndex);
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Right Click", ex.Message);
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Makes the tracked range state and the control agree on exactly one selected row; for a
        /// negative index only the tracked state is cleared and the control's selection is left as
        /// it is.
        /// </summary>
        void ResetListBox2Selection(int newIndex)
        {
            // 範囲状態をリセット（shiftなし）
            ResetRangeState2();

            if (newIndex >= 0)
            {
                // 単一選択としてアンカーとカレントをセット
                selectionAnchor2 = newIndex;
                selectionCurrent2 = newIndex;

                // 選択インデックスを1件に限定
                selectedIndices2.Clear();
                selectedIndices2.Add(newIndex);

                // 既存の選択を全解除してから1件だけ選択状態にする（見た目と内部状態を一致させる）
                ListBox2.ClearSelected();
                ListBox2.SetSelected(newIndex, true);
            }
            else
            {
                // 無効インデックスだった場合は完全にクリア
                selectionAnchor2 = -1;
                selectionCurrent2 = -1;
                selectedIndices2.Clear();
            }
        }
        private void Button_Add_Click(object sender, EventArgs e)
        {
            // ListBox3 に1件も無ければ何もしない（UI一致）
            if (ListBox3.Items.Count == 0)
            {
                MessageBox.Show("リストに曲がありません");
                return;
            }

            try
            {
                if (this.Owner is not Form1 fm1) return;
                // Row count before appending, which is also the index of the first appended row.
                int prvIndex = fm1.ListBox_PlayList.Items.Count;

                // 再生可能チェック
                var playableFiles = new List<string>();
                // Only the file name of each staged row is kept, so any folder part is dropped and
                // the song is looked up in the music folder. .mp4 and .mov rows are rejected with
                // a message, rows failing IsSupportedExtension are skipped silently, and rows
                // failing IsValidDuration are rejected with a message.
                foreach (string item in ListBox3.Items)
                {
                    if (string.IsNullOrWhiteSpace(item)) continue;

                    string ext = Path.GetExtension(item)?.ToLowerInvariant() ?? "";
                    string fileName = Path.GetFileName(item);
                    string fullPath = Path.Combine(fm1.appBasePath, "music", fileName);

                    if (ext == ".mp4" || ext == ".mov")
                    {
                        MessageBox.Show($"{fileName} は再生できません");
                        continue;
                    }
                    if (!Form2.NAudioFileValidator.IsSupportedExtension(ext))
                        continue;

                    if (!Form2.NAudioFileValidator.IsValidDuration(fullPath))
                    {
                        MessageBox.Show($"{fileName} は曲の時間が0.1秒以下です");
                        continue;
                    }
                    playableFiles.Add(fileName);
                }

                // When every staged song was skipped nothing is appended: the player keeps its
                // rows, selection and next track, and the staging list is cleared as below.
                if (playableFiles.Count == 0)
                {
                    ListBox3.Items.Clear();
                    return;
                }

                // プレイリスト行へ追加（挿入はしない）
                fm1.ListBox_PlayList.BeginUpdate();
                foreach (var fileName in playableFiles)
                {
                    fm1.ListBox_PlayList.Items.Add(fileName);
                }
                fm1.ListBox_PlayList.EndUpdate();

                // Open からの更新として再計算して欲しいフラグ
                fm1.isChangeList = true;

                // ---- 選択セットを作る ----
                fm1.selectedIndices.Clear();

                // Playing keeps the playing row plus every new row: PlayIndex 2, 5 existing rows
                // and 3 added give {2, 5, 6, 7}.
                if (fm1.isPlaying)
                {
                    // 再生中は「現在再生行」を保持して、その後に追加分を昇順で選択
                    fm1.selectedIndices.Add(fm1.PlayIndex);
                    for (int i = 0; i < playableFiles.Count; i++)
                    {
                        fm1.selectedIndices.Add(prvIndex + i);
                    }
                }
                else
                {
                    // Stopped with an empty list selects only row 0, even when several songs were
                    // added.
                    if (prvIndex == 0)
                    {
                        // 停止中かつ空 → 0をNextにして再生準備
                        fm1.selectedIndices.Add(0);
                        fm1.PlayIndex = 0;
                        fm1.NextIndex = 0;
                    }
                    else
                    {
                        // 停止中かつ、すでに曲がある → 追加分を昇順で選択し、最初を次のトラックへ
                        for (int i = 0; i < playableFiles.Count; i++)
                        {
                            fm1.selectedIndices.Add(prvIndex + i);
                        }
                        // PlayIndex / NextIndex は昇順の先頭
                        fm1.PlayIndex = fm1.selectedIndices[0];
                        fm1.NextIndex = fm1.PlayIndex;
                    }
                }

                // 選択セットでプレイリストの選択を反映
                fm1.ListBox_PlayList.ClearSelected();
                foreach (int i in fm1.selectedIndices)
                {
                    // Bounds check on each index before it is selected in Form1's list.
                    if (i >= 0 && i < fm1.ListBox_PlayList.Items.Count)
                        fm1.ListBox_PlayList.SetSelected(i, true);
                }
                fm1.ListBox_PlayList.Refresh();

                // 再生していない場合
                if (!fm1.isPlaying)
                {
                    // For {5, 6, 7} the anchor is 5, the current row 7 and the next track row 5;
                    // for the empty-list case all of them are 0.
                    int first = fm1.selectedIndices[0];
                    int last = fm1.selectedIndices.Last();
                    fm1.selectionAnchor = first;
                    fm1.selectionCurrent = last;
                    fm1.oldCurrent = first;
                    fm1.NextIndex = first;
                    fm1.isShiftDown = false;
                    fm1.isFirstUpAfterAdd = true;
                    // Loaded once its row is selected, so the waveform is that row's.
                    fm1.LoadTrackAtNextIndex();
                }
                else
                {
                    // 再生中は追加分の先頭をアンカーに、next ラベル更新、準備のみ
                    int current = prvIndex;
                    fm1.selectionAnchor = current;
                    fm1.selectionCurrent = current;
                    fm1.oldCurrent = current;
                    fm1.NextIndex = current;
                    fm1.Label_NextMusic.Text = fm1.ListBox_PlayList.Items[fm1.NextIndex].ToString();
                    fm1.isShiftDown = false;
                    fm1.isFirstUpAfterAdd = true;
                    fm1.PrepareNextTrack();
                }

                // 左リストはクリア
                ListBox3.BeginUpdate();
                ListBox3.Items.Clear();
                ListBox3.EndUpdate();

                // Runs after NextIndex is final, so the labels show the new next-track number.
                ListCount();          // Label_*系のUI更新
                fm1.ChangeForm = 2;
                fm1.ListBox_PlayList.Focus();
                focusMode = 2;
            }
            catch (Exception ex)
            {
                MessageBox.Show("再生準備中にエラーが発生しました: " + ex.Message);
            }
        }
        /// <summary>
        /// Shows the play list's row count and the 1-based next-track number; NextIndex 4 is shown
        /// as "5".
        /// </summary>
        private void ListCount()
        {
            if (this.Owner is not Form1 fm1) return;
            fm1.Label_Cnt.Text = fm1.ListBox_PlayList.Items.Count.ToString();
            int nextNumber = fm1.NextIndex + 1;
            if (fm1.isPlaying)
            {
                // While playing, a next track equal to the playing row is shown in Label_Sel with
                // Label_SelNxt cleared; a different next track only updates Label_SelNxt, leaving
                // Label_Sel as it was.
                if (fm1.PlayIndex == fm1.NextIndex)
                {
                    fm1.Label_Sel.Text = nextNumber.ToString();
                    fm1.Label_SelNxt.Text = "";
                }
                else
                {
                    fm1.Label_SelNxt.Text = nextNumber.ToString();
                }
            }
            else
            {
                fm1.Label_Sel.Text = nextNumber.ToString();
                fm1.Label_SelNxt.Text = "";
            }
        }

        private void ListBox1_Click(object sender, EventArgs e)
        {
            if (Owner is not Form1) return;
            if (ListBox1.Items.Count == 0) return;

            try
            {
                // Relies on ListBox1 entries and playlistPaths sharing indices.
                string playlistFile = playlistPaths[ListBox1.SelectedIndex];
                ListBox2.BeginUpdate();
                LoadPlaylistToListBox2(playlistFile);
                // The current music search text is reapplied, so the filter survives switching
                // playlists.
                FilterListBox2ByKeyword(TextBox_MusicSearch.Text);
                ListBox2.ClearSelected();
                ResetRangeState2();
                ListBox2.EndUpdate();

                ListBox2.TopIndex = 0;
                selectedIndices2.Clear();
                selectionAnchor2 = 0;
                selectionCurrent2 = 0;

                // ListBox3 keeps its staged rows; only its selection is cleared, and the tracked
                // anchor, current and selected index list are set to row 0 when it has rows.
                ListBox3.BeginUpdate();
                ListBox3.ClearSelected();
                anchorIndex3 = -1;
                selectionCurrent3 = -1;
                ListBox3.EndUpdate();

                ListBox3.TopIndex = 0;
                selectedIndices3.Clear();
                if (ListBox3.Items.Count > 0)
                {
                    anchorIndex3 = 0;
                    selectionCurrent3 = 0;
                    selectedIndices3.Add(0);
                }
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox1 Click", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
