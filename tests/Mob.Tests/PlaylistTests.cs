namespace Mob.Tests;

public class PlaylistTests : AppTest
{
    // J17: Open replaces the list, shows the playlist name and loads row 0; the counter and the
    // song cued after row 0 are the new list's.
    [Fact]
    public void OpenReplacesTheListAndLoadsTheFirstSong()
    {
        Song("a.wav");
        Song("b.wav", 2.0);
        Song("c.wav");
        Song("d.wav", 3.0);
        Start();
        Open("first.txt", "c.wav", "d.wav");
        Play();
        Click(fm, "Button_Stop");
        ClickRow(1);
        Open("second.txt", "b.wav", "a.wav");

        Assert.Equal(new[] { "b.wav", "a.wav" }, Items());
        Assert.Equal("second", Ui.Run(() => Get<Label>(fm, "Label_PlayListName").Text));
        Assert.Equal("b.wav", Ui.Run(() => fm.Label_PlayMusic.Text));
        Assert.Equal("0:02:000", Ui.Run(() => fm.Label_LengthTime.Text));
        Assert.Equal("1", Ui.Run(() => Get<Label>(fm, "Label_Sel").Text));

        Click(fm, "Button_Ffw");
        Assert.Equal(("a.wav", "0:01:000"), Ui.Run(() => (fm.Label_PlayMusic.Text, fm.Label_LengthTime.Text)));
        Assert.Empty(Ui.Messages);
        Assert.Empty(Ui.Errors);
    }

    // J18: Add appends the rows; while playing, the first added row becomes Next.
    [Fact]
    public void AddAppendsAndCuesTheFirstAddedSongWhilePlaying()
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav", "d.wav" }) Song(name, 5.0);
        Start();
        Open("list.txt", "a.wav", "b.wav");
        Play();

        Ui.Files.Enqueue(PlaylistFile("more.txt", "c.wav", "d.wav"));
        Menu(fm, "EXAddAToolStripMenuItem");

        Assert.Equal(new[] { "a.wav", "b.wav", "c.wav", "d.wav" }, Items());
        Assert.Equal("a.wav", Ui.Run(() => fm.Label_PlayMusic.Text));
        Assert.Equal("c.wav", Ui.Run(() => fm.Label_NextMusic.Text));
        Assert.Equal("list", Ui.Run(() => Get<Label>(fm, "Label_PlayListName").Text));
        Assert.Empty(Ui.Errors);
    }

    // J19: Save writes UTF-8 with BOM and forces .txt; an empty list only shows a message.
    [Fact]
    public void SaveWritesUtf8WithBomAndForcesTxt()
    {
        Song("a.wav");
        Song("b.wav");
        Start();
        Menu(fm, "SaveSToolStripMenuItem");
        Assert.Equal(new[] { "リストに曲がありません" }, Ui.Messages);

        Open("list.txt", "a.wav", "b.wav");
        string target = Path.Combine(Playlists, "mix.m3u");
        Ui.Files.Enqueue(target);
        Menu(fm, "SaveSToolStripMenuItem");

        byte[] bytes = File.ReadAllBytes(target + ".txt");
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3).ToArray());
        Assert.Equal(new[] { "a.wav", "b.wav" }, File.ReadAllLines(target + ".txt"));
        Assert.Equal("保存しました", Ui.Messages.Last());
        Assert.Equal("mix.m3u", Ui.Run(() => Get<Label>(fm, "Label_PlayListName").Text));
        Assert.Empty(Ui.Errors);
    }

    // J20: closing is refused while playing; a changed list is offered for saving, then the
    // quit is confirmed and the settings are written.
    [Fact]
    public void CloseAsksToSaveAChangedListAndSavesTheSettings()
    {
        Song("a.wav", 5.0);
        Song("b.wav", 5.0);
        Start();
        Open("list.txt", "a.wav", "b.wav");
        Play();
        Ui.Run(() => fm.Close());
        Assert.Equal(new[] { "再生中は閉じられません" }, Ui.Messages);
        Assert.True(Ui.Run(() => fm.Visible));

        Click(fm, "Button_Stop");
        Ui.WaitUntil(() => !Get<bool>(fm, "isPlaying"));
        Menu(fm, "DescendingDToolStripMenuItem");
        Ui.Run(() => fm.TextBox_Fo.Text = "7.25");
        string saved = Path.Combine(Playlists, "saved.txt");
        Ui.Answers.Enqueue(DialogResult.Yes);
        Ui.Files.Enqueue(saved);
        Ui.Answers.Enqueue(DialogResult.Yes);
        Ui.Run(() => fm.Close());

        Assert.Equal(new[] { "再生中は閉じられません", "プレイリストが変更されています\n保存しますか？", "終了しますか？" }, Ui.Messages);
        Assert.Equal(new[] { "b.wav", "a.wav" }, File.ReadAllLines(saved));
        Assert.True(Ui.Run(() => fm.IsDisposed));
        string settings = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        Assert.Contains(Directory.GetFiles(settings, "user.config", SearchOption.AllDirectories),
            f => File.ReadAllText(f).Contains("<value>7.25</value>"));
        Assert.Empty(Ui.Errors);
    }

    // J21: Cut and Insert from the List menu, Ctrl+C and Ctrl+V (FormInsertDialog: ↑ = above,
    // ↓ = below); cutting only the playing row is refused.
    [Fact]
    public void CopyCutAndPasteRows()
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav" }) Song(name, 5.0);
        Start();
        Open("list.txt", "a.wav", "b.wav", "c.wav");

        ClickRow(0);
        Menu(fm, "CutXToolStripMenuItem");
        Assert.Equal(new[] { "b.wav", "c.wav" }, Items());
        ClickRow(1);
        Menu(fm, "DToolStripMenuItem");
        Assert.Equal(new[] { "b.wav", "c.wav", "a.wav" }, Items());

        ClickRow(0);
        Key(Keys.Control | Keys.C);
        ClickRow(2);
        Ui.OnDialog = f => f.DialogResult = DialogResult.Yes;
        Key(Keys.Control | Keys.V);
        Assert.Equal(new[] { "b.wav", "c.wav", "b.wav", "a.wav" }, Items());
        ClickRow(3);
        Ui.OnDialog = f => f.DialogResult = DialogResult.No;
        Key(Keys.Control | Keys.V);
        Assert.Equal(new[] { "b.wav", "c.wav", "b.wav", "a.wav", "b.wav" }, Items());

        ClickRow(1);
        Play();
        ClickRow(1);
        Menu(fm, "CutXToolStripMenuItem");
        Assert.Equal(new[] { "再生中です" }, Ui.Messages);
        Assert.Equal(5, Items().Length);
        Assert.Empty(Ui.Errors);
    }

    // J22: ascending and descending while stopped; while playing, the playing and Next rows stay
    // on top and only the rest is sorted or shuffled.
    [Fact]
    public void SortKeepsThePlayingAndNextRowsOnTop()
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav", "d.wav", "e.wav" }) Song(name, 5.0);
        Start();
        Open("list.txt", "c.wav", "e.wav", "a.wav", "d.wav", "b.wav");
        Menu(fm, "DescendingDToolStripMenuItem");
        Assert.Equal(new[] { "e.wav", "d.wav", "c.wav", "b.wav", "a.wav" }, Items());
        Menu(fm, "AscendingAToolStripMenuItem");
        Assert.Equal(new[] { "a.wav", "b.wav", "c.wav", "d.wav", "e.wav" }, Items());
        Menu(fm, "DescendingDToolStripMenuItem");
        Assert.Equal(new[] { "e.wav", "d.wav", "c.wav", "b.wav", "a.wav" }, Items());

        ClickRow(2);
        Play();
        ClickRow(3);
        Menu(fm, "AscendingAToolStripMenuItem");
        Assert.Equal(new[] { "c.wav", "b.wav", "a.wav", "d.wav", "e.wav" }, Items());
        Assert.Equal("b.wav", Ui.Run(() => fm.Label_NextMusic.Text));

        Menu(fm, "RandomRToolStripMenuItem");
        string[] items = Items();
        Assert.Equal(new[] { "c.wav", "b.wav" }, items.Take(2));
        Assert.Equal(new[] { "a.wav", "d.wav", "e.wav" }, items.Skip(2).OrderBy(s => s));
        Assert.Equal("c.wav", Ui.Run(() => fm.Label_PlayMusic.Text));
        Assert.Empty(Ui.Errors);
    }

    // J23: Clear asks, refuses the playing row alone and removes the others; Clear All keeps the
    // playing row.
    [Fact]
    public void ClearAndClearAllKeepThePlayingRow()
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav" }) Song(name, 5.0);
        Start();
        Open("list.txt", "a.wav", "b.wav", "c.wav");
        Play();

        ClickRow(0);
        Menu(fm, "ClearDToolStripMenuItem");
        Assert.Equal(new[] { "選択曲をクリアしますか？", "再生中です" }, Ui.Messages);
        Assert.Equal(3, Items().Length);

        ClickRow(2);
        Menu(fm, "ClearDToolStripMenuItem");
        Assert.Equal(new[] { "a.wav", "b.wav" }, Items());

        Menu(fm, "ClearAllAToolStripMenuItem");
        Assert.Equal("リストをすべてクリアしますか？", Ui.Messages.Last());
        Assert.Equal(new[] { "a.wav" }, Items());
        Assert.Equal("a.wav", Ui.Run(() => fm.Label_PlayMusic.Text));
        Assert.Empty(Ui.Errors);
    }

    // J24: a row dragged inside the list moves to the drop row, and the stopped player shows its
    // length; the right button cancels a drag, and a right press starts none. The playing row
    // dragged below itself stays the playing row, though an equal name is listed above it.
    [Fact]
    public void DragMovesARowInsideTheList()
    {
        foreach (var name in new[] { "a.wav", "b.wav" }) Song(name, 5.0);
        Song("c.wav", 2.0);
        Start();
        Open("list.txt", "a.wav", "b.wav", "c.wav", "a.wav", "b.wav");

        ClickRow(0);
        Ui.Run(() =>
        {
            var list = fm.ListBox_PlayList;
            // A press on row 2, then what ListBox_PlayList_MouseMove does before DoDragDrop(string[], Move).
            Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, RowPoint(2).X, RowPoint(2).Y, 0));
            Call(fm, "FixSelectionBeforeDrag");
            var data = new DataObject(new[] { "c.wav" });
            Cursor.Position = list.PointToScreen(RowPoint(0));
            var cancel = new QueryContinueDragEventArgs(2, false, DragAction.Continue);
            Call(fm, "ListBox_PlayList_QueryContinueDrag", list, cancel);
            Assert.Equal(DragAction.Cancel, cancel.Action);
            Call(fm, "ListBox_PlayList_QueryContinueDrag", list, new QueryContinueDragEventArgs(1, false, DragAction.Continue));
            Drop(data);
        });

        Assert.Equal(new[] { "c.wav", "a.wav", "b.wav", "a.wav", "b.wav" }, Items());
        Assert.Equal(0, Ui.Run(() => fm.ListBox_PlayList.SelectedIndex));
        Assert.Equal("0:02:000", Ui.Run(() => fm.Label_TotalTime.Text));

        Ui.Run(() =>
        {
            var list = fm.ListBox_PlayList;
            // As a Ctrl+click adds b.wav; the pointer then ends below the rows, where no drag
            // could start.
            list.SetSelected(2, true);
            Cursor.Position = list.PointToScreen(RowPoint(6));
            Call(fm, "ListBox_PlayList_MouseDown", list, new MouseEventArgs(MouseButtons.Right, 1, RowPoint(1).X, RowPoint(1).Y, 0));
            Call(fm, "ListBox_PlayList_MouseMove", list, new MouseEventArgs(MouseButtons.Right, 0, RowPoint(3).X, RowPoint(3).Y, 0));
        });
        Assert.Equal(new[] { 0, 2 }, Ui.Run(() => fm.ListBox_PlayList.SelectedIndices.Cast<int>().ToArray()));

        ClickRow(3);
        Play();
        Ui.Run(() =>
        {
            var list = fm.ListBox_PlayList;
            Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, RowPoint(3).X, RowPoint(3).Y, 0));
            Call(fm, "FixSelectionBeforeDrag");
            Cursor.Position = list.PointToScreen(RowPoint(4));
            Call(fm, "ListBox_PlayList_QueryContinueDrag", list, new QueryContinueDragEventArgs(1, false, DragAction.Continue));
            Drop(new DataObject(new[] { "a.wav" }));
        });
        Assert.Equal(new[] { "c.wav", "a.wav", "b.wav", "b.wav", "a.wav" }, Items());
        Assert.Equal((4, 4), Ui.Run(() => (Get<int>(fm, "PlayIndex"), fm.ListBox_PlayList.SelectedIndex)));
        Assert.Empty(Ui.Messages);
        Assert.Empty(Ui.Errors);
    }

    // J25: Rename copies the file to the new name and renames the row; a name already in the
    // playlist is refused. The dialog is disposed after use: left to the finalizer, it leaves its
    // owner on the finalizer thread, which can end the program.
    [Fact]
    public void RenameCopiesTheFileAndRenamesTheRow()
    {
        Song("a.wav");
        Song("b.wav");
        Start();
        Open("list.txt", "a.wav", "b.wav");

        ClickRow(0);
        Rename("x");
        Assert.Equal(new[] { "x.wav", "b.wav" }, Items());
        Assert.True(File.Exists(Path.Combine(Music, "x.wav")));
        Assert.True(File.Exists(Path.Combine(Music, "a.wav")));
        Assert.Equal("x.wav", Ui.Run(() => fm.Label_PlayMusic.Text));

        // b.wav is still listed but gone from music/, so only the playlist check stops it.
        File.Delete(Path.Combine(Music, "b.wav"));
        Assert.True(Rename("b").IsDisposed);
        Assert.Equal(new[] { "プレイリスト内に b.wav が既に存在します。" }, Ui.Messages);
        Assert.Equal(new[] { "x.wav", "b.wav" }, Items());
        Assert.False(File.Exists(Path.Combine(Music, "b.wav")));
        Assert.Empty(Ui.Errors);
    }

    // J26: names dragged from Form2 are inserted at the drop row and leave Form2's list, with no
    // row left selected there; a drop without the Mob.Ddn marker is refused, and a drop of
    // refused songs only adds nothing and gives them back to Form2 by name.
    [Fact]
    public void DropFromSelectWindowInsertsAtTheDropRow()
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav", "d.wav" }) Song(name);
        Song("tiny.wav", 0.2);
        Start();
        Open("list.txt", "a.wav");
        Click(fm, "Button_Open");
        var selectForm = Ui.Run(() => Get<Form2>(fm, "selectForm"));
        Ui.WaitUntil(() => selectForm.ListBox1.Items.Contains("c.wav"));

        string text = "b.wav" + Environment.NewLine + "c.wav";
        string[] paths = { Path.Combine(Music, "b.wav"), Path.Combine(Music, "c.wav") };
        Ui.Run(() =>
        {
            Cursor.Position = fm.ListBox_PlayList.PointToScreen(RowPoint(0));
            // Form2's ListBox1_MouseDown marks the drag source.
            fm.dropSource = 2;
            var foreign = new DataObject();
            foreign.SetData(DataFormats.FileDrop, paths);
            foreign.SetData(DataFormats.Text, text);
            Drop(foreign);

            // Mono's drag-select has grown Form2's selection over every row.
            for (int i = 0; i < selectForm.ListBox1.Items.Count; i++) selectForm.ListBox1.SetSelected(i, true);
            fm.dropSource = 2;
            var data = new DataObject();
            data.SetData(DataFormats.FileDrop, paths);
            data.SetData(DataFormats.Text, text);
            data.SetData("Mob.Ddn", 2);
            data.SetData("Mob.SourcePaths", paths);
            Drop(data);
        });

        Assert.Equal(new[] { "外部からのドロップは許可されていません" }, Ui.Messages);
        Assert.Equal(new[] { "b.wav", "c.wav", "a.wav" }, Items());
        Assert.DoesNotContain("b.wav", Ui.Run(() => selectForm.ListBox1.Items.Cast<string>().ToArray()));
        Assert.DoesNotContain("c.wav", Ui.Run(() => selectForm.ListBox1.Items.Cast<string>().ToArray()));
        Assert.Equal("b.wav", Ui.Run(() => fm.Label_PlayMusic.Text));
        Assert.Empty(Ui.Run(() => selectForm.ListBox1.SelectedItems.Cast<string>().ToArray()));

        Ui.Run(() =>
        {
            fm.dropSource = 2;
            var refused = new DataObject();
            refused.SetData(DataFormats.Text, "tiny.wav");
            refused.SetData("Mob.Ddn", 2);
            Drop(refused);
        });
        Assert.Equal(new[] { "外部からのドロップは許可されていません", "tiny.wav は壊れている可能性があります" }, Ui.Messages);
        Assert.Equal(new[] { "b.wav", "c.wav", "a.wav" }, Items());
        Assert.Equal("tiny.wav", Ui.Run(() => selectForm.ListBox1.Items[0]));
        Assert.Empty(Ui.Errors);
    }

    // J27: the selected ListBox3 items of the Edit window are appended and leave ListBox3;
    // with nothing selected the drop does nothing. The drop takes the rows ListBox3's handlers
    // selected, not the rows Mono's list drag-select has moved the selection to.
    [Fact]
    public void DropFromEditWindowAppendsTheSelectedItems()
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav" }) Song(name);
        Start();
        Open("list.txt", "a.wav");
        Menu(fm, "EditEToolStripMenuItem");
        var editForm = Ui.Run(() => Get<Form3>(fm, "editForm"));
        Ui.WaitUntil(() => editForm.Visible);

        Ui.Run(() =>
        {
            editForm.ListBox3.Items.AddRange(new object[] { "b.wav", "c.wav", "d.wav" });
            var data = new DataObject();
            data.SetData(DataFormats.Text, "b.wav" + Environment.NewLine + "c.wav");
            data.SetData("Mob.Ddn", 3);
            Cursor.Position = fm.ListBox_PlayList.PointToScreen(RowPoint(3));
            // Form3's ListBox3_MouseDown marks the drag source.
            fm.dropSource = 3;
            Drop(data);
            Assert.Equal(new[] { "a.wav" }, Items());

            // A press on c.wav, then Shift+Down, selects c.wav and d.wav; Mono's drag-select
            // then moves the selection to the pressed row and the one level with the pointer.
            var row = editForm.ListBox3.GetItemRectangle(1);
            Call(editForm, "ListBox3_MouseDown", editForm.ListBox3, new MouseEventArgs(MouseButtons.Left, 1, row.X + 5, row.Y + 5, 0));
            Call(editForm, "ListBox3_KeyDown", editForm.ListBox3, new KeyEventArgs(Keys.Shift | Keys.Down));
            editForm.ListBox3.ClearSelected();
            editForm.ListBox3.SetSelected(0, true);
            editForm.ListBox3.SetSelected(1, true);
            fm.dropSource = 3;
            Drop(data);
        });

        Assert.Equal(new[] { "a.wav", "c.wav", "d.wav" }, Items());
        Assert.Equal(new[] { "b.wav" }, Ui.Run(() => editForm.ListBox3.Items.Cast<string>().ToArray()));
        Assert.Empty(Ui.Messages);
        Assert.Empty(Ui.Errors);
    }

    // Rule (J17, J18): reading a playlist skips blank lines and counts the missing songs.
    [Theory]
    [InlineData("EXOpenOToolStripMenuItem")]
    [InlineData("EXAddAToolStripMenuItem")]
    public void ReadingAPlaylistSkipsMissingSongsAndBlankLines(string item)
    {
        Song("a.wav");
        Song("b.wav");
        Start();
        Ui.Files.Enqueue(PlaylistFile("list.txt", "a.wav", "", "gone.wav", "b.wav", "lost.wav", ""));
        Menu(fm, item);

        Assert.Equal(new[] { "a.wav", "b.wav" }, Items());
        Assert.Equal(new[] { "再生できない曲が2曲あります" }, Ui.Messages);
        Assert.Empty(Ui.Errors);
    }

    // Rule (J21): Ctrl+V before anything was copied opens no dialog and changes nothing.
    [Fact]
    public void PasteWithNothingCopiedDoesNothing()
    {
        Song("a.wav");
        Song("b.wav");
        Start();
        Open("list.txt", "a.wav", "b.wav");
        bool asked = false;
        Ui.OnDialog = f => asked = true;
        Key(Keys.Control | Keys.V);
        Ui.Pump(200);

        Assert.False(asked);
        Assert.Equal(new[] { "a.wav", "b.wav" }, Items());
        Assert.Empty(Ui.Errors);
    }

    // Rule (J22): the Sort menu needs at least two rows.
    [Theory]
    [InlineData(0, false)]
    [InlineData(1, false)]
    [InlineData(2, true)]
    public void SortMenuNeedsTwoRows(int rows, bool enabled)
    {
        Song("a.wav");
        Song("b.wav");
        Start();
        if (rows > 0) Open("list.txt", new[] { "a.wav", "b.wav" }.Take(rows).ToArray());
        bool actual = Ui.Run(() =>
        {
            var menu = Get<ToolStripMenuItem>(fm, "ListLToolStripMenuItem");
            menu.ShowDropDown();
            bool on = Get<ToolStripMenuItem>(fm, "SortSToolStripMenuItem").Enabled;
            menu.HideDropDown();
            return on;
        });
        Assert.Equal(enabled, actual);
        Assert.Empty(Ui.Errors);
    }

    // Counts and arrows: ⇧/⇩ point at the playing and Next rows only while they are scrolled
    // out of view, and the count labels follow the list.
    [Fact]
    public void ArrowsPointAtRowsOutOfViewAndCountsFollow()
    {
        var names = Enumerable.Range(0, 40).Select(i => $"s{i:00}.wav").ToArray();
        foreach (var name in names) Song(name, 5.0);
        Start();
        Open("long.txt", names);
        Play();
        ClickRow(1);
        Assert.Equal(("40", "2"), Ui.Run(() => (fm.Label_Cnt.Text, Get<Label>(fm, "Label_SelNxt").Text)));

        Ui.Run(() => fm.ListBox_PlayList.TopIndex = 39);
        Ui.Pump(200);
        Assert.Equal(("⇧", "⇧"), Ui.Run(() => (Get<Label>(fm, "Label_Cul").Text, Get<Label>(fm, "Label_Next").Text)));
        Ui.Run(() => fm.ListBox_PlayList.TopIndex = 0);
        Ui.Pump(200);
        Assert.False(Ui.Run(() => Get<Label>(fm, "Label_Cul").Visible || Get<Label>(fm, "Label_Next").Visible));

        Click(fm, "Button_Stop");
        Ui.Run(() => fm.ListBox_PlayList.TopIndex = 39);
        Ui.Pump(200);
        Assert.Equal("⇧", Ui.Run(() => Get<Label>(fm, "Label_Cul").Text));
        Assert.False(Ui.Run(() => Get<Label>(fm, "Label_Next").Visible));
        Assert.Empty(Ui.Errors);
    }

    private void Open(string name, params string[] songs)
    {
        Ui.Files.Enqueue(PlaylistFile(name, songs));
        Menu(fm, "EXOpenOToolStripMenuItem");
    }

    private string[] Items() => Ui.Run(() => fm.ListBox_PlayList.Items.Cast<string>().ToArray());

    private void Play()
    {
        Click(fm, "Button_Play");
        Ui.WaitUntil(() => Get<bool>(fm, "isPlaying"));
    }

    /// <summary>A point inside the given row of the playlist (below the rows when past the end).</summary>
    private Point RowPoint(int row)
    {
        var list = fm.ListBox_PlayList;
        return new Point(10, (row - list.TopIndex) * list.ItemHeight + list.ItemHeight / 2);
    }

    /// <summary>A left click on a row, through the list's MouseDown and MouseUp handlers.</summary>
    private void ClickRow(int row) => Ui.Run(() =>
    {
        var list = fm.ListBox_PlayList;
        Point p = RowPoint(row);
        var e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
        Call(fm, "ListBox_PlayList_MouseDown", list, e);
        Call(fm, "ListBox_PlayList_MouseUp", list, e);
    });

    /// <summary>A key press: ProcessCmdKey, then the key-up that releases its lock.</summary>
    private void Key(Keys keys) => Ui.Run(() =>
    {
        Call(fm, "ProcessCmdKey", new Message(), keys);
        Call(fm, "OnKeyUp", new KeyEventArgs(keys));
    });

    /// <summary>Drops the data on the playlist at the current cursor position.</summary>
    private void Drop(IDataObject data)
    {
        Point p = Cursor.Position;
        Call(fm, "ListBox_PlayList_DragDrop", fm.ListBox_PlayList,
            new DragEventArgs(data, 1, p.X, p.Y, DragDropEffects.Move, DragDropEffects.Move));
    }

    /// <summary>List ▸ Rename, typing the new base name into RenameDialog and pressing Rename.</summary>
    private RenameDialog Rename(string name)
    {
        RenameDialog shown = null;
        Ui.OnDialog = f =>
        {
            shown = (RenameDialog)f;
            Get<TextBox>(f, "TextBox_NewName").Text = name;
            shown.Button_Rename.PerformClick();
        };
        Menu(fm, "RenameRToolStripMenuItem1");
        return shown;
    }
}
