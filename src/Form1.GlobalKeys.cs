/*
 * Turns key presses on the main form into playlist selection moves, Shift range selection, volume
 * steps and seeks within the loaded audio, and commits the result when the key is released.
 * HandleGlobalKeyDown moves or extends the ListBox selection. It keeps selectionAnchor,
 * selectionCurrent, oldCurrent and NextIndex in line with what is selected. HandleGlobalKeyUp then
 * loads the chosen track or queues it as next, restarts playback after a seek and routes Tab focus
 * to the other forms. The flags isShiftDown, isFirstUpAfterAdd, SeekkeyHeld and keySDown carry
 * state from each press to its release. isPlaying decides whether a selection changes only
 * NextIndex or also PlayIndex.
 */
using NAudio.Wave;

namespace Mob
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Acts on each key press. Enter inside a text box is left alone so the text box still
        /// receives it. The arrow and page branches end by setting e.Handled, so the ListBox does
        /// not also apply its own default movement. While isFirstUpAfterAdd is set, the first arrow
        /// or page key takes one of two paths and then clears the flag: with Shift it starts a
        /// range, without Shift it collapses the selection.
        /// </summary>
        private void HandleGlobalKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && this.ActiveControl is TextBoxBase)
            {
                return;
            }

            switch (e.KeyCode)
            {
                // Tab is only swallowed here. The actual focus switch to the other forms happens
                // on release in HandleGlobalKeyUp.
                case Keys.Tab:
                    e.Handled = true;
                    return;
                // Shift is recorded on press so that later Up, Down, PageUp and PageDown presses
                // take the range-extending branches. HandleGlobalKeyUp clears it when Shift is
                // released.
                case Keys.ShiftKey:
                    isShiftDown = true;
                    return;
                case Keys.Up:
                    {
                        if (isFirstUpAfterAdd)
                        {
                            // KeyData includes the modifiers, so this matches Shift+Up exactly and
                            // not Ctrl+Shift+Up. isShiftDown is set here as well, so the following
                            // Up presses go through the ordinary Shift branch.
                            if (e.KeyData is (Keys.Up | Keys.Shift))
                            {
                                isShiftDown = true;
                                AddSelectionUp();
                                // After AddSelectionUp rebuilds the range, NextIndex follows the
                                // ListBox's SelectedIndex, but only while playing.
                                if (isPlaying) NextIndex = ListBox_PlayList.SelectedIndex;
                                isFirstUpAfterAdd = false;
                            }
                            else
                            {
                                // With several rows selected, AfterAddUP collapses the selection
                                // to selectionAnchor without moving. With one row selected,
                                // MoveSelection steps up one row and wraps from row 0 to the last
                                // row.
                                if (ListBox_PlayList.SelectedIndices.Count > 1)
                                {
                                    AfterAddUP();
                                }
                                else
                                {
                                    MoveSelection(-1);
                                }
                                // Whichever step ran, every tracking field collapses to the single
                                // resulting row. A following Shift press therefore starts a fresh
                                // range anchored here instead of at an older anchor.
                                int selectedIndex = ListBox_PlayList.SelectedIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(selectedIndex);
                                selectionAnchor = selectedIndex;
                                selectionCurrent = selectedIndex;
                                oldCurrent = selectedIndex;
                                // 通常の ClearSelected -> SetSelected を行うのは、選択状態を完全にリセットし、新しい選択結果を確実に反映せせるため(見失い防止)。
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(selectedIndex, true);
                                lastExplicitSelection = selectedIndex;
                                if (isPlaying)
                                {
                                    // Only while playing does the new row become the queued next
                                    // track. When stopped, PlayIndex is set on key release by
                                    // HandleSelectionKeyUp.
                                    NextIndex = selectedIndex;
                                }
                            }
                        }
                        else if (isShiftDown)
                        {
                            // Shift is held from an earlier press, so the moving end goes up one
                            // row while the anchor stays fixed.
                            AddSelectionUp();
                            if (isPlaying)
                            {
                                NextIndex = ListBox_PlayList.SelectedIndex;
                            }
                        }
                        else
                        {
                            // Plain Up with several rows selected makes ButtonUP collapse to the
                            // first selected row without moving: rows 2–5 become row 2. With one
                            // row selected, MoveSelection moves up and wraps: row 0 in a 10-item
                            // list becomes row 9.
                            if (ListBox_PlayList.SelectedIndices.Count > 1)
                            {
                                ButtonUP();
                            }
                            else
                            {
                                MoveSelection(-1);
                            }

                            // Seeding selectionAnchor with this row (instead of -1) makes
                            // AddSelectionUp and AddSelectionDown treat it as the fixed end of the
                            // next Shift range.
                            int selectedIndex = ListBox_PlayList.SelectedIndex;
                            selectedIndices.Clear();
                            selectedIndices.Add(selectedIndex);
                            selectionAnchor = selectedIndex;
                            selectionCurrent = selectedIndex;
                            oldCurrent = selectedIndex;

                            // 通常の ClearSelected -> SetSelected を行うのは、選択状態を完全にリセットし、新しい選択結果を確実に反映せせるため(見失い防止)。
                            ListBox_PlayList.ClearSelected();
                            ListBox_PlayList.SetSelected(selectedIndex, true);
                            lastExplicitSelection = selectedIndex;
                            // 次に再生するインデックスを即座に更新し、NextIndexの整合性を保つ処理。
                            if (isPlaying)
                            {
                                NextIndex = selectedIndex;
                            }
                        }
                        // Marking the key handled keeps the ListBox from moving the selection a
                        // second time on its own.
                        e.Handled = true; return;
                    }
                case Keys.Down:
                    {
                        if (isFirstUpAfterAdd)
                        {
                            // This is the Shift+Down counterpart. Unlike the Up path, NextIndex is
                            // taken from BottomCurrent here, not from SelectedIndex.
                            if (e.KeyData is (Keys.Down | Keys.Shift))
                            {
                                isShiftDown = true;
                                AddSelectionDown();
                                if (isPlaying) NextIndex = BottomCurrent;
                                isFirstUpAfterAdd = false;
                            }
                            else
                            {
                                // With several rows selected, AfterAddDown collapses to
                                // BottomCurrent. With one row selected, MoveSelection steps down
                                // and wraps from the last row to row 0.
                                if (ListBox_PlayList.SelectedIndices.Count > 1)
                                {
                                    AfterAddDown();
                                }
                                else
                                {
                                    MoveSelection(1);
                                }
                                int selectedIndex = ListBox_PlayList.SelectedIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(selectedIndex);
                                selectionAnchor = selectedIndex;
                                selectionCurrent = selectedIndex;
                                oldCurrent = selectedIndex;
                                // 通常の ClearSelected -> SetSelected を行うのは、選択状態を完全にリセットし、新しい選択結果を確実に反映せせるため(見失い防止)。
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(selectedIndex, true);
                                lastExplicitSelection = selectedIndex;
                                if (isPlaying)
                                {
                                    NextIndex = selectedIndex;
                                }
                            }
                        }
                        else if (isShiftDown)
                        {
                            AddSelectionDown();
                            if (isPlaying)
                            {
                                NextIndex = ListBox_PlayList.SelectedIndex;
                            }
                        }
                        else
                        {
                            // ButtonDown collapses a multi-row selection to its last selected row:
                            // rows 2–5 become row 5. A single row at the end of a 10-item list
                            // moves to row 0 through MoveSelection's wraparound.
                            if (ListBox_PlayList.SelectedIndices.Count > 1)
                            {
                                ButtonDown();
                            }
                            else
                            {
                                MoveSelection(1);
                            }
                            int selectedIndex = ListBox_PlayList.SelectedIndex;
                            selectedIndices.Clear();
                            selectedIndices.Add(selectedIndex);
                            selectionAnchor = selectedIndex;
                            selectionCurrent = selectedIndex;
                            oldCurrent = selectedIndex;
                            // 通常の ClearSelected -> SetSelected を行うのは、選択状態を完全にリセットし、新しい選択結果を確実に反映せせるため(見失い防止)。
                            ListBox_PlayList.ClearSelected();
                            ListBox_PlayList.SetSelected(selectedIndex, true);
                            lastExplicitSelection = selectedIndex;
                            if (isPlaying)
                            {
                                NextIndex = selectedIndex;
                            }
                        }

                        e.Handled = true; return;
                    }
                case Keys.PageUp:
                    {
                        if (isFirstUpAfterAdd)
                        {
                            // Shift+PageUp extends the range one page upward, and NextIndex is
                            // then overwritten with selectionCurrent, the new upper end. A plain
                            // PageUp in this mode only collapses to the anchor through AfterAddUP
                            // and does not page.
                            if (e.KeyData is (Keys.PageUp | Keys.Shift))
                            {
                                isShiftDown = true;

                                // ★ PageUp + Shift で上に複数選択
                                AddSelectionPageUp_PlayList();
                                if (isPlaying)
                                {
                                    NextIndex = selectionCurrent;
                                }

                                isFirstUpAfterAdd = false;
                            }
                            else
                            {
                                // PageUp確定扱い
                                AfterAddUP();
                            }
                        }
                        else
                        {
                            // The page size is the number of whole rows that fit in the box. A
                            // client height of 170 with an ItemHeight of 16 gives 10 rows.
                            // Math.Max keeps the size at least 1 for a very short box.
                            int visibleItemCount = Math.Max(1, ListBox_PlayList.ClientSize.Height / ListBox_PlayList.ItemHeight);

                            if (isShiftDown)
                            {
                                // ★ Shift + PageUp 連続
                                AddSelectionPageUp_PlayList();
                            }
                            else
                            {
                                // 通常 PageUp
                                ResetRangeState_PlayList();

                                int currentIndex = ListBox_PlayList.SelectedIndex;

                                int newIndex = currentIndex - visibleItemCount;
                                // The result is clamped at the top. From row 25 with a page of 10
                                // the selection lands on 15; from row 4 it lands on 0. A
                                // SelectedIndex of -1 also clamps to 0.
                                int selectedIndex = Math.Max(0, newIndex);

                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(selectedIndex, true);
                                // Scrolling so that the landing row is the first visible row keeps
                                // it in view after a jump of a whole page.
                                ListBox_PlayList.TopIndex = selectedIndex;

                                selectionAnchor = selectedIndex;
                                selectionCurrent = selectedIndex;
                                selectionDirection = SelectionDirection.None;
                            }
                        }

                        e.Handled = true; return;
                    }
                case Keys.PageDown:
                    {
                        if (isFirstUpAfterAdd)
                        {
                            // Shift+PageDown extends the range one page downward, and NextIndex is
                            // then overwritten with selectionAnchor. A plain PageDown in this mode
                            // only collapses to BottomCurrent through AfterAddDown.
                            if (e.KeyData is (Keys.PageDown | Keys.Shift))
                            {
                                isShiftDown = true;

                                // ★ PageDown + Shift で下に複数選択
                                AddSelectionPageDown_PlayList();
                                if (isPlaying)
                                {
                                    NextIndex = selectionAnchor;
                                }

                                isFirstUpAfterAdd = false;
                            }
                            else
                            {
                                // PageDown確定扱い
                                AfterAddDown();
                            }
                        }
                        else
                        {
                            int visibleItemCount = Math.Max(1, ListBox_PlayList.ClientSize.Height / ListBox_PlayList.ItemHeight);

                            if (isShiftDown)
                            {
                                // ★ Shift + PageDown 連続
                                AddSelectionPageDown_PlayList();
                            }
                            else
                            {
                                // 通常 PageDown
                                ResetRangeState_PlayList();

                                int currentIndex = ListBox_PlayList.SelectedIndex;

                                int newIndex = currentIndex + visibleItemCount;
                                // The result is clamped at the last row. From row 25 with a page
                                // of 10 in a 30-item list, 35 becomes 29.
                                int selectedIndex = Math.Min(ListBox_PlayList.Items.Count - 1, newIndex);

                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(selectedIndex, true);
                                ListBox_PlayList.TopIndex = selectedIndex;

                                selectionAnchor = selectedIndex;
                                selectionCurrent = selectedIndex;
                                selectionDirection = SelectionDirection.None;
                            }
                        }

                        e.Handled = true; return;
                    }
                case Keys.F2:
                    // F2 and F3 change the volume by one trackbar tick per press, and auto-repeat
                    // gives further ticks. They break out of the switch without setting e.Handled.
                    VolumeDown();
                    break;
                case Keys.F3:
                    VolumeUp();
                    break;
                default:
                    // While SeekkeyHeld is set, the default branch skips both the seek and the
                    // flag updates below it. Releasing a seek key in HandleGlobalKeyUp clears the
                    // flag.
                    if (SeekkeyHeld) break;
                    // The Ctrl variants must be tested first, because the plain tests match on
                    // KeyCode whatever the modifiers. Ctrl+comma steps back 200 ms, comma back
                    // 1000 ms, Ctrl+period forward 100 ms, and period forward 1000 ms.
                    if (e.KeyCode == Keys.Oemcomma && e.Control)
                    {
                        SeekPlayback(200, true);
                    }
                    else if (e.KeyCode == Keys.Oemcomma)
                    {
                        SeekPlayback(1000, true);
                    }
                    else if (e.KeyCode == Keys.OemPeriod && e.Control)
                    {
                        SeekPlayback(100, false);
                    }
                    else if (e.KeyCode == Keys.OemPeriod)
                    {
                        SeekPlayback(1000, false);
                    }
                    // 状態をリセットするような処理が割り込まないように。
                    keySDown = true;
                    // Every key that reaches the default branch ends the first-press mode, whether
                    // or not it seeks. The next arrow press then takes the ordinary branches.
                    isFirstUpAfterAdd = false; break;
            }
        }
        /// <summary>
        /// -1 is the "unset" marker that the AddSelection methods test for. When they find it, they
        /// re-seed anchor and current from the ListBox's current selection.
        /// </summary>
        private void ResetRangeState_PlayList()
        {
            selectionAnchor = -1;
            selectionCurrent = -1;
            selectionDirection = SelectionDirection.None;
        }
        /// <summary>
        /// Extends the range one page upward while the anchor stays fixed. The moving end is
        /// reseeded from the lowest selected index. Example: anchor 20, rows 15–20 selected, a page
        /// of 10 gives current 15 and newIndex 5; rows 5–20 are then selected and NextIndex becomes
        /// 5. A list with fewer than two items is ignored.
        /// </summary>
        private void AddSelectionPageUp_PlayList()
        {
            int count = ListBox_PlayList.Items.Count;
            if (count <= 1) return;

            if (ListBox_PlayList.SelectedIndices.Count > 0)
            {
                selectionCurrent = ListBox_PlayList.SelectedIndices[0];
            }

            int visibleItemCount = Math.Max(1, ListBox_PlayList.ClientSize.Height / ListBox_PlayList.ItemHeight);

            if (selectionAnchor < 0)
            {
                selectionAnchor = ListBox_PlayList.SelectedIndex;
            }

            if (selectionDirection == SelectionDirection.Down)
            {
                // 下から上に戻る
                selectionDirection = SelectionDirection.Up;
            }

            // 基準位置使えるか整理
            int current = selectionCurrent;
            int newIndex = Math.Max(0, current - visibleItemCount);

            // When the range already reaches row 0, the method returns and leaves the selection,
            // NextIndex and the labels unchanged.
            if (newIndex == current)
                return;

            ApplyRangeSelection_PlayList(selectionAnchor, newIndex);

            selectionCurrent = newIndex;

            // Shift中の再生予約は上端寄りを保持
            NextIndex = Math.Min(selectionAnchor, newIndex);

            // 表示更新
            if (isPlaying)
            {
                // While playing, the label names the NextIndex row. When that row is the track
                // already playing and a row follows it, the label shows the following row instead,
                // so it does not announce the current track as next.
                if (PlayIndex == NextIndex && (NextIndex + 1) < count)
                {
                    Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex + 1].ToString();
                }
                else
                {
                    Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                }
            }
            else
            {
                // When stopped, the top of the range becomes the track to play, and its title is
                // shown at once.
                PlayIndex = NextIndex;
                Label_PlayMusic.Text = ListBox_PlayList.Items[PlayIndex].ToString();
            }

            selectionDirection = SelectionDirection.Up;
        }
        /// <summary>
        /// Extends the range one page downward. The moving end is reseeded from the last selected
        /// index. Example: anchor 5, rows 5–8 selected, a page of 10 in 30 items gives current 8
        /// and newIndex 18; rows 5–18 are selected and NextIndex stays at 5. When stopped, this
        /// method only refreshes the playing label from the existing PlayIndex; it does not change
        /// PlayIndex.
        /// </summary>
        private void AddSelectionPageDown_PlayList()
        {
            int count = ListBox_PlayList.Items.Count;
            if (count <= 1) return;

            if (ListBox_PlayList.SelectedIndices.Count > 0)
            {
                selectionCurrent = ListBox_PlayList.SelectedIndices[^1];
            }

            int visibleItemCount = Math.Max(1, ListBox_PlayList.ClientSize.Height / ListBox_PlayList.ItemHeight);

            if (selectionAnchor < 0)
            {
                selectionAnchor = ListBox_PlayList.SelectedIndex;
            }

            if (selectionDirection == SelectionDirection.Up)
            {
                // 上から下に戻る
                selectionDirection = SelectionDirection.Down;
            }

            int current = selectionCurrent;
            // The end is clamped to the last row. Once the range reaches it, newIndex equals
            // current and the method returns without changes.
            int newIndex = Math.Min(count - 1, current + visibleItemCount);

            if (newIndex == current)
                return;

            ApplyRangeSelection_PlayList(selectionAnchor, newIndex);

            selectionCurrent = newIndex;

            // Shift中の再生予約は上端寄りで固定
            NextIndex = Math.Min(selectionAnchor, newIndex);

            if (isPlaying)
            {
                if (PlayIndex == NextIndex && (NextIndex + 1) < count)
                {
                    Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex + 1].ToString();
                }
                else
                {
                    Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                }
            }
            else
            {
                Label_PlayMusic.Text = ListBox_PlayList.Items[PlayIndex].ToString();
            }

            selectionDirection = SelectionDirection.Down;
        }
        /// <summary>
        /// Selects the inclusive range between the two indices in either order. start 18 with end 5
        /// selects rows 5 through 18 (14 rows) and scrolls so that row 5 is the first visible row.
        /// Clearing first drops any rows outside the new range.
        /// </summary>
        private void ApplyRangeSelection_PlayList(int start, int end)
        {
            int top = Math.Min(start, end);
            int bottom = Math.Max(start, end);

            ListBox_PlayList.ClearSelected();

            for (int i = top; i <= bottom; i++)
            {
                ListBox_PlayList.SetSelected(i, true);
            }

            ListBox_PlayList.TopIndex = top;
        }
        /// <summary>
        /// リストボックス内の選択項目を上下に移動させる。
        /// Ctrlキー押下時は選択中の最下位置から追加選択、それ以外は現在位置から移動。
        /// </summary>
        /// <param name="direction">移動方向（-1: 上, 1: 下）</param>
        /// <param name="clearPrevious">移動元の選択を解除するかどうか</param>
        private void MoveSelection(int direction, bool clearPrevious = false)
        {
            // リストの要素数が0の場合は何もしないで終了
            if (ListBox_PlayList.Items.Count == 0) return;

            // 再生中でない場合、NextIndex (次回選択位置) は PlayIndex (再生予定曲) と同期する
            if (!isPlaying && PlayIndex != NextIndex)
            {
                NextIndex = PlayIndex;
            }
            // 基準インデックスの取得ロジック
            //  -Ctrlキーあり
            //  ->現在選択されている項目のうち、最も大きい(下に位置する)インデックスを取得
            //  -Ctrlキーなし
            //  ->SelectedIndicesに残っている古い情報に引きずられないよう、通常の SelectedIndex を取得する
            // これは、Ctrl選択時のみ「最下選択箇所から移動」を有効にする。移動後は Ctrl を離せば選択は解除される想定
            int baseIndex;
            // clearPrevious forces the plain SelectedIndex as the base even while Ctrl is held.
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control && !clearPrevious)
            {
                // DefaultIfEmpty falls back to SelectedIndex when nothing is selected, so Max
                // never runs on an empty sequence. With rows 2 and 7 selected, the base is 7.
                baseIndex = ListBox_PlayList.SelectedIndices.Cast<int>().DefaultIfEmpty(ListBox_PlayList.SelectedIndex).Max();
            }
            else
            {
                baseIndex = ListBox_PlayList.SelectedIndex;
            }

            // もし上記からインデックスが取れなかった場合は、安全のため 0 を設定する
            if (baseIndex < 0) baseIndex = 0;

            // 移動後のインデックスを計算。リスト末尾から先頭へ、またはその逆への周回計算も行う
            int newIndex = (baseIndex + direction + ListBox_PlayList.Items.Count) % ListBox_PlayList.Items.Count;

            // 指定オプションに応じて選択状態を操作する
            if (clearPrevious)
            {
                // 移動元の項目を明示的に選択解除し、その後リスト全体をクリアしてから新規選択を行う
                ListBox_PlayList.SetSelected(baseIndex, false);
                ListBox_PlayList.ClearSelected();
                // newIndex wraps by adding Count before the modulo, which keeps the operand
                // non-negative. In 10 items, base 9 moving +1 gives (9+1+10)%10 = 0, and base 0
                // moving -1 gives 9.
                ListBox_PlayList.SelectedIndex = newIndex;
            }
            else if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                // Ctrlキー押下時は他の選択を維持し、新しい項目を追加選択する
                ListBox_PlayList.SetSelected(newIndex, true);
            }
            else
            {
                // 通常の移動は他の選択をすべて解除してから新規選択を行う
                ListBox_PlayList.ClearSelected();
                // Ctrl is read again here, so a Ctrl press adds newIndex to the selection, while a
                // move without Ctrl leaves it as the only selected row.
                ListBox_PlayList.SelectedIndex = newIndex;
            }
        }
        /// <summary>
        /// Moves the free end of a Shift range up one row while the anchor stays fixed, then
        /// reselects everything between them. Anchor 6 and current 6 give rows 5–6; a second press
        /// gives rows 4–6. If the free end is below the anchor after Shift+Down presses, Up shrinks
        /// the range from the bottom.
        /// </summary>
        private void AddSelectionUp()
        {
            if (ListBox_PlayList.Items.Count <= 1) return;

            // --- ★　表示開始位置取得
            // -　１回目のShift押し下げ＋上
            if (selectionCurrent == -1)
            {
                // On the first Shift press both ends start at the current row. On later presses
                // the stored values are kept, so the ListBox's own selection is not consulted
                // again.
                selectionCurrent = ListBox_PlayList.SelectedIndex;
            }
            if (selectionAnchor == -1)
            {
                selectionAnchor = selectionCurrent;
            }

            // 1.マイナス回避
            if (selectionCurrent <= 0) return;
            // The guard above stops at row 0 without touching the selection, although both ends
            // stay seeded.
            selectionCurrent--;

            // 選択範囲更新
            ListBox_PlayList.ClearSelected();

            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            for (int i = start; i <= end; i++)
            {
                ListBox_PlayList.SetSelected(i, true);
            }

            // 表示更新
            ListBox_PlayList.SelectedIndex = start;

            // Ctrlキー押下時のオプションでoldCurrentと更新
            lastExplicitSelection = start;
            oldCurrent = selectionCurrent;
        }
        /// <summary>
        /// This mirrors AddSelectionUp in the downward direction and stops at the last row. Anchor
        /// 6 with current 4 (after two Shift+Up presses) becomes current 5, which leaves rows 5–6
        /// selected.
        /// </summary>
        private void AddSelectionDown()
        {
            int count = ListBox_PlayList.Items.Count;
            if (count <= 1) return;

            // 1回目のShift押し下げ＋下
            if (selectionCurrent == -1)
            {
                selectionCurrent = ListBox_PlayList.SelectedIndex;
            }
            if (selectionAnchor == -1)
            {
                selectionAnchor = selectionCurrent;
            }

            // 1. リスト外回避
            if (selectionCurrent >= count - 1) return;
            selectionCurrent++;

            // 選択範囲更新
            ListBox_PlayList.ClearSelected();

            int start = Math.Min(selectionAnchor, selectionCurrent);
            int end = Math.Max(selectionAnchor, selectionCurrent);

            for (int i = start; i <= end; i++)
            {
                ListBox_PlayList.SetSelected(i, true);
            }

            // 表示更新
            ListBox_PlayList.SelectedIndex = start;

            // Ctrlキー押下時のオプションでoldCurrentと更新
            lastExplicitSelection = start;
            oldCurrent = selectionCurrent;
        }
        /// <summary>
        /// A multi-row selection only collapses to its last row; the selection does not move on
        /// that press. For a single row, a SelectedIndex of -1 is treated as 0, so with nothing
        /// selected the move lands on row 1. The last row wraps to row 0.
        /// </summary>
        private void ButtonDown()
        {
            int count = ListBox_PlayList.Items.Count;
            if (count <= 1) return;

            // 複数選択中は代表の一つだけ選んでから移動
            if (ListBox_PlayList.SelectedIndices.Count > 1)
            {
                // The last selected index, so rows 0 and 3 selected with Ctrl collapse to 3.
                int lastSelected = ListBox_PlayList.SelectedIndices[ListBox_PlayList.SelectedIndices.Count - 1];

                ListBox_PlayList.ClearSelected();
                ListBox_PlayList.SetSelected(lastSelected, true);
                ListBox_PlayList.SelectedIndex = lastSelected;
                return;
            }

            int currentIndex = ListBox_PlayList.SelectedIndex;
            if (currentIndex < 0) currentIndex = 0;

            int nextIndex = (currentIndex == count - 1) ? 0 : currentIndex + 1;

            ListBox_PlayList.ClearSelected();
            ListBox_PlayList.SetSelected(nextIndex, true);
            ListBox_PlayList.SelectedIndex = nextIndex;
        }
        /// <summary>
        /// A multi-row selection collapses to its first row without moving. A single row steps up
        /// one, and row 0 wraps to the last row: in 10 items, row 0 becomes row 9. The item count
        /// is checked only after the multi-row branch.
        /// </summary>
        private void ButtonUP()
        {
            if (ListBox_PlayList.SelectedIndices.Count > 1)
            {
                // 複数選択中は代表の一つだけ選んでから移動
                // 常に選択した塊の先頭から
                int firstSelected = ListBox_PlayList.SelectedIndices[0];

                ListBox_PlayList.ClearSelected();
                ListBox_PlayList.SetSelected(firstSelected, true);
                ListBox_PlayList.SelectedIndex = firstSelected;
                return;
            }

            // 移動処理
            int currentIndex = ListBox_PlayList.SelectedIndex;
            int count = ListBox_PlayList.Items.Count;
            if (count <= 1) return;

            int prevIndex = (currentIndex == 0) ? count - 1 : currentIndex - 1;

            ListBox_PlayList.ClearSelected();
            ListBox_PlayList.SetSelected(prevIndex, true);
            ListBox_PlayList.SelectedIndex = prevIndex;
        }
        /// <summary>
        /// Acts only while isFirstUpAfterAdd is set. It makes selectionAnchor the current end, the
        /// queued next track and the only selected row, then clears the flag so later Up presses
        /// take the ordinary path. selectionAnchor itself is left unchanged.
        /// </summary>
        private void AfterAddUP()
        {
            if (isFirstUpAfterAdd == true)
            {
                // ★ selectionCurrent を確定させるだけ
                selectionCurrent = selectionAnchor;

                // ★ 再生用も確定
                NextIndex = selectionAnchor;


                //★ 表示確定開始位置
                ListBox_PlayList.ClearSelected();
                ListBox_PlayList.SetSelected(selectionAnchor, true);


                isFirstUpAfterAdd = false;
            }
        }
        /// <summary>
        /// This is the downward counterpart of AfterAddUP. BottomCurrent becomes the current end,
        /// the queued next track and the only selected row, and the first-press flag is cleared.
        /// </summary>
        private void AfterAddDown()
        {
            if (isFirstUpAfterAdd == true)
            {
                // ★ selectionCurrent を確定させるだけ
                selectionCurrent = BottomCurrent;

                // ★ 再生用も確定
                NextIndex = BottomCurrent;


                //★ 表示確定開始位置
                ListBox_PlayList.ClearSelected();
                ListBox_PlayList.SetSelected(BottomCurrent, true);

                isFirstUpAfterAdd = false;
            }
        }
        /// <summary>
        /// 再生時間のシーク処理
        /// </summary>
        /// <param name="seekUnit">1回のシーク時間（ミリ秒）</param>
        /// <param name="isBackward">false:前進、true:後退</param>
        private void SeekPlayback(int seekUnit, bool isBackward)
        {
            // Pause() runs whenever isPlaying is false, even when no reader is loaded, because the
            // null check comes after it.
            if (!isPlaying) { Pause(); }
            if (audioFileReader == null) return;
            // The start point is read from TrackBar_Time in milliseconds, not from the reader's
            // CurrentTime.
            int positionMs = TrackBar_Time.Value;
            int fileMs = (int)audioFileReader.TotalTime.TotalMilliseconds;
            // Position 500 seeking back 1000 clamps to 0. Position 59,500 in a 60,000 ms file
            // seeking forward 1000 clamps to 60,000.
            int target = isBackward
                ? Math.Max(0, positionMs - seekUnit)
                : Math.Min(fileMs, positionMs + seekUnit);

            // 終端付近では実ファイル長より保守的に見て、本物のtail側へ歩ませないようにする
            int guardMs = 140 + (Latency / 2);
            guardMs = Math.Min(guardMs, 220);
            int hardEnd = fileMs - guardMs;

            // Any target inside the guard zone snaps to one millisecond before the end, whether
            // the seek was forward or backward. With fileMs 60,000 and a guard of 190, hardEnd is
            // 59,810, and a target of 59,900 becomes 59,999.
            if (target >= hardEnd)
            {
                target = fileMs - 1; // 完全終端を避けてストール防止
                audioFileReader.CurrentTime = TimeSpan.FromMilliseconds(target);
                //SetPosition後に確実に発音が再開するように状態をリセット
                // 再生中であれば再度 Play() を呼んで再開させる。
                if (isPlaying && !isPaused)
                {
                    waveOut?.Play(); // ★ 再開処理
                }
                // TrackBar_Time.Maximum is set to totalTimeMs + 1 in HandleSelectionKeyUp, so
                // fileMs - 1 fits within the trackbar's range.
                TrackBar_Time.Value = target;
                Label_PlayTime.Text = IntToTime(target);

                Label_LengthTime.Text = IntToTime(fileMs - target);
                return;
            }
            //通常ルート
            audioFileReader.CurrentTime = TimeSpan.FromMilliseconds(target);
            //SetPosition後に確実に発音が再開するように状態をリセット
            // 再生中であれば再度 Play() を呼んで再開させる。
            if (isPlaying && !isPaused)
            {
                waveOut?.Play(); // ★ 再開処理
            }
            // The trackbar and both time labels are updated from target, not from the reader, so
            // they show exactly the requested position.
            TrackBar_Time.Value = target;
            Label_PlayTime.Text = IntToTime(target);
            // 残り時間は実際にシークした位置から再計算
            Label_LengthTime.Text = IntToTime(fileMs - target);
        }
        /// <summary>
        /// Does nothing at the trackbar minimum, so ApplyVolumeChange runs only when the value
        /// actually changed.
        /// </summary>
        public void VolumeDown()
        {
            if (TrackBar_Vol.Value > TrackBar_Vol.Minimum)
            {
                TrackBar_Vol.Value--;

                ApplyVolumeChange();
            }
        }
        public void VolumeUp()
        {
            // Does nothing at the trackbar maximum. Each call raises the volume by one tick and
            // applies it.
            if (TrackBar_Vol.Value < TrackBar_Vol.Maximum)
            {
                TrackBar_Vol.Value++;

                ApplyVolumeChange();
            }
        }
        /// <summary>
        /// Commits on release what the press handlers set up. In order, it handles Tab focus,
        /// Up/Down selection without Shift, Shift release, F2/F3 release, then the page keys and
        /// seek keys. Some branches return early, and which ones decide whether later branches can
        /// run for the same release.
        /// </summary>
        private void HandleGlobalKeyUp(KeyEventArgs e)
        {
            // -- ★　①ListBoxのショートカットキー以外の特殊処理 ------------

            //Tab押下->Form2(Form3)をアクティブ
            if (e.KeyData == Keys.Tab)
            {
                // Both forms must exist. Returning here also skips the ChangeForm reset below, so
                // ChangeForm keeps its value.
                if (selectForm == null || editForm == null) return;
                bool fs1Visible = selectForm.Visible;
                bool fs2Visible = editForm.Visible;

                // ChangeForm 0 or 2 prefers selectForm's text box when that form is visible.
                // ChangeForm 1 prefers editForm when it is visible.
                if (ChangeForm == 0 || ChangeForm == 2)
                {
                    if (fs1Visible)
                    {
                        selectForm?.TextBox1?.Focus();
                    }
                    else if (fs2Visible)
                    {
                        // Modes 0 and 1 focus the search box. Mode 2 focuses ListBox2 when it has
                        // items. Mode 3 tries ListBox3, then TextBox_MusicSearch if ListBox2 has items,
                        // then the search box. Any other value focuses nothing.
                        switch(editForm.focusMode)
                        {
                            case 0:
                                editForm.TextBox_search?.Focus();
                                break;
                            //"常にテキストボックス？"
                            case 1:
                                editForm.TextBox_search?.Focus();
                                break;
                            //リスト数が増える順でそのListBoxにフォーカス
                            case 2:
                                if (editForm.ListBox2?.Items.Count > 0)
                                {
                                    editForm.ListBox2?.Focus();
                                }
                                else
                                {
                                    editForm.TextBox_search?.Focus();
                                }
                                break;
                            case 3:
                                if (editForm.ListBox3?.Items.Count > 0)
                                {
                                    editForm.ListBox3?.Focus();
                                }
                                else if (editForm.ListBox2?.Items.Count > 0)
                                {
                                    editForm.TextBox_MusicSearch?.Focus();
                                }
                                else
                                {
                                    editForm.TextBox_search?.Focus();
                                }
                                break;
                        }
                    }
                }
                else if (ChangeForm == 1)
                {
                    if (fs2Visible)
                    {
                        // The focus rule is the same per-mode mapping as in the branch above. Only
                        // the order in which the two forms are checked differs.
                        switch (editForm.focusMode)
                        {
                            case 0:
                                editForm.TextBox_search?.Focus();
                                break;
                            //"常にテキストボックス？"
                            case 1:
                                editForm.TextBox_search?.Focus();
                                break;
                            //リスト数が増える順でそのListBoxにフォーカス
                            case 2:
                                if (editForm.ListBox2?.Items.Count > 0)
                                {
                                    editForm.ListBox2?.Focus();
                                }
                                else
                                {
                                    editForm.TextBox_search?.Focus();
                                }
                                break;
                            case 3:
                                if (editForm.ListBox3?.Items.Count > 0)
                                {
                                    editForm.ListBox3?.Focus();
                                }
                                else if (editForm.ListBox2?.Items.Count > 0)
                                {
                                    editForm.TextBox_MusicSearch?.Focus();
                                }
                                else
                                {
                                    editForm.TextBox_search?.Focus();
                                }
                                break;
                        }
                    }
                    else if (fs1Visible)
                    {
                        selectForm.TextBox1?.Focus();
                    }
                }
                // After each Tab release the preference returns to 0.
                ChangeForm = 0;
                return;
            }
            // -------------------------------------------------------------

            // -- ★　②ListBoxのショートカットキー処理 ---------------------
            if (ListBox_PlayList.Items.Count > 0)
            {

                if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
                {
                    // With Shift held, Up and Down are committed by the Shift-release branch
                    // instead.
                    if (!isShiftDown)
                    {
                        // HandleSelectionKeyUp is async void, so ListCount runs as soon as it reaches its
                        // first await, before the waveform load or focus delay has finished.
                        HandleSelectionKeyUp();//終了時のみの処理追加を防ぐ
                        ListCount();    //表示更新を防ぐ
                    }
                }
            }

            // On Shift release, the topmost selected row becomes the target. When stopped, it is
            // both PlayIndex and NextIndex, and PrepareTrackFor loads its length and waveform.
            // While playing, it is only queued as next.
            if (e.KeyCode == Keys.ShiftKey)
            {
                isShiftDown = false;

                if (ListBox_PlayList.SelectedIndices.Count == 0) return;

                // 最上位tの曲を所得してから曲を再生
                int selIndex = ListBox_PlayList.SelectedIndices.Cast<int>().Min();
                if (!isPlaying)
                {
                    PlayIndex = selIndex;
                    NextIndex = selIndex;

                    PrepareTrackFor(selIndex);
                }
                else
                {
                    NextIndex = selIndex;

                    PrepareNextTrack();

                    //曲数と位置で関値更新を行う必要がある
                    //再生中の曲が選択中に含まれている場合は次曲選択なし
                    if (PlayIndex == NextIndex)
                    {
                        // Playing row 4 with rows 4–7 selected gives NextIndex 4, equal to
                        // PlayIndex, so the label shows row 5. A single selected row 4, or row 4
                        // being the last row, leaves the label empty.
                        if (ListBox_PlayList.SelectedIndices.Count > 1 && PlayIndex + 1 < ListBox_PlayList.Items.Count)
                        {
                            Label_NextMusic.Text = ListBox_PlayList.Items[PlayIndex + 1].ToString();
                        }
                        else
                        {
                            Label_NextMusic.Text = "";
                        }
                    }
                    else
                    {
                        Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                    }
                }
                return;
            }

            // Releasing F2 or F3 zeroes the meter and returns focus to the playlist.
            if (e.KeyData is Keys.F2 or Keys.F3)
            {
                // キーを離したら0にしてボリュームバーを0にする処理
                UpdateVolumeMeter(0);

                //選択ボックスに戻す処理
                ListBox_PlayList.Focus();
            }

            //UP-DOWN-PageUp-PageDown-UP_P-DOWN_P
            if (ListBox_PlayList.Items.Count > 0)
            {
                // KeyData must match exactly, so Ctrl+PageUp is ignored. Only PageUp syncs
                // PlayIndex to NextIndex while stopped; PageDown goes straight to
                // HandleSelectionKeyUp.
                switch (e.KeyData)
                {
                    case Keys.PageUp:
                    case Keys.PageUp | Keys.Shift:
                        // PlayIndex is synced to NextIndex before HandleSelectionKeyUp reads the
                        // selection.
                        if (!isPlaying && PlayIndex != NextIndex)
                        {
                            PlayIndex = NextIndex;
                        }
                        HandleSelectionKeyUp();
                        ListCount();
                        break;
                    case Keys.PageDown:
                    case Keys.PageDown | Keys.Shift:
                        HandleSelectionKeyUp();
                        ListCount();
                        break;
                }

                // Seek key events
                // Keys: OemPeriod(>) Oemcomma(<)
                if (e.KeyCode == Keys.OemPeriod || e.KeyCode == Keys.Oemcomma ||
                    (e.KeyCode == Keys.OemPeriod && e.Control) || (e.KeyCode == Keys.Oemcomma && e.Control))
                {
                    // If playback is running, it is restarted after the seek. If it is paused
                    // while playing, or stopped and not paused, waveOut is paused. Either way both
                    // seek flags are cleared so that the next seek press is honoured. This block
                    // runs only while the playlist has items.
                    if (!isPaused && isPlaying)
                    {
                        if (waveOut != null)
                        {
                            // 再度登録
                            waveOut.PlaybackStopped -= OnPlaybackStopped;
                            waveOut.PlaybackStopped += OnPlaybackStopped;

                            Play();
                            isReadyStatus = false;
                        }
                        else
                        {
                            Console.WriteLine("waveOut が null のため、PlaybackStopped イベントを操作できません。");
                        }
                    }
                    else if (isPaused && isPlaying || !isPaused && !isPlaying)
                    {
                        waveOut?.Pause();
                    }

                    SeekkeyHeld = false;
                    keySDown = false; return;
                }

            }
            // -------------------------------------------------------------
        }
        /// <summary>
        /// Loads the display state for a track without starting it. A reader is opened only to
        /// measure the length and is disposed before the waveform is built. A missing file calls
        /// RemoveMissingTrackOnStop, then reports the error, then returns, with the labels left
        /// unchanged.
        /// </summary>
        private void PrepareTrackFor(int index)
        {
            string fileName = ListBox_PlayList.Items[index]?.ToString() ?? "";
            string filePath = Path.Combine(appBasePath, "music", fileName);

            if (!File.Exists(filePath))
            {
                RemoveMissingTrackOnStop();
                Error(fileName, "PrepareTrack", "ファイルが存在しません: " + filePath);
                return;
            }


            int totalTimeMs;
            using (var reader = new AudioFileReader(filePath))
            {
                totalTimeMs = (int)reader.TotalTime.TotalMilliseconds;
            }

            // --- 波形 ---
            if (waveformPanel != null)
            {
                // One waveform point is made per panel pixel per second of audio. 180,000 ms on a
                // panel 600 pixels wide gives 180 × 600 = 108,000 points.
                int numPoints = (int)(totalTimeMs / 1000.0f * waveformPanel.ClientSize.Width);
                waveformPanel.WaveformData = GetWaveformData(filePath, numPoints);
                Hakei_Hyoji();
            }

            // --- UI ---
            Label_PlayMusic.Text = fileName;
            Label_NextMusic.Text = "";
            Label_PlayTime.Text = IntToTime(0);
            Label_LengthTime.Text = IntToTime(totalTimeMs);
            Label_TotalTime.Text = IntToTime(totalTimeMs);
            TrackBar_Time.Value = 0;

            // 音量を反映
            ApplyVolumeChange();


            // メーターを0に初期化
            UpdateVolumeMeter(0f);

            // 矢印
            Arrow();
        }
        /// <summary>
        /// Commits a plain selection when the key is released. While playing, it queues the row as
        /// next. When stopped, it makes the row the playing track, reads its length and waveform on
        /// a worker thread, and applies them on the UI thread. It is async void, so exceptions are
        /// caught inside it; the caller never sees them.
        /// </summary>
        private async void HandleSelectionKeyUp()
        {
            try
            {
                // --- ★　表示開始位置記録
                selectionAnchor = -1;

                //　１回のみShiftＵＰを押した時（選択単独）再生中の曲をkillさせない
                int selIndex = ListBox_PlayList.SelectedIndex;

                if (isPlaying)
                {
                    if (PlayIndex == selIndex)
                    {
                        Label_NextMusic.Text = "";
                    }
                    else
                    {
                        // ListBox.Text is the selected item's text, so the label shows the row
                        // just queued.
                        Label_NextMusic.Text = ListBox_PlayList.Text;
                    }
                    NextIndex = selIndex;
                    PrepareNextTrack();
                }
                else
                {
                    PlayIndex = selIndex;
                    NextIndex = PlayIndex;

                    string fileName = ListBox_PlayList.Items[NextIndex]?.ToString() ?? "";
                    string filePath = Path.Combine(appBasePath, "music", fileName);

                    if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(filePath))
                    {
                        Console.WriteLine("再生ファイルが見つかりません: " + filePath);
                        return;
                    }

                    ListBox_PlayList.SelectedIndex = selIndex;
                    ListBox_PlayList.Focus();

                    Label_PlayMusic.Text = "";
                    Label_NextMusic.Text = "";
                    TrackBar_Time.Value = 0;

                    // The panel width is read on the UI thread before Task.Run, because the worker
                    // thread does not touch controls. A null panel returns early and skips the
                    // repeat label, the focus and the Arrow update.
                    int panelWidth = 0;
                    if (waveformPanel != null)
                    {
                        panelWidth = waveformPanel.ClientSize.Width;
                    }
                    else
                    {
                        Console.WriteLine("waveformPanel が null のため、描画幅を取得できません。");
                        return;
                    }
                    // Await resumes after the worker finishes and has posted the UI update through
                    // BeginInvoke. The posted delegate may still be queued at that point, so the
                    // later steps can run before the labels and waveform are applied.
                    await Task.Run(() =>
                    {
                        using var readerBg = new AudioFileReader(filePath);
                        int totalTimeMs = (int)readerBg.TotalTime.TotalMilliseconds;
                        int waveformWidth = (int)((totalTimeMs / 1000.0f) * panelWidth);
                        float[] waveform = GetWaveformData(filePath, waveformWidth);
                        this.BeginInvoke(() =>
                        {
                            waveformPanel.WaveformData = waveform;
                            // Setting Maximum to the length plus one keeps both fileMs and fileMs
                            // - 1 valid trackbar values for SeekPlayback.
                            TrackBar_Time.Maximum = totalTimeMs + 1;
                            Label_LengthTime.Text = IntToTime(totalTimeMs);
                            Label_TotalTime.Text = IntToTime(totalTimeMs);
                            Label_PlayTime.Text = IntToTime(0);
                            Label_PlayMusic.Text = fileName;
                            Hakei_Hyoji();
                        });
                    });
                }

                // Checked == RadioButton_Single 真の状態だと Check 更新
                if (RadioButton_Single.Checked)
                {
                    // In single mode, the same track selected again shows "Repeat". A different
                    // track shows "Next Play" only while CheckBox_Repeat is checked.
                    if (PlayIndex == NextIndex)
                    {
                        CheckBox_Repeat.Text = "Repeat";
                    }
                    else
                    {
                        if (CheckBox_Repeat.Checked)
                        {
                            CheckBox_Repeat.Text = "Next Play";
                        }
                        else
                        {
                            CheckBox_Repeat.Text = "Repeat";
                        }
                    }
                }
                // When stopped, PrepareNextTrack runs after PlayIndex and NextIndex were both set
                // to the selection.
                if (!isPlaying) PrepareNextTrack();
                
                // ListBoxへフォーカスを返し少し待機する
                await Task.Delay(1);
                // Focus is set after the one-millisecond await has yielded to the message loop.
                // The WinForms synchronization context brings the continuation back to the UI
                // thread.
                ListBox_PlayList.Focus();

                //矢印
                Arrow();
            }
            catch (Exception ex)
            {
                // Any failure before or inside the background load ends here. The report is
                // written first, while the selected item is still the row that failed.
                Error(this.ListBox_PlayList.Text, "UpKeyUp", ex.Message);
                RemoveMissingTrackOnKeyUp(); return;
            }
        }
    }
}
