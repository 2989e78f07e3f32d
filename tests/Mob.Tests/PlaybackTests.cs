using System.Text.RegularExpressions;
using NAudio.Wave;

namespace Mob.Tests;

/// <summary>Form1's playback jobs J1–J16 and the track-end rules they rest on (GAPS.md §4).</summary>
public class PlaybackTests : AppTest
{
    // ---- helpers ----

    /// <summary>Starts the player and opens a playlist of the given songs through File ▸ Open (J17).</summary>
    private void Open(params string[] songs)
    {
        Ui.Files.Enqueue(PlaylistFile("list.txt", songs));
        Start();
        Menu(fm, "EXOpenOToolStripMenuItem");
        Ui.WaitUntil(() => fm.ListBox_PlayList.Items.Count == songs.Length);
    }

    private bool Flag(string name) => Ui.Run(() => Get<bool>(fm, name));

    /// <summary>"playing" (output running), "paused", "stopped", or "?".</summary>
    private string State() => Ui.Run(() =>
    {
        bool playing = Get<bool>(fm, "isPlaying"), paused = Get<bool>(fm, "isPaused");
        if (playing && paused) return "paused";
        if (!playing && !paused) return "stopped";
        if (playing && fm.waveOut?.PlaybackState == PlaybackState.Playing) return "playing";
        return "?";
    });

    private string Text(Func<Control> control) => Ui.Run(() => control().Text);

    /// <summary>A left click on a list row, through the list's mouse handlers.</summary>
    private void ClickRow(int row) => Ui.Run(() =>
    {
        var list = fm.ListBox_PlayList;
        var e = new MouseEventArgs(MouseButtons.Left, 1, 5, (row - list.TopIndex) * list.ItemHeight + list.ItemHeight / 2, 0);
        Call(list, "OnMouseDown", e);
        Call(list, "OnMouseUp", e);
    });

    /// <summary>A key press and release on Form1 (ProcessCmdKey, then OnKeyUp).</summary>
    private void Key(Keys key) => Ui.Run(() =>
    {
        Call(fm, "ProcessCmdKey", Message.Create(fm.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero), key);
        Call(fm, "OnKeyUp", new KeyEventArgs(key));
    });

    /// <summary>A drag of a track bar to a value (the Scroll event the designer wires).</summary>
    private void Drag(TrackBar bar, int value) => Ui.Run(() =>
    {
        bar.Value = value;
        Call(bar, "OnScroll", EventArgs.Empty);
    });

    private void PlayUntil(int ms)
    {
        Click(fm, "Button_Play");
        Ui.WaitUntil(() => fm.TrackBar_Time.Value > ms, 5000);
    }

    private const string Missing = " は [musicフォルダ] に存在しません。\n他のウィンドウで削除された可能性があります。\nリストから除外されます。";

    // ---- jobs ----

    // J1 (+J17): Play starts the selected row: name, length, green Play button, the output runs.
    [Fact]
    public void PlayStartsTheSelectedTrack()
    {
        Song("a.wav", 1.5);
        Song("b.wav", 1.0);
        Open("a.wav", "b.wav");

        Click(fm, "Button_Play");
        Assert.Equal("playing", State());
        Assert.Equal("a.wav", Text(() => fm.Label_PlayMusic));
        Assert.Equal("0:01:500", Text(() => fm.Label_TotalTime));
        Assert.Equal(Color.GreenYellow, Ui.Run(() => fm.Button_Play.BackColor));
        Ui.WaitUntil(() => fm.TrackBar_Time.Value > 200, 3000);
        Assert.Empty(Ui.Errors);
    }

    // J2: Pause when stopped cues the row at 0; Pause while playing holds the position; Play resumes there.
    [Fact]
    public void PauseCuesAndHoldsThePosition()
    {
        Song("a.wav", 2.0);
        Open("a.wav");

        Click(fm, "Button_Pause");
        Assert.Equal("paused", State());
        Assert.Equal(Color.Coral, Ui.Run(() => fm.Button_Pause.BackColor));
        Assert.Equal("0:00:000", Text(() => fm.Label_PlayTime));

        PlayUntil(300);
        Click(fm, "Button_Pause");
        Assert.Equal(PlaybackState.Paused, Ui.Run(() => fm.waveOut.PlaybackState));
        int held = Ui.Run(() => fm.TrackBar_Time.Value);
        Ui.Pump(300);
        Assert.Equal(held, Ui.Run(() => fm.TrackBar_Time.Value));

        Click(fm, "Button_Play");
        Assert.Equal("playing", State());
        // Resumed from the held position, not from 0 (the position moves on at once).
        Assert.InRange(Ui.Run(() => fm.TrackBar_Time.Value), held, held + 1000);
        Assert.Empty(Ui.Errors);
    }

    // J3: Stop disposes the output, zeroes the position and shows the cued row with its length and waveform.
    [Fact]
    public void StopShowsTheCuedTrackAtZero()
    {
        Song("a.wav", 1.5);
        Song("b.wav", 1.0);
        Open("a.wav", "b.wav");
        PlayUntil(300);

        Click(fm, "Button_Stop");
        Assert.Equal("stopped", State());
        Assert.Null(Ui.Run(() => fm.waveOut));
        Assert.Equal(0, Ui.Run(() => fm.TrackBar_Time.Value));
        Assert.Equal("a.wav", Text(() => fm.Label_PlayMusic));
        Assert.Equal("0:00:000", Text(() => fm.Label_PlayTime));
        Assert.Equal("0:01:500", Text(() => fm.Label_TotalTime));
        Assert.NotEqual(Color.GreenYellow, Ui.Run(() => fm.Button_Play.BackColor));
        Assert.NotNull(Ui.Run(() => fm.waveformPanel.WaveformData));
        Ui.Pump(300);
        Assert.Equal("a.wav", Text(() => fm.Label_PlayMusic)); // the stop does not advance

        // A stop whose cued file has gone removes the row, and the window still lays out after it.
        PlayUntil(300);
        File.Delete(Path.Combine(Music, "a.wav"));
        Click(fm, "Button_Stop");
        Assert.Equal(new[] { "a.wav" + Missing }, Ui.Messages);
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic));
        Ui.Run(() => fm.Width += 100);
        Assert.Equal(Ui.Run(() => fm.ClientSize.Width), Ui.Run(() => Get<MenuStrip>(fm, "MenuStrip1").Width));
        Assert.Empty(Ui.Errors);
    }

    // J4: Setup ▸ Stop To Next turns the Stop button SkyBlue and a stop then advances; P turns it off.
    [Fact]
    public void StopToNextAdvancesOnStop()
    {
        Song("a.wav", 1.5);
        Song("b.wav", 1.5);
        Open("a.wav", "b.wav");

        Menu(fm, "StopToNextSToolStripMenuItem");
        Assert.Equal(Color.SkyBlue, Ui.Run(() => fm.Button_Stop.BackColor));
        PlayUntil(200);
        Click(fm, "Button_Stop");
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic));

        Key(Keys.P);
        Assert.NotEqual(Color.SkyBlue, Ui.Run(() => fm.Button_Stop.BackColor));
        PlayUntil(200);
        Click(fm, "Button_Stop");
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic)); // no wrap to a.wav
        Assert.Empty(Ui.Errors);
    }

    // J5: Rew at 0 loads the previous row, wrapping to the last; past 0 it goes back to 0.
    [Fact]
    public void RewindGoesToThePreviousTrackOrToZero()
    {
        Song("a.wav", 1.0);
        Song("b.wav", 2.0);
        Open("a.wav", "b.wav");

        Click(fm, "Button_Rew");
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic));
        Assert.Equal("0:02:000", Text(() => fm.Label_TotalTime));
        Assert.Equal(1, Ui.Run(() => fm.ListBox_PlayList.SelectedIndex));

        PlayUntil(500);
        Assert.Equal(0, Ui.Run(() => { fm.Button_Rew.PerformClick(); return fm.TrackBar_Time.Value; }));
        Assert.True(Ui.Run(() => fm.audioFileReader.CurrentTime.TotalMilliseconds) < 400);
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic));
        Assert.Equal("playing", State());
        Assert.Empty(Ui.Errors);
    }

    // J6: Ffw while playing goes on to the next row, which starts playing. Stopped on the last
    // row, Ffw wraps to row 0 with that song's own length, not the pre-loaded song's.
    [Fact]
    public void SkipPlaysTheNextTrack()
    {
        Song("a.wav", 2.0);
        Song("b.wav", 2.0);
        Song("c.wav", 1.0);
        Open("a.wav", "b.wav", "c.wav");
        PlayUntil(200);

        Click(fm, "Button_Ffw");
        Ui.WaitUntil(() => fm.Label_PlayMusic.Text == "b.wav" && fm.isPlaying, 3000);
        Assert.Equal("playing", State());
        Assert.Equal(1, Ui.Run(() => fm.ListBox_PlayList.SelectedIndex));

        Click(fm, "Button_Stop");
        ClickRow(2);
        Click(fm, "Button_Ffw");
        Assert.Equal(("a.wav", "0:02:000"), Ui.Run(() => (fm.Label_PlayMusic.Text, fm.Label_TotalTime.Text)));
        Assert.Empty(Ui.Errors);
    }

    // J7: Fade in starts silent with the volume bar locked and ends at the bar's level.
    [Fact]
    public void FadeInRampsUpToTheVolumeBar()
    {
        Song("a.wav", 2.5);
        Open("a.wav");
        Menu(fm, "FadeinTimeSecOneToolStripMenuItem");

        Click(fm, "Button_FadeIn");
        Assert.Equal("playing", State());
        Assert.False(Ui.Run(() => fm.TrackBar_Vol.Enabled));
        Assert.True(Ui.Run(() => fm.waveOut.Volume) < 0.5f);

        Ui.WaitUntil(() => fm.TrackBar_Vol.Enabled, 2000);
        Assert.Equal(1f, Ui.Run(() => fm.waveOut.Volume), 2);
        Assert.Empty(Ui.Errors);
    }

    // J8: the fade-in time menus (Setup and the Stop button's) set the caption and each other's checks.
    [Fact]
    public void FadeInTimeMenusSetTheTime()
    {
        Start();

        Menu(fm, "FadeinTimeSecTwoToolStripMenuItem");
        Assert.Equal("F.I 2S", Text(() => fm.Button_FadeIn));
        Assert.Equal(2000, Ui.Run(() => Get<int>(fm, "fadeInTimeMs")));

        Menu(fm, "SecToolStripMenuItem4");
        Assert.Equal("F.I 5S", Text(() => fm.Button_FadeIn));
        Assert.Equal(5000, Ui.Run(() => Get<int>(fm, "fadeInTimeMs")));
        Assert.True(Ui.Run(() => Get<ToolStripMenuItem>(fm, "FadeinTimeSecFiveToolStripMenuItem").Checked));
        Assert.False(Ui.Run(() => Get<ToolStripMenuItem>(fm, "FadeinTimeSecTwoToolStripMenuItem").Checked));
        Assert.Empty(Ui.Errors);
    }

    // J9: fade out over the box's seconds; then the Play radio goes on to the next row, Stop stops.
    [Theory]
    [InlineData(true, "b.wav", "playing")]
    [InlineData(false, "a.wav", "stopped")]
    public void FadeOutThenFadeRadioDecides(bool playRadio, string name, string state)
    {
        Song("a.wav", 4.0);
        Song("b.wav", 2.0);
        Open("a.wav", "b.wav");
        Ui.Run(() => (playRadio ? fm.RadioButton_Play : fm.RadioButton_Stop).PerformClick());
        Ui.Run(() => fm.TextBox_Fo.Text = "1");
        PlayUntil(100);

        Click(fm, "Button_FadeOut");
        Assert.Equal(Color.LightPink, Ui.Run(() => fm.Button_FadeOut.BackColor));
        // well before a.wav's natural end at 4 s
        Ui.WaitUntil(() => fm.Button_FadeOut.BackColor != Color.LightPink && !Get<bool>(fm, "isStopping")
            && fm.Label_PlayMusic.Text == name && (fm.isPlaying != (state == "stopped")), 2500);
        Assert.Equal(state, State());
        Assert.Empty(Ui.Errors);
    }

    // J10: the fade-out box takes only digits; on leave, empty becomes 3 and 10 or more becomes 10.
    [Fact]
    public void FadeOutBoxCorrectsItsValue()
    {
        Start();
        var box = fm.TextBox_Fo;
        Assert.True(Ui.Run(() => { var e = new KeyPressEventArgs('a'); Call(box, "OnKeyPress", e); return e.Handled; }));
        Assert.False(Ui.Run(() => { var e = new KeyPressEventArgs('7'); Call(box, "OnKeyPress", e); return e.Handled; }));

        foreach (var (typed, kept) in new[] { ("", "3"), ("12", "10"), ("5", "5") })
        {
            Ui.Run(() => { box.Text = typed; Call(box, "OnLeave", EventArgs.Empty); });
            Assert.Equal(kept, Text(() => box));
        }
        Assert.Empty(Ui.Errors);
    }

    // J11: the volume bar sets the output volume and Label_Vol's attenuation in dB; F1 sets 100.
    [Fact]
    public void VolumeBarSetsOutputAndDecibels()
    {
        Song("a.wav", 2.0);
        Open("a.wav");
        PlayUntil(100);

        Drag(fm.TrackBar_Vol, 50);
        Assert.Equal("6.0", Text(() => fm.Label_Vol));
        Assert.Equal(0.5f, Ui.Run(() => fm.waveOut.Volume), 2);

        Drag(fm.TrackBar_Vol, 0);
        Assert.Equal("∞", Text(() => fm.Label_Vol));
        Assert.Equal(0f, Ui.Run(() => fm.waveOut.Volume), 2);

        Key(Keys.F1);
        Assert.Equal(100, Ui.Run(() => fm.TrackBar_Vol.Value));
        Assert.Equal("0.0", Text(() => fm.Label_Vol));
        Assert.Equal(1f, Ui.Run(() => fm.waveOut.Volume), 2);
        Assert.Empty(Ui.Errors);
    }

    // J12: dragging the time bar while playing pauses there; "," seeks back 1 s and the times follow;
    // Play resumes from the bar.
    [Fact]
    public void SeekMovesThePosition()
    {
        Song("a.wav", 2.0);
        Open("a.wav");
        PlayUntil(100);

        Drag(fm.TrackBar_Time, 1500);
        Assert.Equal("paused", State());
        Assert.Equal("0:01:500", Text(() => fm.Label_PlayTime));
        Assert.Equal("0:00:500", Text(() => fm.Label_LengthTime));

        Ui.Run(() => Call(fm.ListBox_PlayList, "OnKeyDown", new KeyEventArgs(Keys.Oemcomma)));
        Ui.Run(() => Call(fm.ListBox_PlayList, "OnKeyUp", new KeyEventArgs(Keys.Oemcomma)));
        Assert.Equal(500, Ui.Run(() => fm.TrackBar_Time.Value));
        Assert.Equal("0:00:500", Text(() => fm.Label_PlayTime));
        Assert.Equal("0:01:500", Text(() => fm.Label_LengthTime));

        Click(fm, "Button_Play");
        Assert.Equal("playing", State());
        // The output reads ahead by its latency, so the reader stands a little past the bar.
        Assert.InRange(Ui.Run(() => fm.audioFileReader.CurrentTime.TotalMilliseconds), 500, 1000);
        Assert.Empty(Ui.Errors);
    }

    // J13: a click while stopped makes the row current (name, length, waveform); while playing it
    // becomes Next and plays after the current track.
    [Fact]
    public void ClickingARowChoosesCurrentOrNext()
    {
        Song("a.wav", 3.0);
        Song("b.wav", 2.5);
        Song("c.wav", 1.0);
        Open("a.wav", "b.wav", "c.wav");
        Ui.Run(() => fm.waveformPanel.WaveformData = null);

        ClickRow(1);
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic));
        Assert.Equal("0:02:500", Text(() => fm.Label_TotalTime));
        Assert.NotNull(Ui.Run(() => fm.waveformPanel.WaveformData));

        PlayUntil(100);
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic));
        ClickRow(0);
        Assert.Equal("a.wav", Text(() => fm.Label_NextMusic));
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic));
        Ui.WaitUntil(() => fm.Label_PlayMusic.Text == "a.wav", 4000); // not c.wav
        Ui.WaitUntil(() => State() == "playing", 2000);

        // Paused, a right double-click makes the cued row current and releases the paused output.
        Click(fm, "Button_Pause");
        ClickRow(1);
        var paused = Ui.Run(() => fm.waveOut);
        Ui.Run(() => Call(fm, "ListBox_PlayList_MouseDoubleClick", fm.ListBox_PlayList,
            new MouseEventArgs(MouseButtons.Right, 2, 5, fm.ListBox_PlayList.ItemHeight * 3 / 2, 0)));
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic));
        Assert.Equal(PlaybackState.Stopped, paused.PlaybackState);
        Assert.Empty(Ui.Errors);
    }

    // J14: E, W, Q and R toggle the mode, Repeat, Ready and the fade radios.
    [Fact]
    public void ModeKeysToggleTheModes()
    {
        Song("a.wav", 1.0);
        Open("a.wav");
        Ui.Run(() => { fm.RadioButton_All.Checked = true; fm.RadioButton_Play.Checked = true; });

        Key(Keys.E);
        Key(Keys.W);
        Key(Keys.Q);
        Key(Keys.R);
        Ui.Run(() =>
        {
            Assert.True(fm.RadioButton_Single.Checked);
            Assert.True(fm.CheckBox_Repeat.Checked);
            Assert.True(fm.CheckBox_Ready.Checked);
            Assert.True(fm.RadioButton_Stop.Checked && !fm.RadioButton_Play.Checked);
        });

        Key(Keys.E);
        Key(Keys.W);
        Key(Keys.Q);
        Key(Keys.R);
        Ui.Run(() =>
        {
            Assert.True(fm.RadioButton_All.Checked);
            Assert.False(fm.CheckBox_Repeat.Checked);
            Assert.False(fm.CheckBox_Ready.Checked);
            Assert.True(fm.RadioButton_Play.Checked && !fm.RadioButton_Stop.Checked);
        });
        Assert.Empty(Ui.Errors);
    }

    // J15: the time labels move and the meter draws while playing; after Stop the meter is empty;
    // the memory lamp shows the usage in percent.
    [Fact]
    public void StatusFollowsPlayback()
    {
        Song("a.wav", 2.0);
        Open("a.wav");
        var meter = Get<PictureBox>(fm, "PictureBox_Vol");
        Func<bool> lit = () => Ui.Run(() =>
        {
            var bmp = (Bitmap)meter.Image;
            return bmp.GetPixel(bmp.Width / 2, bmp.Height - 20).ToArgb() == Color.LimeGreen.ToArgb();
        });

        PlayUntil(500);
        Assert.NotEqual("0:00:000", Text(() => fm.Label_PlayTime));
        Assert.NotEqual("0:02:000", Text(() => fm.Label_LengthTime)); // remaining time
        Ui.WaitUntil(() => lit(), 2000);

        Click(fm, "Button_Stop");
        Ui.Pump(300);
        Assert.False(lit());

        var memory = Get<System.Windows.Forms.Timer>(fm, "memoryTimer");
        Assert.Equal(5000, memory.Interval);
        Ui.Run(() => Call(memory, "OnTick", EventArgs.Empty));
        double usage = Mob.Helpers.AppConfig.UsageRate;
        Assert.Matches(new Regex(@"^\d+\s?%$"), Text(() => fm.LabelStatus));
        Assert.Equal(usage >= 0.9 ? Color.Red : usage >= 0.8 ? Color.Orange : Color.GreenYellow,
            Ui.Run(() => fm.LabelStatus.BackColor));
        Assert.Empty(Ui.Errors);
    }

    // J16: a device change (WM_DEVICECHANGE 537, wParam 7) while playing rebuilds the pre-loaded next track.
    [Fact]
    public void DeviceChangeRebuildsThePreloadedTrack()
    {
        Song("a.wav", 2.0);
        Song("b.wav", 1.0);
        Open("a.wav", "b.wav");
        PlayUntil(100);
        var before = Ui.Run(() => Get<WaveOutEvent>(fm, "nextWaveOut"));
        Assert.NotNull(before);

        Ui.Run(() => Call(fm, "WndProc", Message.Create(fm.Handle, 537, (IntPtr)7, IntPtr.Zero)));
        var after = Ui.Run(() => Get<WaveOutEvent>(fm, "nextWaveOut"));
        Assert.NotNull(after);
        Assert.NotSame(before, after);
        Assert.Equal("playing", State());
        Assert.Empty(Ui.Errors);
    }

    // ---- rules ----

    // Track end by mode (GAPS.md §4.2-4.3): All continues and wraps only with Repeat, and stops at
    // the last row without it; Single stops, Single+Repeat loops the row; Ready cues the next row paused.
    [Theory]
    [InlineData(false, false, false, 0, "b.wav", "playing")]
    [InlineData(false, true, false, 1, "a.wav", "playing")]
    [InlineData(false, false, false, 0, "b.wav", "stopped")]
    [InlineData(true, false, false, 0, "a.wav", "stopped")]
    [InlineData(true, true, false, 0, "a.wav", "playing")]
    [InlineData(false, false, true, 0, "b.wav", "paused")]
    public void TrackEndFollowsThePlayMode(bool single, bool repeat, bool ready, int row, string name, string state)
    {
        Song("a.wav", 1.0);
        Song("b.wav", 1.5);
        Open("a.wav", "b.wav");
        Ui.Run(() =>
        {
            (single ? fm.RadioButton_Single : fm.RadioButton_All).Checked = true;
            fm.CheckBox_Repeat.Checked = repeat;
            fm.CheckBox_Ready.Checked = ready;
        });
        if (row != 0) ClickRow(row);
        string first = Text(() => fm.Label_PlayMusic);
        PlayUntil(500);

        // the first track ends: another name, not playing, or the bar back near 0 (a loop)
        Ui.WaitUntil(() => fm.Label_PlayMusic.Text != first || !fm.isPlaying || fm.isPaused || fm.TrackBar_Time.Value < 300, 3000);
        Ui.WaitUntil(() => fm.Label_PlayMusic.Text == name && State() == state, 3000);
        Ui.Pump(200);
        Assert.Equal(state, State());
        Assert.Equal(name, Text(() => fm.Label_PlayMusic));
        if (state == "stopped")
        {
            // Pause then cues the track shown, not the next row's pre-loaded one.
            Click(fm, "Button_Pause");
            Assert.Equal(Text(() => fm.Label_TotalTime), Ui.Run(() => fm.IntToTime((int)fm.audioFileReader.TotalTime.TotalMilliseconds)));
        }
        Assert.Empty(Ui.Errors);
    }

    // Empty list: the transport buttons do nothing.
    [Fact]
    public void EmptyListDoesNothing()
    {
        Start();
        foreach (var button in new[] { "Button_Play", "Button_Pause", "Button_Stop", "Button_Rew", "Button_Ffw", "Button_FadeIn", "Button_FadeOut" })
            Click(fm, button);
        Ui.Pump(100);
        Assert.Equal("stopped", State());
        Assert.Equal("", Text(() => fm.Label_PlayMusic));
        Assert.True(Ui.Run(() => fm.TrackBar_Vol.Enabled));
        Assert.Empty(Ui.Messages);
        Assert.Empty(Ui.Errors);
    }

    // A row whose file has gone: Play removes it through RemoveMissingTrackOnPlay with the message.
    [Fact]
    public void PlayRemovesAMissingFile()
    {
        Song("a.wav", 1.0);
        Song("b.wav", 1.0);
        Open("a.wav", "b.wav");
        File.Delete(Path.Combine(Music, "a.wav"));

        Click(fm, "Button_Play");
        Assert.Equal(new[] { "a.wav" + Missing }, Ui.Messages);
        Assert.Equal(new object[] { "b.wav" }, Ui.Run(() => fm.ListBox_PlayList.Items.Cast<object>().ToArray()));
        Assert.Equal("b.wav", Text(() => fm.Label_PlayMusic));
        Assert.Empty(Ui.Errors);
    }

    // J13: a Shift+PageUp range that loads an unreadable row removes that row alone, with RemoveMissingTrackOnKeyUp's
    // message.
    [Fact]
    public void UnreadableRowOfARangeIsRemovedAlone()
    {
        foreach (var name in new[] { "a.wav", "b.wav", "c.wav" }) Song(name, 1.0);
        Open("a.wav", "b.wav", "c.wav");
        ClickRow(2);
        File.WriteAllBytes(Path.Combine(Music, "a.wav"), new byte[6000]); // no RIFF header
        void ListKey(string handler, Keys keys) => Ui.Run(() => Call(fm, handler, fm.ListBox_PlayList, new KeyEventArgs(keys)));
        ListKey("ListBox_PlayList_KeyDown", Keys.ShiftKey | Keys.Shift);
        ListKey("ListBox_PlayList_KeyDown", Keys.PageUp | Keys.Shift);
        ListKey("ListBox_PlayList_KeyUp", Keys.PageUp | Keys.Shift);
        Ui.WaitUntil(() => Ui.Messages.Count > 0);
        ListKey("ListBox_PlayList_KeyUp", Keys.ShiftKey);
        Assert.Equal(new[] { "a.wav は [musicフォルダ] から削除されています\nリストからクリアされました" }, Ui.Messages);
        Assert.Equal(new object[] { "b.wav", "c.wav" }, Ui.Run(() => fm.ListBox_PlayList.Items.Cast<object>().ToArray()));
    }
}
