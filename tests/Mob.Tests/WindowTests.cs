using System.Text.RegularExpressions;

namespace Mob.Tests;

public class WindowTests : AppTest
{
    private static string ShortcutsJson => Path.Combine(Ui.Base, "config", "shortcuts.json");

    /// <summary>A key press on the form, as Windows delivers it: ProcessCmdKey, then key up.</summary>
    private void Press(Form form, Keys key) => Ui.Run(() =>
    {
        Call(form, "ProcessCmdKey", new Message(), key);
        Call(form, "OnKeyUp", new KeyEventArgs(key));
    });

    /// <summary>Closes Form1 as the user does (Yes to "終了しますか？"), which saves the settings.</summary>
    private void CloseAndReload()
    {
        Ui.Answers.Enqueue(DialogResult.Yes);
        Ui.Run(() => fm.Close());
        Settings.Reload();
    }

    // ShortcutSettingDialog: selects the action's row and presses the key in the key box.
    private static void PressInDialog(Form dlg, ShortcutAction action, Keys key)
    {
        foreach (ListViewItem item in Get<ListView>(dlg, "ListView_Actions").Items)
            item.Selected = (ShortcutAction)item.Tag == action;
        dlg.ActiveControl = Get<TextBox>(dlg, "TextBox_Key");
        Call(dlg, "ProcessCmdKey", new Message(), key);
    }

    // §2: Form1 alone is shown, with its folders, memory lamp and volume.
    [Fact]
    public void StartShowsThePlayerAndMakesItsFolders()
    {
        Directory.Delete(Music, true);
        Directory.Delete(Playlists, true);
        Start();

        foreach (var dir in new[] { "music", "playlist", "config" })
            Assert.True(Directory.Exists(Path.Combine(Ui.Base, dir)), dir);
        Ui.Run(() =>
        {
            Assert.True(fm.Visible);
            Assert.Matches(new Regex(@"^\d+\s?%$"), fm.LabelStatus.Text);
            Assert.Equal(100, fm.TrackBar_Vol.Value);
            Assert.Equal(new Size(674, 514), fm.Size);
            Assert.False(Get<Form2>(fm, "selectForm").Visible);
            Assert.False(Get<Form3>(fm, "editForm").Visible);
        });
        Assert.Empty(Ui.Errors);
    }

    // J28: the Open button shows "Select" with focus in its search box; a disposed one is made again.
    [Fact]
    public void OpenButtonShowsTheSelectWindow()
    {
        Start();
        Click(fm, "Button_Open");
        var selectForm = Ui.Run(() => Get<Form2>(fm, "selectForm"));
        Ui.WaitUntil(() => selectForm.Visible && selectForm.TextBox1.Focused);
        Assert.Equal("Select", Ui.Run(() => selectForm.Text));

        Ui.Run(() => selectForm.Dispose());
        Click(fm, "Button_Open");
        var again = Ui.Run(() => Get<Form2>(fm, "selectForm"));
        Assert.NotSame(selectForm, again);
        Assert.True(Ui.Run(() => again.Visible));
        Assert.Empty(Ui.Errors);
    }

    // J29: File ▸ Playlist ▸ Edit shows "Edit"; a second click keeps the one instance.
    [Fact]
    public void EditMenuShowsOneEditWindow()
    {
        Start();
        Menu(fm, "EditEToolStripMenuItem");
        var editForm = Ui.Run(() => Get<Form3>(fm, "editForm"));
        Ui.WaitUntil(() => editForm.Visible);
        Assert.Equal("Edit", Ui.Run(() => editForm.Text));

        Menu(fm, "EditEToolStripMenuItem");
        Assert.Same(editForm, Ui.Run(() => Get<Form3>(fm, "editForm")));
        Assert.Equal(1, Ui.Run(() => Application.OpenForms.OfType<Form3>().Count(f => f.Visible)));
        Assert.Empty(Ui.Errors);
    }

    // J30: Tab goes Form1 → Select → Form1 → Edit → Form1, with both windows open.
    [Fact]
    public void TabMovesFocusBetweenTheWindows()
    {
        Start();
        Click(fm, "Button_Open");
        Menu(fm, "EditEToolStripMenuItem");
        var selectForm = Ui.Run(() => Get<Form2>(fm, "selectForm"));
        var editForm = Ui.Run(() => Get<Form3>(fm, "editForm"));
        var tab = new KeyEventArgs(Keys.Tab);

        Ui.Run(() => Call(fm, "TextBox_Fo_KeyUp", fm.TextBox_Fo, tab));
        Ui.WaitUntil(() => selectForm.TextBox1.Focused);
        Ui.Run(() => Call(selectForm, "TextBox1_KeyUp", selectForm.TextBox1, tab));
        Ui.WaitUntil(() => fm.TextBox_Fo.Focused);
        Ui.Run(() => Call(fm, "TextBox_Fo_KeyUp", fm.TextBox_Fo, tab));
        Ui.WaitUntil(() => editForm.TextBox_search.Focused);
        Ui.Run(() => Call(editForm, "TextBox_search_KeyUp", editForm.TextBox_search, tab));
        Ui.WaitUntil(() => fm.TextBox_Fo.Focused); // the list is empty, so its Enter hands on to TextBox_Fo
        Assert.Empty(Ui.Errors);
    }

    // J31: About opens; Manual pages through six pages; Release Note has one; Error Log shows the log.
    [Fact]
    public void HelpMenuOpensAboutManualReleaseNoteAndErrorLog()
    {
        Start();
        Menu(fm, "AboutAToolStripMenuItem");
        Assert.True(Ui.Run(() => Application.OpenForms.OfType<FormAbout>().Single().Visible));

        Menu(fm, "ManualMToolStripMenuItem");
        var manual = Ui.Run(() => Application.OpenForms.OfType<ManualForm>().Single());
        string Page(ManualForm f) => Ui.Run(() => Get<Label>(f, "Label_Page").Text);
        Assert.Equal("Manual", Ui.Run(() => manual.Text));
        Assert.Equal("1 / 6", Page(manual));
        for (int i = 0; i < 6; i++) Click(manual, "Button_Next");
        Assert.Equal("6 / 6", Page(manual));
        Click(manual, "Button_Prev");
        Assert.Equal("5 / 6", Page(manual));

        Menu(fm, "ReleaseNoteNToolStripMenuItem");
        var note = Ui.Run(() => Application.OpenForms.OfType<ManualForm>().Single(f => f != manual));
        Assert.Equal("Release Note", Ui.Run(() => note.Text));
        Assert.Equal("1 / 1", Page(note));

        Directory.CreateDirectory(Path.Combine(Ui.Base, "log"));
        File.WriteAllText(Path.Combine(Ui.Base, "log", "error.txt"), "[2024-01-01 00:00:00] [Play] [x] [boom] ->\n");
        Menu(fm, "ErrorLogEToolStripMenuItem");
        var log = Ui.Run(() => Application.OpenForms.OfType<FormErrorLog>().Single());
        Assert.Contains("[boom]", Ui.Run(() => log.Controls.OfType<TextBox>().Single().Text));
        Assert.Empty(Ui.Messages);
        Assert.Empty(Ui.Errors);
    }

    // J31 check: no log/error.txt → "現在 error はありません。" and no window.
    [Fact]
    public void ErrorLogWithoutALogSaysThereAreNoErrors()
    {
        Start();
        Menu(fm, "ErrorLogEToolStripMenuItem");
        Assert.Equal(new[] { "現在 error はありません。" }, Ui.Messages);
        Assert.False(Ui.Run(() => Application.OpenForms.OfType<FormErrorLog>().Any()));
        Assert.Empty(Ui.Errors);
    }

    // J32: Setup ▸ Display Mode ▸ Dark themes Form1, the hidden windows and the waveform; it is saved.
    [Fact]
    public void DarkThemeRecoloursTheWindowsAndIsSaved()
    {
        Start();
        Menu(fm, "DarkDToolStripMenuItem");
        Ui.Run(() =>
        {
            Assert.Equal(Color.Black, fm.BackColor);
            Assert.Equal(Color.Black, Get<Form2>(fm, "selectForm").BackColor);
            Assert.Equal(Color.Black, Get<Form3>(fm, "editForm").BackColor);
            Assert.Equal(Color.Aqua, fm.waveformPanel.WaveformColor);
            Assert.True(Get<ToolStripMenuItem>(fm, "DarkDToolStripMenuItem").Checked);
        });

        CloseAndReload();
        Assert.Equal(1, Settings["colorThemeMode"]);
        Assert.Empty(Ui.Errors);
    }

    // J33: a stored latency not in the list shows 140; the chosen value is saved.
    [Fact]
    public void LatencyComboFallsBackTo140AndSavesTheChoice()
    {
        Settings["LatencyValue"] = 999;
        Start();
        var combo = Ui.Run(() => Get<ComboBox>(fm, "comboLatency"));
        Assert.Equal(140, Ui.Run(() => combo.SelectedItem));

        Ui.Run(() => combo.SelectedItem = 300);
        Assert.Equal(300, Ui.Run(() => Get<int>(fm, "Latency")));
        CloseAndReload();
        Assert.Equal(300, Settings["LatencyValue"]);
        Assert.Empty(Ui.Errors);
    }

    // J34: Keys Setting: Pause set to Ctrl+S, OK → shortcuts.json written by name, and Ctrl+S pauses.
    [Fact]
    public void KeysSettingRebindsPauseAndSavesIt()
    {
        Song("a.wav");
        Ui.Files.Enqueue(PlaylistFile("list.txt", "a.wav"));
        Start();
        Menu(fm, "EXOpenOToolStripMenuItem");
        Ui.WaitUntil(() => fm.ListBox_PlayList.Items.Count == 1);

        Ui.OnDialog = dlg =>
        {
            PressInDialog(dlg, ShortcutAction.Pause, Keys.Control | Keys.S);
            Get<Button>(dlg, "Button_OK").PerformClick();
        };
        Menu(fm, "KeysSettingKToolStripMenuItem");
        Assert.Contains("\"Pause\": \"S, Control\"", File.ReadAllText(ShortcutsJson));

        Press(fm, Keys.Control | Keys.S);
        Ui.WaitUntil(() => fm.isPaused);
        Assert.Equal(Color.Coral, Ui.Run(() => fm.Button_Pause.BackColor));
        Assert.Empty(Ui.Errors);
    }

    // J34 checks: a fixed key (F5) is refused with a message; Cancel keeps the map and the file.
    [Fact]
    public void KeysSettingRefusesFixedKeysAndCancelKeepsTheMap()
    {
        Start();
        Ui.OnDialog = dlg =>
        {
            PressInDialog(dlg, ShortcutAction.Pause, Keys.F5);
            Get<Button>(dlg, "Button_OK").PerformClick();
        };
        Menu(fm, "KeysSettingKToolStripMenuItem");
        Assert.Equal(new[] { "F5 は固定のキーのため設定できません。" }, Ui.Messages);
        Assert.Contains("\"Pause\": \"M\"", File.ReadAllText(ShortcutsJson));
        string saved = File.ReadAllText(ShortcutsJson);

        Ui.OnDialog = dlg =>
        {
            PressInDialog(dlg, ShortcutAction.Pause, Keys.K);
            Get<Button>(dlg, "Button_Cancel").PerformClick();
        };
        Menu(fm, "KeysSettingKToolStripMenuItem");
        Assert.Equal(Keys.M, Ui.Run(() => Get<Dictionary<ShortcutAction, Keys>>(fm, "currentShortcutMap")[ShortcutAction.Pause]));
        Assert.Equal(saved, File.ReadAllText(ShortcutsJson));
        Assert.Empty(Ui.Errors);
    }

    // J35: from a saved Small, F11 cycles Medium → Maximized → Small → Medium; the last mode is saved.
    [Fact]
    public void F11CyclesTheSizeModesAndSavesTheLastOne()
    {
        Settings["LastSizeMode"] = "Small";
        Start();
        Assert.Equal(new Size(607, 463), Ui.Run(() => fm.Size));
        Press(fm, Keys.F11);
        Assert.Equal(new Size(674, 514), Ui.Run(() => fm.Size));
        Press(fm, Keys.F11);
        // Xvfb has no window manager to maximize the window, so read the mode.
        Assert.Equal("Maximized", Ui.Run(() => Get<object>(fm, "currentSize").ToString()));
        Press(fm, Keys.F11);
        Assert.Equal(new Size(607, 463), Ui.Run(() => fm.Size));
        Press(fm, Keys.F11);
        Ui.Pump(200);
        Assert.Equal(new Size(674, 514), Ui.Run(() => fm.Size));

        CloseAndReload();
        Assert.Equal("Medium", Settings["LastSizeMode"]);
        Assert.Empty(Ui.Errors);
    }

    // Rule: shortcuts.json is read by name; an unknown action means the defaults (with a message),
    // an unknown key name means Keys.None.
    [Theory]
    [InlineData("{ \"Pause\": \"S, Control\" }", Keys.Control | Keys.S, false)]
    [InlineData("{ \"Bogus\": \"K\" }", Keys.M, true)]
    [InlineData("{ \"Pause\": \"Nope\" }", Keys.None, false)]
    public void ShortcutFileIsReadByName(string json, Keys pause, bool failed)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ShortcutsJson));
        File.WriteAllText(ShortcutsJson, json);
        Start();
        var map = Ui.Run(() => Get<Dictionary<ShortcutAction, Keys>>(fm, "currentShortcutMap"));
        Assert.Equal(pause, map[ShortcutAction.Pause]);
        Assert.Equal(failed, Ui.Messages.Any(m => m.StartsWith("ショートカット設定の読み込みに失敗しました。")));
        Assert.Empty(Ui.Errors);
    }

    // Rule: theme, Ready/Repeat and the fade times survive closing and starting again.
    [Fact]
    public void SettingsSurviveARestart()
    {
        Start();
        Menu(fm, "BrownBToolStripMenuItem");
        Menu(fm, "FadeinTimeSecFiveToolStripMenuItem");
        Ui.Run(() =>
        {
            fm.CheckBox_Ready.Checked = true;
            fm.CheckBox_Repeat.Checked = true;
            fm.TextBox_Fo.Text = "7";
        });
        CloseAndReload();

        Start();
        Ui.Run(() =>
        {
            Assert.Equal(Color.SaddleBrown, fm.BackColor);
            Assert.Equal("F.I 5S", fm.Button_FadeIn.Text);
            Assert.True(fm.CheckBox_Ready.Checked);
            Assert.True(fm.CheckBox_Repeat.Checked);
            Assert.Equal("7", fm.TextBox_Fo.Text);
        });
        Assert.Empty(Ui.Errors);
    }
}
