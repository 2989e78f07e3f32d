/*
 * Implements the rewind, skip-forward, fade-in and fade-out actions of a playlist player built on
 * NAudio's WaveOutEvent and AudioFileReader. Rew either restarts the current track, drops a queued
 * next selection, or steps back one entry and builds a new player for it. Ffw moves to the queued
 * NextIndex or to the following entry, and can adopt a preloaded reader and output through
 * ApplyFastLoadOrFallback. Each of the two uses its own lock flags against re-entry, and on an
 * exception it calls a RemoveMissingTrack helper that removes the selected entries (or the current
 * one) and selects again. A fade-out runs on timer2 ticks that lower the volume from its starting
 * level, and it ends in FadeOut, which releases the player.
 */
using System.Diagnostics;
using System.Windows.Forms;
using NAudio.Wave;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Mob
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns at once on an empty list or while rewLock is set. Otherwise TrackBar_Time and
        /// the two indices choose one of three outcomes: a position above zero rewinds the current
        /// track; position zero with a queued NextIndex that differs from PlayIndex only cancels
        /// the queue; position zero with nothing queued loads the previous entry.
        /// </summary>
        public void Rew()
        {
            if (ListBox_PlayList.Items.Count == 0 || rewLock)
            {
                return;
            }
            if (isPlaying == false)
            {
                // When stopped, a multi-selection is first collapsed to the current track, and the
                // press does nothing else.
                if (ListBox_PlayList.SelectedItems.Count > 1)
                {
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SetSelected(PlayIndex, true);
                    NextIndex = PlayIndex;
                    return;
                }
            }
            else
            {
                // While playing, two selections (current plus queued next) are expected. Anything
                // beyond that is trimmed back to those two.
                if (ListBox_PlayList.SelectedItems.Count > 2)
                {
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SetSelected(PlayIndex, true);
                    ListBox_PlayList.SetSelected(NextIndex, true);
                }

            }
            // The stop handler is detached so that stopping and disposing the output below does
            // not reach OnPlaybackStopped. It is attached again in finally.
            isRewProcessing = true;
            if (waveOut != null)
            {
                waveOut.PlaybackStopped -= OnPlaybackStopped;
            }
            // A rewind cancels any fade-in and gives control of the volume bar back.
            isFadingIn = false;
            TrackBar_Vol.Enabled = true;
            rewLock = true;

            try
            {
                if (waveOut != null)
                {
                    // The output is muted during the switch, and ApplyVolumeChange sets the level
                    // again in the branches below.
                    waveOut.Volume = 0.0f;
                }

                // isStopToNext is set when a fade-out starts, so a rewind during a fade stops
                // timer2, clears the fade flags, restores the volume and resets the fade button to
                // its theme colours.
                if (isStopToNext == true)
                {
                    if (timer2 != null)
                    {
                        timer2.Stop();
                    }
                    isStopToNext = false;
                    isFadeOutRequested = false;
                    isFadingOut = false;
                    ApplyVolumeChange();
                    switch (colorThemeMode)
                    {
                        case 0:
                            Button_FadeOut.ForeColor = Color.FromArgb(64, 64, 64);
                            Button_FadeOut.BackColor = Color.Transparent;
                            break;
                        case 1:
                            Button_FadeOut.ForeColor = Color.White;
                            Button_FadeOut.BackColor = Color.Transparent;
                            break;
                        case 2:
                            Button_FadeOut.ForeColor = Color.White;
                            Button_FadeOut.BackColor = Color.Transparent;
                            break;
                        case 3:
                            Button_FadeOut.ForeColor = Color.White;
                            Button_FadeOut.BackColor = Color.Transparent;
                            break;
                        case 4:
                            Button_FadeOut.ForeColor = Color.White;
                            Button_FadeOut.BackColor = Color.Transparent;
                            break;
                        default:
                            break;
                    }
                }

                // Example: a position of 5000 restarts the current track. A position of 0 with
                // PlayIndex 3 and NextIndex 5 only clears the queue. A position of 0 with both
                // indices equal loads the previous entry.
                var positionMs = TrackBar_Time.Value;
                if (positionMs > 0)
                {
                    if (audioFileReader != null)
                    {
                        audioFileReader.CurrentTime = TimeSpan.Zero;
                    }
                    else
                    {
                        Console.WriteLine("audioFileReader が null のため、CurrentTime を設定できません。");
                    }
                    TrackBar_Time.Value = 0;
                    Label_PlayTime.Text = IntToTime(0);
                    // A paused player is resumed and paused again, so it is left paused at the new
                    // position.
                    if (isPlaying && isPaused)
                    {
                        if (waveOut != null)
                        {
                            waveOut.Play();
                        }
                        if (waveOut != null)
                        {
                            waveOut.Pause();
                        }
                    }
                    else if (isPlaying && !isPaused)
                    {
                        ApplyVolumeChange();
                        if (waveOut != null)
                        {
                            waveOut.Play();
                        }
                    }

                    if (timer1 != null)
                    {
                        timer1.Start();
                    }

                    // With Ready checked, the rewound track is put into pause through Pause().
                    if (CheckBox_Ready.Checked == true)
                    {
                        Pause();
                    }

                    UpdateVolumeMeter(0f);
                    // The lock is released here, and finally releases it again on every path.
                    rewLock = false;
                }
                else if (positionMs == 0 && PlayIndex != NextIndex)
                {
                    // Only the current track is left selected, the queued next is dropped and the
                    // next-track label is emptied.
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SelectedIndex = -1;
                    ListBox_PlayList.SelectedIndex = PlayIndex;
                    NextIndex = PlayIndex;
                    Label_NextMusic.Text = "";
                    if (RadioButton_Single.Checked == true && PlayIndex == NextIndex)
                    {
                        CheckBox_Repeat.Text = "Repeat";
                    }
                    rewLock = false;
                }
                else
                {
                    // Wraps around at the start. With 4 items, PlayIndex 0 becomes 3, and
                    // PlayIndex 2 becomes 1.
                    int index = (PlayIndex > 0) ? PlayIndex - 1 : ListBox_PlayList.Items.Count - 1;
                    PlayIndex = index; NextIndex = index;
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SelectedIndex = index;
                    ListBox_PlayList.Refresh();
                    // The anchor, current and old selection markers all move to the new index, so
                    // no range from the earlier selection remains.
                    selectionAnchor = PlayIndex;
                    selectionCurrent = PlayIndex;
                    oldCurrent = PlayIndex;
                    var playMusic = ListBox_PlayList.Items[index]?.ToString() ?? "";
                    // The path is appBasePath/music/<list text>. If the file is missing, the
                    // AudioFileReader constructor throws, and the catch below removes the entry.
                    var playMusicPath = Path.Combine(appBasePath, "music", playMusic);
                    // The old output is stopped and disposed before the reader it was reading from
                    // is disposed.
                    if (waveOut != null)
                    {
                        waveOut.Stop();
                    }
                    if (waveOut != null)
                    {
                        waveOut.Dispose();
                    }
                    if (audioFileReader != null)
                    {
                        audioFileReader.Dispose();
                    }
                    audioFileReader = new AudioFileReader(playMusicPath);
                    // SampleAggregator wraps the reader and raises MaximumCalculated, which goes
                    // to OnMaximumCalculated.
                    var sampleAggregator = new SampleAggregator(audioFileReader!);
                    sampleAggregator.MaximumCalculated += OnMaximumCalculated;
                    waveOut = new WaveOutEvent();
                    waveOut!.DesiredLatency = Latency;
                    // Passing false to this Init overload keeps the samples as float rather than
                    // converting them to 16-bit.
                    waveOut!.Init(sampleAggregator, false);
                    ApplyVolumeChange();
                    var totalMs = (int)audioFileReader.TotalTime.TotalMilliseconds;
                    if (waveformPanel != null)
                    {
                        var totalSecs = audioFileReader.TotalTime.TotalSeconds;
                        var panelWidth = waveformPanel.ClientSize.Width;
                        // One waveform point per pixel per second. Example: 180 s on a 600-pixel
                        // panel gives 108000 points.
                        var totalSamples = (int)(totalSecs * panelWidth); // 適度な解像度

                        waveformPanel.WaveformData = GetWaveformData(playMusicPath, totalSamples);
                        Hakei_Hyoji();
                    }
                    else
                    {
                        Console.WriteLine("waveformPanel が null のため、波形データの描画をスキップします。");
                    }

                    Label_PlayMusic.Text = playMusic;
                    Label_LengthTime.Text = IntToTime(totalMs);
                    Label_TotalTime.Text = Label_LengthTime.Text;
                    Label_NextMusic.Text = "";
                    Label_PlayTime.Text = IntToTime(0);
                    TrackBar_Time.Value = 0;
                    // The maximum is one above the length in milliseconds. Example: 200000 ms
                    // gives a maximum of 200001.
                    TrackBar_Time.Maximum = totalMs + 1;
                    // The previous transport state is restored on the new track: stopped calls
                    // Stop(false), paused calls Pause(), playing calls waveOut.Play(). timer1 is
                    // restarted for the last two.
                    if (isPlaying == false && isPaused == false)
                    {
                        Stop(false);
                    }
                    else
                    {
                        if (isPlaying == true && isPaused == true)
                        {
                            Pause();
                        }
                        else if (isPlaying == true && isPaused == false)
                        {
                            waveOut.Play();
                        }
                        if (timer1 != null)
                        {
                            timer1.Start();
                        }
                    }
                    if (RadioButton_Single.Checked == true && PlayIndex == NextIndex)
                    {
                        CheckBox_Repeat.Text = "Repeat";
                    }
                    UpdateVolumeMeter(0f);
                    Arrow();
                    // isFadeOutCanceled is set after a track change, as Ffw also does.
                    isFadeOutCanceled = true;
                    ListCount();
                    rewLock = false;
                }
            }
            catch (Exception ex)
            {
                rewLock = false;
                // The error report uses the list box text and the label "Rew". The removal helper
                // then drops the entry that failed to load.
                Error(ListBox_PlayList.Text, "Rew", ex.Message);
                RemoveMissingTrackOnRew();
            }
            finally
            {
                // This always runs, including after RemoveMissingTrackOnRew, so the stop handler is never left
                // detached from a live player.
                if (waveOut != null)
                {
                    waveOut.PlaybackStopped += OnPlaybackStopped;
                }
                // Clearing isRewProcessing here means it is reset on success and on failure alike.
                isRewProcessing = false;
                rewLock = false;
            }
        }
        /// <summary>
        /// Shows a warning naming the entry at PlayIndex, then removes the selected entries, or
        /// PlayIndex if nothing is selected, and selects the entry that follows. Afterwards it
        /// stops the player without flags through Stop(false).
        /// </summary>
        public void RemoveMissingTrackOnRew()
        {
            if (ListBox_PlayList.Items.Count == 0)
            {
                return;
            }
            MessageBox.Show(
                "" + ListBox_PlayList.Items[PlayIndex] + " は [musicフォルダ] に存在しません。"
                + "\n他のウィンドウで削除された可能性があります。"
                + "\nリストから除外されます。",
                "ファイルが見つかりません",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning
            );
            // The indices are sorted ascending and removed from the highest down, so an earlier
            // removal never shifts one still to come. Example: for {2,5}, 5 is removed, then 2.
            List<int> removeTargets = ListBox_PlayList.SelectedIndices.Cast<int>().OrderBy(i => i).ToList();
            if (removeTargets.Count == 0)
            {
                removeTargets.Add(PlayIndex);
            }
            for (int i = removeTargets.Count - 1; i >= 0; i--)
            {
                ListBox_PlayList.Items.RemoveAt(removeTargets[i]);
            }
            Label_PlayMusic.Text = "";
            Label_NextMusic.Text = "";
            if (ListBox_PlayList.Items.Count > 0)
            {
                // The lowest removed index now holds the entry that followed it. Past the end it
                // wraps to 0. Example: removing index 3 from 4 items leaves 3 items, and 3 becomes
                // 0.
                int newIndex = removeTargets[0];
                if (newIndex >= ListBox_PlayList.Items.Count)
                {
                    newIndex = 0;
                }
                ListBox_PlayList.SetSelected(newIndex, true);
                PlayIndex = newIndex; NextIndex = newIndex;
            }
            else
            {
                // With an empty list, both indices are reset to 0 and the waveform is reset.
                PlayIndex = 0; NextIndex = 0;
                Hakei_Reset();
            }
            Stop(false);
            // isChangeList is true only when entries remain.
            isChangeList = ListBox_PlayList.Items.Count != 0;
            Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();
            ListBox_PlayList.Focus();
        }

        private void Button_Ffw_Click(object sender, EventArgs e)
        {
            if (ListBox_PlayList.Items.Count != 0)
            {
                // The stop is marked as a user skip before Ffw tears the player down.
                lastStopReason = PlaybackStopReason.FFwStop;
                wasManuallyStopped = true;
                Ffw();
                ListBox_PlayList.Focus();
            }
        }
        /// <summary>
        /// Moves to the next track. A queued NextIndex is taken as is, and with nothing queued the
        /// following entry is used. Only a stopped or paused player loads the new track here. When
        /// playing, isPlaying is cleared and no player is built.
        /// </summary>
        public void Ffw()
        {
            if (ListBox_PlayList.Items.Count == 0)
            {
                return;
            }

            // SingleStop のときに複数選択されてたら単曲に戻す
            if (!isPlaying && ListBox_PlayList.SelectedItems.Count > 1)
            {
                ListBox_PlayList.ClearSelected();
                ListBox_PlayList.SetSelected(PlayIndex, true);
                NextIndex = PlayIndex;
                return;
            }
            isFadingIn = false;
            TrackBar_Vol.Enabled = true;

            // This prevents re-entry while a skip is in progress. Both flags are always cleared in
            // the finally block or in RemoveMissingTrackOnFfw.
            if (ffwLock || isSwitchingTrack)
            {
                return;
            }
            ffwLock = true;
            isSwitchingTrack = true;

            // The list scroll is adjusted before the old player is released.
            AdjustListBoxScrollForNext();

            // Errors from stopping or disposing the old output are ignored so the skip continues,
            // and both references are nulled so that nothing stale is reused.
            if (waveOut != null)
            {
                try { waveOut.Stop(); }
                catch { }
                try { waveOut.Dispose(); }
                catch { }
                waveOut = null;
            }
            audioFileReader?.Dispose();
            audioFileReader = null;

            timer1?.Stop();
            // The time bar is reset and redrawn right away, before any new track is loaded.
            TrackBar_Time.Value = 0;
            TrackBar_Time.Refresh();
            try
            {
                // Nothing is queued, so the selection advances by one and wraps from the last
                // entry to 0. Example: with 5 items, 4 becomes 0 and 1 becomes 2.
                if (PlayIndex == NextIndex)
                {
                    if (PlayIndex == ListBox_PlayList.Items.Count - 1)
                    {
                        ListBox_PlayList.ClearSelected();
                        ListBox_PlayList.SetSelected(0, true);
                    }
                    else
                    {
                        ListBox_PlayList.ClearSelected();
                        ListBox_PlayList.SetSelected(NextIndex + 1, true);
                    }
                    // PlayIndex is read back from the list's selection so both stay in step.
                    PlayIndex = ListBox_PlayList.SelectedIndex;
                    NextIndex = PlayIndex;
                    selectionAnchor = PlayIndex;
                    selectionCurrent = PlayIndex;
                    oldCurrent = PlayIndex;

                    // A playing track only has isPlaying cleared. A stopped or paused player loads
                    // the new track at once.
                    if (isPlaying && !isPaused)
                    {
                        isPlaying = false; // timer1の残存処理封じ
                    }
                    else
                    {
                        ApplyFastLoadOrFallback();
                    }

                    // timer1 is restarted only for a paused player, which keeps its position
                    // display active.
                    if (isPaused)
                    {
                        timer1?.Start();
                    }
                }
                else
                {
                    // A queued track exists, so NextIndex becomes the current track and the queue
                    // collapses onto it.
                    ListBox_PlayList.ClearSelected();
                    PlayIndex = NextIndex;
                    NextIndex = PlayIndex;
                    selectionAnchor = PlayIndex;
                    selectionCurrent = PlayIndex;
                    oldCurrent = PlayIndex;

                    if (isPaused) // ポーズ中に次へ
                    {
                        // The new player is loaded before the entry is selected again.
                        ApplyFastLoadOrFallback();
                        ListBox_PlayList.SetSelected(NextIndex, true);
                    }
                    else
                    {
                        // When not paused, only the flag, selection, title label and time bar
                        // change here, and no player is built.
                        isPlaying = false;
                        ListBox_PlayList.SetSelected(NextIndex, true);
                        Label_PlayMusic.Text = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";
                        TrackBar_Time.Value = 0;
                    }

                    ListBox_PlayList.Refresh();
                    // selectedIndices is reduced to the single new current index.
                    selectedIndices.Clear();
                    selectedIndices.Add(PlayIndex);
                    Label_NextMusic.Text = "";
                    if (RadioButton_Single.Checked == true)
                    {
                        CheckBox_Repeat.Text = "Repeat";
                    }
                }
                // These steps run after either branch. They refresh the waveform, reset the meter
                // and set isFadeOutCanceled.
                Hakei_Hyoji();
                UpdateVolumeMeter(0f);
                Arrow();
                ListCount();
                isFadeOutCanceled = true;
            }
            catch (Exception ex)
            {
                // Any failure during the skip, including a missing file in the fallback load,
                // removes the track through RemoveMissingTrackOnFfw.
                Error(ListBox_PlayList.Text, "Skip", ex.Message);
                RemoveMissingTrackOnFfw();
            }
            finally
            {
                // Both locks are released here whether the skip succeeded or failed.
                isSwitchingTrack = false;
                ffwLock = false;
            }
        }
        /// <summary>
        /// Loads the track at PlayIndex. If a preloaded reader and output both exist, they are
        /// adopted. Otherwise both are built from the file. Either way the position, time bar,
        /// waveform and labels are reset, and PrepareNextTrack then preloads the entry after it.
        /// </summary>
        private void ApplyFastLoadOrFallback()
        {
            if (nextAudioFileReader != null && nextWaveOut != null)
            {
                audioFileReader = nextAudioFileReader;
                waveOut = nextWaveOut;
                // The preload slots are cleared after adoption, so the same objects are not held
                // in two places and PrepareNextTrack can fill the slots again.
                nextAudioFileReader = null;
                nextWaveOut = null;

                int totalMs = (int)audioFileReader.TotalTime.TotalMilliseconds;
                TrackBar_Time.Maximum = totalMs + 1;

                string fileName = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";
                string filePath = Path.Combine(appBasePath, "music", fileName);
                if (waveformPanel != null)
                {
                    // Same resolution as in Rew, written in milliseconds. Example: 240000 ms on a
                    // 500-pixel panel gives 120000 points.
                    int width = (int)(totalMs / 1000f * waveformPanel.ClientSize.Width); // ← 解像度を合わせる
                    waveformPanel.WaveformData = GetWaveformData(filePath, width); // ← これだけで波が変わる
                }

                audioFileReader.CurrentTime = TimeSpan.Zero;

                Label_LengthTime.Text = IntToTime(totalMs);
                Label_TotalTime.Text = IntToTime(totalMs);
                Label_PlayMusic.Text = fileName;
                Label_NextMusic.Text = "";
                TrackBar_Time.Value = 0;
                Label_PlayTime.Text = IntToTime(0);

                PrepareNextTrack(); // 次の次も準備しておく
                return;
            }

            // フォールバック：通常のroadを実行
            string playMusic = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";
            string playMusicPath = Path.Combine(appBasePath, "music", playMusic);

            // This throws if the file is gone. The exception reaches Ffw's catch, which removes
            // the track.
            audioFileReader = new AudioFileReader(playMusicPath);
            var sampleAggregator = new SampleAggregator(audioFileReader);
            // Here the meter event is passed straight to UpdateVolumeMeter through a lambda.
            sampleAggregator.MaximumCalculated += (s, level) => UpdateVolumeMeter(level);

            waveOut = new WaveOutEvent();
            waveOut.DesiredLatency = Latency;
            waveOut.Init(sampleAggregator, false);
            // On this path the volume is applied to the new output before its length is read.
            ApplyVolumeChange();

            // This is milliseconds, matching TrackBar_Time and IntToTime.
            int lengthMs = (int)audioFileReader.TotalTime.TotalMilliseconds;
            TrackBar_Time.Maximum = lengthMs + 1;

            if (waveformPanel != null)
            {
                int width = (int)(lengthMs / 1000f * waveformPanel.ClientSize.Width);
                waveformPanel.WaveformData = GetWaveformData(playMusicPath, width);
            }

            audioFileReader.CurrentTime = TimeSpan.Zero;

            Label_LengthTime.Text = IntToTime(lengthMs);
            Label_TotalTime.Text = IntToTime(lengthMs);
            Label_PlayMusic.Text = playMusic;
            Label_NextMusic.Text = "";
            TrackBar_Time.Value = 0;
            Label_PlayTime.Text = IntToTime(0);

            PrepareNextTrack(); // 次の次も準備しておく
        }
        /// <summary>
        /// Shows the same warning and uses the same removal and reselection as the Rew helper. In
        /// addition it stops and disposes the player, stops timer1, clears isPlaying and isPaused,
        /// and releases both Ffw locks itself. On an empty list it returns early, and Ffw's finally
        /// still releases the locks.
        /// </summary>
        public void RemoveMissingTrackOnFfw()
        {
            try
            {
                if (ListBox_PlayList.Items.Count == 0)
                    return;

                MessageBox.Show(
                    "" + ListBox_PlayList.Items[PlayIndex] + " は [musicフォルダ] に存在しません。"
                    + "\n他のウィンドウで削除された可能性があります。"
                    + "\nリストから除外されます。",
                    "ファイルが見つかりません",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                // 再生停止・リソース解放
                waveOut?.Stop();
                waveOut?.Dispose();
                audioFileReader?.Dispose();
                waveOut = null;
                audioFileReader = null;
                timer1?.Stop();
                // 削除対象
                List<int> skipTargets = ListBox_PlayList.SelectedIndices.Cast<int>().OrderBy(i => i).ToList();
                if (skipTargets.Count == 0)
                {
                    skipTargets.Add(PlayIndex);
                }
                for (int i = skipTargets.Count - 1; i >= 0; i--)
                {
                    ListBox_PlayList.Items.RemoveAt(skipTargets[i]);
                }
                // 選曲位置・表示復元
                if (ListBox_PlayList.Items.Count > 0)
                {
                    // The first removed index selects the entry that slid into its place, or 0 if
                    // it is now past the end.
                    int newIndex = skipTargets[0];
                    if (newIndex >= ListBox_PlayList.Items.Count)
                    {
                        newIndex = 0;
                    }
                    ListBox_PlayList.SetSelected(newIndex, true);
                    PlayIndex = newIndex;
                    NextIndex = newIndex;
                    Label_NextMusic.Text = "";
                }
                else
                {
                    PlayIndex = 0;
                    NextIndex = 0;
                    Label_PlayMusic.Text = "";
                    Label_NextMusic.Text = "";
                    // With an empty list, both titles are cleared and the waveform display is
                    // refreshed.
                    Hakei_Hyoji();
                }
                // 状態リセット
                isPlaying = false;
                isPaused = false;
                TrackBar_Time.Value = 0;
                Label_PlayTime.Text = IntToTime(0);
                isChangeList = ListBox_PlayList.Items.Count != 0;
                Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();
                ListBox_PlayList.Focus();
                isSwitchingTrack = false;
                ffwLock = false;
            }
            catch (Exception ex)
            {
                isSwitchingTrack = false;
                ffwLock = false;
                // A failure inside the helper still releases both locks, then reports under the
                // "File Missing" label.
                Error("DFFw処理中", "File Missing", ex.Message);
            }
        }

        /// <summary>
        /// Ignored on an empty list, while playing without pause, or while a fade-out is requested.
        /// Otherwise it stores the volume bar value as the fade target, locks the bar, flags the
        /// fade-in, starts fadeInWatch and then calls Play(). The stopwatch is started before
        /// Play() so that the elapsed time counts from the click.
        /// </summary>
        private void Button_FadeIn_Click(object sender, EventArgs e)
        {
            if (ListBox_PlayList.Items.Count == 0)
            {
                return;
            }
            if (isPlaying && !isPaused)
            {
                return;
            }
            if (isFadeOutRequested)
            {
                return;
            }

            // Fade-in目標音量を保存しておく
            fadeTargetVolume = TrackBar_Vol.Value;
            // The volume bar stays locked during the fade-in. Rew and Ffw unlock it when they
            // cancel the fade.
            TrackBar_Vol.Enabled = false;
            isFadingIn = true;
            // フェードインの開始
            fadeInWatch = Stopwatch.StartNew();
            UpdateVolumeMeter(0f);
            Play();
        }
        /// <summary>
        /// Starts a timed fade-out of the playing track. It needs a loaded output and reader, needs
        /// at least one second left, and applies only while playing and not paused.
        /// </summary>
        private void Button_FadeOut_Click(object sender, EventArgs e)
        {
            if (ListBox_PlayList.Items.Count == 0 || waveOut == null || audioFileReader == null)
            {
                return;
            }

            try
            {
                // The remaining time is the total length minus the reader's current position, in
                // milliseconds.
                double remainingTimeMs = (audioFileReader.TotalTime - audioFileReader.CurrentTime).TotalMilliseconds;
                if (remainingTimeMs < 1000) // 残り1秒未満は無視
                {
                    return;
                }

                // フェードイン中なら強制停止してフェードアウトに切り替える
                isFadingIn = false;

                // 再生中のみフェードアウト許可
                if (isPlaying && !isPaused)
                {
                    // The text box's leave handler runs first so that TextBox_Fo holds its settled
                    // value before it is parsed.
                    TextBox_Fo_Leave(TextBox_Fo, System.EventArgs.Empty);
                    isFadeOutRequested = true;
                    isStopToNext = true;
                    double targetDuration;
                    // The text is read as seconds. If it does not parse or is zero or less, the
                    // method returns, and finally clears the two flags set just above.
                    if (!double.TryParse(TextBox_Fo.Text, out targetDuration) || targetDuration <= 0)
                    {
                        return;
                    }
                    fadeDurationMs = targetDuration * 1000;
                    if (remainingTimeMs < fadeDurationMs)
                    {
                        // The fade is clamped to the remaining time less 10 ms, and never below 10
                        // ms. Example: a 5 s fade with 3000 ms left becomes 2990 ms.
                        fadeDurationMs = Math.Max(remainingTimeMs - 10, 10);
                    }
                    fadeOutWatch = Stopwatch.StartNew();
                    isFadingOut = true;
                    // The current output volume is the level the fade starts from.
                    peakVolume = waveOut.Volume;
                    if (timer2 != null)
                    {
                        // timer2 ticks every 5 ms, and each tick recomputes the volume from the
                        // stopwatch rather than stepping by a fixed amount.
                        timer2.Interval = 5;
                        timer2.Start();
                    }
                    Button_FadeOut.BackColor = Color.LightPink;
                    Button_FadeOut.ForeColor = Color.Black;
                    ListBox_PlayList.Focus();                
                }
            }
            catch (Exception ex)
            {
                // Off the UI thread, only the error report is sent to it. On the UI thread, the
                // error is reported and Stop(true) follows.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        Error(ListBox_PlayList.Text, "Fade Out", ex.Message);
                    }));
                }
                else
                {
                    Error(ListBox_PlayList.Text, "Fade Out", ex.Message);
                    Stop(true);
                }
            }
            finally
            {
                // If no fade actually started, the request flags are cleared so Rew and fade-in do
                // not see a pending fade.
                if (!isFadingOut)
                {
                    isFadeOutRequested = false;
                    isStopToNext = false;
                }
            }
        }
        /// <summary>
        /// The volume falls in a straight line: peakVolume × (1 − elapsed/duration). Example: peak
        /// 0.8, duration 4000 ms and 1000 ms elapsed give 0.6. Once progress reaches 1, the volume
        /// is set to 0, timer2 and the stopwatch stop, and FadeOut ends playback.
        /// </summary>
        private void Timer2_Tick(object? sender, EventArgs e)
        {
            if (waveOut == null || fadeOutWatch == null)
            {
                return;
            }

            double elapsedMs = fadeOutWatch.Elapsed.TotalMilliseconds;
            double progress = elapsedMs / fadeDurationMs;

            if (progress >= 1.0)
            {
                waveOut.Volume = 0;
                timer2?.Stop();
                fadeOutWatch!.Stop();
                isFadingOut = false;
                FadeOut();
                return;
            }
            float newVolume = (float)(peakVolume * (1.0 - progress));
            // The result is clamped at 0 so the volume never goes negative.
            waveOut.Volume = Math.Max(0, newVolume);
        }
        /// <summary>
        /// Ends a finished fade-out on the UI thread. It stops both timers, resets the button
        /// colour, records the stop reason, then disposes the output and the reader. finally clears
        /// the three fade flags even if an error occurs.
        /// </summary>
        private void FadeOut()
        {
            try
            {
                // Invokeが必要ならメインスレッドで実行に切り替え
                if (this.InvokeRequired)
                {
                    // Called from another thread, the method runs itself again through Invoke and
                    // returns, so everything below runs only on the UI thread.
                    this.Invoke(new Action(FadeOut));
                    return;
                }
                timer1?.Stop();
                timer2?.Stop();
                isFadeOutRequested = false;
                UpdateFadeOutButtonColor();
                // The stop reason and manual flag are set before the output is stopped and
                // released.
                lastStopReason = PlaybackStopReason.FOStop;
                wasManuallyStopped = true;
                isStopToNext = false;

                // The output is stopped and disposed before the reader it reads from.
                if (waveOut != null)
                {
                    waveOut.Stop();
                    waveOut.Dispose();
                    waveOut = null;
                }

                if (audioFileReader != null)
                {
                    audioFileReader.Position = 0; // 再生初期位置に戻す
                    audioFileReader.Dispose();
                    audioFileReader = null;
                }
                TrackBar_Time.Value = 0;
                TrackBar_Time.Refresh();
            }
            catch (Exception ex)
            {
                // As in the click handler, only the UI-thread path also calls Stop(true) after
                // reporting.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        Error(ListBox_PlayList.Text, "Fade Out", ex.Message);
                    }));
                }
                else
                {
                    Error(ListBox_PlayList.Text, "Fade Out", ex.Message);
                    Stop(true);
                }
            }
            finally
            {
                isFadingOut = false;
                isStopToNext = false;
                isFadeOutRequested = false;
            }
        }
    }
}
