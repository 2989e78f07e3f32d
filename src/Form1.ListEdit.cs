/*
 * Edits the playlist ListBox (removing a vanished track, copy, cut, pasting above or below,
 * ascending, descending and random sorts, clearing selected rows or everything) while keeping
 * PlayIndex (the current row) and NextIndex (the row queued next) on the right entries. Most edits
 * branch on isPlaying: while playing, the current row is never removed, the indices are shifted
 * around it and PrepareNextTrack is called; when stopped, the edit position becomes both current
 * and next, followed by Stop(false) or LoadTrackAtNextIndex. Copy and Cut fill pasteBuffer and set
 * insertEnabled, which InsertU, InsertD and the context menu read. LoadTrackAtNextIndex builds the
 * NAudio chain AudioFileReader → SampleAggregator → WaveOutEvent. The rest handles themes, the
 * shortcut dialog and form activation.
 */
using NAudio.Wave;

namespace Mob;

public partial class Form1 : Form
{
    // 音楽フォルダから消えた曲をリストから外す
    public void RemoveMissingTrackOnKeyUp()
    {
        // With no rows there is nothing at PlayIndex to read, so the method stops before indexing.
        if (ListBox_PlayList.Items.Count == 0) { return; }

        // The name is read before any removal so the closing message can still show which file
        // went missing.
        string DelName = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";

        // Only the track at PlayIndex, the one that failed to load, is taken out; the other
        // selected rows stay. Ascending order here, walked from the back below, so each removal
        // leaves the lower indices valid.
        List<int> deleteIndices = ListBox_PlayList.SelectedIndices
                                        .Cast<int>()
                                        .Where(i => i == PlayIndex)
                                        .OrderBy(i => i)
                                        .ToList();

        // Because of the Where filter, deleteIndices is either empty or holds just PlayIndex.
        // After this block it always holds exactly PlayIndex, so the loop below removes one row.
        if (deleteIndices.Count == 0)
        {
            // When that row is not selected, it is taken out all the same.
            deleteIndices.Add(PlayIndex);
        }

        for (int i = deleteIndices.Count - 1; i >= 0; i--)
        {
            ListBox_PlayList.Items.RemoveAt(deleteIndices[i]);
        }

        if (ListBox_PlayList.Items.Count > 0)
        {
            // The row that followed the removed one moves up into its index. Example: 5 rows and
            // PlayIndex 2, giving 4 rows and newIndex 2, the old fourth row. With PlayIndex 4,
            // newIndex 4 is past the end of 4 rows and wraps to 0.
            int newIndex = deleteIndices[0];

            if (newIndex >= ListBox_PlayList.Items.Count)
            {
                newIndex = 0;
            }
            ListBox_PlayList.SetSelected(newIndex, true);

            // 新しいインデックスを反映
            PlayIndex = newIndex;
            NextIndex = newIndex;
            Label_NextMusic.Text = ""; // 次曲が確定するまで空欄
        }
        else
        // 全削除された場合、プレイリストが完全に空の場合の処理（念のため）
        {
            PlayIndex = 0;
            NextIndex = 0;
            Label_PlayMusic.Text = "";
            Label_NextMusic.Text = "";
            // The waveform is reset only when the list became empty. Otherwise the next load
            // redraws it.
            Hakei_Reset();
        }

        // Both branches end stopped, whichever row is now current.
        Stop(false);
        // An empty list counts as unchanged, so only a list that still has rows is flagged as
        // edited.
        isChangeList = ListBox_PlayList.Items.Count != 0;
        Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();
        ListBox_PlayList.Focus();

        MessageBox.Show(DelName + " は [musicフォルダ] から削除されています\n" +
                        "リストからクリアされました", "");

        return;
    }

    /// <summary>
    /// Toggles the stop-to-advance mode. A SkyBlue Button_Stop background is both the visible sign
    /// that the mode is on and the test used here, so the colour and shouldAutoAdvanceOnStop must
    /// change together. Turning it off restores the colours of themes 0–4. For any other
    /// colorThemeMode value the colours stay as they are, but the flag is still cleared, and the
    /// button then keeps its SkyBlue background.
    /// </summary>
    public void StopToNext()
    {
        //「停止したら次曲へ進む」処理
        if (Button_Stop.BackColor == Color.SkyBlue)
        {
            //指定モードに戻す
            if (colorThemeMode == 0)
            {
                Button_Stop.BackColor = SystemColors.ControlLightLight;
                Button_Stop.ForeColor = Color.FromArgb(64, 64, 64);
            }
            else if (colorThemeMode == 1)
            {
                Button_Stop.BackColor = Color.Black;
                Button_Stop.ForeColor = Color.White;
            }
            else if (colorThemeMode == 2)
            {
                Button_Stop.BackColor = Color.SaddleBrown;
                Button_Stop.ForeColor = Color.White;
            }
            else if (colorThemeMode == 3)
            {
                Button_Stop.BackColor = Color.MidnightBlue;
                Button_Stop.ForeColor = Color.White;
            }
            else if (colorThemeMode == 4)
            {
                Button_Stop.BackColor = Color.DarkSlateGray;
                Button_Stop.ForeColor = Color.White;
            }

            shouldAutoAdvanceOnStop = false;
        }
        else
        {
            // Every theme gets a dark foreground so the text stays readable on the SkyBlue
            // background that is set next.
            if (colorThemeMode == 0)
            {
                Button_Stop.ForeColor = Color.FromArgb(64, 64, 64);
            }
            else if (colorThemeMode is 1 or 2 or 3 or 4)
            {
                Button_Stop.ForeColor = Color.Black;
            }

            Button_Stop.BackColor = Color.SkyBlue;
            // End時ではなく、停止時に次曲へ進ませる
            shouldAutoAdvanceOnStop = true;
        }
    }

    // コピー
    public void Copy()
    {
        // With nothing selected, the earlier pasteBuffer and insertEnabled are left as they were.
        if (ListBox_PlayList.SelectedIndices.Count == 0) { return; }

        // The buffer is a separate array of the selected names, in ascending row order, so later
        // edits to the list do not change what gets pasted.
        pasteBuffer = ListBox_PlayList.SelectedItems.Cast<string>().ToArray();
        // insertEnabled decides whether the Insert menu item is enabled when the context menu
        // opens.
        insertEnabled = true;
    }

    // 切り取り
    public void Cut()
    {
        if (ListBox_PlayList.SelectedIndices.Count == 0) { return; }

        // selectedIndices is a shared field, so it is emptied first and then holds only this cut's
        // rows. ListBox.SelectedIndices is in ascending order, and the backward loops below rely
        // on that.
        selectedIndices.Clear();

        foreach (int index in ListBox_PlayList.SelectedIndices)
        {
            selectedIndices.Add(index);
        }

        // The buffer is filled before any removal, so it also holds the playing row whenever that
        // row is selected, even though the row itself stays in the list.
        pasteBuffer = ListBox_PlayList.SelectedItems.Cast<string>().ToArray();

        insertEnabled = true;

        int selectionCount = selectedIndices.Count;

        if (isPlaying)
        {
            // When the only selection is the playing row, nothing is removed. pasteBuffer and
            // insertEnabled were already set above, so the row can still be pasted as a copy. The
            // early return skips the count and arrow updates at the end.
            if (selectionCount == 1 && selectedIndices[0] == PlayIndex)
            {
                System.Windows.Forms.MessageBox.Show("再生中です"); return;
            }

            // Counts removed rows that sat above the playing row, to shift PlayIndex afterwards.
            // Example: PlayIndex 5 with rows 1, 3, 5 and 7 cut. Rows 1 and 3 lie above, 7 lies
            // below and 5 is kept, so PlayIndex becomes 5 - 2 = 3.
            int playingBefore = 0;

            // Removing from the highest index down keeps the indices still to be visited valid.
            for (int i = selectedIndices.Count - 1; i >= 0; i--)
            {
                int idx = selectedIndices[i];

                if (idx < PlayIndex)
                {
                    playingBefore++; // カレント曲より上の項目が削除された数
                }

                if (idx != PlayIndex)
                {
                    ListBox_PlayList.Items.RemoveAt(idx);
                }
            }

            // カレント曲(PlayIndex)を前の詰めた状態で修正
            PlayIndex = PlayIndex - playingBefore;

            // カレント曲＝NextIndex とする
            NextIndex = PlayIndex;

            // リスト外にカレント(PlayIndex)を位置してないかチェック後、反映
            if (ListBox_PlayList.Items.Count > 0)
            {
                // The playing row is never removed in this branch. Its corrected index is
                // reselected alone, so the cut rows' selection disappears.
                ListBox_PlayList.ClearSelected();
                ListBox_PlayList.SetSelected(PlayIndex, true);

                Label_Sel.Text = (PlayIndex + 1).ToString();
            }
            else
            {
                Label_PlayMusic.Text = "";
            }

            // After the cut, the next track is the current one (NextIndex == PlayIndex), so the
            // Next labels are blanked.
            Label_NextMusic.Text = "";
            Label_SelNxt.Text = "";

            // 範囲選択アンカーをカレント位置にする
            selectionAnchor = PlayIndex;
            selectionCurrent = PlayIndex;
            oldCurrent = PlayIndex;

            // Re-queues the next track from the adjusted NextIndex, so playback continues from the
            // current row.
            PrepareNextTrack();
        }
        else // StopならカレントはnextIndex
        {
            // 削除直前のラストカレント位置記憶
            int currentIndexAfterDelete = NextIndex;

            // 選択されている行を後ろから削除
            // （後ろから削除しよう。じゃないと、前から消してくと、あとが1つずつズレてくから）
            for (int i = selectedIndices.Count - 1; i >= 0; i--)
            {
                // The same backward walk over ascending indices as in the playing branch.
                ListBox_PlayList.Items.RemoveAt(selectedIndices[i]);
            }

            if (ListBox_PlayList.Items.Count == 0)
            {
                Label_PlayMusic.Text = "";
                Label_NextMusic.Text = "";//空欄
                // PlayIndex follows NextIndex just below, so an empty list leaves both at 0.
                NextIndex = 0;
            }
            else
            // NextIndexのアイテムが削除された場合の対応
            {
                // The old NextIndex is reused as a position, not shifted for the rows removed
                // above it, so it lands on whatever row now sits there. Example: 6 rows, NextIndex
                // 5, rows 4 and 5 cut. That leaves 4 rows, and next is clamped to 3, the last row.
                int next = currentIndexAfterDelete;

                // リスト外にカレント(currentIndexAfterDelete)を位置をチェック
                if (next >= ListBox_PlayList.Items.Count)
                {
                    next = ListBox_PlayList.Items.Count - 1;
                }

                ListBox_PlayList.ClearSelected();
                ListBox_PlayList.SetSelected(next, true);
                NextIndex = next;
            }

            Label_NextMusic.Text = "";//空欄

            // カレント＝NextIndex
            PlayIndex = NextIndex;

            // 範囲選択後、左クリックで単一選択に戻した時Colorが残っていたので
            selectionAnchor = NextIndex;
            selectionCurrent = NextIndex;
            oldCurrent = NextIndex;

            // Stopping here reloads or clears the player state to match the new
            // PlayIndex/NextIndex.
            Stop(false);
        }

        // Runs after both branches, except after the early return for a lone playing row.
        ListCount();
        Arrow();

        // ペースト可否状態を更新
        insertEnabled = true;
    }

    /// <summary>
    /// Pastes pasteBuffer so that the block starts at NextIndex and the old NextIndex row moves
    /// below it.
    /// </summary>
    public void InsertU()//上に挿入
    {
        int index = NextIndex;       // 貼り付け位置
        int count = pasteBuffer.Length;

        ListBox_PlayList.BeginUpdate();

        // An empty list has no NextIndex row to insert at, so the block is appended and starts at
        // row 0.
        if (ListBox_PlayList.Items.Count == 0)
        {
            foreach (string item in pasteBuffer)
            {
                ListBox_PlayList.Items.Add(item);
            }

            index = 0;
        }
        else
        {
            // Every item goes in at the same index, last item first, so the block keeps its buffer
            // order. Example: buffer A,B,C at index 2. C goes to 2, then B goes to 2 and pushes C
            // to 3, then A goes to 2, giving A,B,C at rows 2–4.
            for (int i = pasteBuffer.Length - 1; i >= 0; i--)
            {
                ListBox_PlayList.Items.Insert(index, pasteBuffer[i]);
            }
        }

        ListBox_PlayList.EndUpdate();

        int insertIndex = index;

        // When stopped, the first pasted row becomes both current and next and is loaded at once.
        if (!isPlaying)
        {
            // Old waveform data is dropped before the new track is loaded, so the previous track's
            // shape is not shown.
            if (waveformPanel != null) waveformPanel.WaveformData = null;

            LightMemoryCleanup();

            // The first pasted row becomes both current and Next, and LoadTrackAtNextIndex loads it for playback.
            PlayIndex = insertIndex;
            NextIndex = insertIndex;
            selectionAnchor = insertIndex;// 範囲選択アンカーをカレント位置にする
            selectionCurrent = insertIndex;
            oldCurrent = insertIndex;   // 範囲選択用オールドカレント

            LoadTrackAtNextIndex();
            Hakei_Hyoji();

            ListCount();
        }
        else
        {
            // 挿入位置が現在のカレントより前なら加算
            if (insertIndex <= PlayIndex)
            {
                // An insert at or above the playing row pushes it down by the block size. Example:
                // PlayIndex 4 and 2 rows pasted at 4, so the playing track is now at 6.
                PlayIndex += count;
                Label_Sel.Text = (PlayIndex + 1).ToString();
            }

            NextIndex = insertIndex;
            selectionAnchor = insertIndex;// 範囲選択アンカーをカレント位置にする
            selectionCurrent = insertIndex;
            oldCurrent = insertIndex;
            ListCount();

            Label_SelNxt.Text = (NextIndex + 1).ToString();
            // NextIndex now points at the first pasted row, which is shown as the next track and
            // queued by PrepareNextTrack.
            Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();
            PrepareNextTrack();
        }

        // ListBoxの選択状態を更新
        ListBox_PlayList.ClearSelected();
        // The selection is rebuilt as the current row plus the whole pasted block.
        ListBox_PlayList.SetSelected(PlayIndex, true);

        for (int i = 0; i < count; i++)
        {
            ListBox_PlayList.SetSelected(insertIndex + i, true);
        }

        Arrow();//カレントリスト項目の矢印マークを反映

        isChangeList = true;//変更があったので[リスト名を付けて保存する]を「名前を入れてください」にする
    }

    /// <summary>
    /// Pastes pasteBuffer directly after the NextIndex row and makes the first pasted row the next
    /// track, or the current one when stopped.
    /// </summary>
    public void InsertD()//下に挿入
    {
        int Current = NextIndex;

        int addCount = pasteBuffer.Length;

        ListBox_PlayList.BeginUpdate();

        if (ListBox_PlayList.Items.Count == 0)
        {
            foreach (string item in pasteBuffer)
            {
                ListBox_PlayList.Items.Add(item);
            }

            // Setting -1 puts both the insert position and insertIndex at row 0 for an empty list.
            Current = -1;
        }
        else
        {
            // 後ろから挿入（これでブロックの並び順が保たれる）
            for (int i = pasteBuffer.Length - 1; i >= 0; i--)
            {
                // Inserting at Current + 1 from the last item to the first keeps the block in
                // buffer order, as in InsertU.
                ListBox_PlayList.Items.Insert(Current + 1, pasteBuffer[i]);
            }
        }

        ListBox_PlayList.EndUpdate();


        int insertIndex = Current + 1;

        if (isPlaying)
        {
            // 挿入位置がカレントより前なら加算
            if (Current < PlayIndex)
            {
                // The shift applies only when NextIndex is above the playing row. If Current
                // equals PlayIndex, the block lands below the playing row and PlayIndex stays.
                // Example: Current 2, PlayIndex 3, 2 rows inserted at 3, so PlayIndex becomes 5.
                PlayIndex += addCount;
            }

            ListCount();

            NextIndex = insertIndex;

            // ラベル更新
            Label_Sel.Text = (PlayIndex + 1).ToString();
            Label_SelNxt.Text = (NextIndex + 1).ToString();
            // The first pasted row is shown as the next track and then queued.
            Label_NextMusic.Text = ListBox_PlayList.Items[NextIndex].ToString();

            PrepareNextTrack();
        }
        else
        {
            // 停止中は挿入位置が再生対象
            PlayIndex = insertIndex;
            // When stopped, the first pasted row is loaded as the track to play.
            NextIndex = insertIndex;

            LoadTrackAtNextIndex();
            Hakei_Hyoji();

            ListCount();
        }

        // ListBoxの選択状態を更新
        ListBox_PlayList.ClearSelected();
        // The current row and the pasted block end up selected, the same as after InsertU.
        ListBox_PlayList.SetSelected(PlayIndex, true);

        for (int i = 0; i < addCount; i++)
        {
            ListBox_PlayList.SetSelected(insertIndex + i, true);
        }

        Arrow();//カレントリスト項目の矢印マークを反映

        isChangeList = true;//変更があったので[リスト名を付けて保存する]を「名前を入れてください」にする
    }

    /// <summary>
    /// While playing, the list is rebuilt as the playing row, then the queued Next row if it
    /// differs, then the other selected rows sorted, then the unselected rows sorted. The new
    /// PlayIndex is 0. When stopped, the whole list is sorted and playback is reset.
    /// </summary>
    public void SortA()
    {
        if (isPlaying)
        {
            // 現在のリスト項目を取得
            List<string> allItems = ListBox_PlayList.Items.Cast<string>().ToList();

            // 選択されているインデックスを取得
            List<int> selectedIndices = ListBox_PlayList.SelectedIndices.Cast<int>().ToList();

            // カレント曲（再生中の曲）のインデックスを取得
            string Current_SelectedItem = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";

            // Next曲のインデックスを取得
            string Next_SelectedItem = ListBox_PlayList.Items[NextIndex]?.ToString() ?? "";

            // プレイヤリストを分けるリスト
            List<string> selectedItems = new();   //範囲選択中のリスト
            List<string> unselectedItems = new();//範囲選択されてないリスト

            // ソート（カレントとNextを除外してソートの準備）
            for (int i = 0; i < allItems.Count; i++)
            {
                if (i != PlayIndex)
                {
                    // Every row goes into one of the two groups except the playing row and, when
                    // it is a different row, the Next row. Those two are added back by hand at the
                    // top.
                    if (PlayIndex == NextIndex || i != NextIndex)
                    {
                        if (selectedIndices.Contains(i))//範囲選択された項目なら
                        {
                            selectedItems.Add(allItems[i]);
                        }
                        else
                        {
                            unselectedItems.Add(allItems[i]);
                        }
                    }
                }
            }

            // 範囲選択されてなかったリストを昇順ソート
            unselectedItems.Sort();

            // List<string>.Sort uses the default, culture-aware string comparer, which can order
            // names differently from an ordinal sort.
            selectedItems.Sort();

            // リスト項目全クリア
            ListBox_PlayList.Items.Clear();

            // カレント曲と次曲を先頭に追加させる
            ListBox_PlayList.Items.Add(Current_SelectedItem);

            // Tells the reselect loop where the sorted selected block starts: row 1, or row 2 when
            // a separate Next row was placed there.
            int startindex = 1; // 範囲選択されていたリストを戻すときの開始位置を計算しとく為

            if (PlayIndex != NextIndex)
            {
                ListBox_PlayList.Items.Add(Next_SelectedItem);
                startindex = 2;
            }

            // ソートされたリストを追加
            foreach (string item in selectedItems)
            {
                ListBox_PlayList.Items.Add(item);
            }

            foreach (string item in unselectedItems)
            {
                ListBox_PlayList.Items.Add(item);
            }

            ListBox_PlayList.ClearSelected();
            // Row 0 is always the playing track after the rebuild.
            ListBox_PlayList.SetSelected(0, true);

            // カレントに戻す
            if (PlayIndex != NextIndex)
            {
                ListBox_PlayList.SetSelected(1, true);
            }

            for (int i = 0; i < selectedItems.Count; i++)
            {
                ListBox_PlayList.SetSelected(startindex + i, true);
            }

            // 新しいカレントは先頭
            PlayIndex = 0;

            // 選択または再生されている項目がある場合のNext表示
            if (ListBox_PlayList.SelectedItems.Count > 1)
            {
                // More than one selected row means row 1 is either the old Next row or the first
                // sorted selected row, so it becomes next. Example: current X with B and D
                // selected and no separate Next gives X,B,D,… with 3 selected rows, so B is next.
                NextIndex = 1;
                Label_SelNxt.Text = "2";
                Label_NextMusic.Text = ListBox_PlayList.Items[1].ToString();
            }
            else
            {
                NextIndex = 0;
                Label_SelNxt.Text = "";//空欄
                Label_NextMusic.Text = "";//空欄
            }

            Label_Sel.Text = "1";

            // Queues the new NextIndex. PlayIndex is 0 because the playing row was moved to the
            // top.
            PrepareNextTrack();
        }
        else
        {
            //ソートを再編
            ListBox_PlayList.ClearSelected();
            // Turning Sorted on sorts the existing items. Turning it off right after keeps that
            // order, and later Add calls append instead of being placed in sorted position.
            ListBox_PlayList.Sorted = true;     // ソート
            ListBox_PlayList.Sorted = false;    // ソートのオンオフでリストをクリアし再編成させる
            // Selects the first row. The context menu offers Sort only when the list has two or
            // more rows.
            ListBox_PlayList.SetSelected(0, true);

            Stop(false);
        }
        // Scrolls back to the top, where the current row now is.
        ListBox_PlayList.TopIndex = 0;

        Arrow();//カレントリスト項目の矢印マークを反映

        isChangeList = true;//変更があったので[リスト名を付けて保存する]を「名前を入れてください」にする
    }


    /// <summary>
    /// Same layout and index handling as SortA, with each group sorted in descending order.
    /// </summary>
    public void SortD()
    {
        if (isPlaying)
        {
            // 現在のリスト項目を取得
            List<string> allItems = ListBox_PlayList.Items.Cast<string>().ToList();

            // 選択されているインデックスを取得
            List<int> selectedIndices = ListBox_PlayList.SelectedIndices.Cast<int>().ToList();

            // カレント曲（再生中の曲）のインデックスを取得
            string Current_SelectedItem = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";

            // Next曲のインデックスを取得
            string Next_SelectedItem = ListBox_PlayList.Items[NextIndex]?.ToString() ?? "";

            // プレイヤリストを分けるリスト
            List<string> selectedItems = new();   //範囲選択中のリスト
            List<string> unselectedItems = new();//範囲選択されてないリスト

            // ソート（カレントとNextを除外してソートの準備）
            for (int i = 0; i < allItems.Count; i++)
            {
                if (i != PlayIndex)
                {
                    if (PlayIndex == NextIndex || i != NextIndex)
                    {
                        if (selectedIndices.Contains(i))//範囲選択された項目なら
                        {
                            selectedItems.Add(allItems[i]);
                        }
                        else
                        {
                            unselectedItems.Add(allItems[i]);
                        }
                    }
                }
            }

            // 範囲選択されてなかったリストを降順ソート
            unselectedItems.Sort();
            // Sort followed by Reverse gives the descending order of the same culture-aware
            // comparer.
            unselectedItems.Reverse();

            selectedItems.Sort();
            selectedItems.Reverse();

            // リスト項目全クリア
            ListBox_PlayList.Items.Clear();

            // カレント曲と次曲を先頭に追加させる
            ListBox_PlayList.Items.Add(Current_SelectedItem);

            int startindex = 1; // 範囲選択されていたリストを戻すときの開始位置を計算しとく為

            if (PlayIndex != NextIndex)
            {
                ListBox_PlayList.Items.Add(Next_SelectedItem);
                startindex = 2;
            }

            // ソートされたリストを追加
            foreach (string item in selectedItems)
            {
                ListBox_PlayList.Items.Add(item);
            }

            foreach (string item in unselectedItems)
            {
                ListBox_PlayList.Items.Add(item);
            }

            ListBox_PlayList.ClearSelected();
            ListBox_PlayList.SetSelected(0, true);

            // カレントに戻す
            if (PlayIndex != NextIndex)
            {
                ListBox_PlayList.SetSelected(1, true);
            }

            for (int i = 0; i < selectedItems.Count; i++)
            {
                ListBox_PlayList.SetSelected(startindex + i, true);
            }

            // 新しいカレントは先頭
            PlayIndex = 0;

            // 選択または再生されている項目がある場合のNext表示
            if (ListBox_PlayList.SelectedItems.Count > 1)
            {
                NextIndex = 1;
                Label_SelNxt.Text = "2";
                Label_NextMusic.Text = ListBox_PlayList.Items[1].ToString();
            }
            else
            {
                NextIndex = 0;
                Label_SelNxt.Text = "";//空欄
                Label_NextMusic.Text = "";//空欄
            }

            Label_Sel.Text = "1";

            PrepareNextTrack();
        }
        else
        {
            // ソートを再編
            // まず現在のリスト項目をList<string>に変換
            List<string> allItems = ListBox_PlayList.Items.Cast<string>().ToList();

            // 昇順ソートして逆順にする
            allItems.Sort();
            // When stopped, the list is rebuilt by hand here rather than with the Sorted property
            // as in SortA, because Sorted gives ascending order only.
            allItems.Reverse();

            // ListBoxをクリアして、逆順に並べ替えたListを追加
            ListBox_PlayList.Items.Clear();
            foreach (string item in allItems)
            {
                ListBox_PlayList.Items.Add(item);
            }

            //先頭の項目を反転色に
            ListBox_PlayList.SetSelected(0, true);

            Stop(false);
        }
        ListBox_PlayList.TopIndex = 0;

        Arrow();//カレントリスト項目の矢印マークを反映

        isChangeList = true;//変更があったので[リスト名を付けて保存する]を「名前を入れてください」にする
    }


    /// <summary>
    /// Same layout as SortA, except that only the unselected rows are shuffled. Selected rows keep
    /// their existing relative order, so a range selection moves up as a block behind the current
    /// track.
    /// </summary>
    public void SortR()
    {
        // A new Random is created on each call and used by both branches.
        Random rnd = new();
        if (isPlaying)
        {
            // 現在のリスト項目を取得
            List<string> allItems = ListBox_PlayList.Items.Cast<string>().ToList();

            // 選択されているインデックスを取得
            List<int> selectedIndices = ListBox_PlayList.SelectedIndices.Cast<int>().ToList();

            // カレント曲（再生中の曲）のインデックスを取得
            string Current_SelectedItem = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";

            // Next曲のインデックスを取得
            string Next_SelectedItem = ListBox_PlayList.Items[NextIndex]?.ToString() ?? "";

            // プレイヤリストを分けるリスト
            List<string> selectedItems = new();   //範囲選択中の登録順を維持したリスト
            // Selected rows are copied in list order and never shuffled.
            List<string> unselectedItems = new();//範囲選択されてないリスト（上に追加する為、後にソートする）

            // ソート（カレントを除外してソートの準備）
            for (int i = 0; i < allItems.Count; i++)
            {
                if (i != PlayIndex)
                {
                    if (PlayIndex == NextIndex || i != NextIndex)
                    {
                        if (selectedIndices.Contains(i))
                        {
                            selectedItems.Add(allItems[i]);
                        }
                        else
                        {
                            unselectedItems.Add(allItems[i]);
                        }
                    }
                }
            }

            // ここでシャッフル
            Shuffle(unselectedItems, rnd);

            // リストを空にして戻す
            ListBox_PlayList.Items.Clear();

            ListBox_PlayList.Items.Add(Current_SelectedItem);
            int startIndex = 1;

            if (PlayIndex != NextIndex)
            {
                ListBox_PlayList.Items.Add(Next_SelectedItem);
                startIndex = 2;
            }

            foreach (string item in selectedItems)
            {
                ListBox_PlayList.Items.Add(item);
            }

            foreach (string item in unselectedItems)
            {
                ListBox_PlayList.Items.Add(item);
            }

            // 選択状態復元
            ListBox_PlayList.ClearSelected();
            ListBox_PlayList.SetSelected(0, true);

            if (PlayIndex != NextIndex)
            {
                ListBox_PlayList.SetSelected(1, true);
            }

            for (int i = 0; i < selectedItems.Count; i++)
            {
                ListBox_PlayList.SetSelected(startIndex + i, true);
            }

            // 新カレント位置は先頭なので明示的に0
            PlayIndex = 0;

            // NextIndex表示更新
            if (ListBox_PlayList.SelectedItems.Count > 1)
            {
                NextIndex = 1;
                Label_SelNxt.Text = "2";
                Label_NextMusic.Text = ListBox_PlayList.Items[1].ToString();
            }
            else
            {
                NextIndex = 0;
                Label_SelNxt.Text = "";
                Label_NextMusic.Text = "";
            }

            Label_Sel.Text = "1";

            PrepareNextTrack();
        }
        else
        {
            // 再編時もシャッフル
            List<string> allItems = ListBox_PlayList.Items.Cast<string>().ToList();

            // When stopped, every row is shuffled, and then the first row is selected and playback
            // is reset.
            Shuffle(allItems, rnd);

            ListBox_PlayList.Items.Clear();
            foreach (string item in allItems)
            {
                ListBox_PlayList.Items.Add(item);
            }


            ListBox_PlayList.SetSelected(0, true);

            Stop(false);
        }

        ListBox_PlayList.TopIndex = 0;

        Arrow();

        isChangeList = true;
    }

    // リストシャッフル
    private void Shuffle(List<string> list, Random r)
    {
        // Fisher–Yates shuffle: going from the last slot down, each slot is swapped with a random
        // slot at or below it. Example with 3 items: i=2 picks j in 0..2, then i=1 picks j in
        // 0..1. Lists of 0 or 1 items are left unchanged.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = r.Next(i + 1);

            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    //プレイリストから曲を削除する
    public void Clear()
    {
        _ = NextIndex;

        // finally resets preventClear on every exit, including the cancel and the "playing" early
        // returns.
        try
        {
            preventClear = true; // 再標ボタンで楽曲がPlayIndexの別の曲に変わらないように止めてあった

            // Descending order lets RemoveAt run straight through without shifting the rows still
            // to be removed.
            int[] targetIndexes = ListBox_PlayList.SelectedIndices
                                            .Cast<int>()
                                            .OrderByDescending(x => x)
                                            .ToArray();

            // The indices are read before the dialog, so the rows removed are the ones selected
            // when Clear was called.
            if (MessageBox.Show("選択曲をクリアしますか？", "", MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return;
            }

            int playingBefore = 0;

            if (isPlaying)
            {
                // A lone selection of the playing row is refused. With several rows selected, the
                // playing row is skipped and the others are removed.
                if (targetIndexes.Length == 1 && targetIndexes[0] == PlayIndex)
                {
                    System.Windows.Forms.MessageBox.Show("再生中です"); return; // 再生中には削除出来ないメッセージ
                }

                foreach (int idx in targetIndexes)
                {
                    if (idx != PlayIndex)
                    {
                        if (idx < PlayIndex)
                        {
                            playingBefore++; // カレント曲より上の項目が削除された数
                        }

                        ListBox_PlayList.Items.RemoveAt(idx);
                    }
                }

                if (ListBox_PlayList.Items.Count == 0)
                {
                    Label_PlayMusic.Text = "";
                    Label_NextMusic.Text = "";
                    // This return skips the list flag and count updates below. The finally block
                    // still runs.
                    return;
                }

                // カレント曲(PlayIndex)を前の詰めた状態で修正
                PlayIndex = PlayIndex - playingBefore;

                // リスト外にカレント(PlayIndex)を位置してないかチェック後、反映
                if (PlayIndex >= 0 && PlayIndex < ListBox_PlayList.Items.Count)
                {
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SetSelected(PlayIndex, true);
                }

                //下の行も実行して！じゃないと新規IndexMusic追加で開始位置で停止してしまう
                NextIndex = PlayIndex;
                // The range-selection anchor and cursor move to the playing row so a following
                // Shift-selection starts there.
                selectionAnchor = PlayIndex;
                selectionCurrent = PlayIndex;

                Label_NextMusic.Text = "";

                // Re-queues from the corrected PlayIndex, now also the NextIndex.
                PrepareNextTrack();
            }
            else// StopならカレントはnextIndex
            {
                // 全削除か判定（全選択しているかで判定）
                if (targetIndexes.Length != ListBox_PlayList.Items.Count)
                {
                    // 通常削除（選択対象のみ削除）

                    // 削除直前のラストカレント位置記憶
                    int currentIndexAfterDelete = NextIndex;

                    // 選択されている行を後ろから削除
                    // （後ろから削除しよう。じゃないと、前から消してくと、あとが1つずつズレてくから）
                    foreach (int idx in targetIndexes)
                    {
                        // Descending indices, so each removal leaves the lower targets in place.
                        ListBox_PlayList.Items.RemoveAt(idx);
                    }

                    if (ListBox_PlayList.Items.Count == 0)
                    {
                        Label_PlayMusic.Text = "";
                        Label_NextMusic.Text = "";
                        //なんか色々初期化しとく
                        PlayIndex = 0;
                        NextIndex = 0;
                        selectionAnchor = -1;
                        selectionCurrent = -1;
                    }
                    else
                    // NextIndexのアイテムが削除された場合の対応
                    {
                        // As in Cut, the old NextIndex is reused as a position and clamped to the
                        // last row when it now falls past the end.
                        int next = currentIndexAfterDelete;

                        // リスト外にカレント(currentIndexAfterDelete)を位置をチェック
                        if (next >= ListBox_PlayList.Items.Count)
                        {
                            next = ListBox_PlayList.Items.Count - 1;
                        }

                        ListBox_PlayList.ClearSelected();
                        ListBox_PlayList.SetSelected(next, true);
                        NextIndex = next;

                        // 新カレント位置に合わせて範囲選択アンカーと現在位置を更新
                        selectionAnchor = next;
                        selectionCurrent = next;
                        // Stop runs only for a partial clear that leaves rows, resetting the
                        // player to the new NextIndex.
                        Stop(false);//止める
                        Label_NextMusic.Text = "";//空欄
                    }
                }
                else
                // 全部削除（全曲が選択されているならクリア）
                {
                    // Every row was selected, so the list is emptied at once and the list name and
                    // waveform are cleared as well.
                    ListBox_PlayList.Items.Clear();
                    Label_PlayMusic.Text = "";
                    Label_NextMusic.Text = "";
                    Label_PlayListName.Text = "";          // プレイリスト名表示をクリア
                    waveformPanel?.Invalidate();
                    if (waveformPanel != null) waveformPanel.WaveformData = null;
                    // 範囲選択アンカー・現在位置もリセット
                    PlayIndex = 0;
                    NextIndex = 0;
                    selectionAnchor = -1;
                    selectionCurrent = -1;
                }
            }

            if (ListBox_PlayList.Items.Count == 0)
            {
                // An emptied list is not treated as an unsaved edit, so its name is cleared too.
                isChangeList = false;//リスト変更じゃないよ
                Label_PlayListName.Text = "";
            }
            else
            {
                isChangeList = true;//変更があったので[リスト名を付けて保存する]を「名前を入れてください」にする
                ListBox_PlayList.Focus();
            }



            // Both count displays are refreshed.
            ListCount();
            Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();
        }
        finally
        {
            preventClear = false;
        }
    }

    //プレイリストを全てクリアする
    public void ClearA()
    {
        // Nothing is changed unless the dialog returns OK.
        if (MessageBox.Show("リストをすべてクリアしますか？", "", MessageBoxButtons.OKCancel) != DialogResult.OK)
        {
            return;
        }

        if (isPlaying)
        {
            // カレント曲以外を削除
            for (int i = ListBox_PlayList.Items.Count - 1; i >= 0; i--)
            {
                // Only the playing row survives, and it moves to index 0. Example: 5 rows with
                // PlayIndex 3 leave one row, so PlayIndex becomes 0.
                if (i != PlayIndex)
                {
                    ListBox_PlayList.Items.RemoveAt(i);
                }
            }
            ListBox_PlayList.ClearSelected();
            ListBox_PlayList.SetSelected(0, true);

            // インデックスリセット
            PlayIndex = 0;
            NextIndex = 0;
            selectionAnchor = 0;
            selectionCurrent = 0;

            Label_NextMusic.Text = "";
            isChangeList = true; //リスト変更あり
            ListBox_PlayList.Focus();
        }
        else
        {
            // リストを完全クリア
            ListBox_PlayList.Items.Clear();
            Label_PlayMusic.Text = "";
            Label_NextMusic.Text = "";
            Label_PlayListName.Text = "";
            // With nothing loaded, the time labels go back to zero.
            Label_PlayTime.Text = "0:00:000";
            Label_LengthTime.Text = "0:00:000";
            Label_TotalTime.Text = "0:00:000";
            isChangeList = false;
            // 範囲選択アンカー・現在位置もリセット
            selectionAnchor = -1;
            selectionCurrent = -1;
            oldCurrent = -1;        //範囲選択用オールドカレント
        }

        // カウント更新
        if (ListBox_PlayList.Items.Count == 0)
        {
            // An empty list shows selection 0 directly, without going through ListCount.
            Label_Sel.Text = "0";
        }
        else
        {
            ListCount();
        }

        Arrow();

        Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();

        // The waveform is cleared in both branches, even while the kept track goes on playing.
        if (waveformPanel != null)
        {
            waveformPanel.WaveformData = null;
            waveformPanel.Invalidate();
        }
    }

    /// <summary>
    /// Loads the file named in the NextIndex row from the "music" folder under appBasePath and
    /// prepares it for playback without starting it. If the name is blank or the file does not
    /// exist, only a console line is written and the current reader and output stay as they were.
    /// On success the old reader and output are disposed, and the new chain feeds the volume meter
    /// through SampleAggregator.
    /// </summary>
    public void LoadTrackAtNextIndex()
    {
        // Items[NextIndex] throws if NextIndex is outside the list, so callers set it to a valid
        // row first.
        string selectedFile = ListBox_PlayList.Items[NextIndex]?.ToString() ?? "";

        string filePath = Path.Combine(appBasePath, "music", selectedFile);

        if (string.IsNullOrWhiteSpace(selectedFile) == true || File.Exists(filePath) == false)
        {
            Console.WriteLine("再生ファイルが見つかりません: " + filePath);
            return;
        }

        // 古いAudioFileReaderを破棄
        audioFileReader?.Dispose();

        // The old output device is released before a new one is made, so two outputs never hold
        // the device at once.
        waveOut?.Dispose();

        // 新規ストリーム生成
        audioFileReader = new AudioFileReader(filePath);

        // Whole milliseconds are used for the track bar and the IntToTime labels.
        int TotalTime = (int)audioFileReader.TotalTime.TotalMilliseconds;

        // 再生位置リセット（必要に応じて）
        audioFileReader.CurrentTime = TimeSpan.Zero;

        SampleAggregator sampleProvider = new(audioFileReader);
        // Each level reported by the aggregator goes to the volume meter while the track plays.
        sampleProvider.MaximumCalculated += (_, level) => UpdateVolumeMeter(level);

        // 新しい WaveOutEvent を再生成
        waveOut = new WaveOutEvent();
        // The latency setting takes effect only on a new WaveOutEvent, which is why it is set here
        // before Init.
        waveOut.DesiredLatency = Latency;           // ここで Latency を反映！

        // The output reads through the aggregator, not the reader directly, so the meter sees the
        // samples actually played.
        waveOut.Init(sampleProvider);

        // The track bar spans the track length in milliseconds and starts at 0.
        TrackBar_Time.Maximum = TotalTime + 1;
        TrackBar_Time.Value = 0;
        Label_PlayMusic.Text = selectedFile;
        Label_PlayTime.Text = IntToTime(0);
        Label_LengthTime.Text = IntToTime(TotalTime);
        Label_TotalTime.Text = IntToTime(TotalTime);

        // 再生ストリーム切替後に音声パイプラインを再初期化しないとWaveformが
        // 古い状態のまま表示され、AGC適用時に違和感が出るのを防ぐ
        ApplyVolumeChange();
        // The meter starts at zero until the new track produces levels.
        UpdateVolumeMeter(0f);

        Hakei_Hyoji();

        Arrow();//カレントリスト項目の矢印マークを反映

        ListCount();    //曲目をListからTitleBarを表示
    }

    /// <summary>
    /// Sets which menu items are enabled from the row count: Insert always follows insertEnabled;
    /// Rename, Copy, Cut, Clear and Clear All need at least one row; Sort needs at least two.
    /// </summary>
    private void ListContextMenuStrip_Opened(object sender, EventArgs e)
    {
        // リストが空なら編集系のメニューをすべて無効化
        if (ListBox_PlayList.Items.Count == 0)
        {
            InsertIToolStripMenuItem1.Enabled = insertEnabled;
            CopyCToolStripMenuItem1.Enabled = false;
            CutXToolStripMenuItem1.Enabled = false;
            SortSToolStripMenuItem1.Enabled = false;
            ClearDToolStripMenuItem1.Enabled = false;
            ClearAllAToolStripMenuItem1.Enabled = false;
            RenameRToolStripMenuItem.Enabled = false;
        }
        else
        {
            RenameRToolStripMenuItem.Enabled = true;
            if (ListBox_PlayList.Items.Count == 1)
            {
                InsertIToolStripMenuItem1.Enabled = insertEnabled;
                CopyCToolStripMenuItem1.Enabled = true;
                CutXToolStripMenuItem1.Enabled = true;
                SortSToolStripMenuItem1.Enabled = false;
                ClearDToolStripMenuItem1.Enabled = true;
                ClearAllAToolStripMenuItem1.Enabled = true;
            }
            else
            {
                InsertIToolStripMenuItem1.Enabled = insertEnabled;
                CopyCToolStripMenuItem1.Enabled = true;
                CutXToolStripMenuItem1.Enabled = true;
                SortSToolStripMenuItem1.Enabled = true;
                ClearDToolStripMenuItem1.Enabled = true;
                ClearAllAToolStripMenuItem1.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Each theme item stores its index (0 Normal, 1 Dark, 2 Brown, 3 MidnightBlue, 4 DarkGreen),
    /// the same values StopToNext uses for the button colours, and then calls ChangeMode.
    /// </summary>
    private void NormalNToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        colorThemeMode = 0;
        ChangeMode();
    }

    private void DarkDToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        colorThemeMode = 1;
        ChangeMode();
    }

    private void BrownBToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        colorThemeMode = 2;
        ChangeMode();
    }

    private void MidnightBlueMToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        colorThemeMode = 3;
        ChangeMode();
    }

    private void DarkGreenGToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        colorThemeMode = 4;
        ChangeMode();
    }

    //キーボードショートカットを設定
    private void KeysSettingKToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        // ここに現在のショートカット設定を渡す
        using var dlg = new ShortcutSettingDialog(this, currentShortcutMap);
        // The shortcut map is replaced and saved only on OK. The using statement disposes the
        // dialog either way.
        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
            // OKなら設定を更新
            currentShortcutMap = dlg.GetUpdatedShortcuts();
            SaveShortcutSettings();
        }
    }

    /// <summary>
    /// Runs when the form gains focus: it marks the form active, colours the Open button and
    /// repaints the list.
    /// </summary>
    private void Form1_Activated(object? sender, EventArgs e)
    {
        Form1Active = true;
        Button_Open.BackColor = Color.OrangeRed;
        ListBox_PlayList.Refresh();
    }
}
