using System.Reflection;
using Mob;

namespace Mob.Tests;

/// <summary>Form3 "Edit" (J44–J57), Form4 "Add Music" (J48, J58) and ManualForm (J59).</summary>
public class EditWindowTests : AppTest
{
    private Form3 ed;

    /// <summary>Starts the player and opens File ▸ Playlist ▸ Edit.</summary>
    private void OpenEdit()
    {
        Start();
        Menu(fm, "EditEToolStripMenuItem");
        ed = Ui.Run(() => Get<Form3>(fm, "editForm"));
        Ui.WaitUntil(() => ed.Visible && ed.RadioButton_Clear.Checked);
    }

    private static string[] Items(ListBox lb) => Ui.Run(() => lb.Items.Cast<object>().Select(o => o.ToString()).ToArray());

    private static void Select(ListBox lb, params int[] rows) => Ui.Run(() =>
    {
        lb.ClearSelected();
        foreach (int row in rows) lb.SetSelected(row, true);
    });

    /// <summary>Selects the ListBox2 rows and clicks "&gt;&gt;".</summary>
    private void Stage(params int[] rows)
    {
        Select(ed.ListBox2, rows);
        Click(ed, "Button_Right");
    }

    /// <summary>Answers the next app dialogs in turn; records their titles.</summary>
    private static List<string> Dialogs(params Action<Form>[] steps)
    {
        var titles = new List<string>();
        int i = 0;
        Action<Form> next = null;
        next = form =>
        {
            titles.Add(form.Text);
            var step = steps[i++];
            if (i < steps.Length) Ui.OnDialog = next;
            step(form);
        };
        Ui.OnDialog = next;
        return titles;
    }

    private static Action<Form> PickSong(string name) => form =>
    {
        Get<ListBox>(form, "ListBox_Files").SelectedItem = name;
        Get<Button>(form, "Button_OK").PerformClick();
    };

    private static Action<Form> Press(string button) => form => Get<Button>(form, button).PerformClick();

    private Form4 OpenForm4()
    {
        Menu(ed, "AddMusicMToolStripMenuItem1");
        var f4 = Ui.Run(() => Get<Form4>(ed, "f4Instance"));
        Ui.WaitUntil(() => f4.Visible && Get<Label>(f4, "Label_Count").Text.Contains(" / "));
        return f4;
    }

    // J44: the playlists (subfolders as "[folder] file") are listed; a click or PageDown loads
    // the songs; a song missing from music/ is drawn red.
    [Fact]
    public void J44_BrowsesPlaylistsAndShowsMissingSongsRed()
    {
        Song("a.wav");
        Song("b.wav");
        PlaylistFile("a.txt", "a.wav", "gone.wav");
        Directory.CreateDirectory(Path.Combine(Playlists, "Sub"));
        PlaylistFile(Path.Combine("Sub", "b.txt"), "b.wav");
        OpenEdit();

        var lists = Items(ed.ListBox1);
        Assert.Equal(new[] { "[Sub] b.txt", "[playlist] a.txt" }, lists.OrderBy(s => s, StringComparer.Ordinal));

        Select(ed.ListBox1, Array.IndexOf(lists, "[Sub] b.txt"));
        Ui.Run(() => Call(ed.ListBox1, "OnClick", EventArgs.Empty));
        Assert.Equal(new[] { "b.wav" }, Items(ed.ListBox2));

        Select(ed.ListBox1, Array.IndexOf(lists, "[playlist] a.txt"));
        Ui.Run(() => Call(ed.ListBox1, "OnClick", EventArgs.Empty));
        Assert.Equal(new[] { "a.wav", "gone.wav" }, Items(ed.ListBox2));
        Assert.False(DrawsRed(0));
        Assert.True(DrawsRed(1));

        // PageDown (pressed in the list, or in the search box, whose release reaches the list
        // that has the focus then) loads the playlist it moves to.
        Select(ed.ListBox1, 0);
        Ui.Run(() =>
        {
            Call(ed, "ListBox1_KeyDown", ed.ListBox1, new KeyEventArgs(Keys.PageDown));
            Call(ed, "ListBox1_KeyUp", ed.ListBox1, new KeyEventArgs(Keys.PageDown));
        });
        Assert.Equal(lists[1] == "[Sub] b.txt" ? new[] { "b.wav" } : new[] { "a.wav", "gone.wav" }, Items(ed.ListBox2));
        Assert.Empty(Ui.Errors);
    }

    /// <summary>Draws ListBox2's row with the form's own DrawItem handler; true if any text pixel is red.</summary>
    private bool DrawsRed(int row) => Ui.Run(() =>
    {
        using var bmp = new Bitmap(300, 20);
        using var g = Graphics.FromImage(bmp);
        var e = new DrawItemEventArgs(g, ed.ListBox2.Font, new Rectangle(0, 0, 300, 20), row, DrawItemState.None, Color.Black, Color.White);
        Call(ed, "ListBox2_DrawItem", ed.ListBox2, e);
        for (int x = 0; x < bmp.Width; x++)
            for (int y = 0; y < bmp.Height; y++)
            {
                var p = bmp.GetPixel(x, y);
                if (p.R > 150 && p.G < 100 && p.B < 100) return true;
            }
        return false;
    });

    // J44 check: a Form3 shown without a Form1 owner says so.
    [Fact]
    public void J44_EditWindowWithoutOwnerWarns()
    {
        Start();
        Ui.Run(() => new Form3(fm).Show());
        Ui.WaitUntil(() => Ui.Messages.Contains("Form1が親フォームとして設定されていません。"));
    }

    // J45: the playlist-name search lists only the matching files and loads the first hit.
    [Fact]
    public void J45_SearchListsMatchingPlaylistsAndLoadsTheFirst()
    {
        PlaylistFile("rock.txt", "r.wav");
        PlaylistFile("jazz.txt", "j.wav");
        OpenEdit();

        Ui.Run(() => ed.TextBox_search.Text = "jaz");
        Assert.Equal(new[] { "[playlist] jazz.txt" }, Items(ed.ListBox1));
        Assert.Equal(new[] { "j.wav" }, Items(ed.ListBox2));
        Assert.Empty(Ui.Errors);
    }

    // J45/J46 rules: the playlist-name search is a case-sensitive substring match (no hit leaves
    // ListBox2 empty, silently); the song filter is fuzzy (case and width ignored) and an empty
    // box shows every song.
    [Theory]
    [InlineData("TextBox_search", "Rock", "Rock.wav|Jazz.wav")]
    [InlineData("TextBox_search", "rock", "")]
    [InlineData("TextBox_MusicSearch", "rock", "Rock.wav")]
    [InlineData("TextBox_MusicSearch", "ＲＯＣＫ", "Rock.wav")]
    [InlineData("TextBox_MusicSearch", "", "Rock.wav|Jazz.wav")]
    public void J46_SongFilterIsFuzzyButPlaylistSearchIsCaseSensitive(string box, string text, string expected)
    {
        PlaylistFile("Rock.txt", "Rock.wav", "Jazz.wav");
        OpenEdit();

        Ui.Run(() =>
        {
            var tb = Get<TextBox>(ed, box);
            tb.Text = "x";
            tb.Text = text;
        });
        Assert.Equal(expected, string.Join("|", Items(ed.ListBox2)));
        Assert.Empty(Ui.Messages);
        Assert.Empty(Ui.Errors);
    }

    // J47: ">>" stages the playable songs; Clear mode hides them from ListBox2 (not from the
    // file) and keeps the missing one there, with a message; with nothing selected it does
    // nothing.
    [Fact]
    public void J47_StagesSongsAndClearModeHidesThem()
    {
        Song("a.wav");
        Song("b.wav");
        string list = PlaylistFile("list.txt", "a.wav", "gone.wav", "b.wav");
        OpenEdit();

        Stage(0, 1, 2);
        Assert.Contains("再生できない曲が 1 曲含まれています。", Ui.Messages);
        Assert.Equal(new[] { "a.wav", "b.wav" }, Items(ed.ListBox3));
        Assert.Equal(new[] { "gone.wav" }, Items(ed.ListBox2));
        Assert.Equal(new[] { "a.wav", "gone.wav", "b.wav" }, File.ReadAllLines(list));

        // ">>" with nothing selected stages nothing.
        Stage();
        Assert.Equal(new[] { "a.wav", "b.wav" }, Items(ed.ListBox3));
        Assert.Single(Ui.Messages);
        Assert.Empty(Ui.Errors);
    }

    // J47 rule: Resume mode keeps staged songs in ListBox2.
    [Fact]
    public void J47_ResumeModeKeepsStagedSongs()
    {
        Song("a.wav");
        Song("b.wav");
        PlaylistFile("list.txt", "a.wav", "b.wav");
        OpenEdit();

        Ui.Run(() => ed.RadioButton_Resume.PerformClick());
        Stage(0);
        Assert.Equal(new[] { "a.wav" }, Items(ed.ListBox3));
        Assert.Equal(new[] { "a.wav", "b.wav" }, Items(ed.ListBox2));
        Assert.Empty(Ui.Errors);
    }

    // J47 check: when every selected song is missing nothing is staged.
    [Fact]
    public void J47_AllMissingSongsAreNotStaged()
    {
        PlaylistFile("list.txt", "gone1.wav", "gone2.wav");
        OpenEdit();

        Stage(0, 1);
        Assert.Equal(new[] { "選択された曲はすべて再生できないため、プレイリストに追加されませんでした。" }, Ui.Messages);
        Assert.Empty(Items(ed.ListBox3));
        Assert.Equal(2, Items(ed.ListBox2).Length);
    }

    // J48: File ▸ Music ▸ Add Music opens Form4; its Add inserts after the ListBox3 selection.
    [Fact]
    public void J48_Form4AddInsertsAfterTheSelection()
    {
        foreach (var name in new[] { "x.wav", "y.wav", "z.wav", "new.wav" }) Song(name);
        PlaylistFile("list.txt", "x.wav", "y.wav", "z.wav");
        OpenEdit();
        Stage(0, 1, 2);
        Select(ed.ListBox3, 1);

        var f4 = OpenForm4();
        var lb = Ui.Run(() => Get<ListBox>(f4, "ListBox1"));
        Select(lb, Array.IndexOf(Items(lb), "new.wav"));
        Ui.Run(() => Get<Button>(f4, "Button_Add").PerformClick());
        Assert.Equal(new[] { "x.wav", "y.wav", "new.wav", "z.wav" }, Items(ed.ListBox3));
        Assert.Equal(new[] { 2 }, Ui.Run(() => ed.ListBox3.SelectedIndices.Cast<int>().ToArray()));
        Assert.Empty(Ui.Errors);
    }

    private void Key3(Keys keys) => Ui.Run(() => Call(ed, "ListBox3_KeyDown", ed.ListBox3, new KeyEventArgs(keys)));

    /// <summary>A left press on a ListBox3 row, through the form's MouseDown handler.</summary>
    private void Press3(int row) => Ui.Run(() =>
    {
        var r = ed.ListBox3.GetItemRectangle(row);
        Call(ed, "ListBox3_MouseDown", ed.ListBox3, new MouseEventArgs(MouseButtons.Left, 1, r.X + 5, r.Y + r.Height / 2, 0));
    });

    // J49: copy, cut, insert ↑/↓, Clear and Clear All (each asking first) on the staging list;
    // pasting with nothing copied does nothing.
    [Fact]
    public void J49_EditsTheStagingList()
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav" }) Song(name);
        PlaylistFile("list.txt", "a.wav", "b.wav", "c.wav");
        OpenEdit();
        Stage(0, 1, 2);

        Select(ed.ListBox3, 0);
        Menu(ed, "DToolStripMenuItem");
        Assert.Equal(new[] { "a.wav", "b.wav", "c.wav" }, Items(ed.ListBox3));

        Menu(ed, "CopyCToolStripMenuItem");
        Select(ed.ListBox3, 2);
        Menu(ed, "DToolStripMenuItem");
        Assert.Equal(new[] { "a.wav", "b.wav", "c.wav", "a.wav" }, Items(ed.ListBox3));

        Select(ed.ListBox3, 1);
        Menu(ed, "CutXToolStripMenuItem");
        Select(ed.ListBox3, 0);
        Menu(ed, "UToolStripMenuItem");
        Assert.Equal(new[] { "b.wav", "a.wav", "c.wav", "a.wav" }, Items(ed.ListBox3));

        // After a cut of a Shift range, a press on a row of that range selects that row alone.
        Select(ed.ListBox3, 1);
        Press3(1);
        Key3(Keys.Shift | Keys.Down);
        Menu(ed, "CutXToolStripMenuItem");
        Press3(1);
        Assert.Equal(new[] { 1 }, Ui.Run(() => ed.ListBox3.SelectedIndices.Cast<int>().ToArray()));
        Menu(ed, "UToolStripMenuItem");
        Assert.Equal(new[] { "b.wav", "a.wav", "c.wav", "a.wav" }, Items(ed.ListBox3));

        // Ctrl+A selects every row again after a press whose Ctrl was released before A.
        Key3(Keys.Control | Keys.A);
        Ui.Run(() => Call(ed, "ListBox3_KeyUp", ed.ListBox3, new KeyEventArgs(Keys.A)));
        Select(ed.ListBox3, 0);
        Key3(Keys.Control | Keys.A);
        Assert.Equal(4, Ui.Run(() => ed.ListBox3.SelectedIndices.Count));

        Select(ed.ListBox3, 2);
        Ui.Answers.Enqueue(DialogResult.Cancel);
        Menu(ed, "ClearDToolStripMenuItem");
        Assert.Equal(4, Items(ed.ListBox3).Length);
        Menu(ed, "ClearDToolStripMenuItem");
        Assert.Equal(new[] { "b.wav", "a.wav", "a.wav" }, Items(ed.ListBox3));

        Menu(ed, "ClearAllAToolStripMenuItem");
        Assert.Empty(Items(ed.ListBox3));
        Assert.Equal(new[] { "選択曲をクリアしますか？", "選択曲をクリアしますか？", "リストをクリアしますか？" }, Ui.Messages);
        Assert.Empty(Ui.Errors);
    }

    // J49 rule: the sorts order the staging list ascending, descending, or shuffle it.
    [Fact]
    public void J49_SortsTheStagingList()
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav" }) Song(name);
        PlaylistFile("list.txt", "b.wav", "c.wav", "a.wav");
        OpenEdit();
        Stage(0, 1, 2);

        Menu(ed, "AscendingAToolStripMenuItem");
        Assert.Equal(new[] { "a.wav", "b.wav", "c.wav" }, Items(ed.ListBox3));
        Menu(ed, "DescendingDToolStripMenuItem");
        Assert.Equal(new[] { "c.wav", "b.wav", "a.wav" }, Items(ed.ListBox3));
        Menu(ed, "RandomRToolStripMenuItem");
        Assert.Equal(new[] { "a.wav", "b.wav", "c.wav" }, Items(ed.ListBox3).OrderBy(s => s));
        Assert.Empty(Ui.Errors);
    }

    // J50: File ▸ Playlist ▸ Save writes the staging list as UTF-8 with BOM, says so, and the
    // saved file is listed and selected with its songs shown.
    [Fact]
    public void J50_SavesTheStagingList()
    {
        Song("a.wav");
        Song("b.wav");
        PlaylistFile("list.txt", "a.wav", "b.wav");
        Directory.CreateDirectory(Path.Combine(Playlists, "sub"));
        OpenEdit();
        Stage(1);

        string saved = Path.Combine(Playlists, "sub", "saved.txt");
        Ui.Files.Enqueue(saved);
        Menu(ed, "SaveSToolStripMenuItem");
        Ui.WaitUntil(() => Ui.Messages.Contains("保存しました"));

        byte[] bytes = File.ReadAllBytes(saved);
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3));
        Assert.Equal(new[] { "b.wav" }, File.ReadAllLines(saved));
        Assert.Equal("[sub] saved.txt", Ui.Run(() => ed.ListBox1.SelectedItem));
        Assert.Equal(new[] { "b.wav" }, Items(ed.ListBox2));
        Assert.Empty(Ui.Errors);
    }

    // J50/J54 check: Save and Add with an empty staging list both say so.
    [Fact]
    public void J50_EmptyStagingListIsNotSavedOrSent()
    {
        PlaylistFile("list.txt", "a.wav");
        OpenEdit();

        Menu(ed, "SaveSToolStripMenuItem");
        Click(ed, "Button_Add");
        Assert.Equal(new[] { "リストに曲がありません", "リストに曲がありません" }, Ui.Messages);
        Assert.Equal(new[] { "list.txt" }, Directory.GetFiles(Playlists).Select(Path.GetFileName));
        Assert.Empty(Ui.Run(() => fm.ListBox_PlayList.Items.Cast<object>().ToArray()));
    }

    // J51: File ▸ Playlist ▸ Delete asks, then removes the file from disk and from the list.
    [Fact]
    public void J51_DeletesThePlaylistFile()
    {
        PlaylistFile("a.txt", "a.wav");
        string b = PlaylistFile("b.txt", "b.wav");
        OpenEdit();

        Select(ed.ListBox1, Array.IndexOf(Items(ed.ListBox1), "[playlist] b.txt"));
        Ui.Answers.Enqueue(DialogResult.OK);
        Menu(ed, "DeleteDToolStripMenuItem");
        Assert.Equal(new[] { "[playlist] b.txt をPlaylistフォルダから完全に削除しますか?" }, Ui.Messages);
        Assert.False(File.Exists(b));
        Assert.Equal(new[] { "[playlist] a.txt" }, Items(ed.ListBox1));
        Assert.Empty(Ui.Errors);
    }

    // J52: Rewrite picks the new song in RewriteTrackDialog; a repeated name asks
    // RewriteChoiceDialog: Select Only rewrites the selected line, ALL every matching line.
    [Theory]
    [InlineData(1, null, "a.wav|c.wav|a.wav")]
    [InlineData(2, "ButtonSingle", "a.wav|b.wav|c.wav")]
    [InlineData(2, "ButtonAll", "c.wav|b.wav|c.wav")]
    public void J52_RewritesAnEntry(int row, string choice, string expected)
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav" }) Song(name);
        string list = PlaylistFile("list.txt", "a.wav", "b.wav", "a.wav");
        OpenEdit();

        Select(ed.ListBox2, row);
        var titles = choice == null ? Dialogs(PickSong("c.wav")) : Dialogs(PickSong("c.wav"), Press(choice));
        Menu(ed, "RewriteRToolStripMenuItem");

        Assert.Equal(choice == null ? new[] { "Rewrite" } : new[] { "Rewrite", "Rewrite" }, titles);
        Assert.Equal(expected, string.Join("|", File.ReadAllLines(list)));
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, File.ReadAllBytes(list).Take(3));
        Assert.Equal(expected.Split('|'), Items(ed.ListBox2));
        Assert.Empty(Ui.Errors);
    }

    // J53: Delete of a repeated name asks RewriteChoiceDialog: Select Only drops the selected
    // line, ALL every matching line.
    [Theory]
    [InlineData("ButtonSingle", "a.wav|b.wav")]
    [InlineData("ButtonAll", "b.wav")]
    public void J53_DeletesAnEntry(string choice, string expected)
    {
        string list = PlaylistFile("list.txt", "a.wav", "b.wav", "a.wav");
        OpenEdit();

        Select(ed.ListBox2, 2);
        var titles = Dialogs(Press(choice));
        Menu(ed, "DeleteIToolStripMenuItem");

        Assert.Equal(new[] { "Delete" }, titles);
        Assert.Equal(expected, string.Join("|", File.ReadAllLines(list)));
        Assert.Equal(expected.Split('|'), Items(ed.ListBox2));
        Assert.Empty(Ui.Errors);
    }

    // J54: Add appends the playable staged songs to the player's list, loads the first one with
    // its waveform and clears the staging list; a video is refused with a message. When only
    // refused songs are staged, stopped or playing, the player is left as it was.
    [Fact]
    public void J54_SendsTheStagingListToThePlayer()
    {
        Song("a.wav", 5);
        File.WriteAllBytes(Path.Combine(Music, "v.mp4"), new byte[16]);
        PlaylistFile("list.txt", "a.wav", "v.mp4", "v.mp4", "v.mp4");
        OpenEdit();
        Stage(0, 1);

        Click(ed, "Button_Add");
        Assert.Equal(new[] { "v.mp4 は再生できません" }, Ui.Messages);
        Assert.Equal(new object[] { "a.wav" }, Ui.Run(() => fm.ListBox_PlayList.Items.Cast<object>().ToArray()));
        Assert.Empty(Items(ed.ListBox3));
        Assert.Equal("1", Ui.Run(() => fm.Label_Cnt.Text));
        Ui.WaitUntil(() => Get<WaveformPanel>(fm, "waveformPanel").WaveformData != null);
        Assert.False(File.Exists(ErrorLog));

        Stage(0);
        Click(ed, "Button_Add");
        Ui.Run(() => fm.Button_Play.PerformClick());
        Stage(0);
        Click(ed, "Button_Add");
        Assert.Equal(Enumerable.Repeat("v.mp4 は再生できません", 3), Ui.Messages);
        Assert.Equal(new object[] { "a.wav" }, Ui.Run(() => fm.ListBox_PlayList.Items.Cast<object>().ToArray()));
        Assert.Empty(Items(ed.ListBox3));
        Assert.Empty(Ui.Errors);
    }

    // J55: the selected staged songs are copied into the chosen folder (File ▸ Music ▸ Export,
    // enabled once songs are staged); one already there is skipped and counted.
    [Fact]
    public void J55_ExportsTheSelectedStagedSongs()
    {
        Song("a.wav");
        Song("b.wav");
        PlaylistFile("list.txt", "a.wav", "b.wav");
        string target = Path.Combine(Path.GetTempPath(), "mob-export-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(target);
        File.WriteAllText(Path.Combine(target, "b.wav"), "old");
        OpenEdit();
        var file = Ui.Run(() => Get<ToolStripMenuItem>(ed, "FileFToolStripMenuItem"));
        Ui.Run(() => { file.ShowDropDown(); file.HideDropDown(); });
        Stage(0, 1);
        Select(ed.ListBox3, 0, 1);
        Ui.Run(() => { file.ShowDropDown(); file.HideDropDown(); });
        Assert.True(Ui.Run(() => Get<ToolStripMenuItem>(ed, "ExportEToolStripMenuItem1").Enabled));

        Ui.Files.Enqueue(target);
        Menu(ed, "ExportEToolStripMenuItem1");
        Assert.True(File.Exists(Path.Combine(target, "a.wav")));
        Assert.Equal("old", File.ReadAllText(Path.Combine(target, "b.wav")));
        Assert.Contains("重複スキップ：1 件", Assert.Single(Ui.Messages));
        Assert.Empty(Ui.Errors);
    }

    // J51–J53, J55, J58 checks: with nothing selected, Delete (playlist), Rewrite, Delete (entry)
    // and Form4's Add do nothing; Export says nothing is selected.
    [Fact]
    public void NothingSelectedDoesNothing()
    {
        Song("a.wav");
        string list = PlaylistFile("list.txt", "a.wav", "a.wav");
        OpenEdit();
        Stage(0);
        bool dialog = false;
        Ui.OnDialog = _ => dialog = true;

        Select(ed.ListBox1);
        Menu(ed, "DeleteDToolStripMenuItem");
        Select(ed.ListBox2);
        Menu(ed, "RewriteRToolStripMenuItem");
        Menu(ed, "DeleteIToolStripMenuItem");
        Assert.False(dialog);
        Assert.Equal(new[] { "a.wav", "a.wav" }, File.ReadAllLines(list));
        Assert.Empty(Ui.Messages);

        Select(ed.ListBox3);
        Menu(ed, "ExportEToolStripMenuItem1");
        Assert.Equal(new[] { "エクスポートする曲が選択されていません。" }, Ui.Messages);

        var f4 = OpenForm4();
        Ui.Run(() =>
        {
            Get<ListBox>(f4, "ListBox1").ClearSelected();
            Get<Button>(f4, "Button_Add").PerformClick();
        });
        Assert.Equal(new[] { "a.wav" }, Items(ed.ListBox3));
        Ui.OnDialog = null;
        Assert.Empty(Ui.Errors);
    }

    // J56: a .wav dropped from outside onto ListBox3 is copied into music/, staged, and added to
    // the Select window's list.
    [Fact]
    public void J56_ExplorerDropCopiesIntoMusicAndStages()
    {
        Song("a.wav");
        string outside = Path.Combine(Path.GetTempPath(), "mob-tedit-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(outside);
        string dropped = Path.Combine(outside, "drop.wav");
        File.Move(Song("drop.wav"), dropped);
        PlaylistFile("list.txt", "a.wav");
        Start();
        Click(fm, "Button_Open");
        var selectForm = Ui.Run(() => Get<Form2>(fm, "selectForm"));
        Ui.WaitUntil(() => selectForm.ListBox1.Items.Contains("a.wav"));
        Menu(fm, "EditEToolStripMenuItem");
        ed = Ui.Run(() => Get<Form3>(fm, "editForm"));
        Ui.WaitUntil(() => ed.Visible && ed.RadioButton_Clear.Checked);

        Ui.Run(() =>
        {
            fm.isDraggingOutsideList = true; // as ListBox3_DragLeave leaves it
            fm.dropSource = 10;
            var data = new DataObject(DataFormats.FileDrop, new[] { dropped });
            var e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
            Call(ed, "ListBox3_DragDrop", ed.ListBox3, e);
        });
        Ui.WaitUntil(() => ed.ListBox3.Items.Contains("drop.wav"));

        Assert.True(File.Exists(Path.Combine(Music, "drop.wav")));
        Assert.True(Ui.Run(() => selectForm.ListBox1.Items.Contains("drop.wav")));
        Assert.Equal("drop.wav", Ui.Run(() => selectForm.ListBox1.SelectedItem));
        // Select's search, which rebuilds its list, still finds the song.
        Ui.Run(() => selectForm.TextBox1.Text = "drop");
        Assert.Equal(new[] { "drop.wav" }, Items(Ui.Run(() => selectForm.ListBox1)));
        Directory.Delete(outside, true);
        Assert.Empty(Ui.Errors);
    }

    // J57: Esc closes the Edit window and hands focus back to the player's list.
    [Fact]
    public void J57_EscClosesTheEditWindow()
    {
        Song("a.wav");
        Ui.Files.Enqueue(PlaylistFile("list.txt", "a.wav"));
        OpenEdit();
        Menu(fm, "EXOpenOToolStripMenuItem");
        Ui.WaitUntil(() => fm.ListBox_PlayList.Items.Count == 1);
        Ui.Run(() => fm.TextBox_Fo.Focus());

        Assert.True(Ui.Run(() => (bool)Call(ed, "ProcessCmdKey", new Message(), Keys.Escape)));
        Assert.True(Ui.Run(() => ed.IsDisposed));
        Assert.True(Ui.Run(() => fm.ActiveControl == fm.ListBox_PlayList));
        Assert.Empty(Ui.Errors);
    }

    // J58: Form4's search is fuzzy; no match empties the list, shows "0 / 0" and disables Add.
    // A song dragged onto the staging list once the pointer has left Form4's list is added, also
    // after a press in the player's list;
    // Shift+PageUp after a search selects within the rows left; a name not in composed form is
    // listed under its own name when its composed twin exists.
    [Fact]
    public void J58_Form4SearchIsFuzzy()
    {
        Song("ab.wav");
        Song("cd.wav");
        OpenEdit();
        var f4 = OpenForm4();
        var lb = Ui.Run(() => Get<ListBox>(f4, "ListBox1"));
        var search = Ui.Run(() => Get<TextBox>(f4, "TextBox_Search"));
        Assert.Equal("1 / 2", Ui.Run(() => Get<Label>(f4, "Label_Count").Text));

        Ui.Run(() =>
        {
            fm.dropSource = 0; // as a press in the player's list leaves it
            var r = lb.GetItemRectangle(0);
            Call(f4, "ListBox1_MouseDown", lb, new MouseEventArgs(MouseButtons.Left, 1, r.X + 5, r.Y + r.Height / 2, 0));
            Call(f4, "ListBox1_MouseLeave", lb, EventArgs.Empty);
            var e = new DragEventArgs(new DataObject(DataFormats.Text, lb.Items[0]), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Call(ed, "ListBox3_DragEnter", ed.ListBox3, e);
            if (e.Effect != DragDropEffects.None) Call(ed, "ListBox3_DragDrop", ed.ListBox3, e);
        });
        Assert.Equal(new[] { Items(lb)[0] }, Items(ed.ListBox3));

        Ui.Run(() => Call(f4, "TextBox_Search_KeyDown", search, new KeyEventArgs(Keys.Down)));
        Ui.Run(() => search.Text = "ＡＢ");
        Assert.Equal(new[] { "ab.wav" }, Items(lb));
        Assert.Equal("1 / 1", Ui.Run(() => Get<Label>(f4, "Label_Count").Text));
        HoldShift(true);
        try
        {
            Ui.Run(() => Call(f4, "TextBox_Search_KeyDown", search, new KeyEventArgs(Keys.Shift | Keys.PageUp)));
        }
        finally
        {
            HoldShift(false);
        }
        Assert.Equal(new[] { 0 }, Ui.Run(() => lb.SelectedIndices.Cast<int>().ToArray()));

        Ui.Run(() => Get<TextBox>(f4, "TextBox_Search").Text = "xyz");
        Assert.Empty(Items(Ui.Run(() => Get<ListBox>(f4, "ListBox1"))));
        Assert.Equal("0 / 0", Ui.Run(() => Get<Label>(f4, "Label_Count").Text));
        Assert.False(Ui.Run(() => Get<Button>(f4, "Button_Add").Enabled));

        Song("\u304C.wav");
        Song("\u304B\u3099.wav");
        f4 = OpenForm4();
        Assert.Equal(new[] { "ab.wav", "cd.wav", "\u304B\u3099.wav", "\u304C.wav" },
            Items(Ui.Run(() => Get<ListBox>(f4, "ListBox1"))).OrderBy(n => n, StringComparer.Ordinal));
        Assert.Empty(Ui.Errors);
    }

    /// <summary>Holds Shift down or lets it go, for Control.ModifierKeys as Mono's X11 keyboard keeps it.</summary>
    private static void HoldShift(bool down) => Ui.Run(() =>
    {
        var x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
        var keyboard = x11.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        var keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
        keys[(int)Keys.ShiftKey] = (byte)(down ? 0x80 : 0);
    });

    // J59: the manual pages through its six pages; Prev on the first and Next on the last do
    // nothing.
    [Fact]
    public void J59_ManualPagingStopsAtBothEnds()
    {
        Start();
        Menu(fm, "ManualMToolStripMenuItem");
        var man = Ui.Run(() => Application.OpenForms.OfType<ManualForm>().Single());
        Ui.WaitUntil(() => man.Visible);
        string Page() => Ui.Run(() => Get<Label>(man, "Label_Page").Text);

        Click(man, "Button_Prev");
        Assert.Equal("1 / 6", Page());
        for (int i = 0; i < 5; i++) Click(man, "Button_Next");
        Assert.Equal("6 / 6", Page());
        Click(man, "Button_Next");
        Assert.Equal("6 / 6", Page());
        Assert.Empty(Ui.Errors);
    }
}
