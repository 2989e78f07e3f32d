/*
 * Handles mouse, keyboard, drag and filter behaviour for ListBox2 and ListBox3, plus the drop
 * handler of ListBox3. ListBox2 is rebuilt from playlistItems by the search text in
 * TextBox_MusicSearch. Each list keeps its own tracking of the selection next to the control's:
 * selectedIndices2 with selectionAnchor2 and selectionCurrent2, and selectedIndices3 with
 * anchorIndex3 and selectionCurrent3. The handlers here update the control, the tracking, or both.
 * A drag out of ListBox2 is armed in MouseDown, which also sets dropMode to 1, and started in
 * MouseMove; ListBox3_DragDrop then picks its action from dropMode and from flags on the owning
 * Form1. The search box passes arrow, page and Ctrl shortcuts on to ListBox2, ListBox1 and
 * ListBox3, while ListBox3 handles its own keys.
 */
#pragma warning disable CA1416

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mob
{
    public partial class Form3 : Form
    {
        //KeyBoard
        //MouseDown
        private void ListBox2_MouseDown(object sender, MouseEventArgs e)
        {
            // Without a Form1 owner the handler does nothing at all, so drag state from an earlier
            // press is not reset either.
            Form1 f1 = Owner as Form1;

            if (f1 == null) return;

            // dropMode 1 tells ListBox3_DragDrop that the next drop starts here and must go to
            // HandleListBox2Drop. Clearing isDraggingOutsideList keeps that drop on the internal
            // branch instead of the file-drop branch.
            dropMode = 1;

            f1.isDraggingOutsideList = false;

            // Clears the flag MouseMove sets when a drag begins, so this press can start a new
            // drag.
            dragStarted2 = false;

            // BeginInvoke queues the ListBox3 reset to run after this mouse message. The control
            // ends with nothing highlighted, while its tracking holds row 0 as anchor, current and
            // only entry whenever ListBox3 has rows.
            BeginInvoke(new Action(() =>
            {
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
            }));


            // Any button other than Left disarms dragging, because MouseMove only starts a drag
            // while mouseDownPoint differs from Point.Empty.
            if (e.Button != MouseButtons.Left)
            {
                mouseDownPoint = Point.Empty;
                return;
            }

            ListBox lb = (ListBox)sender;
            
            // IndexFromPoint returns -1 (ListBox.NoMatches) for a press in the blank area below
            // the last row.
            int index = lb.IndexFromPoint(e.X, e.Y);

            // A press on blank space arms no drag. The tracking list is copied from what the
            // control currently highlights, and the anchor becomes the last of those indices, or
            // -1 if nothing is highlighted.
            if (index < 0)
            {
                // 記録だけしておく
                selectedIndices2.Clear();
                foreach (int i in lb.SelectedIndices)
                    selectedIndices2.Add(i);

                selectionAnchor2 = (selectedIndices2.Count > 0) ? selectedIndices2[^1] : -1;

                return;
            }

            // This point arms the drag and is the origin of the threshold box in MouseMove, which
            // also uses it to find which row was dragged.
            mouseDownPoint = new Point(e.X, e.Y);

            // MouseEventArgs carries no modifier state, so the keys are read from ModifierKeys at
            // the moment of the press.
            bool shiftDown = (ModifierKeys & Keys.Shift) == Keys.Shift;
            bool ctrlDown = (ModifierKeys & Keys.Control) == Keys.Control;

            // Ctrl クリック → 個別追加/削除だけ
            if (ctrlDown)
            {
                // Ctrl toggles the row in selectedIndices2 only; the control's highlight and the
                // anchor stay as they are. A following drag with two or more tracked rows carries
                // exactly this set.
                if (selectedIndices2.Contains(index))
                    selectedIndices2.Remove(index);
                else
                    selectedIndices2.Add(index);

                return; // ListBox UI は触らない
            }

            // Shift クリック → 範囲選択（今まで通りUI反映）
            if (shiftDown)
            {
                // With no anchor yet, the clicked row becomes the anchor and the range is just
                // that row.
                if (selectionAnchor2 < 0)
                    selectionAnchor2 = index;

                // Example: anchor 7, Shift-click on row 3 gives start 3 and end 7, so rows 3 to 7
                // are highlighted and tracked. The anchor stays 7, so the next Shift-click
                // measures from it again.
                int start = Math.Min(selectionAnchor2, index);
                int end = Math.Max(selectionAnchor2, index);

                // TopIndex is saved and restored around the rebuild so that selecting the range
                // does not scroll the view.
                int topIndex = ListBox2.TopIndex;

                ListBox2.BeginUpdate();
                ListBox2.SelectedIndices.Clear();
                selectedIndices2.Clear();

                for (int i = start; i <= end; i++)
                {
                    ListBox2.SetSelected(i, true);
                    selectedIndices2.Add(i);
                }

                ListBox2.EndUpdate();

                ListBox2.TopIndex = topIndex;

                selectionCurrent2 = index;

                return;
            }

            // --------- ここから「普通のクリック」処理（Shift / Ctrl どちらでもない） ---------

            if (selectedIndices2.Count > 1)
            {
                // Clicking a row inside a set of two or more re-applies the whole set to the
                // control instead of collapsing it, so the user can drag all of them. If no drag
                // follows, MouseUp collapses the selection to the clicked row.
                if (selectedIndices2.Contains(index))
                {

                    int topIndex = ListBox2.TopIndex;

                    ListBox2.BeginUpdate();

                    ListBox2.SelectedIndices.Clear();

                    foreach (int i in selectedIndices2)
                        ListBox2.SetSelected(i, true);

                    ListBox2.EndUpdate();

                    ListBox2.TopIndex = topIndex;
                    // いま選択されてるやつの中からクリック → 現状選択を維持
                    selectionCurrent2 = index;
                }
                else
                {
                    // まったく別の行をクリックした → そこだけ選択
                    selectedIndices2.Clear();
                    // Only the tracking is changed here. MouseUp writes the single selection into
                    // the control when the button is released without a drag.
                    selectedIndices2.Add(index);
                    selectionAnchor2 = index;
                    selectionCurrent2 = index;
                }
            }
            else
            {
                // 単一選択状態からのクリック → そこだけ選択
                selectedIndices2.Clear();
                // A one-row or empty tracking list is replaced by the clicked row, which becomes
                // both anchor and current.
                selectedIndices2.Add(index);
                selectionAnchor2 = index;
                selectionCurrent2 = index;
            }

        }
        //MouseMove

        private void ListBox2_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts once per press: the point must be armed and no drag started since
            // MouseDown cleared dragStarted2.
            if (mouseDownPoint != Point.Empty && !dragStarted2)
            {
                // The box reaches DragSize/3 left and up and two thirds right and down. With a 6×6
                // DragSize, a press at (100,50) spans x 98 to 104 and y 48 to 54, and leaving that
                // box starts the drag.
                Rectangle dragBox = new Rectangle(
                    mouseDownPoint.X - SystemInformation.DragSize.Width / 3,
                    mouseDownPoint.Y - SystemInformation.DragSize.Height / 3,
                    SystemInformation.DragSize.Width,
                    SystemInformation.DragSize.Height
                );

                if (!dragBox.Contains(e.Location))
                {
                    // Set before DoDragDrop so moves during the drag cannot start a second one.
                    // MouseUp reads it to skip collapsing the selection.
                    dragStarted2 = true;

                    ListBox lbx = (ListBox)sender;

                    // ★ 複数選択時は「選択済みアイテムすべて」をドラッグ
                    if (selectedIndices2.Count > 1)
                    {
                        // Items are taken in tracking-list order, which after Ctrl-clicks is click
                        // order rather than row order. OfType drops non-string items, and an empty
                        // result starts no drag.
                        var dragItems = selectedIndices2
                            .Select(i => lbx.Items[i])
                            .OfType<string>()
                            .ToArray();

                        if (dragItems.Length > 0)
                        {
                            lbx.DoDragDrop(
                                dragItems,
                                DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move
                            );
                        }
                    }
                    else
                    {
                        // ★ 単一選択 or 未選択時は従来通り
                        int index = lbx.IndexFromPoint(mouseDownPoint);

                        // With one or no tracked row, the dragged item is the row under the
                        // original press point, not the pointer's current position. Null, blank or
                        // whitespace-only text starts no drag.
                        if (index >= 0)
                        {
                            string? itemText = lbx.Items[index] as string;

                            if (itemText != null && !string.IsNullOrWhiteSpace(itemText))
                            {
                                lbx.DoDragDrop(
                                    itemText,
                                    DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move
                                );
                            }
                        }
                    }

                    // DoDragDrop returns only when the drag ends, so clearing the point here
                    // disarms dragging until the next press.
                    mouseDownPoint = Point.Empty;
                }
            }

            // focusMode becomes 2 on any move while ListBox2 or the search box has focus, whether
            // or not a drag is running.
            if (ListBox2.Focused || TextBox_MusicSearch.Focused)
                focusMode = 2;
        }

        //MouseUp

        private void ListBox2_MouseUp(object sender, MouseEventArgs e)
        {
            // On release, the selection is either left alone (right button, finished drag, Shift
            // or Ctrl) or collapsed to the single row under the cursor.
            if (Owner is not Form1)
                return;

            
            bool shiftDown = (ModifierKeys & Keys.Shift) == Keys.Shift;
            bool ctrlDown = (ModifierKeys & Keys.Control) == Keys.Control;

            // 右クリックだったら選択を触らずにメニューだけ出す
            if (e.Button == MouseButtons.Right)
            {
                // A right-click changes no selection; it only enables RewriteRToolStripMenuItem1
                // when exactly one row is tracked.
                RewriteRToolStripMenuItem1.Enabled = (selectedIndices2.Count == 1);
                return;
            }

            // A finished drag keeps the selection it carried and only clears the drag flags.
            if (dragStarted2)
            {
                // ドラッグ終了
                dragStarted2 = false;
                mouseDownPoint = Point.Empty;
                return;
            }

            // ドラッグじゃなかった & 左クリック単押しのときだけ単一選択に寄せる
            if (e.Button == MouseButtons.Left && !shiftDown && !ctrlDown)
            {
                // The row is found from the cursor's current position in client coordinates, so
                // releasing over a different row than the pressed one selects the release row.
                int index = ListBox2.IndexFromPoint(ListBox2.PointToClient(Control.MousePosition));

                if (index >= 0)
                {
                    // 単一選択へ整形（この時だけ選択を書き換えてOK）
                    ListBox2.SelectedIndices.Clear();
                    // The control and the tracking are both reduced to this row, with anchor and
                    // current on it. This finishes the keep-selection case of MouseDown when no
                    // drag happened.
                    ListBox2.SetSelected(index, true);
                    selectedIndices2.Clear();
                    selectedIndices2.Add(index);

                    selectionAnchor2 = index;
                    selectionCurrent2 = index;

                    mouseDownPoint = Point.Empty;
                    return;
                }
            }

            // それ以外もドラッグ状態クリアだけしておく
            mouseDownPoint = Point.Empty;
        }

        /// <summary>
        /// When the pointer leaves ListBox2 while the form is visible, the owner's dropSource is
        /// set to 10 unless it already holds 11.
        /// </summary>
        private void ListBox2_MouseLeave(object sender, EventArgs e)
        {
            if (Owner is not Form1 f1) return;

            if (Visible == true && f1.dropSource != 11)
                f1.dropSource = 10;
        }

        /// <summary>
        /// Routes keys in the search box. Plain Left and Right move the caret, Ctrl+Left and
        /// Ctrl+Right move focus to the neighbouring lists, and Up, Down and the page keys drive
        /// ListBox2 before focus returns to the box.
        /// </summary>
        private void TextBox_MusicSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (Owner is not Form1) return;

            // Shift pressed alone returns at once, before the ListBox2 setup and before the point
            // below where every remaining key is marked handled.
            if (e.KeyCode == Keys.ShiftKey)
            {
                e.Handled = false;

                return;
            }

            bool hasList2 = ListBox2.Items.Count > 0;
            bool hasList3 = ListBox3.Items.Count > 0;

            // KeyData includes modifiers, so these cases match only unmodified Left and Right;
            // Ctrl+Left and Ctrl+Right fall through to their own blocks. The caret is moved by
            // hand and kept between 0 and Text.Length.
            switch (e.KeyData)
            {
                case Keys.Left:
                    if (TextBox_MusicSearch.SelectionStart > 0)
                        TextBox_MusicSearch.SelectionStart--;
                    e.Handled = true;
                    return;

                case Keys.Right:
                    if (TextBox_MusicSearch.SelectionStart < TextBox_MusicSearch.Text.Length)
                        TextBox_MusicSearch.SelectionStart++;
                    e.Handled = true;
                    return;
            }

            // ★ ListBox2 に選択がなければ先頭を選択（上下キーの動作安定）
            if (ListBox2.Items.Count > 0 && ListBox2.SelectedIndex < 0)
            {
                // If ListBox2 has rows but none highlighted, row 0 is highlighted and anchor and
                // current are set to 0, so the page step below starts from a valid index.
                // selectedIndices2 is not changed here.
                ListBox2.SelectedIndex = 0;

                selectionAnchor2 = 0;
                selectionCurrent2 = 0;
                // 方向状態もリセット（いきなり AddSelectionUp2/Down2 が暴発しないように）
                selectionDirection2 = SelectionDirection2.None;
            }


            // ★ KeyDown では押下キーを “処理しない” = 文字入力する
            e.Handled = false;

            // ------------------------------
            // Ctrl+←：ListBox1 にフォーカス
            // ------------------------------
            if (e.KeyCode == Keys.Left && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                // ListBox2 に1件も無いなら「ListBox1へ移動するだけ」
                if (!hasList2)
                {
                    // Ctrl+Left with an empty ListBox2 only moves focus. EnsureListBox1Selected
                    // gives ListBox1 row 0 if it has rows and none is selected.
                    ListBox1.Focus();
                    EnsureListBox1Selected();
                    return;
                }

                // ListBox2 側は次に戻った時クリアされるので何してもOK
                ListBox1.Focus();
                EnsureListBox1Selected();

                // ListBox2 loses its highlight and range state and scrolls to the top. Its
                // tracking is emptied, but anchor and current are left at 0.
                ListBox2.BeginUpdate();
                ListBox2.ClearSelected();
                ResetRangeState2();
                ListBox2.EndUpdate();

                ListBox2.TopIndex = 0;

                selectedIndices2.Clear();
                selectionAnchor2 = 0;
                selectionCurrent2 = 0;
                return;
            }

            // ------------------------------
            // Ctrl+→：ListBox3 に選択移動（ListBox2側のクリア不要）
            // ★ ListBox3 に1件も無いなら移動しない
            // ------------------------------
            if (e.KeyCode == Keys.Right && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                // Ctrl+Right needs rows in both ListBox2 and ListBox3; otherwise it returns
                // without doing anything. Entering ListBox3 clears it and then selects row 0 in
                // both the control and the tracking.
                if (hasList2 && hasList3)
                {
                    ListBox3.Focus();

                    ListBox3.BeginUpdate();
                    ListBox3.ClearSelected();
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
                return;
            }

            // ------------------------------
            // Backspaceは通常文字入力（KeyPressで入れる）
            // ------------------------------
            if (e.KeyCode == Keys.Back)
            {
                // Backspace stays unhandled so the TextBox deletes text as usual.
                e.Handled = false;
                return;
            }

            // ------------------------------
            // それ以外は検索欄では処理しない
            // ★ Ctrl+Zはリセットに使いたいので e.Handled=true でControlに渡さない
            // ------------------------------
            e.Handled = true;


            // From here on e.Handled is already true for every key that reaches this switch.
            switch (e.KeyCode)
            {
                case Keys.Up:

                    // Shift+Up extends the ListBox2 range and leaves focus on ListBox2. Plain Up
                    // resets the range, steps with ButtonUP2, then returns focus to the search box
                    // so typing can continue.
                    bool isShiftDown = (ModifierKeys & Keys.Shift) == Keys.Shift;

                    ListBox2.Focus();
                    if (isShiftDown)
                    {
                        AddSelectionUp2();
                    }
                    else
                    {
                        ResetRangeState2();

                        ButtonUP2();

                        TextBox_MusicSearch.Focus();
                    }

                    return;

                case Keys.Down:

                    bool isShiftDown2 = (ModifierKeys & Keys.Shift) == Keys.Shift;

                    ListBox2.Focus();
                    if (isShiftDown2)
                    {
                        AddSelectionDown2();
                    }
                    else
                    {
                        ResetRangeState2();

                        ButtonDown2();

                        TextBox_MusicSearch.Focus();
                    }

                    return;

                case Keys.PageUp:
                case Keys.PageDown:
                    {
                        bool isShiftDown3 = (ModifierKeys & Keys.Shift) == Keys.Shift;
                        ListBox2.Focus();

                        // pageJump is how many rows fit in the control's height. A 240 px tall
                        // list with 20 px rows gives 12, and a very short list still moves by 1.
                        int pageJump = Math.Max(1, ListBox2.Height / ListBox2.ItemHeight);

                        // ---- Shift+PageUpDown：累積選択 ----
                        if (isShiftDown3)
                        {
                            // The Shift branch runs before the empty-list check, so
                            // AddSelectionPageUp2 and AddSelectionPageDown2 are reached even when
                            // ListBox2 has no rows.
                            if (e.KeyCode == Keys.PageUp)
                                AddSelectionPageUp2();
                            else
                                AddSelectionPageDown2();

                            return;
                        }

                        if (!hasList2)
                        {
                            TextBox_MusicSearch.Focus();
                            return;
                        }

                        // ---- 普通の PageUp / PageDown ----
                        ResetRangeState2();

                        // Example with 50 rows and pageJump 12: PageDown from row 45 gives min(49,
                        // 57) = 49, and PageUp from row 5 gives 0. The new row is scrolled to the
                        // top, but selectedIndices2 is not rebuilt here.
                        int current = ListBox2.SelectedIndex;
                        int newIndex = e.KeyCode == Keys.PageUp
                            ? Math.Max(0, current - pageJump)
                            : Math.Min(ListBox2.Items.Count - 1, current + pageJump);

                        ListBox2.ClearSelected();
                        ListBox2.SetSelected(newIndex, true);
                        ListBox2.TopIndex = newIndex;

                        selectionAnchor2 = newIndex;
                        selectionCurrent2 = newIndex;
                        selectionDirection2 = SelectionDirection2.None;

                        TextBox_MusicSearch.Focus();
                        return;
                    }

                // Ctrl+2 (the top-row 2 key) clicks Button_Add through PerformClick only when
                // ListBox3 has rows, then puts focus back in the search box.
                case Keys.D2:
                    if ((ModifierKeys & Keys.Control) == Keys.Control && hasList3)
                    {
                        Button_Add.PerformClick();
                        TextBox_MusicSearch.Focus();
                    }
                    break;

                case Keys.A:
                    if ((ModifierKeys & Keys.Control) == Keys.Control)
                    {
                        // A held key repeats KeyDown. The guard lets select-all run once until A
                        // is released, when TextBox_MusicSearch_KeyUp clears it.
                        if (!ctrlAHandled_ListBox2)
                        {
                            ctrlAHandled_ListBox2 = true;   // ★ この文字を二度と入力に渡さない

                            ListBox2.ClearSelected();

                            for (int i = 0; i < ListBox2.Items.Count; i++)
                                ListBox2.SetSelected(i, true);
                            selectedIndices2.Clear();
                            // With 4 rows the tracking becomes {0,1,2,3}, the anchor 0 and current
                            // 3, matching the fully highlighted control.
                            selectedIndices2.AddRange(Enumerable.Range(0, ListBox2.Items.Count));

                            selectionAnchor2 = 0;
                            selectionCurrent2 = ListBox2.Items.Count - 1;
                            selectionDirection2 = SelectionDirection2.None;

                            ListBox2.SelectedIndex = 0;

                            shiftMode = true;
                        }
                        
                    }
                    break;
            }

            // -------------------------
            // Ctrl+Z で「絞り込みをすべてクリア」
            // -------------------------
            if (e.KeyCode == Keys.Z && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                // RadioButton1, RadioButton2 がお互い排他になるので、
                // 片方がオンならクリックイベントを強制して処理させる
                bool currentState = RadioButton_Resume.Checked;
                // The pair is swapped: if Resume was checked, Resume turns off and Clear turns on;
                // otherwise Resume turns on and Clear turns off. Checking a WinForms RadioButton
                // turns its TabStop on, so both are cleared afterwards to keep them out of the Tab
                // order.
                RadioButton_Resume.Checked = !currentState;
                RadioButton_Clear.Checked = currentState;

                RadioButton_Resume.TabStop = false;
                RadioButton_Clear.TabStop = false;
            }
        }

        /// <summary>
        /// Leaves an empty ListBox1 or an existing selection unchanged; only a list with rows and
        /// no selection gets row 0.
        /// </summary>
        private void EnsureListBox1Selected()
        {
            if (ListBox1.Items.Count == 0)
                return;

            if (ListBox1.SelectedIndex < 0)
                ListBox1.SelectedIndex = 0;
        }

        private void TextBox_MusicSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Commas and periods are marked handled in KeyPress, so they are never typed into the
            // search text.
            if (e.KeyChar == ',' || e.KeyChar == '.')
                e.Handled = true;
        }

        //----------------
        //KeyUp
        //----------------
        private void TextBox_MusicSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (Owner is not Form1 f1) return;

            //Tabキ-
            if (e.KeyData == Keys.Tab)
            {
                // Tab acts on key release: focus moves to the owner's ListBox_PlayList, with
                // ChangeForm 2 and focusMode 2 recorded.
                f1.ChangeForm = 2;
                f1.ListBox_PlayList.Focus();
                focusMode = 2;
            }

            // The check is on KeyCode alone, so releasing A with or without Ctrl still clears the
            // Ctrl+A guard.
            if (e.KeyCode == Keys.A)
            {
                ctrlAHandled_ListBox2 = false;   // ★ Ctrl+A 押すたびにリセット
            }
        }

        private void TextBox_MusicSearch_TextChanged(object sender, EventArgs e)
        {
            // Every text change, including deleting the whole text, rebuilds ListBox2 through the
            // filter.
            FilterListBox2ByKeyword(TextBox_MusicSearch.Text);
        }


        /// <summary>
        /// Rebuilds ListBox2 from playlistItems in their stored order, keeping those that
        /// SearchNormalizer.IsFuzzyMatch accepts; a null or empty keyword keeps them all. Example:
        /// 30 items with 4 matches give 4 rows, with row 0 highlighted, tracking {0}, and anchor
        /// and current 0.
        /// </summary>
        private void FilterListBox2ByKeyword(string keyword)
        {
            // 画面描画を一時停止
            ListBox2.BeginUpdate();
            // Rows are cleared before the empty check, so a null or empty playlistItems leaves
            // ListBox2 empty with anchor and current at -1.
            ListBox2.Items.Clear();

            // 播放リストが空で Ctrl+Z が押された場合に落ちないよう対策
            if (playlistItems == null || playlistItems.Length == 0)
            {
                ListBox2.ClearSelected();
                ResetRangeState2();

                selectedIndices2.Clear();
                selectionAnchor2 = -1;
                selectionCurrent2 = -1;
                ListBox2.EndUpdate();
                return;
            }

            foreach (string item in playlistItems)
            {
                if (string.IsNullOrEmpty(keyword) || SearchNormalizer.IsFuzzyMatch(item, keyword))
                    ListBox2.Items.Add(item);
            }

            // ★ 絞り込み後は必ず「先頭だけ」を選択状態にする
            if (ListBox2.Items.Count > 0)
            {
                ListBox2.ClearSelected();
                ResetRangeState2();

                ListBox2.SetSelected(0, true);
                ListBox2.TopIndex = 0; // 表示位置を先頭に

                // 内部状態も「先頭だけ」に戻す
                selectedIndices2.Clear();
                selectedIndices2.Add(0);

                selectionAnchor2 = 0;
                selectionCurrent2 = 0;
            }
            else
            {
                // 件数が0件になった場合は選択もクリア
                ListBox2.ClearSelected();
                ResetRangeState2();

                selectedIndices2.Clear();
                selectionAnchor2 = -1;
                selectionCurrent2 = -1;
            }

            // 再描画再開
            ListBox2.EndUpdate();
        }

        /// <summary>
        /// Same rebuild as FilterListBox2ByKeyword, but no row is highlighted in the control. The
        /// tracking still holds {0} with anchor and current at 0, so later keyboard steps start
        /// from the top.
        /// </summary>
        private void FilterListBox2ByKeywordNoSelection(string keyword)
        {
            // 画面描画を一時停止
            ListBox2.BeginUpdate();
            ListBox2.Items.Clear();

            if (playlistItems == null || playlistItems.Length == 0)
            {
                ListBox2.ClearSelected();
                ResetRangeState2();

                selectedIndices2.Clear();
                selectionAnchor2 = -1;
                selectionCurrent2 = -1;
                ListBox2.EndUpdate();
                return;
            }

            foreach (string item in playlistItems)
            {
                if (string.IsNullOrEmpty(keyword) || SearchNormalizer.IsFuzzyMatch(item, keyword))
                    ListBox2.Items.Add(item);
            }

            if (ListBox2.Items.Count > 0)
            {
                ListBox2.ClearSelected();
                ResetRangeState2();

                ListBox2.TopIndex = 0; // 表示位置を先頭に

                // 内部状態も「先頭だけ」に戻す
                selectedIndices2.Clear();
                selectedIndices2.Add(0);

                selectionAnchor2 = 0;
                selectionCurrent2 = 0;
            }
            else
            {
                // 件数が0件になった場合は選択もクリア
                ListBox2.ClearSelected();
                ResetRangeState2();

                selectedIndices2.Clear();
                selectionAnchor2 = -1;
                selectionCurrent2 = -1;
            }

            // 再描画再開
            ListBox2.EndUpdate();
        }

        //------------------------------------

        //ListBox3
        //KeyBoard-KeyDown



        private void ListBox3_KeyDown(object sender, KeyEventArgs e)
        {
            // The whole handler is wrapped; any exception is passed to Error with the form and
            // action names, and the key is left as already handled or not.
            try
            {
                if (Owner is not Form1) return;

                //List2に操作を持たせる為にフラグを追加

                bool hasList3 = ListBox3.Items.Count > 0;
                bool hasList2 = ListBox2.Items.Count > 0;

                // Shift counts here only without Ctrl or Alt. Shift with an arrow or page key
                // extends the range; other Shift keys fall through to the checks below.
                bool isShiftDown = e.Shift && !e.Control && !e.Alt;

                if (isShiftDown)
                {
                    e.Handled = true;

                    switch (e.KeyCode)
                    {
                        case Keys.Up:
                            AddSelectionUp3();
                            return;
                        case Keys.Down:
                            AddSelectionDown3();
                            return;
                        case Keys.PageUp:
                            AddSelectionPageUp3();
                            return;
                        case Keys.PageDown:
                            AddSelectionPageDown3();
                            return;
                    }
                }



                if (e.Control)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.Left:

                            // BeginInvoke runs this after the key message. hasList2 keeps its
                            // value from the moment of the key press. ListBox3 ends with no
                            // highlight, empty tracking and anchor and current at 0. Focus then
                            // goes to the search box, after selecting ListBox2 row 0 if nothing
                            // was selected there, or to TextBox_search when ListBox2 is empty.
                            BeginInvoke(new Action(() =>
                            {
                                ListBox3.Focus();

                                ListBox3.BeginUpdate();
                                ListBox3.ClearSelected();
                                anchorIndex3 = -1;
                                selectionCurrent3 = -1;
                                ListBox3.EndUpdate();

                                ListBox3.TopIndex = 0;
                                selectedIndices3.Clear();
                                anchorIndex3 = 0;
                                selectionCurrent3 = 0;

                                if (hasList2)
                                {
                                    if (ListBox2.SelectedIndex == -1)
                                    {
                                        ListBox2.BeginUpdate();
                                        ListBox2.ClearSelected();
                                        ListBox2.SetSelected(0, true);
                                        ListBox2.EndUpdate();
                                        selectedIndices2.Clear();
                                        selectedIndices2.Add(0);
                                        selectionAnchor2 = 0;
                                        selectionCurrent2 = 0;
                                    }
                                    TextBox_MusicSearch.Focus();
                                }
                                else
                                {
                                    TextBox_search.Focus();
                                }

                            }));
                            return;

                        // Ctrl+Right is swallowed so it neither moves the ListBox3 selection nor
                        // reaches the checks below.
                        case Keys.Right:
                            e.Handled = true;
                            return;

                    }
                }

                // Ctrl+2 with rows in ListBox3 clicks Button_Add. The counts are read again after
                // the click, and focus goes to the first of ListBox3, ListBox2 or ListBox1 that
                // still has rows, or to ListBox1.
                if (e.Control && e.KeyCode == Keys.D2)
                {
                    if (hasList3)
                    {
                        e.Handled = true;

                        Button_Add.PerformClick();

                        if (ListBox3.Items.Count > 0)
                            ListBox3.Focus();
                        else if (ListBox2.Items.Count > 0)
                            ListBox2.Focus();
                        else
                            ListBox1.Focus();
                        return;
                    }
                }

                if (!e.Control && !e.Shift && !e.Alt)
                {
                    // Plain Left and Right are swallowed, leaving the ListBox3 selection where it
                    // is.
                    if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
                    {
                        e.Handled = true;
                        return;
                    }
                }

                if (hasList3 && !e.Control && !e.Shift && !e.Alt)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.PageUp:
                        case Keys.PageDown:
                            e.Handled = true;

                            // This page size uses the client height, while the Shift+Page methods
                            // use the outer Height. With a 200 px client area and 20 px rows the
                            // page is 10: PageUp from row 3 gives 0, and PageDown in an 8-row list
                            // gives 7. The new row is scrolled to the top and becomes the only
                            // tracked row.
                            int pageJump = Math.Max(1, ListBox3.ClientSize.Height / ListBox3.ItemHeight);
                            int current = ListBox3.SelectedIndex;
                            int newIndex =
                                e.KeyCode == Keys.PageUp ? Math.Max(0, current - pageJump) :
                                Math.Min(ListBox3.Items.Count - 1, current + pageJump);

                            ListBox3.ClearSelected();
                            ListBox3.SetSelected(newIndex, true);
                            ListBox3.TopIndex = newIndex;

                            selectedIndices3.Clear();
                            selectedIndices3.Add(newIndex);
                            anchorIndex3 = newIndex;
                            selectionCurrent3 = newIndex;

                            return;

                        case Keys.Up:
                            e.Handled = true;

                            ButtonUP3();

                            return;

                        case Keys.Down:
                            e.Handled = true;

                            ButtonDown3();

                            return;
                    }
                }

                // ctrlAHandled is a separate guard from the search box's one and is cleared in
                // ListBox3_KeyUp. After select-all, the tracking is read back from the control,
                // and anchor and current go to the last row: with 6 rows both become 5.
                if (e.Control && e.KeyCode == Keys.A && !ctrlAHandled)
                {
                    e.Handled = true;
                    ctrlAHandled = true;

                    ListBox3.ClearSelected();

                    for (int i = 0; i < ListBox3.Items.Count; i++)
                        ListBox3.SetSelected(i, true);

                    selectedIndices3.Clear();
                    foreach (int i in ListBox3.SelectedIndices)
                        selectedIndices3.Add(i);

                    if (selectedIndices3.Count > 0)
                    {
                        int last = selectedIndices3[^1];
                        anchorIndex3 = last;
                        selectionCurrent3 = last;
                    }
                    else
                    {
                        anchorIndex3 = -1;
                        selectionCurrent3 = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox3 Key Down", ex.Message);
            }
        }

        /// <summary>
        /// When two or more rows are highlighted, Up collapses to the lowest one without stepping,
        /// so {2,5,7} becomes 2. Otherwise it moves one row up, wrapping as described below.
        /// </summary>
        private void ButtonUP3()
        {
            try
            {
                if (ListBox3.SelectedIndices.Count > 1)
                {
                    int lowest = ListBox3.SelectedIndices.Cast<int>().Min();
                    ListBox3.ClearSelected();
                    ListBox3.SetSelected(lowest, true);
                    ListBox3.SelectedIndex = lowest;
                    selectedIndices3.Clear();
                    selectedIndices3.Add(lowest);
                    anchorIndex3 = lowest;
                    selectionCurrent3 = lowest;
                }
                else
                {
                    int currentIndex = ListBox3.SelectedIndex;

                    int totalItems = ListBox3.Items.Count;

                    // Wraps around: in a 5-row list, Up from row 0, or with no row selected, goes
                    // to row 4. A single-row list stays on 0.
                    int shiftedIndex = totalItems == 1 ? 0 : (currentIndex <= 0 ? totalItems - 1 : currentIndex - 1);

                    ListBox3.ClearSelected();
                    ListBox3.SetSelected(shiftedIndex, true);

                    selectedIndices3.Clear();
                    selectedIndices3.Add(shiftedIndex);
                    anchorIndex3 = shiftedIndex;
                    selectionCurrent3 = shiftedIndex;
                }
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox3 Key Up", ex.Message);
            }
        }

        /// <summary>
        /// Does nothing on an empty list. Two or more highlighted rows collapse to the highest
        /// without stepping, so {2,5,7} becomes 7.
        /// </summary>
        private void ButtonDown3()
        {
            try
            {
                int totalItems = ListBox3.Items.Count;

                if (totalItems == 0) return;

                if (ListBox3.SelectedIndices.Count > 1)
                {
                    int highest = ListBox3.SelectedIndices.Cast<int>().Max();
                    ListBox3.ClearSelected();
                    ListBox3.SetSelected(highest, true);
                    ListBox3.SelectedIndex = highest;
                    selectedIndices3.Clear();
                    selectedIndices3.Add(highest);
                    anchorIndex3 = highest;
                    selectionCurrent3 = highest;
                }
                else
                {
                    int currentIndex = ListBox3.SelectedIndex;

                    // In a 5-row list, Down from row 4 wraps to 0, and with nothing selected the
                    // index -1 becomes 0.
                    int shiftedIndex = currentIndex == totalItems - 1 ? 0 : currentIndex + 1;

                    ListBox3.ClearSelected();
                    ListBox3.SetSelected(shiftedIndex, true);
                    ListBox3.SelectedIndex = shiftedIndex;

                    selectedIndices3.Clear();
                    selectedIndices3.Add(shiftedIndex);
                    anchorIndex3 = shiftedIndex;
                    selectionCurrent3 = shiftedIndex;
                }
            }
            catch (Exception ex)
            {
                Error("Edit Form", "Listbox3 ButtonDown", ex.Message);
            }
        }

        //KeyBoard-KeyPress
        private void ListBox3_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Every typed character is marked handled, so letters do not reach the ListBox's own
            // character handling.
            e.Handled = true;
        }
        //KeyBoard-KeyUp
        private void ListBox3_KeyUp(object sender, KeyEventArgs e)
        {
            if (Owner is not Form1 f1) return;

            // Tab on release moves focus to the owner's ListBox_PlayList like the search box does,
            // but records focusMode 3 where the search box records 2.
            if (e.KeyData == Keys.Tab)
            {
                f1.ChangeForm = 2;
                f1.ListBox_PlayList.Focus();
                focusMode = 3;
            }

            // Clears the auto-repeat guard so the next Ctrl+A press acts again, also when Ctrl
            // was released before A.
            if (e.KeyCode == Keys.A)
            {
                ctrlAHandled = false;   // ← Ctrl+A押すたびにリセット
            }

        }

        /// <summary>
        /// Grows or shrinks the range between a fixed anchor and a moving current row. Example:
        /// anchor 5 and current 5, then Up gives rows 4 to 5; with current at 7 instead, Up gives
        /// rows 5 to 6. Lists with one row or none are ignored.
        /// </summary>
        private void AddSelectionUp3()
        {
            if (ListBox3.Items.Count <= 1)
                return;

            // 起点・現在位置が未設定なら現在の選択から初期化
            if (anchorIndex3 == -1)
                anchorIndex3 = ListBox3.SelectedIndex;

            if (selectionCurrent3 == -1)
                selectionCurrent3 = ListBox3.SelectedIndex;

            // Stops once current reaches row 0. When nothing was selected, anchor and current both
            // start at -1 and the method returns here.
            if (selectionCurrent3 <= 0) return; // 上限

            selectionCurrent3--;

            int start = Math.Min(anchorIndex3, selectionCurrent3);
            int end = Math.Max(anchorIndex3, selectionCurrent3);

            ListBox3.BeginUpdate();
            ListBox3.ClearSelected();
            selectedIndices3.Clear();

            for (int i = start; i <= end; i++)
            {
                ListBox3.SetSelected(i, true);
                selectedIndices3.Add(i);
            }

            ListBox3.EndUpdate();

            // SelectedIndex is set to the moving end after the range has been rebuilt.
            ListBox3.SelectedIndex = selectionCurrent3;
        }

        /// <summary>
        /// Mirrors AddSelectionUp3 downward. Example: anchor 4 and current 2, then Down gives
        /// current 3 and rows 3 to 4, so the range shrinks toward the anchor.
        /// </summary>
        private void AddSelectionDown3()
        {
            int count = ListBox3.Items.Count;
            if (count <= 1)
                return;

            // 起点・現在位置が未設定なら現在の選択からスタート
            if (anchorIndex3 == -1)
                anchorIndex3 = ListBox3.SelectedIndex;

            if (selectionCurrent3 == -1)
                selectionCurrent3 = ListBox3.SelectedIndex;

            // Stops once current is on the last row.
            if (selectionCurrent3 >= count - 1) return; // 下限

            selectionCurrent3++;

            int start = Math.Min(anchorIndex3, selectionCurrent3);
            int end = Math.Max(anchorIndex3, selectionCurrent3);

            ListBox3.BeginUpdate();
            ListBox3.ClearSelected();
            selectedIndices3.Clear();

            for (int i = start; i <= end; i++)
            {
                ListBox3.SetSelected(i, true);
                selectedIndices3.Add(i);
            }

            ListBox3.EndUpdate();

            ListBox3.SelectedIndex = selectionCurrent3;
        }

        /// <summary>
        /// From anchor 10 with a 12-row page, current goes to 0 and rows 0 to 10 are selected. An
        /// empty list has no rows to select.
        /// </summary>
        private void AddSelectionPageUp3()
        {
            if (ListBox3.Items.Count == 0)
                return;

            // The page is measured from the outer Height, so it can count one more row than the
            // plain PageUp in ListBox3_KeyDown, which uses the client height.
            int page = Math.Max(1, ListBox3.Height / ListBox3.ItemHeight);

            // 起点・現在位置が未設定なら現在の選択から初期化
            if (anchorIndex3 == -1)
                anchorIndex3 = ListBox3.SelectedIndex;

            if (selectionCurrent3 == -1)
                selectionCurrent3 = ListBox3.SelectedIndex;

            selectionCurrent3 = Math.Max(0, selectionCurrent3 - page);

            int start = Math.Min(anchorIndex3, selectionCurrent3);
            int end = Math.Max(anchorIndex3, selectionCurrent3);

            ListBox3.BeginUpdate();
            ListBox3.ClearSelected();
            selectedIndices3.Clear();

            for (int i = start; i <= end; i++)
            {
                ListBox3.SetSelected(i, true);
                selectedIndices3.Add(i);
            }

            ListBox3.EndUpdate();

            ListBox3.SelectedIndex = selectionCurrent3;
        }

        /// <summary>
        /// Example: anchor 3, a 12-row page and 20 items give current min(19, 15) = 15, and rows 3
        /// to 15 are highlighted. The step is clamped at the last row.
        /// </summary>
        private void AddSelectionPageDown3()
        {
            if (ListBox3.Items.Count == 0)
                return;

            int page = Math.Max(1, ListBox3.Height / ListBox3.ItemHeight);

            // 起点・現在位置が未設定なら現在の選択から初期化
            if (anchorIndex3 == -1)
                anchorIndex3 = ListBox3.SelectedIndex;

            if (selectionCurrent3 == -1)
                selectionCurrent3 = ListBox3.SelectedIndex;

            selectionCurrent3 = Math.Min(ListBox3.Items.Count - 1, selectionCurrent3 + page);

            int start = Math.Min(anchorIndex3, selectionCurrent3);
            int end = Math.Max(anchorIndex3, selectionCurrent3);

            ListBox3.BeginUpdate();
            ListBox3.ClearSelected();
            selectedIndices3.Clear();

            for (int i = start; i <= end; i++)
            {
                ListBox3.SetSelected(i, true);
                selectedIndices3.Add(i);
            }

            ListBox3.EndUpdate();

            ListBox3.SelectedIndex = selectionCurrent3;
        }
        //Drag&Drop
        //---------------------
        // DragDrop Event
        //---------------------

        private void ListBox3_DragDrop(object sender, DragEventArgs e)
        {
            // Without a Form1 owner the drop is ignored, and the finally block below does not run
            // either.
            if (Owner is not Form1 f1) return;

            try
            {
                // A drop from inside the app is routed by dropMode: 0 goes to
                // HandleInternalReorder, 1 (set by ListBox2_MouseDown) goes to HandleListBox2Drop,
                // and 2 goes to f4Instance.ConfirmSelection while that form is alive. Other values
                // do nothing.
                if (!f1.isDraggingOutsideList)
                {

                    if (dropMode == 0)
                    {
                        HandleInternalReorder();
                    }
                    else if (dropMode == 1)
                    {
                        HandleListBox2Drop();
                    }
                    else if (dropMode == 2)
                    {
                        if (f4Instance != null && !f4Instance.IsDisposed) f4Instance.ConfirmSelection();
                    }
                }

                else
                {
                    // A drop from outside the list is handled only when dropSource is not 3 and
                    // the data carries DataFormats.FileDrop, that is, a list of file paths.
                    if (f1.dropSource != 3)
                    {
                        if (e.Data != null)
                        {
                            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                            {
                                HandleExplorerDrop(e);
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                Error("Edit Form", "Listbox3 Drop", ex.Message);
            }

            finally
            {
                // The finally block runs after success or failure. It rebuilds the tracking from
                // what the control highlights, puts anchor and current on the last highlighted
                // index or -1, and clears isDraggingOutsideList for the next drag.
                selectedIndices3.Clear();

                foreach (int idx in ListBox3.SelectedIndices)
                    selectedIndices3.Add(idx);

                if (selectedIndices3.Count > 0)
                {
                    int last = selectedIndices3[^1];
                    anchorIndex3 = last;
                    selectionCurrent3 = last;
                }
                else
                {
                    anchorIndex3 = -1;
                    selectionCurrent3 = -1;
                }

                f1.isDraggingOutsideList = false;
            }
        }
    }
}
