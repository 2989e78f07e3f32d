/*
 * Drives the playlist ListBox: it accepts or refuses drags, owner-draws each row, turns clicks
 * into selection and next-track choices, and starts drags of track names. Selection lives in
 * shared form state: selectedIndices with selectionAnchor and selectionCurrent, plus PlayIndex for
 * the playing row and NextIndex for the row queued after it. A press stores mouseDownPoint and
 * decides dragLocked, and MouseMove starts a drag only once the cursor leaves the system drag
 * rectangle around that point. Key events go to the form-wide key handlers, character input is
 * swallowed, and QueryContinueDrag cancels a drag on right button, Shift or Ctrl.
 */
namespace Mob
{
    public partial class Form1
    {
        #region ListBox_PlayList


        /// <summary>
        /// ListBoxDragDrop#1
        /// ListBoxにドラッグした情報が入った際に発生する
        /// 最初に呼ばれる仮のエントリー
        /// e.Effect に入れた効果(効果アイコンの表示、禁止表示)は連続的に評価確認が行われて変更可能
        /// e.Dataにはドラッグされたデータが入っている
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">引き渡された値</param>
        private void ListBox_PlayList_DragEnter(object sender, DragEventArgs e)
        {
            // 空の時は受け入れない
            if (e.Data == null)
            {
                // Without a data object there is nothing to check, so the drop is refused.
                e.Effect = DragDropEffects.None;
                return;
            }

            // Both formats are read because the decision below depends on which combination the
            // drag carries.
            bool hasFile = e.Data.GetDataPresent(DataFormats.FileDrop);
            bool hasText = e.Data.GetDataPresent(DataFormats.Text);

            // Files alone, as a file manager offers them, are refused. Only drags that also carry
            // text go on to the source checks.
            if (hasFile && !hasText)   // ← ExplorerからのDrop
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // 自分から自分へ
            if ((dropSource == 2) & hasText)
            {
                // dropSource 2 also needs text; without text it falls through to the checks below,
                // and anything unmatched ends as Move, or Copy for dropSource 3.
                e.Effect = DragDropEffects.Move;
                return;
            }

            // 右クリックによる検索から顕示された転載ダイアログはドロップ先ではない
            if (dropSource == 10)
            {
                // Source 10 is refused even when it carries text.
                e.Effect = DragDropEffects.None;
                return;
            }

            // 他から自分へ
            // ListBox3 of the Edit window (dropSource 3) offers its drags as Copy only, and an
            // effect the source does not allow means no drop.
            e.Effect = dropSource == 3 ? DragDropEffects.Copy : DragDropEffects.Move;
        }

        /// <summary>
        /// Owner-draws one row. The first matching branch picks a background and a text brush from
        /// isPlaying, preventClear, the row's selected state, Form1Active, PlayIndex and NextIndex.
        /// Example: playing, PlayIndex 2, NextIndex 5, form inactive, preventClear false. Row 2
        /// gets the (170,200,230) fill, row 5 gets (255,180,90), and every other row keeps the
        /// event's own colors.
        /// </summary>
        private void ListBox_PlayList_DrawItem(object sender, DrawItemEventArgs e)
        {

            // The background is erased before the index check, so a call with an out-of-range
            // index still clears its area.
            e.DrawBackground(); // ListBox 標準の背景消去

            int index = e.Index;
            if (index < 0 || index >= ListBox_PlayList.Items.Count) return;
            // Arrow_SC runs on every repaint of an existing row, before any brush is chosen.
            Arrow_SC();

            Brush? backBrush = null;
            Brush? textBrush = null;
            // Used for the playing row when it is unselected, and for selections while the form is
            // active.
            Color originalColorPR = Color.FromArgb(0, 125, 255);

            bool selected = (e.State & DrawItemState.Selected) != 0;

            // フォームのアクティブ状態
            bool Form1Activeflag = Form1Active;

            // 非アクティブ
            if (!isPlaying && preventClear && selected)
            {
                // With preventClear set and nothing playing, a selected row is always drawn
                // (0,125,255) with white text, ahead of every focus check.
                backBrush = new SolidBrush(Color.FromArgb(0, 125, 255));
                textBrush = new SolidBrush(Color.White);
            }

            // 再生中・アクティブ
            else if (isPlaying && preventClear && selected)
            {
                // With preventClear set during playback, the playing row keeps its (170,200,230)
                // mark and other selected rows turn orange, both with white text.
                if (index == PlayIndex)
                {
                    backBrush = new SolidBrush(Color.FromArgb(170, 200, 230));
                    textBrush = new SolidBrush(Color.White);
                }
                else
                {
                    backBrush = new SolidBrush(Color.Orange);
                    textBrush = new SolidBrush(Color.White);
                }
            }

            //// 再生中・非アクティブ
            else if (isPlaying && NextIndex != PlayIndex && !Form1Activeflag)
            {
                // This branch applies to every row, selected or not, while playing with a distinct
                // next row and an inactive form. Theme 0 draws white text on the marks, and other
                // themes keep the list's fore color.
                if (index == PlayIndex)
                {
                    backBrush = new SolidBrush(Color.FromArgb(170, 200, 230));
                    textBrush = new SolidBrush(colorThemeMode == 0 ? Color.White : e.ForeColor);
                }
                else if (index == NextIndex)
                {
                    backBrush = new SolidBrush(Color.FromArgb(255, 180, 90));
                    textBrush = new SolidBrush(colorThemeMode == 0 ? Color.White : e.ForeColor);
                }
                else
                {
                    backBrush = new SolidBrush(e.BackColor);
                    textBrush = new SolidBrush(e.ForeColor);
                }
            }

            // 通常
            else if (!selected)
            {
                // For unselected rows during playback, only the playing row is highlighted, in
                // (0,125,255) with white text.
                if (isPlaying)
                {
                    if (index != PlayIndex)
                    {
                        backBrush = new SolidBrush(e.BackColor);
                        textBrush = new SolidBrush(e.ForeColor);
                    }
                    else
                    {
                        backBrush = new SolidBrush(originalColorPR);
                        textBrush = new SolidBrush(Color.White);
                    }
                }
                else
                {
                    backBrush = new SolidBrush(e.BackColor);
                    textBrush = new SolidBrush(e.ForeColor);
                }

            }
            // 選択
            else
            {
                ////アクティブでは選択が優先されている
                if (!Form1Activeflag)
                {
                    // Inactive form with a selected row: when no separate next row exists, only
                    // the playing row is marked.
                    if (PlayIndex == NextIndex)
                    {
                        if (index == PlayIndex)
                        {
                            backBrush = new SolidBrush(Color.FromArgb(170, 200, 230));
                            textBrush = new SolidBrush(e.ForeColor);
                        }
                        else
                        {                            
                            backBrush = new SolidBrush(e.BackColor);
                            textBrush = new SolidBrush(e.ForeColor);
                        }
                    }
                    else
                    {
                        // Otherwise both the playing row and the next row are marked, with the
                        // same two fills as the inactive branch above.
                        if (index == PlayIndex)
                        {
                            backBrush = new SolidBrush(Color.FromArgb(170, 200, 230));
                            textBrush = new SolidBrush(e.ForeColor);
                        }
                        else if (index == NextIndex)
                        {
                            backBrush = new SolidBrush(Color.FromArgb(255, 180, 90));
                            textBrush = new SolidBrush(e.ForeColor);
                        }
                        else
                        {
                            backBrush = new SolidBrush(e.BackColor);
                            textBrush = new SolidBrush(e.ForeColor);
                        }
                    }
                }

                //// 再生中・アクティブ
                else if (isPlaying)
                {
                    // Active form during playback: selected rows other than the playing one turn
                    // orange, and the playing row takes (0,125,255).
                    if (index != PlayIndex)
                    {
                        backBrush = new SolidBrush(Color.Orange);
                        textBrush = new SolidBrush(e.ForeColor);
                    }
                    else
                    {
                        backBrush = new SolidBrush(originalColorPR);
                        textBrush = new SolidBrush(e.ForeColor);
                    }
                }
                else
                {
                    // Active form while stopped: a plain (0,125,255) selection.
                    backBrush = new SolidBrush(originalColorPR);
                    textBrush = new SolidBrush(e.ForeColor);
                }                
            }

            ListBox lb = (ListBox)sender;
            // A null item is drawn as "(no name)", and a missing event font falls back to the
            // list's font.
            string text = lb.Items[index]?.ToString() ?? "(no name)";
            Rectangle bounds = e.Bounds;
            Font drawFont = e.Font ?? lb.Font;
            if (backBrush != null) e.Graphics.FillRectangle(backBrush, bounds);
            // The text is drawn across the full row bounds, on top of the fill.
            if (textBrush != null) e.Graphics.DrawString(text, drawFont, textBrush, bounds);

            // Graphics の Dispose は次回にするので ここでは Brush だけ Dispose
            backBrush?.Dispose();
            textBrush?.Dispose();

        }


        /// <summary>
        /// Entering an empty list sends focus straight on to TextBox_Fo. With a valid selected row,
        /// the text box's IME mode is set to Alpha. With no selection nothing changes.
        /// </summary>
        private void ListBox_PlayList_Enter(object sender, EventArgs e)
        {
            if (ListBox_PlayList.Items.Count == 0)
            {
                // 空のときは常に LogBox へ戻す
                TextBox_Fo.Focus();
                return;
            }

            if (ListBox_PlayList.SelectedIndex < 0 ||
                ListBox_PlayList.SelectedIndex >= ListBox_PlayList.Items.Count)
                return;

            TextBox_Fo.ImeMode = ImeMode.Alpha;

        }

        /// <summary>
        /// キーが押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_PlayList_KeyDown(object sender, KeyEventArgs e)
        {
            // Every key goes through HandleGlobalKeyDown before being marked handled. The time
            // track bar uses the same path.
            HandleGlobalKeyDown(e);
            e.Handled = true;   // 文字入力抑止としてのみ使用
        }
        private void ListBox_PlayList_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 文字入力はすべて無効
            e.Handled = true;
        }

        private void ListBox_PlayList_KeyUp(object? sender, KeyEventArgs e)
        {
            // Key releases are forwarded without being marked handled.
            HandleGlobalKeyUp(e);
        }


        private void ListBox_PlayList_MouseDown(object sender, MouseEventArgs e)
        {
            // 左/右 以外は無視
            if (e.Button != MouseButtons.Left &&
                e.Button != MouseButtons.Right)
            {
                // Middle and extra buttons drop any pending press, so MouseMove will not start a
                // drag.
                mouseDownPoint = Point.Empty;
                return;
            }

            // Every left or right press resets dropSource to 0, even one on empty space below the
            // rows.
            dropSource = 0;
            // 実際にクリックした item を取得
            int index = GetClickedIndex(ListBox_PlayList, e);

            // item が無い場所（下の空白部分）
            if (index < 0)
            {
                // A press below the last row stores no press point, so neither a drag nor a
                // selection change follows.
                mouseDownPoint = Point.Empty;
                return;      // 何もしない
            }

            // ドラッグ検知用の位置は「クリックした item の位置」で判定する
            mouseDownPoint = new Point(e.X, e.Y);

            //CTRL SHIFTが操作中はドラッグさせない
            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;
            // The lock is decided once, at press time. Ctrl or Shift held, or more than two
            // tracked rows, make MouseMove drop the pending press instead of dragging.
            if (ctrl || shift || selectedIndices.Count > 2)
                dragLocked = true;
            else
                dragLocked = false;

            //---------------マウスダウン処理　ここから
            // 右クリックでは何もしない（選択変更もしない）
            // The press is cleared, so moving with the right button held starts no drag.
            if (e.Button == MouseButtons.Right)
            {
                mouseDownPoint = Point.Empty;
                return;
            }

            // 再生中であるか？
            if (isPlaying)
            {
                // While playing, a left click never changes PlayIndex but picks the next track.
                // Example: PlayIndex 3, click row 7 gives selectedIndices {3, 7}, the rest is {7},
                // and NextIndex stays 7. Clicking row 3 leaves {3}, the rest is empty, and
                // NextIndex falls back to 3, which clears the next-track label. With PlayIndex -1,
                // only the clicked row is kept.
                isShiftDown = false;
                // 実クリックの item が index
                NextIndex = index;


                // 選択を改めて構築
                selectedIndices.Clear();

                if (PlayIndex >= 0)
                    selectedIndices.Add(PlayIndex);

                if (NextIndex >= 0 && NextIndex != PlayIndex)
                    selectedIndices.Add(NextIndex);

                // PlayIndex 以外の中で最小
                var rest = selectedIndices
                    .Where(i => i != PlayIndex)
                    .ToList();

                if (rest.Count > 0)
                    NextIndex = rest.Min();
                else
                    NextIndex = PlayIndex;

                // ───── 再生器（表示のみ：確定しない）─────
                selectionAnchor = NextIndex;
                selectionCurrent = NextIndex;
                oldCurrent = NextIndex;
                // Anchor, current and oldCurrent all move to the chosen next row before
                // PrepareNextTrack runs. This handler leaves the ListBox's own selection alone.
                PrepareNextTrack();

                // 選択解除表示
                if (PlayIndex == NextIndex)
                    Label_NextMusic.Text = "";
                else
                    Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();

                // The selected-next number label is cleared here, and a plain release on a
                // non-playing row fills it again.
                Label_SelNxt.Text = "";

            }
            else
            {
                // 再生中じゃないのでPlayIndexとNextIndexの解析を切る

                // 再生していないときは単一選択
                selectedIndices.Clear();
                // While stopped, the clicked row alone becomes the selection and the anchor.
                selectedIndices.Add(index);

                // アンカーもカレントも最初の選択へ
                selectionAnchor = index;
                selectionCurrent = index;
                oldCurrent = index;

                // Both flags are reset on every stopped click.
                isFirstUpAfterAdd = false;
                shortcutLocked = false;
            }
        }

        /// <summary>
        /// クリックした場所の ListBoxインデックスを取得する
        /// </summary>
        /// <param name="lbx"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private int GetClickedIndex(ListBox lbx, MouseEventArgs e)
        {
            // Finds the row under the pointer from its Y and the scroll position, taking every row
            // to be ItemHeight tall. Example: ItemHeight 16, TopIndex 10, Y 40 gives offset 2 and
            // index 12. With 12 items that is past the end, so -1 is returned.
            int itemHeight = lbx.ItemHeight;
            int topIndex = lbx.TopIndex;

            // 何もない場所なら -1 を返して終了
            int offset = e.Y / itemHeight;
            int index = topIndex + offset;

            if (index < 0 || index >= lbx.Items.Count) return -1;

            return index;

        }

        /// <summary>
        /// マウスがリスト外へ出たことを記録
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_PlayList_MouseLeave(object? sender, EventArgs e)
        {
            // Raised whenever the pointer leaves the list, whether or not a drag is under way.
            isDraggingOutsideList = true;
        }


        private void ListBox_PlayList_MouseMove(object sender, MouseEventArgs e)
        {
            // Without a pending press from MouseDown there is nothing to drag.
            if (mouseDownPoint == Point.Empty) return;

            // 空のときはドラッグ処理に入らない
            if (ListBox_PlayList.Items.Count == 0) return;

            // ---- ドラッグ検出 ----
            Rectangle dragRect = new Rectangle(
                mouseDownPoint.X - (SystemInformation.DragSize.Width / 2),
                mouseDownPoint.Y - (SystemInformation.DragSize.Height / 2),
                SystemInformation.DragSize.Width,
                SystemInformation.DragSize.Height);

            // ドラッグ中はフォルダを開かない
            if (dragLocked)
            {
                // A press locked at MouseDown is dropped on the first move, so that press can
                // never start a drag.
                mouseDownPoint = Point.Empty;
                return;
            }


            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                // With Ctrl held during the move, a drag with empty data and no allowed effect
                // runs instead of a real one.
                ListBox_PlayList.DoDragDrop("", DragDropEffects.None);
                mouseDownPoint = Point.Empty; // ← ドラッグ状態を完全にリセットしないとループします              
                return;
            }


            // The drag starts only after the pointer leaves a rectangle of
            // SystemInformation.DragSize centred on the press. With a 4 by 4 size, that means more
            // than 2 pixels either way.
            if (!dragRect.Contains(e.X, e.Y))
            {
                // ドラッグ開始時のMouseDown位置の選択アイテム情報
                MouseEventArgs pressArgs = new MouseEventArgs(
                        MouseButtons.Left,
                        clicks: 1,
                        mouseDownPoint.X,
                        mouseDownPoint.Y,
                        delta: 0);

                // item が無い場所（下の空白部分）
                if (GetClickedIndex(ListBox_PlayList, pressArgs) < 0)
                {
                    // The press row is recomputed from the current scroll position and item count.
                    // If it is now past the end, nothing starts and the press stays pending.
                    return;      // 何もしない
                }

                // マウス現在位置を取得
                Point currentMousePos = Control.MousePosition;

                // ListBox 座標へ変換
                currentMousePos = ListBox_PlayList.PointToClient(currentMousePos);

                // ← ドラッグ開始直前に「選択の最終確定」をする
                FixSelectionBeforeDrag();



                // The cursor's current position, in list coordinates, decides below whether the
                // drag may start.
                MouseEventArgs pointerArgs = new MouseEventArgs(
                    MouseButtons.Left,
                    clicks: 1,
                    currentMousePos.X,
                    currentMousePos.Y,
                    delta: 0);

                // 再生中の複数行は全てドラッグしたい
                if (isPlaying)
                {
                    // During playback with a distinct next row, the drag carries both the playing
                    // row and the next row.
                    if (PlayIndex != NextIndex)
                    {
                        selectedIndices.Clear();
                        selectedIndices.Add(PlayIndex);
                        selectedIndices.Add(NextIndex);
                    }
                }

                // The press is cleared before DoDragDrop: Mono's drag loop handles the pending
                // mouse moves, and a press still set there would start a second, nested drag.
                mouseDownPoint = Point.Empty;

                // クリック位置はアイテムの上か？判定してドラッグ開始を避ける
                if (GetClickedIndex(ListBox_PlayList, pointerArgs) != -1)
                {
                    // ドラッグ対象の文字列配列を作る
                    List<string> dragItems = new List<string>();

                    // A cursor past the last row starts no drag, although the press is already
                    // cleared. The dragged strings are the playing row and, if it differs, the
                    // next row. When stopped, the string is the row FixSelectionBeforeDrag has
                    // just set as NextIndex. The strings are offered as a string array with Move
                    // as the only effect.
                    if (isPlaying)
                    {
                        // PlayIndex と NextIndex だけを渡す
                        dragItems.Add(ListBox_PlayList.Items[PlayIndex].ToString() ?? "");

                        if (NextIndex != PlayIndex)
                            dragItems.Add(ListBox_PlayList.Items[NextIndex].ToString() ?? "");
                    }
                    else
                    {
                        // 非再生中は選択行を渡す
                        dragItems.Add(ListBox_PlayList.Items[NextIndex].ToString() ?? "");
                    }

                    // List<string> → string[]（nullは含まれない）
                    string[] data = dragItems.ToArray();

                    // ListBoxからドラッグを開始
                    ListBox_PlayList.DoDragDrop(data, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// ドラッグ開始直前に「選択の最終確定」をする
        /// </summary>
        private void FixSelectionBeforeDrag()
        {
            // 再生中のドラッグ
            if (isPlaying)
            {
                // 必ず PlayIndex / NextIndex を選択に入れる
                ListBox_PlayList.SelectedIndices.Clear();
                // While playing, the visible selection is rebuilt from PlayIndex plus NextIndex,
                // and the internal list keeps that order, so the anchor is the playing row and
                // current is the next row. Example: PlayIndex 4, NextIndex 1 selects rows 1 and 4,
                // with anchor 4 and current 1.
                ListBox_PlayList.SetSelected(PlayIndex, true);
                if (NextIndex != PlayIndex)
                    ListBox_PlayList.SetSelected(NextIndex, true);

                // 内部選択も同期
                selectedIndices.Clear();
                selectedIndices.Add(PlayIndex);
                if (NextIndex != PlayIndex)
                    selectedIndices.Add(NextIndex);

                // 内部アンカー/カレント更新
                selectionAnchor = selectedIndices[0];
                selectionCurrent = selectedIndices[selectedIndices.Count - 1];
                oldCurrent = selectionCurrent;
            }
            else
            {
                // 非再生中：Explorer に見せる最終選択を確定（単一行なら SelectedIndex が最優先）
                int sel = -1;

                // While stopped, the first entry of the ListBox's SelectedIndices wins, otherwise
                // NextIndex. That row becomes the only selection in both the ListBox and
                // selectedIndices.
                if (ListBox_PlayList.SelectedIndices.Count > 0)
                    sel = ListBox_PlayList.SelectedIndices[0];
                else
                    sel = NextIndex;

                ListBox_PlayList.SelectedIndices.Clear();
                ListBox_PlayList.SetSelected(sel, true);

                selectedIndices.Clear();
                selectedIndices.Add(sel);

                selectionAnchor = sel;
                selectionCurrent = sel;
                oldCurrent = sel;

                // PlayIndex and NextIndex both point at the row before Stop runs.
                NextIndex = sel;
                PlayIndex = sel;
                // As a stopped click does, Stop shows the row's name, length and waveform.
                Stop(false);
            }
        }


        /// <summary>
        /// ドラッグしたときは実行しない　一行のみマウスアップの受けつけ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_PlayList_MouseUp(object sender, MouseEventArgs e)
        {
            //CTRL SHIFTが操作中はドラッグさせない
            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;

            // Only a plain left release selects. Ctrl or Shift releases and right releases go to
            // the else branch, which only re-syncs anchor and current.
            if (e.Button == MouseButtons.Left && !ctrl && !shift)
            {
                int index = GetClickedIndex(ListBox_PlayList, e);
                if (index >= 0)
                {
                    // Redraw is suspended while the selection is cleared and set, so the list
                    // never paints an empty selection. Refresh repaints once redraw is back on.
                    SendMessage(ListBox_PlayList.Handle, WM_SETREDRAW, false, IntPtr.Zero);
                    ListBox_PlayList.SelectedIndices.Clear();
                    ListBox_PlayList.SetSelected(index, true);
                    SendMessage(ListBox_PlayList.Handle, WM_SETREDRAW, true, IntPtr.Zero);
                    ListBox_PlayList.Refresh();

                    // 再生中でなければ情報を表示する
                    if (!isPlaying)
                    {
                        if (ListBox_PlayList.Items.Count > 0)
                        {
                            // While stopped, Stop(false) runs for the clicked row before PlayIndex
                            // moves below.
                            Stop(false);
                        }                            
                    }

                    // The clicked row becomes the only internal selection, and also the anchor and
                    // current.
                    selectedIndices.Clear();
                    selectedIndices.Add(index);

                    selectionAnchor = index;
                    selectionCurrent = index;
                    oldCurrent = index;

                    if (ListBox_PlayList.Items.Count > 0)
                    {

                        // NextIndex follows the released row, playing or not, before
                        // PrepareNextTrack runs.
                        NextIndex = index;
                        string selectedItem = ListBox_PlayList.Items[index].ToString() ?? "";
                        PrepareNextTrack();
                        if (!isPlaying)
                        {
                            // Stopped on a different row: it becomes PlayIndex, its name fills the
                            // play label and Label_Cnt shows the track count, for example "12".
                            // Label_Cul is emptied and hidden.
                            if (PlayIndex != index)
                            {
                                // 停止中
                                PlayIndex = index;
                                Label_PlayMusic.Text = selectedItem;
                                Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();
                                Label_Cul.Text = "";
                                Label_Cul.Visible = false;

                            }
                        }
                        else
                        {

                            // Clicking the playing row during playback shows no next track. The
                            // repeat box reads "Repeat" in single mode and "Repeat All" otherwise.
                            if (index == PlayIndex)
                            {
                                Label_NextMusic.Text = "";
                                Label_SelNxt.Text = "";
                                CheckBox_Repeat.Text = RadioButton_Single.Checked ? "Repeat" : "Repeat All";
                            }
                            else
                            {
                                // Another row during playback: in single mode, a checked repeat
                                // box reads "Next Play" and an unchecked one "Repeat". In the
                                // other mode it always reads "Repeat All".
                                if (RadioButton_Single.Checked)
                                {
                                    CheckBox_Repeat.Text = CheckBox_Repeat.Checked ? "Next Play" : "Repeat";
                                }
                                else
                                {
                                    CheckBox_Repeat.Text = "Repeat All";
                                }

                                Label_NextMusic.Text = selectedItem;
                                // The next label shows the row's name and a 1-based number, so
                                // index 4 shows "5".
                                Label_SelNxt.Text = (index + 1).ToString();
                            }
                            // Label_Next is cleared and hidden in both playing cases.
                            Label_Next.Text = "";
                            Label_Next.Visible = false;
                        }
                    }

                }
            }
            else
            {
                // For a non-plain release, anchor and current are recomputed from selectedIndices.
                // With one row, both point at it. With several, the anchor is kept and current
                // becomes the last entry. With none, both are -1.
                if (selectedIndices.Count == 1)
                {
                    // ← ★ 一行選択ならアンカーとカレントを統一
                    selectionAnchor = selectedIndices[0];
                    selectionCurrent = selectedIndices[0];
                }
                else
                if (selectedIndices.Count > 1)
                {
                    // ← 複数行のときはアンカーはそのまま、カレントだけ最終行に合わせる
                    selectionCurrent = selectedIndices[selectedIndices.Count - 1];
                }
                else
                {
                    selectionAnchor = -1;
                    selectionCurrent = -1;
                }
            }

            // The pending press is cleared on every release, so a later move cannot start a drag
            // from it.
            mouseDownPoint = Point.Empty;

        }

        /// <summary>
        /// Shift操作を受けるのに必要
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_PlayList_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {

            // KeyState bit 2 is the right button, 4 is Shift and 8 is Ctrl. Any of them cancels
            // the drag and resets dropSource to 0, while the left button and Alt do not cancel.
            if ((e.KeyState & 2) == 2) // 右ボタン
            {

                e.Action = DragAction.Cancel;
                dropSource = 0;
            }
            else if ((e.KeyState & 4) == 4) // Shift
            {
                e.Action = DragAction.Cancel;
                dropSource = 0;
            }
            else if ((e.KeyState & 8) == 8) // Ctrl
            {
                e.Action = DragAction.Cancel;
                dropSource = 0;
            }

            // マウス現在位置を取得
            Point currentMousePos = Control.MousePosition;

            // マウス位置を ListBox の座標系へ変換
            currentMousePos = ListBox_PlayList.PointToClient(currentMousePos);

            // マウスポジションが ListBox 内に無い（小さい配列のとき）場合の修正
            mouseDownIndex = ListBox_PlayList.IndexFromPoint(currentMousePos);
            // On every query, both fields take the row under the cursor, or -1 (ListBox.NoMatches)
            // when the cursor is over no row. This happens even after a cancel.
            dragCurrentIndex = ListBox_PlayList.IndexFromPoint(currentMousePos);

        }


        #endregion

    }
}
