/*
 * Keyboard handling for the edit form's three lists: ListBox1 lists playlist files found by the
 * search box, ListBox2 shows the tracks of the chosen playlist, and ListBox3 is reached by
 * Ctrl+Right or filled through Button_Add. Key-down handlers move the ListBox1 selection by hand
 * and empty ListBox2, and the matching key-up handlers reload the tracks through ButtonDown or
 * ButtonUP, which read the file, filter it by the music search text and reset the anchor. ListBox2
 * keeps a range selection in shared fields: selectionAnchor2 and selectionCurrent2 (-1 means no
 * range yet) and selectedIndices2, which mirrors the selected rows. Shift moves grow that range
 * from the anchor, and plain moves collapse it to one row. playlistPaths runs in step with the
 * ListBox1 rows by index, and TextBox_search_TextChanged fills both together.
 */
namespace Mob
{
    public partial class Form3 : Form
    {
        #region Method
        #region ListBox1

        /// <summary>
        /// コントロールキー＋方向キーを無効化
        /// </summary>
        private void ListBox1_KeyDown(object? sender, KeyEventArgs e)
        {
            // Any exception is passed to Error with the form and handler names and is also shown
            // in a message box.
            try
            {
                if (base.Owner is not Form1 parentForm)
                {
                    return;
                }
                // The key is marked handled before anything else, so the ListBox does not also
                // move its own selection; every move below is done by hand.
                e.Handled = true;
                // With no playlists there is nothing to move, and the Ctrl shortcuts further down
                // are skipped as well.
                if (ListBox1.Items.Count == 0)
                {
                    return;
                }
                switch (e.KeyCode)
                {
                    case Keys.PageUp:
                    case Keys.PageDown:
                        {
                            // The page is the number of whole rows that fit in the client area.
                            // For example, a height of 200 and an item height of 20 give 10. From
                            // index 3, PageUp gives Max(0, -7) = 0. With 25 items, PageDown from
                            // index 20 gives Min(24, 30) = 24.
                            int pageSize = ListBox1.ClientSize.Height / ListBox1.ItemHeight;
                            int oldIndex = ListBox1.SelectedIndex;
                            int newIndex = e.KeyCode == Keys.PageUp
                                           ? Math.Max(0, oldIndex - pageSize)
                                           : Math.Min(ListBox1.Items.Count - 1, oldIndex + pageSize);
                            ListBox1.ClearSelected();
                            ListBox1.SetSelected(newIndex, true);
                            // The new row is scrolled to the top of the list, so each page step
                            // shows a fresh screen.
                            ListBox1.TopIndex = newIndex;
                            // The tracks of the playlist being left are dropped here. The keys
                            // reload them in ListBox1_KeyUp.
                            ListBox2.Items.Clear();
                            selectedIndices2.Clear();
                            break;
                        }
                    case Keys.Up:
                        {
                            int oldIndex = ListBox1.SelectedIndex;
                            ListBox1.ClearSelected();
                            // Up wraps around: with 5 playlists, index 0 goes to 4. Otherwise it
                            // moves one row up.
                            ListBox1.SetSelected(oldIndex == 0 ? ListBox1.Items.Count - 1 : oldIndex - 1, true);
                            // As with the page keys, the tracks are cleared now and reloaded in
                            // ListBox1_KeyUp.
                            ListBox2.Items.Clear();
                            selectedIndices2.Clear();
                            break;
                        }
                    case Keys.Down:
                        {
                            int oldIndex = ListBox1.SelectedIndex;
                            ListBox1.ClearSelected();
                            // Down wraps around the other way: with 5 playlists, index 4 goes to
                            // 0.
                            ListBox1.SetSelected(oldIndex == ListBox1.Items.Count - 1 ? 0 : oldIndex + 1, true);
                            ListBox2.Items.Clear();
                            selectedIndices2.Clear();
                            break;
                        }
                }
                // Ctrl+Right jumps to the track list. Focus goes to TextBox_MusicSearch, and the first
                // track becomes both the selection and the range anchor, so a later Shift move
                // extends from the top.
                if (e.KeyCode == Keys.Right && (Control.ModifierKeys & Keys.Control) == Keys.Control)
                {
                    TextBox_MusicSearch.Focus();
                    if (ListBox2.Items.Count > 0)
                    {
                        // BeginUpdate and EndUpdate keep ListBox2 from redrawing while its
                        // selection is cleared and the range is set to -1.
                        ListBox2.BeginUpdate();
                        ListBox2.ClearSelected();
                        ResetRangeState2();
                        ListBox2.EndUpdate();

                        // The anchor is set to 0 explicitly after the reset, and selectedIndices2
                        // is rebuilt to hold only that row, so it matches the single SetSelected
                        // call that follows.
                        ListBox2.TopIndex = 0;
                        selectedIndices2.Clear();
                        selectedIndices2.Add(0);
                        selectionAnchor2 = 0;
                        selectionCurrent2 = 0;
                        ListBox2.SetSelected(0, true);
                    }

                    TextBox_MusicSearch.Focus();
                }
                else if (e.KeyCode == Keys.D2 && (Control.ModifierKeys & Keys.Control) == Keys.Control && ListBox3.Items.Count > 0)
                {
                    // Ctrl+2 clicks Button_Add only when ListBox3 has items.
                    Button_Add.PerformClick();
                    // After the add, focus goes back to the playlist search box.
                    TextBox_search.Focus();
                }
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox1 Key Down", ex.Message);
                MessageBox.Show(ex.Message);
                return;
            }
        }


        /// <summary>
        /// Windowsの警告音を抑止
        /// </summary>
        private void ListBox1_KeyPress(object? sender, KeyPressEventArgs e)
        {
            // Every character is marked handled, so no typed key reaches the ListBox's default
            // character processing.
            e.Handled = true;
        }

        /// <summary>
        /// Holding Up or Down repeats KeyDown but raises KeyUp only once, so the selected playlist
        /// file is read only when the key is released. Up, Down, PageUp and PageDown load tracks
        /// here; the page keys pressed in the search box arrive here too, as focus has moved.
        /// </summary>
        private void ListBox1_KeyUp(object? sender, KeyEventArgs e)
        {
            if (base.Owner is not Form1 parentForm)
            {
                return;
            }
            // The switch is on KeyData, which includes modifiers, so only bare keys match here;
            // Shift+Down or Ctrl+Up do nothing on release.
            switch (e.KeyData)
            {
                case Keys.Tab:
                    // Tab hands focus to the owner's ListBox_PlayList. Here focusMode is 1, while
                    // ListBox2_KeyUp sets 2, which records which list Tab left from.
                    parentForm.ChangeForm = 2;
                    parentForm.ListBox_PlayList.Focus();
                    focusMode = 1;
                    break;
                case Keys.Down:
                    // Tracks are loaded once, on release, and the caret goes back to the search
                    // box so typing can go on.
                    ButtonDown();
                    TextBox_search.Focus();
                    break;
                case Keys.Up:
                    ButtonUP();
                    TextBox_search.Focus();
                    break;
                case Keys.PageUp:
                case Keys.PageDown:
                    // The page keys load through ButtonDown, like Down, but keep focus where it
                    // is.
                    ButtonDown();
                    break;
            }
        }

        /// <summary>
        /// 再生リスト選択（下）
        /// </summary>
        private void ButtonDown()
        {
            // The tracks of the selected playlist are reloaded, narrowed by the music search text,
            // and the first track is made the anchor. A failure is only logged through Error; no
            // message box is shown.
            try
            {
                #region CreateNextPlaybackList
                LoadSelectedPlaylistItems();
                FilterListBox2ByKeywordNoSelection(TextBox_MusicSearch.Text);
                ResetListBox2Anchor();
                #endregion CreateNextPlaybackList
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox1 Key Down", ex.Message);
                return;
            }
        }

        /// <summary>
        /// 再生リスト選択（上）
        /// </summary>
        private void ButtonUP()
        {
            // The same three steps as ButtonDown. The only difference is the handler label passed
            // to Error.
            try
            {
                #region CreateNextPlaybackList
                LoadSelectedPlaylistItems();
                FilterListBox2ByKeywordNoSelection(TextBox_MusicSearch.Text);
                ResetListBox2Anchor();
                #endregion CreateNextPlaybackList
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox1 Key Up", ex.Message);
                return;
            }
        }

        /// <summary>
        /// Reads the playlist file at the same index as the ListBox1 selection. If nothing is
        /// selected, the index is -1 and the list lookup throws; ButtonDown and ButtonUP catch
        /// that. Every non-blank line becomes one entry, so the lines "a", "", "  ", "b" give
        /// playlistItems = {"a", "b"}.
        /// </summary>
        private void LoadSelectedPlaylistItems()
        {
            string targetPlaylist = playlistPaths[ListBox1.SelectedIndex];

            List<string> allLines = new List<string>();

            // The file is read as UTF-8, and the reader is closed when the block ends, even after
            // an exception.
            using (var sr = new StreamReader(targetPlaylist, System.Text.Encoding.UTF8))
            {
                string? line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue; // 空行はスキップ

                    allLines.Add(line);
                }

                // playlistItems is replaced only after the whole file has been read, so a read
                // error leaves the earlier array in place.
                playlistItems = allLines.ToArray();
            }
        }

        /// <summary>
        /// Resets only the range fields, not the ListBox2 highlight. When ListBox2 has rows, track
        /// 0 becomes the anchor, the current end and the only entry in selectedIndices2. When it is
        /// empty, all three show no range: both indices become -1 and the list is cleared.
        /// </summary>
        private void ResetListBox2Anchor()
        {
            if (ListBox2.Items.Count > 0)
            {
                selectedIndices2.Clear();
                selectedIndices2.Add(0);
                selectionAnchor2 = 0;
                selectionCurrent2 = 0;
            }
            else
            {
                selectedIndices2.Clear();
                selectionAnchor2 = -1;
                selectionCurrent2 = -1;
            }
        }

        /// <summary>
        /// リストボックス内選曲範囲を半角英数に変換
        /// </summary>
        private void ListBox1_Enter(object sender, EventArgs e)
        {
            // Switches the input method to alphanumeric whenever ListBox1 gets focus.
            ListBox1.ImeMode = ImeMode.Alpha;
        }
        #endregion ListBox1

        #region TextBox_search
        /// <summary>
        /// The search box acts as the keyboard front end for ListBox1. Left and Right move the
        /// caret, Backspace passes through, and Up, Down and the page keys move the playlist
        /// selection while the text keeps focus.
        /// </summary>
        private void TextBox_search_KeyDown(object? sender, KeyEventArgs e)
        {
            try
            {
                if (base.Owner is not Form1 parentForm)
                {
                    return;
                }
                bool listbox1HasItems = ListBox1.Items.Count > 0;
                bool listbox3HasItems = ListBox3.Items.Count > 0;
                // Bare Left and Right match here. Ctrl+Left and Ctrl+Right carry the Control flag
                // in KeyData, so they fall to the default branch.
                switch (e.KeyData)
                {
                    case Keys.Left:
                        {
                            // 左矢印キーでテキスト内のカーソルを左に移動
                            if (TextBox_search.SelectionStart > 0)
                                TextBox_search.SelectionStart--;
                            e.Handled = true;  // 左矢印キーの処理をここで終了（リストボックス移動を防止）
                            break;
                        }
                    case Keys.Right:
                        {
                            // 右矢印キーでテキスト内のカーソルを右に移動
                            if (TextBox_search.SelectionStart < TextBox_search.Text.Length)
                                TextBox_search.SelectionStart++;
                            e.Handled = true;  // 右矢印キーの処理をここで終了（リストボックス移動を防止）
                            break;
                        }
                    default:
                        {
                            // Backspace is left to the TextBox so text can be deleted. It returns
                            // before any shortcut below can run.
                            if (e.KeyCode == Keys.Back)
                            {
                                e.Handled = false;
                                return;
                            }
                            else
                            {
                                e.Handled = true;
                            }
                            if (listbox1HasItems)
                            {
                                switch (e.KeyData)
                                {
                                    case Keys.PageUp:
                                    case Keys.PageDown:
                                        {
                                            // The page keys leave focus on ListBox1, so their
                                            // key-up is raised on ListBox1 and the tracks are
                                            // loaded in ListBox1_KeyUp.
                                            ListBox1.Focus();
                                            // Same page arithmetic as in ListBox1_KeyDown: a
                                            // client height of 200 with 20-pixel items gives 10
                                            // rows a page.
                                            int pageSize = ListBox1.ClientSize.Height / ListBox1.ItemHeight;
                                            int oldIndex = ListBox1.SelectedIndex;
                                            int newIndex = e.KeyCode == Keys.PageUp
                                                           ? Math.Max(0, oldIndex - pageSize)
                                                           : Math.Min(ListBox1.Items.Count - 1, oldIndex + pageSize);
                                            ListBox1.ClearSelected();
                                            ListBox1.SetSelected(newIndex, true);
                                            ListBox1.TopIndex = newIndex;
                                            ListBox2.Items.Clear();
                                            selectedIndices2.Clear();
                                            break;
                                        }
                                    case Keys.Up:
                                        {
                                            // Focus moves to ListBox1 only while its selection
                                            // changes, then returns to the search box. That way
                                            // TextBox_search_KeyUp receives the release and loads
                                            // the tracks.
                                            ListBox1.Focus();
                                            int oldIndex = ListBox1.SelectedIndex;
                                            ListBox1.ClearSelected();
                                            // Wraps from the first playlist to the last, exactly
                                            // as in ListBox1_KeyDown.
                                            ListBox1.SetSelected(oldIndex == 0 ? ListBox1.Items.Count - 1 : oldIndex - 1, true);
                                            ListBox2.Items.Clear();
                                            selectedIndices2.Clear();
                                            TextBox_search.Focus();
                                            break;
                                        }
                                    case Keys.Down:
                                        {
                                            ListBox1.Focus();
                                            int oldIndex = ListBox1.SelectedIndex;
                                            ListBox1.ClearSelected();
                                            ListBox1.SetSelected(oldIndex == ListBox1.Items.Count - 1 ? 0 : oldIndex + 1, true);
                                            ListBox2.Items.Clear();
                                            selectedIndices2.Clear();
                                            TextBox_search.Focus();
                                            break;
                                        }
                                }
                            }

                            // Ctrl+Right does the same as in ListBox1_KeyDown. It returns at the
                            // end so the Ctrl switch below does not also run.
                            if (e.KeyCode == Keys.Right && (Control.ModifierKeys & Keys.Control) == Keys.Control)
                            {
                                TextBox_MusicSearch.Focus();
                                if (ListBox2.Items.Count > 0)
                                {
                                    ListBox2.BeginUpdate();
                                    ListBox2.ClearSelected();
                                    ResetRangeState2();
                                    ListBox2.EndUpdate();

                                    ListBox2.TopIndex = 0;
                                    selectedIndices2.Clear();
                                    selectedIndices2.Add(0);
                                    selectionAnchor2 = 0;
                                    selectionCurrent2 = 0;
                                    ListBox2.SetSelected(0, true);
                                }

                                TextBox_MusicSearch.Focus();
                                return;
                            }

                            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                            {
                                switch (e.KeyCode)
                                {
                                    // Ctrl + Left
                                    case Keys.Left:
                                        // Ctrl+Left is consumed and does nothing from the search
                                        // box.
                                        break;
                                    // Ctrl+2 clicks Button_Add only when ListBox3 has items, then
                                    // moves focus to the playlist list.
                                    case Keys.D2 when listbox3HasItems:
                                        Button_Add.PerformClick();
                                        ListBox1.Focus();
                                        break;
                                    // Ctrl + Z
                                    case Keys.Z:
                                        // Ctrl+Z swaps the two radio buttons. If Resume was
                                        // checked, Resume turns off and Clear turns on, and the
                                        // other way round. Both then leave the tab order.
                                        bool isChecked = RadioButton_Resume.Checked;
                                        RadioButton_Resume.Checked = !isChecked;
                                        RadioButton_Clear.Checked = isChecked;
                                        RadioButton_Resume.TabStop = false;
                                        RadioButton_Clear.TabStop = false;
                                        break;
                                }
                            }

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Text Search Key Down", ex.Message);
                return;
            }
        }

        /// <summary>
        /// カンマとピリオドの入力を無効化
        /// </summary>
        private void TextBox_search_KeyPress(object? sender, KeyPressEventArgs e)
        {
            // Commas and periods never enter the search text; all other characters are let
            // through.
            if (e.KeyChar == ',' || e.KeyChar == '.')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles release like ListBox1_KeyUp, without the page keys: Tab leaves for the owner's
        /// playlist, and Up or Down load the tracks of the playlist just selected.
        /// </summary>
        private void TextBox_search_KeyUp(object? sender, KeyEventArgs e)
        {
            if (base.Owner is not Form1 parentForm)
            {
                return;
            }
            switch (e.KeyData)
            {
                case Keys.Tab:
                    parentForm.ChangeForm = 2;
                    parentForm.ListBox_PlayList.Focus();
                    focusMode = 1;
                    break;
                case Keys.Down:
                    ButtonDown();
                    TextBox_search.Focus();
                    break;
                case Keys.Up:
                    ButtonUP();
                    TextBox_search.Focus();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds ListBox1 from every file under the application's playlist folder, subfolders
        /// included, whose file name contains the trimmed text. The match uses string.Contains, so
        /// it is case-sensitive, and an empty keyword lists every file. Each row reads "[folder]
        /// name", so playlist\rock\best.txt shows as "[rock] best.txt". Its full path is added to
        /// playlistPaths at the same index.
        /// </summary>
        private void TextBox_search_TextChanged(object? sender, EventArgs e)
        {
            if (base.Owner is not Form1 parentForm)
            {
                return;
            }
            try
            {
                // リストボックスをクリア
                ListBox1.Items.Clear();
                playlistPaths.Clear();
                string keyword = TextBox_search.Text.Trim();
                // プレイリスト内のファイル名のみ取得
                string playlistDirectory = Path.Combine(parentForm.appBasePath, "playlist");
                // GetFiles throws if the playlist folder is missing; the catch below logs that.
                var playlistFiles = Directory.GetFiles(playlistDirectory, "*", SearchOption.AllDirectories)
                                                    .Where(path => Path.GetFileName(path).Contains(keyword));
                foreach (string filePath in playlistFiles)
                {
                    // ファイル名を取得
                    string fileName = Path.GetFileName(filePath);
                    // ファイルのディレクトリを取得
                    string? directoryPath = Path.GetDirectoryName(filePath);
                    // A path with no directory part is skipped, so no row is added without a
                    // matching path.
                    if (string.IsNullOrEmpty(directoryPath))
                    {
                        continue;
                    }
                    string directoryName = new DirectoryInfo(directoryPath).Name;
                    ListBox1.Items.Add("[" + directoryName + "] " + fileName);
                    playlistPaths.Add(Path.Combine(directoryPath, fileName));
                }
                // ListBox2 stays in update mode from here until EndUpdate after both branches, so
                // clearing and refilling it shows as one change.
                ListBox2.BeginUpdate();
                ListBox2.Items.Clear();
                if (playlistPaths.Count > 0)
                {
                    // The first match is selected and its tracks are loaded and filtered. The
                    // highlight is then cleared, while track 0 is still recorded as the anchor,
                    // the current end and the only entry in selectedIndices2.
                    ListBox1.SetSelected(0, true);
                    LoadPlaylistToListBox2(playlistPaths[0]);
                    FilterListBox2ByKeyword(TextBox_MusicSearch.Text);
                    ListBox2.ClearSelected();
                    ResetRangeState2();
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

                    // Each search that finds playlists sets the mode back to Resume.
                    RadioButton_Resume.Checked = true;
                    RadioButton_Resume.TabStop = false;
                }
                else
                {
                    // With no match, the track data and the range are emptied, so a later range or
                    // key step has nothing stale to work on.
                    playlistItems = Array.Empty<string>();
                    selectedIndices2.Clear();
                    selectionAnchor2 = -1;
                    selectionCurrent2 = -1;
                }
                ListBox2.EndUpdate();
                ListBox2.TopIndex = 0;
                TextBox_search.Focus();
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Text Search", ex.Message);
                return;
            }
        }
        #endregion TextBox_search

        #region ListBox2
        /// <summary>
        /// Handles keys on the track list. Plain moves go through ButtonUP2 and ButtonDown2, Shift
        /// moves go through the AddSelection methods, and the Ctrl shortcuts move focus, add, copy,
        /// open or select all.
        /// </summary>
        private void ListBox2_KeyDown(object? sender, KeyEventArgs e)
        {
            try
            {
                if (base.Owner is not Form1 parentForm)
                {
                    return;
                }

                if (e.KeyCode == Keys.ShiftKey)
                {
                    // shiftMode is set on the Shift key itself, before the empty-list check, so it
                    // is recorded even for an empty list; ListBox2_KeyUp clears it.
                    shiftMode = true;
                }
                e.Handled = true;
                if (ListBox2.Items.Count == 0)
                {
                    return;
                }

                // The modifiers come from Control.ModifierKeys, the live keyboard state, rather
                // than from the event arguments.
                bool ctrlHeld = (Control.ModifierKeys & Keys.Control) == Keys.Control;
                bool shiftHeld = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
                bool listbox2HasItems = ListBox2.Items.Count > 0;
                bool listbox3HasItems = ListBox3.Items.Count > 0;

                #region Method
                switch (e.KeyCode)
                {
                    case Keys.PageUp:
                    case Keys.PageDown:
                        // The page here is based on Height rather than ClientSize, and it is at
                        // least 1. A height of 205 with 20-pixel items gives 10. A list shorter
                        // than one item gives 0, which becomes 1.
                        int pageSize = Math.Max(1, ListBox2.Height / ListBox2.ItemHeight);

                        if (shiftHeld)
                        {
                            if (e.KeyCode == Keys.PageUp)
                            {
                                AddSelectionPageUp2();
                            }
                            else // PageDown
                            {
                                AddSelectionPageDown2();
                            }
                        }
                        else
                        {
                            // A plain page move drops the range first, then sets the anchor and
                            // the current end to the new row, so a later Shift move grows from
                            // there.
                            ResetRangeState2();
                            int oldIndex = ListBox2.SelectedIndex;
                            int newIndex = e.KeyCode == Keys.PageUp
                                           ? Math.Max(0, oldIndex - pageSize)
                                           : Math.Min(ListBox2.Items.Count - 1, oldIndex + pageSize);
                            ListBox2.ClearSelected();
                            ListBox2.SetSelected(newIndex, true);
                            ListBox2.TopIndex = newIndex;

                            // 範囲管理を同期
                            selectionAnchor2 = newIndex;
                            selectionCurrent2 = newIndex;
                            selectionDirection2 = Form3.SelectionDirection2.None;

                            TextBox_MusicSearch.Focus();
                        }
                        break;
                    case Keys.Up:
                        if (shiftHeld)
                        {
                            AddSelectionUp2();
                        }
                        else
                        {
                            // Plain Up drops the range and lets ButtonUP2 either collapse a
                            // multi-row selection or step up with wrap-around.
                            ResetRangeState2();
                            ButtonUP2();
                            TextBox_MusicSearch.Focus();
                        }
                        break;
                    case Keys.Down:
                        if (shiftHeld)
                        {
                            AddSelectionDown2();
                        }
                        else
                        {
                            ResetRangeState2();
                            ButtonDown2();
                            TextBox_MusicSearch.Focus();
                        }
                        break;
                    // Ctrl+Left returns to the playlists. ListBox2's highlight and
                    // selectedIndices2 are cleared, while the anchor and the current end are left
                    // at 0.
                    case Keys.Left when ctrlHeld:
                        if (listbox2HasItems)
                        {
                            ListBox1.Focus();
                            EnsureListBox1Selected();

                            ListBox2.BeginUpdate();
                            ListBox2.ClearSelected();
                            ResetRangeState2();
                            ListBox2.EndUpdate();

                            ListBox2.TopIndex = 0;
                            selectedIndices2.Clear();
                            selectionAnchor2 = 0;
                            selectionCurrent2 = 0;
                        }
                        break;
                    case Keys.Right when ctrlHeld:
                        if (listbox2HasItems && listbox3HasItems)
                        {
                            ListBox3.Focus();

                            ListBox3.BeginUpdate();
                            ListBox3.ClearSelected();

                            // The ListBox3 range is first marked empty, then reset to its first
                            // row, which becomes the anchor, the current end and the only selected
                            // index.
                            anchorIndex3 = -1;
                            selectionCurrent3 = -1;

                            ListBox3.EndUpdate();

                            ListBox3.TopIndex = 0;
                            selectedIndices3.Clear();
                            selectedIndices3.Add(0);
                            anchorIndex3 = 0;
                            selectionCurrent3 = 0;
                            ListBox3.SetSelected(0, true);
                        }
                        break;
                    // After adding, focus goes to the first list that has items, checked in the
                    // order ListBox3, ListBox2, ListBox1.
                    case Keys.D2 when (ctrlHeld && (ListBox3.Items.Count > 0)):
                        Button_Add.PerformClick();
                        if (ListBox3.Items.Count > 0)
                        {
                            ListBox3.Focus();
                        }
                        else if (ListBox2.Items.Count > 0)
                        {
                            ListBox2.Focus();
                        }
                        else
                        {
                            ListBox1.Focus();
                        }
                        break;
                    // Ctrl+C clicks Button_Right, and Ctrl+O calls the owner's Open.
                    case Keys.C when ctrlHeld:
                        Button_Right.PerformClick();
                        break;
                    case Keys.O when ctrlHeld:
                        parentForm.Open();
                        break;
                    case Keys.A when ctrlHeld:
                        // Key-down repeats while Ctrl+A is held, so this flag lets the select-all
                        // run once per press. ListBox2_KeyUp clears it when A is released. With 4
                        // tracks, selectedIndices2 becomes {0, 1, 2, 3}, the anchor 0 and the
                        // current end 3.
                        if (!ctrlAHandled_ListBox2)
                        {
                            ctrlAHandled_ListBox2 = true;
                            ListBox2.ClearSelected();
                            for (int i = 0; i < ListBox2.Items.Count; i++)
                            {
                                ListBox2.SetSelected(i, true);
                            }
                            selectedIndices2.Clear();
                            selectedIndices2.AddRange(Enumerable.Range(0, ListBox2.Items.Count));
                            selectionAnchor2 = 0;
                            selectionCurrent2 = ListBox2.Items.Count - 1;
                            selectionDirection2 = Form3.SelectionDirection2.None;
                            ListBox2.SelectedIndex = 0;
                            shiftMode = true;
                        }
                        break;
                    case Keys.Z when ctrlHeld:
                        // Same Resume and Clear swap as Ctrl+Z in the search box.
                        bool isChecked = RadioButton_Resume.Checked;
                        RadioButton_Resume.Checked = !isChecked;
                        RadioButton_Clear.Checked = isChecked;
                        RadioButton_Resume.TabStop = false;
                        RadioButton_Clear.TabStop = false;
                        break;
                }
                #endregion

            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox2 Key Down", ex.Message);
                MessageBox.Show(ex.Message);
                return;
            }
        }
        /// <summary>
        /// Grows or shrinks the range by one page upward. A missing anchor or current end is taken
        /// from SelectedIndex. The current end moves up by the page size, stopping at 0. Every row
        /// between the anchor and the current end, both included, is then selected. With anchor 12,
        /// page 5: 12 → 7 selects 7–12, then 2 selects 2–12, then 0 selects 0–12.
        /// </summary>
        private void AddSelectionPageUp2()
        {
            int pageSize = Math.Max(1, ListBox2.Height / ListBox2.ItemHeight);

            if (selectionAnchor2 < 0) selectionAnchor2 = ListBox2.SelectedIndex;
            if (selectionCurrent2 < 0) selectionCurrent2 = ListBox2.SelectedIndex;

            selectionCurrent2 = Math.Max(0, selectionCurrent2 - pageSize);

            int start = Math.Min(selectionAnchor2, selectionCurrent2);
            int end = Math.Max(selectionAnchor2, selectionCurrent2);

            ListBox2.BeginUpdate();
            ListBox2.ClearSelected();
            selectedIndices2.Clear();
            for (int i = start; i <= end; i++)
            {
                ListBox2.SetSelected(i, true);
                selectedIndices2.Add(i);
            }
            ListBox2.EndUpdate();

            // SelectedIndex is set to the moving end, so the next step starts from there.
            ListBox2.SelectedIndex = selectionCurrent2;
        }

        /// <summary>
        /// The downward twin of AddSelectionPageUp2. With 20 tracks, anchor 12 and page 5, the
        /// current end goes 17 and then 19, clamped at the last index, selecting 12–19.
        /// </summary>
        private void AddSelectionPageDown2()
        {
            int pageSize = Math.Max(1, ListBox2.Height / ListBox2.ItemHeight);

            if (selectionAnchor2 < 0) selectionAnchor2 = ListBox2.SelectedIndex;
            if (selectionCurrent2 < 0) selectionCurrent2 = ListBox2.SelectedIndex;

            selectionCurrent2 = Math.Min(ListBox2.Items.Count - 1, selectionCurrent2 + pageSize);

            int start = Math.Min(selectionAnchor2, selectionCurrent2);
            int end = Math.Max(selectionAnchor2, selectionCurrent2);

            ListBox2.BeginUpdate();
            ListBox2.ClearSelected();
            selectedIndices2.Clear();
            for (int i = start; i <= end; i++)
            {
                ListBox2.SetSelected(i, true);
                selectedIndices2.Add(i);
            }
            ListBox2.EndUpdate();

            ListBox2.SelectedIndex = selectionCurrent2;
        }

        /// <summary>
        /// -1 in both fields means the next Shift move takes its anchor from SelectedIndex.
        /// selectedIndices2 and selectionDirection2 are left unchanged.
        /// </summary>
        private void ResetRangeState2()
        {
            selectionAnchor2 = -1;
            selectionCurrent2 = -1;
        }

        /// <summary>
        /// 範囲選択 上方向
        /// </summary>
        private void AddSelectionUp2()
        {
            // With fewer than two tracks there is no range to grow.
            if (ListBox2.Items.Count <= 1) return;

            // 初回選択なら基準を決定
            if (selectionAnchor2 == -1)
                selectionAnchor2 = ListBox2.SelectedIndex;

            if (selectionCurrent2 == -1)
                selectionCurrent2 = ListBox2.SelectedIndex;

            // At the top row the range stays as it is.
            if (selectionCurrent2 <= 0) return; // 上端なら何もしない

            selectionCurrent2--;

            // The range is rebuilt from the anchor each time, so moving back toward it shrinks the
            // range. With anchor 5: Up gives 4–5, and Down then gives 5 only.
            int start = Math.Min(selectionAnchor2, selectionCurrent2);
            int end = Math.Max(selectionAnchor2, selectionCurrent2);

            ListBox2.BeginUpdate();
            ListBox2.ClearSelected();
            selectedIndices2.Clear();
            for (int i = start; i <= end; i++)
            {
                ListBox2.SetSelected(i, true);
                selectedIndices2.Add(i);
            }
            ListBox2.EndUpdate();
            ListBox2.SelectedIndex = selectionCurrent2;
        }

        /// <summary>
        /// The downward twin of AddSelectionUp2. With anchor 5 and current end 4, two Down presses
        /// give 5 and then 5–6, crossing the anchor.
        /// </summary>
        private void AddSelectionDown2()
        {
            int total = ListBox2.Items.Count;
            if (total <= 1) return;

            if (selectionAnchor2 == -1)
                selectionAnchor2 = ListBox2.SelectedIndex;
            if (selectionCurrent2 == -1)
                selectionCurrent2 = ListBox2.SelectedIndex;

            // At the last row the range stays as it is.
            if (selectionCurrent2 >= total - 1) return;

            selectionCurrent2++;

            int start = Math.Min(selectionAnchor2, selectionCurrent2);
            int end = Math.Max(selectionAnchor2, selectionCurrent2);

            ListBox2.BeginUpdate();
            ListBox2.ClearSelected();
            selectedIndices2.Clear();
            for (int i = start; i <= end; i++)
            {
                ListBox2.SetSelected(i, true);
                selectedIndices2.Add(i);
            }
            ListBox2.EndUpdate();
            ListBox2.SelectedIndex = selectionCurrent2;
        }

        /// <summary>
        /// Plain Up on the track list. A multi-row selection collapses to its top row without
        /// moving, so 3–6 becomes 3 alone. A single row steps up by one, and that row becomes the
        /// new anchor.
        /// </summary>
        private void ButtonUP2()
        {
            try
            {
                #region Method

                // 現在の最小インデックスを取得
                if (ListBox2.SelectedIndices.Count > 1)
                {
                    int minIndex = ListBox2.SelectedIndices.Cast<int>().Min();
                    ListBox2.ClearSelected();
                    ListBox2.SetSelected(minIndex, true);
                    ListBox2.SelectedIndex = minIndex;
                    ResetRangeState2();
                    selectionAnchor2 = minIndex;
                    selectionCurrent2 = minIndex;
                    return;
                }
                ResetRangeState2();
                int oldIndex = ListBox2.SelectedIndex;
                int itemCount = ListBox2.Items.Count;
                // With one track or none, only the range is cleared, and nothing moves.
                if (itemCount <= 1)
                {
                    return;
                }
                // A single selection wraps: Up from 0, or with nothing selected, goes to the last
                // track, index 9 of 10.
                int newIndex = (oldIndex <= 0) ? itemCount - 1 : oldIndex - 1;
                ListBox2.ClearSelected();
                ListBox2.SetSelected(newIndex, true);
                ListBox2.SelectedIndex = newIndex;
                selectionAnchor2 = newIndex;
                selectionCurrent2 = newIndex;

                #endregion Method
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox2 Key Up", ex.Message);
                return;
            }
        }

        /// <summary>
        /// 下方向キー押下時の移動処理（最下部から先頭／途中なら +1）
        /// </summary>
        private void ButtonDown2()
        {
            try
            {
                #region Method
                if (ListBox2.SelectedIndices.Count > 1)
                {
                    // 選択が複数ある場合は最大インデックスを取得
                    int maxIndex = ListBox2.SelectedIndices.Cast<int>().Max();

                    ListBox2.ClearSelected();
                    ListBox2.SetSelected(maxIndex, true);
                    ListBox2.SelectedIndex = maxIndex;
                    ResetRangeState2();
                    selectionAnchor2 = maxIndex;
                    selectionCurrent2 = maxIndex;
                    return;
                }

                ResetRangeState2();
                int itemCount = ListBox2.Items.Count;
                if (itemCount <= 1)
                {
                    return;
                }
                int oldIndex = ListBox2.SelectedIndex;
                // 未選択なら最初の項目を対象にする
                if (oldIndex < 0)
                {
                    // With nothing selected, the step starts from 0, so the first Down lands on
                    // track 1.
                    oldIndex = 0;
                }

                int newIndex = (oldIndex == itemCount - 1) ? 0 : oldIndex + 1;

                ListBox2.ClearSelected();
                ListBox2.SetSelected(newIndex, true);
                ListBox2.SelectedIndex = newIndex;
                selectionAnchor2 = newIndex;
                selectionCurrent2 = newIndex;
                #endregion Method
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox2 Key Down", ex.Message);
                return;
            }
        }

        private void ListBox2_KeyPress(object? sender, KeyPressEventArgs e)
        {
            // Every character is marked handled, so no typed key reaches the ListBox's default
            // character processing.
            e.Handled = true;
        }

        private void ListBox2_KeyUp(object? sender, KeyEventArgs e)
        {
            if (base.Owner is not Form1 parentForm)
            {
                return;
            }
            // Up and Down already did their work on key-down, so their release is ignored here.
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                return;
            }
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                switch (e.KeyCode)
                {
                    // Releasing Ctrl+Left clears ListBox2's highlight and selectedIndices2, then
                    // puts focus in the playlist search box.
                    case Keys.Left:
                        if (ListBox2.Items.Count > 0)
                        {
                            ListBox2.ClearSelected();
                        }
                        selectedIndices2.Clear();
                        TextBox_search.Focus();
                        return;
                    case Keys.Right:
                        // Releasing Ctrl+Right selects the first ListBox3 row if none is selected,
                        // then focuses ListBox3. Both Ctrl arrow cases return early, so the Shift
                        // and Ctrl+A resets below do not run for them.
                        if (ListBox2.Items.Count > 0 && ListBox3.Items.Count > 0)
                        {
                            // 再生中は-1になってると思うので
                            if (ListBox3.SelectedIndex == -1)
                            {
                                ListBox3.SetSelected(0, true);
                            }
                            ListBox3.Focus();
                        }
                        return;
                }
            }
            else
            {
                switch (e.KeyData)
                {
                    case Keys.Tab:
                        // Tab hands focus to the owner's ListBox_PlayList, with focusMode 2
                        // marking that it left from the track list.
                        parentForm.ChangeForm = 2;
                        parentForm.ListBox_PlayList.Focus();
                        focusMode = 2;
                        break;
                }
            }

            if (ListBox2.Items.Count > 0)
            {
                switch (e.KeyData)
                {
                    case Keys.PageUp:
                    case Keys.PageDown:
                        // On release of a page key, focus goes back to ListBox2.
                        e.Handled = false;
                        ListBox2.Focus();
                        break;
                }
            }
            if (e.KeyCode == Keys.ShiftKey)
            {
                // Releasing Shift ends the shiftMode set in ListBox2_KeyDown or by Ctrl+A.
                shiftMode = false;
            }
            if (e.KeyCode == Keys.A)
            {
                // Releasing A clears the guard, so the next Ctrl+A selects all again.
                ctrlAHandled_ListBox2 = false;
            }
        }
        #endregion ListBox2
        /// <summary>
        /// In the drag key state, bit value 2 is the right mouse button. Pressing it during a drag
        /// of tracks cancels the drag.
        /// </summary>
        private void ListBox2_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // マウスの右ボタンが押されているかを確認
            if ((e.KeyState & 2) == 2)
            {
                // ドラッグを中止
                e.Action = DragAction.Cancel;
            }
        }


        #endregion Method




    }
}
