using NAudio.Wave;

namespace Mob.Tests;

/// <summary>Form2 "Select" (JOBS.md J36–J43), opened as the user does: Form1's Open button.</summary>
public class SelectWindowTests : AppTest
{
    private Form2 OpenSelect()
    {
        Click(fm, "Button_Open");
        Ui.WaitUntil(() => Get<Form2>(fm, "selectForm")?.Visible == true);
        Ui.Pump(100);
        return Get<Form2>(fm, "selectForm");
    }

    private static string[] Items(ListBox list) => Ui.Run(() => list.Items.Cast<string>().ToArray());

    private static void SelectOnly(ListBox list, params string[] names) => Ui.Run(() =>
    {
        list.ClearSelected();
        foreach (var name in names) list.SetSelected(list.Items.IndexOf(name), true);
    });

    private readonly List<string> outside = new();

    public override void Dispose()
    {
        base.Dispose();
        foreach (var dir in outside) Directory.Delete(dir, true);
    }

    /// <summary>A fresh folder outside music/ holding a test song moved there.</summary>
    private string Outside(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "mob-tsel-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        outside.Add(dir);
        string path = Path.Combine(dir, name);
        File.Move(Song(name), path);
        return path;
    }

    /// <summary>Loads Form1's list from a playlist file through File ▸ Playlist ▸ Open.</summary>
    private void LoadPlaylist(params string[] songs)
    {
        Ui.Files.Enqueue(PlaylistFile("list.txt", songs));
        Menu(fm, "EXOpenOToolStripMenuItem");
        Ui.WaitUntil(() => fm.ListBox_PlayList.Items.Count == songs.Length);
    }

    // J36: the first Show lists the audio files of music/ (a decomposed name renamed to NFC on disk);
    // the search box narrows the list with a fuzzy match and updates "n / N".
    [Fact]
    public void ListsTheMusicFolderAndSearchesIt()
    {
        Song("さくら.wav");
        Song("Hello.wav");
        Song("か\u3099.wav");
        File.WriteAllText(Path.Combine(Music, "notes.txt"), "x");
        Start();
        var selectForm = OpenSelect();

        Assert.Equal(new[] { "Hello.wav", "が.wav", "さくら.wav" }, Items(selectForm.ListBox1).OrderBy(n => n, StringComparer.Ordinal));
        Assert.True(File.Exists(Path.Combine(Music, "が.wav")));

        Ui.Run(() => selectForm.TextBox1.Text = "サクラ");
        Assert.Equal(new[] { "さくら.wav" }, Items(selectForm.ListBox1));
        Assert.Equal("1 / 1", Ui.Run(() => selectForm.Label_All.Text));

        Ui.Run(() => selectForm.TextBox1.Text = "ＨＥＬ");
        Assert.Equal(new[] { "Hello.wav" }, Items(selectForm.ListBox1));

        Ui.Run(() => selectForm.TextBox1.Text = "");
        Assert.Equal("1 / 3", Ui.Run(() => selectForm.Label_All.Text));
        Assert.Empty(Ui.Errors);
    }

    // J37: Add moves the selected names to Form1's list; the stopped player loads the first.
    [Fact]
    public void AddMovesTheSelectedSongsToThePlaylist()
    {
        Song("a.wav");
        Song("b.wav");
        Song("c.wav");
        Start();
        var selectForm = OpenSelect();
        SelectOnly(selectForm.ListBox1, "a.wav", "c.wav");
        var expected = Items(selectForm.ListBox1).Where(n => n != "b.wav").ToArray();

        Click(selectForm, "Button_Add");

        Assert.Equal(expected, Items(fm.ListBox_PlayList));
        Assert.Equal(new[] { "b.wav" }, Items(selectForm.ListBox1));
        Assert.Equal(expected[0], Ui.Run(() => fm.Label_PlayMusic.Text));
        Assert.Empty(Ui.Messages);
        Ui.WaitUntil(() => Get<WaveformPanel>(fm, "waveformPanel").WaveformData != null);
        Assert.False(File.Exists(ErrorLog));
        Assert.Empty(Ui.Errors);
    }

    // J37 check: Add with nothing selected.
    [Fact]
    public void AddWithNothingSelectedSaysSo()
    {
        Song("a.wav");
        Start();
        var selectForm = OpenSelect();
        SelectOnly(selectForm.ListBox1);

        Click(selectForm, "Button_Add");

        Assert.Equal(new[] { "移動できる曲がありません" }, Ui.Messages);
        Assert.Empty(Items(fm.ListBox_PlayList));
        Assert.Equal(new[] { "a.wav" }, Items(selectForm.ListBox1));
    }

    // J37 rule (shared with J26): a file under 5000 bytes or a track of 0.1 s or less is refused and
    // stays in Form2; a good one selected with them still goes.
    [Fact]
    public void AddRefusesSmallFilesAndVeryShortTracks()
    {
        Song("tiny.wav", 0.2);                       // 3244 bytes
        ShortWav("short.wav", 0.05);                 // > 5000 bytes, 50 ms
        Song("ok.wav");
        Start();
        var selectForm = OpenSelect();
        SelectOnly(selectForm.ListBox1, "tiny.wav", "short.wav", "ok.wav");

        Click(selectForm, "Button_Add");

        Assert.Contains("tiny.wav は壊れている可能性があります", Ui.Messages);
        Assert.Contains("short.wav は曲の時間が0.1秒以下です", Ui.Messages);
        Assert.Equal(new[] { "ok.wav" }, Items(fm.ListBox_PlayList));
        Assert.Equal(new[] { "short.wav", "tiny.wav" }, Items(selectForm.ListBox1).OrderBy(n => n, StringComparer.Ordinal));
        Assert.Empty(Ui.Errors);
    }

    // J38: pressing on a row and moving past the drag box starts a drag whose DataObject carries the
    // full music/ paths (FileDrop), the names (Text), Mob.Ddn = 2 and Mob.SourcePaths. There is no
    // Explorer: the data is read by a DragEnter of the test on Form2's own list, then Esc cancels the
    // drag (Mono's drag loop ends on Esc), which leaves everything in place. The drag ends the
    // list's own drag-select, so a move over another row afterwards selects nothing (J26, J37).
    [Fact]
    public void DragOutCarriesPathsNamesAndTheFormMarker()
    {
        Song("a.wav");
        Song("b.wav");
        Start();
        var selectForm = OpenSelect();
        IDataObject data = null;
        bool moveReturned = false;
        Ui.Run(() =>
        {
            selectForm.ListBox1.DragEnter += (s, e) => data ??= e.Data;
            var row = selectForm.ListBox1.GetItemRectangle(selectForm.ListBox1.Items.IndexOf("a.wav"));
            var p = new Point(row.X + 5, row.Y + 5);
            Cursor.Position = selectForm.ListBox1.PointToScreen(p);
            Call(selectForm.ListBox1, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            // DoDragDrop blocks inside MouseMove, so it runs from the loop, not from Ui.Run.
            selectForm.BeginInvoke(new Action(() =>
            {
                Call(selectForm.ListBox1, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X + 20, p.Y, 0));
                moveReturned = true;
            }));
        });
        Ui.WaitUntil(() => data != null);
        Ui.Run(() => PostEscape(selectForm.ListBox1));
        Ui.WaitUntil(() => moveReturned);
        Ui.Run(() =>
        {
            var row = selectForm.ListBox1.GetItemRectangle(selectForm.ListBox1.Items.IndexOf("b.wav"));
            Call(selectForm.ListBox1, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, row.X + 5, row.Y + 5, 0));
        });
        Assert.Equal(new[] { "a.wav" }, Ui.Run(() => selectForm.ListBox1.SelectedItems.Cast<string>().ToArray()));

        string path = Path.Combine(Music, "a.wav");
        Assert.Equal(new[] { path }, (string[])data.GetData(DataFormats.FileDrop));
        Assert.Equal("a.wav", data.GetData(DataFormats.Text));
        Assert.Equal(2, data.GetData("Mob.Ddn"));
        Assert.Equal(new[] { path }, (string[])data.GetData("Mob.SourcePaths"));
        Assert.Equal(new[] { "a.wav", "b.wav" }, Items(selectForm.ListBox1).OrderBy(n => n, StringComparer.Ordinal));
        Assert.True(File.Exists(path));
        Assert.Empty(Ui.Errors);
    }

    // J39: a .wav dropped from outside music/ is copied in, listed and selected; a search finds it.
    [Fact]
    public void DroppedFileIsCopiedIntoMusicAndSelected()
    {
        Song("a.wav");
        string source = Outside("d.wav");
        Start();
        var selectForm = OpenSelect();

        var data = new DataObject(DataFormats.FileDrop, new[] { source });
        Ui.Run(() => Call(selectForm.ListBox1, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move)));
        Ui.WaitUntil(() => selectForm.ListBox1.SelectedItems.Contains("d.wav"));

        Assert.True(File.Exists(Path.Combine(Music, "d.wav")));
        Assert.True(File.Exists(source));
        Assert.Equal(new[] { "a.wav", "d.wav" }, Items(selectForm.ListBox1));
        Assert.Equal(new[] { "d.wav" }, Ui.Run(() => selectForm.ListBox1.SelectedItems.Cast<string>().ToArray()));
        Ui.Run(() => selectForm.TextBox1.Text = "d");
        Assert.Equal(new[] { "d.wav" }, Items(selectForm.ListBox1));
        Assert.Empty(Ui.Errors);
    }

    // J40: Edit ▸ Import copies the chosen file into music/ beside the exe (not the working
    // directory), lists and selects it; a search finds it.
    [Fact]
    public void ImportCopiesTheChosenFileIntoMusic()
    {
        string source = Outside("e.wav");
        string elsewhere = Path.GetDirectoryName(source);
        Start();
        var selectForm = OpenSelect();
        string cwd = Environment.CurrentDirectory;
        try
        {
            Environment.CurrentDirectory = elsewhere;
            Ui.Files.Enqueue(source);
            Menu(selectForm, "ImportIToolStripMenuItem");
        }
        finally
        {
            Environment.CurrentDirectory = cwd;
        }

        Assert.True(File.Exists(Path.Combine(Music, "e.wav")));
        Assert.Equal(new[] { "e.wav" }, Items(selectForm.ListBox1));
        Assert.Equal("e.wav", Ui.Run(() => selectForm.ListBox1.SelectedItem));
        Assert.Equal(new[] { "e.wav" }, Directory.GetFiles(elsewhere).Select(Path.GetFileName));
        Ui.Run(() => selectForm.TextBox1.Text = "e");
        Assert.Equal(new[] { "e.wav" }, Items(selectForm.ListBox1));
        Assert.Empty(Ui.Errors);
    }

    // J41: Edit ▸ Export copies the selected songs into the chosen folder and reports the
    // counts; with nothing selected it says so.
    [Fact]
    public void ExportCopiesTheSelectedSongs()
    {
        Song("a.wav");
        Song("b.wav");
        string dest = Path.Combine(Path.GetTempPath(), "mob-export-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dest);
        Start();
        var selectForm = OpenSelect();
        SelectOnly(selectForm.ListBox1);
        Menu(selectForm, "ExportEToolStripMenuItem");
        Assert.Equal(new[] { "エクスポートする曲が選択されていません。" }, Ui.Messages);

        SelectOnly(selectForm.ListBox1, "a.wav", "b.wav");
        Ui.Files.Enqueue(dest);
        Menu(selectForm, "ExportEToolStripMenuItem");

        Assert.Equal("エクスポート完了：\n成功：2 件\n失敗：0 件", Ui.Messages.Last());
        Assert.Equal(new[] { "a.wav", "b.wav" }, Directory.GetFiles(dest).Select(Path.GetFileName).OrderBy(n => n));
        Assert.Empty(Ui.Errors);
    }

    // J42: Edit ▸ Delete, confirmed, deletes the file and removes it from both lists, also from
    // later searches; Form1 loads the song that is left, keeps its own song when only rows above
    // and below it go, and counts the rows left.
    [Fact]
    public void DeleteRemovesTheSongFromDiskAndBothLists()
    {
        Song("a.wav");
        Song("b.wav");
        Start();
        LoadPlaylist("a.wav", "b.wav");
        var selectForm = OpenSelect();
        SelectOnly(selectForm.ListBox1, "a.wav");
        Ui.Answers.Enqueue(DialogResult.OK);

        Menu(selectForm, "DeleteDToolStripMenuItem");

        Assert.Equal(new[] { "a.wav をmusicフォルダから完全に削除しますか?" }, Ui.Messages);
        Assert.False(File.Exists(Path.Combine(Music, "a.wav")));
        Assert.Equal(new[] { "b.wav" }, Items(fm.ListBox_PlayList));
        Assert.Equal(new[] { "b.wav" }, Items(selectForm.ListBox1));
        Assert.Equal("b.wav", Ui.Run(() => fm.Label_PlayMusic.Text));
        Ui.Run(() => selectForm.TextBox1.Text = "wav");
        Assert.Equal(new[] { "b.wav" }, Items(selectForm.ListBox1));

        foreach (var name in new[] { "c.wav", "d.wav", "e.wav", "f.wav" }) Song(name);
        Esc(selectForm);
        selectForm = OpenSelect();
        var order = Items(selectForm.ListBox1);              // Delete takes the selected songs in this order
        LoadPlaylist(order);
        ClickRow(3);
        SelectOnly(selectForm.ListBox1, order[1], order[4]);
        Ui.Answers.Enqueue(DialogResult.OK);

        Menu(selectForm, "DeleteDToolStripMenuItem");

        Assert.Equal(new[] { order[0], order[2], order[3] }, Items(fm.ListBox_PlayList));
        Assert.Equal(order[3], Ui.Run(() => fm.Label_PlayMusic.Text));
        Assert.Equal("3", Ui.Run(() => fm.Label_Cnt.Text));
        Assert.Empty(Ui.Errors);
    }

    // J42 check: nothing is deleted while Form1 plays.
    [Fact]
    public void DeleteWhilePlayingIsRefused()
    {
        Song("a.wav", 2.0);
        Start();
        LoadPlaylist("a.wav");
        Click(fm, "Button_Play");
        Ui.WaitUntil(() => Get<bool>(fm, "isPlaying"));
        var selectForm = OpenSelect();
        SelectOnly(selectForm.ListBox1, "a.wav");

        Menu(selectForm, "DeleteDToolStripMenuItem");

        Assert.Equal(new[] { "再生中の曲は削除できません。" }, Ui.Messages);
        Assert.True(File.Exists(Path.Combine(Music, "a.wav")));
        Assert.Equal(new[] { "a.wav" }, Items(selectForm.ListBox1));
        Assert.Empty(Ui.Errors);
    }

    // J43: Esc closes Form2; focus goes to Form1's list, or to TextBox_Fo while that list is empty.
    [Fact]
    public void EscClosesAndReturnsFocusToThePlayer()
    {
        Song("a.wav");
        Start();
        var selectForm = OpenSelect();
        Esc(selectForm);
        Assert.False(Ui.Run(() => selectForm.Visible));
        Assert.True(Ui.Run(() => fm.TextBox_Fo.Focused));

        LoadPlaylist("a.wav");
        selectForm = OpenSelect();
        Esc(selectForm);
        Assert.False(Ui.Run(() => selectForm.Visible));
        Assert.True(Ui.Run(() => fm.ListBox_PlayList.Focused));
        Assert.Empty(Ui.Errors);
    }

    // Rule of J36's search: NFKC width folding, case, katakana → hiragana; null text never
    // matches, an empty keyword matches everything.
    [Theory]
    [InlineData("さくら.wav", "サクラ", true)]
    [InlineData("Hello.wav", "ＨＥＬＬＯ", true)]
    [InlineData("ﾊﾛｰ.wav", "はろー", true)]
    [InlineData("Hello.wav", "xyz", false)]
    [InlineData(null, "a", false)]
    [InlineData("Hello.wav", "", true)]
    public void FuzzyMatchFoldsWidthCaseAndKana(string text, string keyword, bool expected)
    {
        Assert.Equal(expected, SearchNormalizer.IsFuzzyMatch(text, keyword));
    }

    /// <summary>A left click on a row of the player's list, through the list's mouse handlers.</summary>
    private void ClickRow(int row) => Ui.Run(() =>
    {
        var list = fm.ListBox_PlayList;
        var e = new MouseEventArgs(MouseButtons.Left, 1, 5, (row - list.TopIndex) * list.ItemHeight + list.ItemHeight / 2, 0);
        Call(list, "OnMouseDown", e);
        Call(list, "OnMouseUp", e);
    });

    private void Esc(Form2 selectForm) => Ui.Run(() =>
    {
        var msg = new Message();
        Call(selectForm, "ProcessCmdKey", msg, Keys.Escape);
    });

    /// <summary>Puts an Esc key-down in the UI queue, where Mono's drag loop reads it.</summary>
    private static void PostEscape(Control target)
    {
        var asm = typeof(Control).Assembly;
        var post = asm.GetType("System.Windows.Forms.XplatUI")
            .GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
            .First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4);
        var keyDown = Enum.ToObject(asm.GetType("System.Windows.Forms.Msg"), 0x100);
        post.Invoke(null, new object[] { target.Handle, keyDown, (IntPtr)(int)Keys.Escape, IntPtr.Zero });
    }

    /// <summary>A 48 kHz stereo .wav in music/: big enough for the size check, yet short.</summary>
    private static void ShortWav(string name, double seconds)
    {
        var format = new WaveFormat(48000, 16, 2);
        using var writer = new WaveFileWriter(Path.Combine(Music, name), format);
        writer.Write(new byte[(int)(seconds * format.AverageBytesPerSecond)], 0, (int)(seconds * format.AverageBytesPerSecond));
    }
}
