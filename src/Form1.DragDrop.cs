/*
 * Handles a drop on the playlist ListBox, with the dropSource field choosing among three kinds of
 * drop. Source 0 reorders the playlist itself: the dragged row is moved to the row under the
 * pointer, and PlayIndex, NextIndex, the labels and selectedIndices are shifted to match. Source 2
 * reads newline-separated names from the data object and checks each against the music folder by
 * size and by opening it with AudioFileReader. It inserts the accepted names at the pointer row
 * and gives the rejected ones back to the top of selectForm's list. Source 3 moves the selected
 * items of editForm.ListBox3 into the playlist. Each branch rebuilds the ListBox selection from
 * selectedIndices, and a branch that runs to its end reaches PrepareNextTrack.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NAudio.Wave;

namespace Mob
{
    public partial class Form1 : Form
    {
        // ============================================================
        // ドロップ中判定
        // ============================================================
        private void ListBox_PlayList_DragDrop(object sender, DragEventArgs e)
        {
            #region
            // Handles a drop on the playlist. dropSource chooses the branch: 0 for a move inside
            // this list, 2 for names from selectForm, 3 for items from editForm. With 1 the method returns
            // before PrepareNextTrack.
            if (dropSource == 1) //ドロップイベント：１＝ドラッグは自分のリストの中
            {
                return;
            }

            else if (dropSource == 0) //自分のリスト
            {
                // With no data object the method leaves at once, skipping the selection rebuild
                // and PrepareNextTrack.
                if (e.Data == null)
                {
                    return;
                }
                // Only files[0] is read from this payload, and only in the cases where the moved
                // entry is the one being played or the drop is handled as not playing. The other
                // cases take the moved entry from the list itself, at NextIndex.
                var files = e.Data.GetData(typeof(string[])) as string[];
                if (files == null || files.Length == 0) return;

                // While playing, NextIndex is the dragged row and dragCurrentIndex is the drop
                // row, with -1 meaning below the last item. The cases below differ in where the
                // dragged row lies relative to the playing row, so that PlayIndex keeps pointing
                // at the same entry after the move.
                if (isPlaying)
                {
                    // A drop on a row other than the dragged one is a real move. Every case
                    // inserts a copy first and then removes the original, and the removal index is
                    // corrected for the insert where needed.
                    if (NextIndex != dragCurrentIndex)
                    {
                        // A drop below all rows appends the moved entry at the end.
                        if (dragCurrentIndex == -1)
                        {
                            // The dragged row is the playing one, so both indices follow it.
                            // Example: with 5 rows and PlayIndex 1, NewNextIndex is 4; Add makes 6
                            // rows and RemoveAt(1) shifts the new copy from 5 to 4.
                            if (PlayIndex == NextIndex)
                            {
                                var newMusic = files[0];
                                // Count - 1 is taken before Add because it is where the copy ends
                                // after one add and one removal.
                                int NewNextIndex = ListBox_PlayList.Items.Count - 1;
                                ListBox_PlayList.Items.Add(newMusic);
                                ListBox_PlayList.Items.RemoveAt(PlayIndex);
                                PlayIndex = NewNextIndex;
                                NextIndex = NewNextIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(NewNextIndex);
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(NewNextIndex, true);
                                Label_PlayMusic.Text = newMusic.ToString();
                                Label_NextMusic.Text = "";
                                isChangeList = true;
                            }
                            else
                            {
                                var newMusic = ListBox_PlayList.Items[NextIndex];
                                int NewNextIndex = ListBox_PlayList.Items.Count - 1;
                                ListBox_PlayList.Items.Add(newMusic);
                                ListBox_PlayList.Items.RemoveAt(NextIndex);
                                // Removing a row above the playing one moves the playing entry up
                                // by one row.
                                if (NextIndex < PlayIndex)
                                {
                                    PlayIndex--;
                                }
                                NextIndex = NewNextIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(NewNextIndex);
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(NewNextIndex, true);
                                Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                                // Label_Sel shows PlayIndex counted from 1.
                                Label_Sel.Text = (PlayIndex + 1).ToString();
                                isChangeList = true;
                            }
                        }
                        else if (PlayIndex >= dragCurrentIndex)
                        {
                            if (PlayIndex == NextIndex)
                            {
                                var newMusic = files[0];
                                // The insert pushes the playing entry down one row. Example: with
                                // PlayIndex 3 and a drop on row 1, the playing entry moves to row
                                // 4, so removeIndex becomes 4.
                                ListBox_PlayList.Items.Insert(dragCurrentIndex, newMusic);
                                int removeIndex = PlayIndex;
                                if (dragCurrentIndex <= PlayIndex) removeIndex++;
                                ListBox_PlayList.Items.RemoveAt(removeIndex);
                                PlayIndex = dragCurrentIndex;
                                NextIndex = dragCurrentIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(dragCurrentIndex);
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(dragCurrentIndex, true);
                                Label_PlayMusic.Text = newMusic.ToString();
                                Label_NextMusic.Text = "";
                            }
                            else if (PlayIndex < NextIndex)
                            {
                                // The dragged row lies below the playing one and moves above it.
                                // Example: with PlayIndex 2, NextIndex 5 and a drop on row 1, the
                                // insert at 1 puts the old row 5 at 6, so 6 is removed and the
                                // playing entry ends on row 3.
                                var newMusic = ListBox_PlayList.Items[NextIndex];
                                //  newMusic と 再生中の曲の位置を入れ替え
                                ListBox_PlayList.Items.Insert(dragCurrentIndex, newMusic);
                                int removeIndex = NextIndex;
                                if (dragCurrentIndex <= NextIndex) removeIndex++;
                                ListBox_PlayList.Items.RemoveAt(removeIndex);
                                // A row was inserted above the playing entry and the removed row
                                // was below it, so PlayIndex rises by one.
                                PlayIndex++;
                                NextIndex = dragCurrentIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(dragCurrentIndex);
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(dragCurrentIndex, true);
                                Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                                Label_Sel.Text = (PlayIndex + 1).ToString();
                            }
                            else if (PlayIndex == dragCurrentIndex)
                            {
                                // Here NextIndex is above the playing row. Example: with NextIndex
                                // 1 and PlayIndex 3 as the drop row, the insert at 4 puts the copy
                                // under the playing entry. Removing row 1 shifts both up, which
                                // leaves the playing entry on 2 and the copy on 3, the drop row.
                                var newMusic = ListBox_PlayList.Items[NextIndex];
                                //  newMusic を再生中の下に持ってきて　再生中の曲を削除
                                ListBox_PlayList.Items.Insert(dragCurrentIndex + 1, newMusic);
                                ListBox_PlayList.Items.RemoveAt(NextIndex);
                                PlayIndex--;
                                NextIndex = dragCurrentIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(dragCurrentIndex);
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(dragCurrentIndex, true);
                                Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                                Label_Sel.Text = (PlayIndex + 1).ToString();
                            }
                            else if (NextIndex < dragCurrentIndex)
                            {
                                // Both the dragged row and the drop row are above the playing one.
                                // The insert below the drop row pushes the playing entry down and
                                // the removal above pulls it back, so PlayIndex is unchanged.
                                // Example: NextIndex 0, drop 2, PlayIndex 4 gives a copy on 2 and
                                // the playing entry still on 4.
                                var newMusic = ListBox_PlayList.Items[NextIndex];
                                // newMusicを　dragCurrentIndex位置へ 再生中の曲の下に持ってきて　元位置を削除
                                ListBox_PlayList.Items.Insert(dragCurrentIndex + 1, newMusic);
                                ListBox_PlayList.Items.RemoveAt(NextIndex);

                                NextIndex = dragCurrentIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(dragCurrentIndex);
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(dragCurrentIndex, true);
                                Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                            }
                            else
                            {
                                // The dragged row lies between the drop row and the playing row
                                // and moves up. The insert at the drop row shifts the original to
                                // NextIndex + 1, and since both rows are above the playing entry,
                                // PlayIndex needs no change.
                                var newMusic = ListBox_PlayList.Items[NextIndex];
                                // dragCurrentIndex位置へ
                                ListBox_PlayList.Items.Insert(dragCurrentIndex, newMusic);
                                // NextIndexと入れ替えるため　先ほど挿入したぶん分を追加でずらしてから削除
                                ListBox_PlayList.Items.RemoveAt(NextIndex + 1);
                                NextIndex = dragCurrentIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(dragCurrentIndex);
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(dragCurrentIndex, true);
                                Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                            }
                        }
                        else if (PlayIndex == NextIndex)
                        {
                            if (dragCurrentIndex == -1)
                            {
                                var newMusic = files[0];
                                int lastIndex = ListBox_PlayList.Items.Count - 1;
                                ListBox_PlayList.Items.Add(newMusic);
                                ListBox_PlayList.Items.RemoveAt(PlayIndex);
                                PlayIndex = lastIndex;
                                NextIndex = lastIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(lastIndex);
                                Label_PlayMusic.Text = newMusic.ToString();
                                Label_NextMusic.Text = "";
                            }
                            else
                            {
                                //  newMusic と 再生中の曲の位置を入れ替え
                                var newMusic = files[0];
                                // The dropped name goes under the drop row and the playing entry
                                // above it is removed, so the moved entry ends on the drop row.
                                ListBox_PlayList.Items.Insert(dragCurrentIndex + 1, newMusic);
                                ListBox_PlayList.Items.RemoveAt(PlayIndex);
                                // Example: with PlayIndex 1 and a drop on row 3, the copy is
                                // inserted at 4 and removing row 1 brings it to 3.
                                PlayIndex = dragCurrentIndex;
                                NextIndex = PlayIndex;
                                selectedIndices.Clear();
                                selectedIndices.Add(PlayIndex);
                                ListBox_PlayList.ClearSelected();
                                ListBox_PlayList.SetSelected(PlayIndex, true);
                                Label_PlayMusic.Text = newMusic.ToString();
                                Label_NextMusic.Text = "";
                            }
                        }
                        else if (PlayIndex > NextIndex)
                        {
                            var newMusic = ListBox_PlayList.Items[NextIndex];
                            // newMusicをdragCurrentIndex位置へ 再生中の曲の下に持ってきて　飛ばす曲を削除
                            ListBox_PlayList.Items.Insert(dragCurrentIndex + 1, newMusic);
                            ListBox_PlayList.Items.RemoveAt(NextIndex);
                            PlayIndex--;
                            NextIndex = dragCurrentIndex;
                            selectedIndices.Clear();
                            selectedIndices.Add(dragCurrentIndex);
                            ListBox_PlayList.ClearSelected();
                            ListBox_PlayList.SetSelected(dragCurrentIndex, true);
                            Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                            Label_Sel.Text = (PlayIndex + 1).ToString();
                        }
                        else if (NextIndex < dragCurrentIndex)
                        {
                            var newMusic = ListBox_PlayList.Items[NextIndex];
                            //dragCurrentIndexの下に持ってきて　元位置を削除
                            ListBox_PlayList.Items.Insert(dragCurrentIndex + 1, newMusic);
                            ListBox_PlayList.Items.RemoveAt(NextIndex);
                            NextIndex = dragCurrentIndex;
                            selectedIndices.Clear();
                            selectedIndices.Add(dragCurrentIndex);
                            ListBox_PlayList.ClearSelected();
                            ListBox_PlayList.SetSelected(dragCurrentIndex, true);
                            Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                        }
                        else
                        {
                            var newMusic = ListBox_PlayList.Items[NextIndex];
                            // dragCurrentIndex位置へ
                            ListBox_PlayList.Items.Insert(dragCurrentIndex, newMusic);
                            ListBox_PlayList.Items.RemoveAt(NextIndex + 1);
                            NextIndex = dragCurrentIndex;
                            selectedIndices.Clear();
                            selectedIndices.Add(dragCurrentIndex);
                            ListBox_PlayList.ClearSelected();
                            ListBox_PlayList.SetSelected(dragCurrentIndex, true);
                            Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                        }
                        // isChangeList marks the playlist as changed after any of the moves above.
                        isChangeList = true;
                    }
                    else if (NextIndex == PlayIndex)
                    {
                        NextIndex = PlayIndex;
                        selectedIndices.Clear();
                        selectedIndices.Add(PlayIndex);
                        ListBox_PlayList.ClearSelected();
                        ListBox_PlayList.SetSelected(PlayIndex, true);
                    }
                    else
                    {
                        NextIndex = dragCurrentIndex;
                        selectedIndices.Clear();
                        selectedIndices.Add(NextIndex);
                        ListBox_PlayList.ClearSelected();
                        ListBox_PlayList.SetSelected(NextIndex, true);
                        Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                        isChangeList = true;
                    }
                }
                else if (NextIndex != mouseDownIndex)
                {
                    // NextIndex is the dragged row (FixSelectionBeforeDrag). The list's selection
                    // is not used: under Mono it has grown to the drop row by the time of the drop.
                    if (NextIndex > mouseDownIndex)
                    {
                        // With no drop row the entry is appended. lastIndex is taken before Add,
                        // because one add and one removal leave the copy at Count - 1 of the old
                        // count.
                        if (dragCurrentIndex == -1)
                        {
                            var newMusic = files[0];
                            int lastIndex = ListBox_PlayList.Items.Count - 1;
                            ListBox_PlayList.Items.Add(newMusic);
                            ListBox_PlayList.Items.RemoveAt(NextIndex);
                            PlayIndex = lastIndex;
                            NextIndex = lastIndex;
                            selectedIndices.Clear();
                            selectedIndices.Add(lastIndex);
                        }
                        else
                        {
                            // The copy is inserted at the drop row, which is above the original,
                            // so the original now sits at NextIndex + 1.
                            var newMusic = files[0];
                            // newMusic を　dragCurrentIndex位置へ
                            ListBox_PlayList.Items.Insert(dragCurrentIndex, newMusic);
                            // NextIndexと入れ替えるため　先ほど挿入したぶん分を追加でずらしてから削除
                            ListBox_PlayList.Items.RemoveAt(NextIndex + 1);
                            PlayIndex = dragCurrentIndex;
                            NextIndex = PlayIndex;
                            selectedIndices.Clear();
                            selectedIndices.Add(PlayIndex);
                        }
                    }
                    else if (NextIndex < mouseDownIndex)
                    {
                        // The entry moves down. It goes in under the drop row, so that after the
                        // original above it is removed, it sits on the drop row.
                        var newMusic = files[0];
                        int oldCount = ListBox_PlayList.Items.Count;
                        int insertIndex = dragCurrentIndex + 1;
                        // A drop on the last row appends instead of inserting, and PlayIndex takes
                        // the old count, which the removal below lowers by one.
                        if (dragCurrentIndex == oldCount - 1) //ダブルクリのときとりあえず
                        {
                            ListBox_PlayList.Items.Add(newMusic);
                            PlayIndex = oldCount;
                        }
                        else
                        {
                            // insertIndex is clamped to the range 0 through oldCount - 1, so
                            // Insert always gets an existing position.
                            if (insertIndex > oldCount - 1)
                            {
                                insertIndex = oldCount - 1;
                            }

                            if (insertIndex < 0)
                            {
                                insertIndex = 0;
                            }

                            ListBox_PlayList.Items.Insert(insertIndex, newMusic);
                            PlayIndex = insertIndex;
                        }

                        // Example: with 5 rows, NextIndex 1 and a drop on row 3, the copy is
                        // inserted at 4 and PlayIndex is 4. Removing row 1 lowers PlayIndex to 3,
                        // the drop row.
                        ListBox_PlayList.Items.RemoveAt(NextIndex);
                        if (NextIndex < PlayIndex)
                        {
                            PlayIndex--;
                        }
                        NextIndex = PlayIndex;
                        selectedIndices.Clear();
                        selectedIndices.Add(PlayIndex);
                        ListBox_PlayList.ClearSelected();
                        ListBox_PlayList.SetSelected(PlayIndex, true);
                    }
                    isChangeList = true;
                }
                else
                {
                    // Releasing on the dragged row selects it as the track to play and stops
                    // playback through Stop(false).
                    PlayIndex = mouseDownIndex;
                    NextIndex = PlayIndex;
                    selectedIndices.Clear();
                    selectedIndices.Add(PlayIndex);
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SetSelected(PlayIndex, true);
                    Stop(false);
                }
                // The ListBox selection is rebuilt from selectedIndices, which each case above has
                // set to the single row to select.
                ListBox_PlayList.SelectedIndices.Clear();
                foreach (var index in selectedIndices)
                {
                    ListBox_PlayList.SetSelected(index, true);
                }
                ListCount();
            }
            #endregion

            #region

            else if (dropSource == 2) //エクスプローラーからのファイル
            {
                // The row count before the drop decides nothere and the empty-list case further
                // down.
                int startCount = ListBox_PlayList.Items.Count;

                try
                {
                    if (e.Data == null)
                    {
                        MessageBox.Show("データがありません");
                        return;
                    }

                    // アプリ内ドロップだけ許可、エクスプローラーなどは拒絶
                    if (!e.Data.GetDataPresent("Mob.Ddn"))
                    {
                        MessageBox.Show("外部からのドロップは許可されていません");
                        return;
                    }
                    if (!e.Data.GetDataPresent("Mob.Ddn"))
                    {
                        return;
                    }

                    // The "Mob.Ddn" entry must be a boxed int equal to 2. Any other value ends the
                    // drop silently.
                    object ddn = e.Data.GetData("Mob.Ddn");
                    if (!(ddn is int ddnInt) || ddnInt != 2)
                    {
                        return;
                    }

                    // The text payload holds one name per line, each relative to the music folder
                    // under appBasePath. Empty lines are dropped by the split.
                    string droppedText = e.Data.GetData(DataFormats.Text) as string;
                    if (string.IsNullOrEmpty(droppedText))
                    {
                        MessageBox.Show("移動できる曲がありません");
                        return;
                    }

                    string[] droppedFiles = droppedText
                        .Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                    if (droppedFiles.Length == 0)
                    {
                        MessageBox.Show("移動できる曲がありません");
                        return;
                    }

                    #region 移動先のインデックス

                    // The drop row comes from the pointer position at drop time and is stored in
                    // the mouseDownIndex field, replacing its earlier value.
                    Point clientPoint = ListBox_PlayList.PointToClient(Control.MousePosition);
                    mouseDownIndex = ListBox_PlayList.IndexFromPoint(clientPoint);

                    // nothere is true over no row or over the last existing row. Example: with 4
                    // rows, the pointer on row 3 sets it, and PlayIndex is then not shifted
                    // further down.
                    bool nothere = (mouseDownIndex == -1) || (mouseDownIndex >= startCount - 1);

                    // An index outside the list is turned into -1, which makes the names append at
                    // the end.
                    if (mouseDownIndex < 0 || mouseDownIndex > ListBox_PlayList.Items.Count)
                    {
                        mouseDownIndex = -1;
                    }

                    #endregion 移動先のインデックス

                    string[] rejectedFiles = Array.Empty<string>();

                    int selectedIndex3 = selectForm.ListBox1.SelectedIndex;
                    string[] movedFiles = Array.Empty<string>();

                    List<string> validFiles = new List<string>();
                    List<string> testFalseFiles = new List<string>();
                    List<int> rejectedIndices = new List<int>();
                    // Each name is checked in turn, and a failure only rejects that name, showing
                    // a message for it. Rejected names collect in testFalseFiles. rejectedIndices
                    // records how many names had been accepted at that point, except for names
                    // missing from the folder, which get no entry there.
                    foreach (string file in droppedFiles)
                    {
                        string fullPath = Path.Combine(appBasePath, "music", file);

                        if (File.Exists(fullPath))
                        {
                            try
                            {
                                FileInfo fi = new FileInfo(fullPath);

                                // Files under 5000 bytes are rejected without being opened.
                                if (fi.Length < 5000)
                                {
                                    MessageBox.Show($"{file} は壊れている可能性があります");
                                    testFalseFiles.Add(file);
                                    rejectedIndices.Add(validFiles.Count);
                                    continue;
                                }

                                // 中身まで開いて確認
                                try
                                {
                                    // The reader is opened only to read the length, and using
                                    // disposes it at the end of each pass.
                                    using var reader = new AudioFileReader(fullPath);

                                    // A track of 100 ms or less is rejected like a damaged one.
                                    if (reader.TotalTime.TotalMilliseconds <= 100)
                                    {
                                        MessageBox.Show($"{file} は曲の時間が0.1秒以下です\nファイルを確認してください");
                                        rejectedIndices.Add(validFiles.Count);
                                        testFalseFiles.Add(file);
                                        continue;
                                    }

                                    validFiles.Add(file);
                                }
                                catch
                                {
                                    MessageBox.Show($"{file} は壊れている可能性があります");
                                    rejectedIndices.Add(validFiles.Count);
                                    testFalseFiles.Add(file);
                                    continue;
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"{file} の読み込みに失敗しました\n{ex.Message}");
                                rejectedIndices.Add(validFiles.Count);
                                testFalseFiles.Add(file);
                            }
                        }
                        else
                        {
                            MessageBox.Show($"{file} が music フォルダに存在しません");
                            testFalseFiles.Add(file);
                        }

                    }

                    // From here on movedFiles holds the accepted names in drop order and
                    // rejectedFiles holds the rejected ones.
                    movedFiles = validFiles.ToArray();
                    rejectedIndices.ToArray();
                    rejectedFiles = testFalseFiles.ToArray();

                    if (movedFiles.Length != 0)
                    {

                        ListBox_PlayList.ClearSelected();
                        // Names are appended when the pointer is over no row or the list is empty,
                        // and the first appended row is selected. Example: 3 rows plus 2 accepted
                        // names gives 5 rows and selects row 3.
                        if (mouseDownIndex == -1 || ListBox_PlayList.Items.Count == 0)
                        {
                            for (int i = 0; i < movedFiles.Length; i++)
                            {
                                ListBox_PlayList.Items.Add(movedFiles[i]);
                            }

                            ListBox_PlayList.SelectedIndex = ListBox_PlayList.Items.Count - movedFiles.Length;
                            NextIndex = ListBox_PlayList.SelectedIndex;
                        }
                        else
                        {
                            // Inserting at one fixed index from the last name to the first keeps
                            // the drop order. Example: A and B at row 2 put B there first and then
                            // A, giving A on 2 and B on 3.
                            for (int i = (movedFiles.Length - 1); i >= 0; i--)
                            {
                                ListBox_PlayList.Items.Insert(mouseDownIndex, movedFiles[i]);
                            }
                            ListBox_PlayList.SelectedIndex = mouseDownIndex;
                            NextIndex = mouseDownIndex;
                        }
                        Label_Sel.Text = (PlayIndex + 1).ToString();

                        // While playing, the first new row is shown as the next track. When
                        // stopped, it is shown as the track to play.
                        if (isPlaying)
                        {
                            if (ListBox_PlayList.Items.Count > 0)
                            {
                                Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                                Label_SelNxt.Text = (NextIndex + 1).ToString();
                            }
                        }
                        else
                        {
                            Label_PlayMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                            Label_SelNxt.Text = "";
                        }


                    }



                    // An insert at or above the playing row pushes the playing entry down by the
                    // number of accepted names.
                    if (!nothere)
                    {
                        if ((PlayIndex >= mouseDownIndex))
                        {
                            PlayIndex = PlayIndex + movedFiles.Length;
                            Label_Sel.Text = (PlayIndex + 1).ToString();
                        }
                    }


                    // Under Mono, Form2's own drag-select has grown its selection to the row level
                    // with the pointer; the rows dragged, all it should hold, leave below.
                    selectForm.ListBox1.ClearSelected();
                    // Every dropped name leaves selectForm.ListBox1, rejected ones included.
                    foreach (string file in droppedFiles)
                    {
                        // IndexOf finds the first matching entry, so only one copy of each name is
                        // removed.
                        int tgt = selectForm.ListBox1.Items.IndexOf(file);
                        if (tgt >= 0)
                        {
                            selectForm.ListBox1.Items.RemoveAt(tgt);
                        }
                    }

                    // Rejected names go back at the top. The reverse loop keeps their order.
                    for (int i = (rejectedFiles.Length - 1); i >= 0; i--)
                    {
                        selectForm.ListBox1.Items.Insert(0, rejectedFiles[i]);
                    }

                    // With selectForm's list empty, its add menu item is disabled.
                    if (selectForm.ListBox1.Items.Count == 0)
                    {
                        selectForm.AddOToolStripMenuItem.Enabled = false;
                    }

                    // The label shows the selected row counted from 1, over the item count.
                    selectForm.Label_All.Text = $"{selectForm.ListBox1.SelectedIndex + 1} / {selectForm.ListBox1.Items.Count}";

                    Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();
                    // The drag state is reset here, before the early return below can skip the
                    // rest.
                    dropSource = 0;
                    isDraggingOutsideList = false;
                    ListBox_PlayList.Focus();
                    // With nothing accepted, the method ends here without the track load, the
                    // selection rebuild or PrepareNextTrack.
                    if (movedFiles.Length == 0) return;
                    isChangeList = true;

                    //停止中で　ドロップ後のNextIndexを、PlayIndexと合わせて演奏準備状態にする
                    if (!isPlaying)
                    {
                        // When stopped, the first new row becomes the loaded track. The old reader
                        // and output are disposed and PlaybackStopped is unhooked first, so that
                        // disposing the old output does not reach OnPlaybackStopped.
                        PlayIndex = NextIndex;
                        int dragTime = TrackBar_Time.Value;
                        string musicName = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";
                        string filePath = Path.Combine(appBasePath, "music", musicName);
                        if (string.IsNullOrWhiteSpace(musicName) || !File.Exists(filePath))
                        {
                            Console.WriteLine("再生ファイルが見つかりません: " + filePath);
                            return;
                        }
                        audioFileReader?.Dispose();
                        //止まり方のイベント（即時止め含む）を確実に外す
                        if (waveOut != null)
                            waveOut.PlaybackStopped -= OnPlaybackStopped;

                        waveOut?.Dispose();

                        audioFileReader = new AudioFileReader(filePath);
                        int maxvalue = (int)audioFileReader.TotalTime.TotalMilliseconds;
                        // The current TrackBar position is kept as the start point unless it lies
                        // within 100 ms of the new track's end. Example: a position of 30000 ms on
                        // a 20000 ms track starts at 0.
                        if (dragTime >= maxvalue - 100)
                        {
                            dragTime = 0;
                        }
                        audioFileReader.CurrentTime = TimeSpan.FromMilliseconds(dragTime);
                        // The output plays through the SampleAggregator rather than the reader
                        // directly, so each computed level reaches UpdateVolumeMeter.
                        var sampleAggregator = new SampleAggregator(audioFileReader);
                        sampleAggregator.MaximumCalculated += (s, level) =>
                        {
                            UpdateVolumeMeter(level);
                        };
                        waveOut = new WaveOutEvent();
                        waveOut.DesiredLatency = Latency;
                        waveOut.Init(sampleAggregator);
                        ApplyVolumeChange();
                        // The TrackBar range is one past the length in ms.
                        TrackBar_Time.Maximum = maxvalue + 1;
                        Label_LengthTime.Text = IntToTime(maxvalue);
                        Label_TotalTime.Text = IntToTime(maxvalue);
                        UpdateVolumeMeter(0f);
                        Hakei_Hyoji();
                    }
                    selectForm.ResetSelectionAfterDrop();
                    selectedIndices.Clear();

                    ////選択解除してPlayIndexとNextIndexを追加分含めて選択
                    if (isPlaying)
                    {
                        // While playing, slot 0 holds PlayIndex and the accepted entries follow
                        // from NextIndex. Reading [1] needs at least one accepted file.
                        selectedIndices.Add(PlayIndex);
                        for (int i = 0; i < movedFiles.Length; i++)
                        {
                            // The accepted names occupy consecutive rows starting at NextIndex,
                            // because both insert paths placed them as one block.
                            selectedIndices.Add(NextIndex + i);
                        }
                        if (movedFiles.Length != 0)
                        {
                            // The early return above guarantees at least one accepted name, so
                            // slot 1 exists.
                            NextIndex = selectedIndices[1];
                        }
                        selectionAnchor = selectedIndices[1];
                        selectionCurrent = selectedIndices[1];
                        oldCurrent = selectedIndices[1];
                        BottomCurrent = selectedIndices.Last();
                        isShiftDown = false;
                        isFirstUpAfterAdd = true;
                    }
                    else
                    {
                        // An empty list before the drop means the new rows start at 0, so every
                        // index and selection marker starts there.
                        if (startCount == 0)
                        {//リストが空の時、NextIndexを0にする
                            selectedIndices.Clear();
                            selectedIndices.Add(0);
                            PlayIndex = 0;
                            NextIndex = 0;
                            BottomCurrent = 0;
                            selectionAnchor = 0;
                            selectionCurrent = 0;
                            oldCurrent = 0;
                            isShiftDown = false;
                            isFirstUpAfterAdd = true;
                        }
                        else
                        {
                            // The block of new rows is selected, and its first row becomes both
                            // PlayIndex and NextIndex. selectionAnchor sits on the first row and
                            // selectionCurrent on the last.
                            selectedIndices.Clear();
                            int baseIndex = NextIndex;
                            for (int i = 0; i < movedFiles.Length; i++)
                            {
                                int idx = baseIndex + i;
                                if (idx >= 0 && idx < ListBox_PlayList.Items.Count)
                                {
                                    selectedIndices.Add(idx);
                                }
                            }
                            BottomCurrent = selectedIndices.Last();
                            int nextIdx = selectedIndices[0];
                            selectionAnchor = nextIdx;
                            selectionCurrent = BottomCurrent;
                            oldCurrent = nextIdx;
                            PlayIndex = nextIdx;
                            NextIndex = nextIdx;
                            isShiftDown = false;
                            isFirstUpAfterAdd = true;
                        }
                        ListCount();
                        // Stop(false) runs after the indices are set, with the new track already
                        // loaded above.
                        Stop(false);
                    }

                    // The ListBox selection is rebuilt from selectedIndices, skipping any index
                    // outside the current rows.
                    ListBox_PlayList.ClearSelected();

                    foreach (var index in selectedIndices)
                    {
                        if (index >= 0 && index < ListBox_PlayList.Items.Count)
                        {
                            ListBox_PlayList.SetSelected(index, true);
                        }
                    }
                    ListBox_PlayList.Refresh();
                }
                catch (Exception ex)
                {
                    // Any exception is logged through Error with selectForm's current text and the
                    // tag "Select Drop", shown in a message box, and focus returns to the
                    // playlist.
                    Error(selectForm.ListBox1.Text, "Select Drop", ex.Message);
                    MessageBox.Show(ex.Message);
                    ListBox_PlayList.Focus();
                }
            }
            #endregion
            #region
            else if (dropSource == 3) //音源編集
            {

                // Items are taken only while editForm is shown.
                if (!editForm.Visible)
                {
                    return;
                }

                List<string> movedFiles = new List<string>();
                int startCount = ListBox_PlayList.Items.Count;
                List<int> movedIndices = new();

                // The drop row again comes from the pointer. This local mouseDownIndex hides the
                // field of the same name inside this branch.
                Point clientPoint = Control.MousePosition;
                clientPoint = ListBox_PlayList.PointToClient(clientPoint);
                int mouseDownIndex = ListBox_PlayList.IndexFromPoint(clientPoint);

                // nothere is judged the same way as for source 2: over no row, or over the last
                // row that existed before the drop.
                bool nothere = (mouseDownIndex == -1) || (mouseDownIndex >= startCount - 1);

                try
                {
                    // A return inside the try leaves the whole method, skipping PrepareNextTrack.
                    if (editForm.ListBox3.Items.Count == 0)
                    {
                        return;
                    }

                    // The selection of ListBox3 is restored before it is read, so the items taken
                    // are those selected after RestoreDraggedSelection3.
                    editForm.RestoreDraggedSelection3();
                    foreach (object item in editForm.ListBox3.SelectedItems)
                    {
                        string str = item as string;
                        // Null and blank entries are skipped, and if none are left the method
                        // returns.
                        if (str != null && !string.IsNullOrWhiteSpace(str))
                        {
                            movedFiles.Add(str);
                        }
                    }
                    if (movedFiles.Count == 0)
                    {
                        return;
                    }


                    // The old selected row of ListBox3 is kept to choose what to reselect there
                    // after the removal.
                    int oldSelectedIndex3 = editForm.ListBox3.SelectedIndex;

                    ListBox_PlayList.BeginUpdate();
                    if (movedFiles.Count > 0)
                    {
                        ListBox_PlayList.ClearSelected();

                        // While playing, appended items leave NextIndex on the playing row for
                        // now; the selection code below sets it again. When stopped, NextIndex
                        // goes to the first appended row.
                        if (mouseDownIndex == -1 || ListBox_PlayList.Items.Count == 0)
                        {
                            for (int i = 0; i < movedFiles.Count; i++)
                            {
                                ListBox_PlayList.Items.Add(movedFiles[i]);
                            }

                            if (isPlaying)
                            {
                                NextIndex = PlayIndex;
                            }
                            else
                            {
                                NextIndex = ListBox_PlayList.Items.Count - movedFiles.Count;
                            }
                        }
                        else
                        {
                            // The reverse loop at one fixed index keeps the items in their
                            // ListBox3 order.
                            for (int i = (movedFiles.Count - 1); i >= 0; i--)
                            {
                                ListBox_PlayList.Items.Insert(mouseDownIndex, movedFiles[i]);
                            }
                            ListBox_PlayList.SelectedIndex = mouseDownIndex;
                            NextIndex = mouseDownIndex;
                        }
                        Label_Sel.Text = (PlayIndex + 1).ToString();

                        if (isPlaying)
                        {
                            if (ListBox_PlayList.Items.Count > 0)
                            {
                                Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                                Label_SelNxt.Text = (NextIndex + 1).ToString();
                            }
                        }
                        else
                        {
                            Label_PlayMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                            Label_SelNxt.Text = "";
                        }


                        // An insert at or above the playing row shifts PlayIndex down by the
                        // number of items moved.
                        if (!nothere)
                        {
                            if ((PlayIndex >= mouseDownIndex))
                            {
                                PlayIndex = PlayIndex + movedFiles.Count;
                                Label_Sel.Text = (PlayIndex + 1).ToString();
                            }
                        }
                    }

                    ListBox_PlayList.EndUpdate();
                    // The selected rows are removed from the highest down, so no removal shifts a
                    // row still waiting to be removed. Example: rows 1 and 3 are removed as 3,
                    // then 1.
                    List<int> removeTargets = editForm.ListBox3.SelectedIndices.Cast<int>().ToList();
                    removeTargets.Sort();
                    removeTargets.Reverse();

                    editForm.ListBox3.BeginUpdate();
                    foreach (int selIdx in removeTargets)
                    {
                        editForm.ListBox3.Items.RemoveAt(selIdx);
                    }

                    editForm.ListBox3.ClearSelected();

                    if (editForm.ListBox3.Items.Count > 0)
                    {
                        // The row above the old selection is reselected, falling back to 0.
                        // Examples: 4 gives 3, while 1, 0 and -1 give 0.
                        int reselectIndex = oldSelectedIndex3 > 1 ? oldSelectedIndex3 - 1 : 0;
                        editForm.ListBox3.SetSelected(reselectIndex, true);
                    }
                    // editForm's own list of selected rows and its anchor are rebuilt from the
                    // ListBox. They are set to -1 when nothing is selected.
                    editForm.selectedIndices3.Clear();
                    foreach (int idx in editForm.ListBox3.SelectedIndices)
                    {
                        editForm.selectedIndices3.Add(idx);
                    }

                    if (editForm.selectedIndices3.Count > 0)
                    {
                        editForm.anchorIndex3 = editForm.selectedIndices3[^1];
                        editForm.selectionCurrent3 = editForm.anchorIndex3;
                    }
                    else
                    {
                        editForm.anchorIndex3 = -1;
                        editForm.selectionCurrent3 = -1;
                    }
                    editForm.ListBox3.EndUpdate();

                    isChangeList = true;

                }
                catch (Exception ex)
                {
                    Error(editForm.ListBox3.Text, "Edit Drop", ex.Message);
                    MessageBox.Show(ex.Message);
                }

                // These steps run after the try finishes or its exception is caught. They do not
                // run after a return inside it.
                ListBox_PlayList.Focus();
                Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();
                dropSource = 0;

                ////選択解除してPlayIndexとNextIndexを追加分含めて選択
                selectedIndices.Clear();
                int firstNewIndex = NextIndex;
                if (isPlaying)
                {
                    // For a drop over no row or the last row while playing, the first new row is
                    // taken as startCount, where an append puts it. Example: 4 rows plus 2
                    // appended gives rows 4 and 5. The selection anchor stays on the playing row.
                    if (nothere)
                    {
                        firstNewIndex = startCount;
                        for (int i = 0; i < movedFiles.Count; i++)
                        {
                            int newIndex = firstNewIndex + i;

                            if (newIndex >= 0 && newIndex < ListBox_PlayList.Items.Count)
                            {
                                selectedIndices.Add(newIndex);
                            }
                        }
                        selectionAnchor = PlayIndex;
                        selectionCurrent = PlayIndex;
                        oldCurrent = PlayIndex;

                        BottomCurrent = selectedIndices.Last();

                        NextIndex = selectedIndices[0];
                        Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
                        Label_SelNxt.Text = (NextIndex + 1).ToString();
                    }
                    else
                    {
                        // Slot 0 holds the playing row and the new rows follow. If none of them is
                        // in range, NextIndex and every marker fall back to PlayIndex.
                        selectedIndices.Add(PlayIndex);
                        for (int i = 0; i < movedFiles.Count; i++)
                        {
                            int newIndex = firstNewIndex + i;

                            if (newIndex >= 0 && newIndex < ListBox_PlayList.Items.Count)
                            {
                                selectedIndices.Add(newIndex);
                            }
                        }
                        if (selectedIndices.Count > 1)
                        {
                            NextIndex = selectedIndices[1];
                            selectionAnchor = selectedIndices[1];
                            selectionCurrent = selectedIndices[1];
                            oldCurrent = selectedIndices[1];
                            BottomCurrent = selectedIndices.Last();
                        }
                        else
                        {
                            NextIndex = PlayIndex;
                            selectionAnchor = PlayIndex;
                            selectionCurrent = NextIndex;
                            oldCurrent = PlayIndex;
                            BottomCurrent = PlayIndex;
                        }
                        isShiftDown = false;
                        isFirstUpAfterAdd = true;
                    }
                }
                else
                {
                    // An empty list before the drop puts every index and marker at 0.
                    if (startCount == 0)
                    {//リストが空の時、NextIndexを0にする
                        selectedIndices.Add(0);
                        PlayIndex = 0;
                        NextIndex = 0;
                        BottomCurrent = 0;
                        selectionAnchor = 0;
                        selectionCurrent = 0;
                        oldCurrent = 0;
                        isShiftDown = false;
                        isFirstUpAfterAdd = true;
                    }
                    else
                    {
                        // The new rows from NextIndex are selected, and the first one becomes the
                        // track to play.
                        for (int i = 0; i < movedFiles.Count; i++)
                        {
                            int newIndex = firstNewIndex + i;

                            if (newIndex >= 0 && newIndex < ListBox_PlayList.Items.Count)
                            {
                                selectedIndices.Add(newIndex);
                            }
                        }
                        BottomCurrent = selectedIndices.Last();
                        int nextIdx = selectedIndices[0];
                        selectionAnchor = nextIdx;
                        selectionCurrent = BottomCurrent;
                        oldCurrent = nextIdx;
                        PlayIndex = nextIdx;
                        NextIndex = nextIdx;
                        isShiftDown = false;
                        isFirstUpAfterAdd = true;
                    }
                    // When stopped, the track at NextIndex is loaded through LoadTrackAtNextIndex.
                    LoadTrackAtNextIndex();
                }
                ListBox_PlayList.ClearSelected();
                // For a drop over no row or the last row, the playing row is selected too,
                // alongside the rows in selectedIndices.
                if (nothere)
                {
                    if ((PlayIndex >= 0) && (PlayIndex < ListBox_PlayList.Items.Count))
                    {
                        ListBox_PlayList.SetSelected(PlayIndex, true);
                    }
                }
                foreach (var index in selectedIndices)
                {
                    if (index >= 0 && index < ListBox_PlayList.Items.Count)
                    {
                        ListBox_PlayList.SetSelected(index, true);
                    }
                }
            }
            #endregion
            // Reached after source 0, after an accepted source 2 drop, after source 3 unless it
            // returned early, and directly for any other dropSource value.
            PrepareNextTrack();
        }
    }
}
