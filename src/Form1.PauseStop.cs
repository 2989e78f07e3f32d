/*
 * Runs the playlist player's lifecycle on a Windows Forms form using NAudio: it cues a track
 * paused, stops and resets, advances when a track ends, and drops unreadable files from the list.
 * PrepareAudio builds an AudioFileReader, routes it through a SampleAggregator into a
 * WaveOutEvent, and Stop tears both down and refreshes the labels and waveform for the row that
 * PlayIndex and NextIndex now point at. When an output stops, OnPlaybackStopped uses the
 * isPlaying, isPaused and isStopping flags and lastStopReason to decide whether the track ended by
 * itself; if so, HandlePlaybackTransitionAsync picks the next row from the repeat, all/single and
 * ready settings. PlayIndex is the row being played and NextIndex the row cued after it, and the
 * two are equal when nothing different is cued. Failures during Pause or Stop are logged to
 * log/error.txt and handled as a missing file, so the affected rows are removed and a warning is
 * shown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using NAudio.Wave;

namespace Mob
{
    public partial class Form1 : Form
    {
        //-----------------------
        // 曲終了時は次曲に移動
        //-----------------------

        private async Task HandlePlaybackTransitionAsync()
        {
            // NextIndex is captured before anything else because later steps reset it to
            // PlayIndex; when it differs from PlayIndex a row was cued during playback, and that
            // row wins over the normal next-row rule in both the repeat and non-repeat branches.
            int cuedIndex = NextIndex;

            // タイマー停止
            if (timer1 != null)
            {
                // timer1 drives the position display through Timer1_Tick, and timer2 is the timer
                // CancelFadeOut stops, so both go quiet before the next track is chosen.
                timer1.Stop();
            }
            else
            {
                Console.WriteLine($"timer1 が null のため Stop() を呼び出せません。");
            }

            if (timer2 != null)
            {
                timer2.Stop();
            }
            else
            {
                Console.WriteLine($"timer2 が null のため Stop() を呼び出せません。");
            }

            // 状態初期化
            isReadyStatus = false;
            // The state flags are cleared up front, so the Play, Pause or Stop calls below all
            // start from a stopped state.
            isPlaying = false;
            isPaused = false;

            UpdateVolumeMeter(0f);
            ResetButtonColors();

            // Clearing first means the single SetSelected call in each branch leaves exactly one
            // selected row, which the SelectedIndex read after the branches relies on.
            ListBox_PlayList.ClearSelected();

            // The checkbox and radio states are read once here and used after the awaits below, so
            // the whole transition follows one set of settings.
            Boolean repeat = CheckBox_Repeat.Checked;
            Boolean all = RadioButton_All.Checked;
            Boolean single = RadioButton_Single.Checked;
            Boolean isReady = CheckBox_Ready.Checked;

            // With Repeat on, the list never runs out: in All mode the last row wraps to the
            // first, and in single mode the same row is selected again.
            if (repeat == true)
            {
                if (PlayIndex == cuedIndex)
                {
                    if (all)
                    {
                        // With TopIndex 10, a client height of 200 and ItemHeight 20, ten rows
                        // fit, so rows 10–19 are visible and currentLastVisibleIndex is 19; the
                        // integer division drops a partly visible bottom row.
                        int currentFirstVisibleIndex = ListBox_PlayList.TopIndex;
                        int visibleItems = ListBox_PlayList.ClientSize.Height / ListBox_PlayList.ItemHeight;
                        int currentLastVisibleIndex = currentFirstVisibleIndex + visibleItems - 1;

                        // 次の選択位置が可視範囲の最終行にあるか
                        bool willReachLastVisible = PlayIndex == currentLastVisibleIndex;

                        // The last row wraps to row 0 without touching TopIndex, so the list
                        // scrolls to the top only through SetSelected's own scrolling.
                        if (PlayIndex == ListBox_PlayList.Items.Count - 1)
                        {
                            ListBox_PlayList.SetSelected(0, true);
                        }
                        else
                        {
                            ListBox_PlayList.SetSelected(PlayIndex + 1, true);

                            // 可視範囲の最終行に達する場合は視点を1つ下げる
                            if (willReachLastVisible)
                            {
                                // Continuing the example, PlayIndex 19 selects row 20 and sets it
                                // as TopIndex, so rows 20–29 are shown when enough rows follow.
                                ListBox_PlayList.TopIndex = PlayIndex + 1;
                            }
                        }
                    }
                    else
                    {
                        //現在選択している曲（index番目の曲）を取得
                        ListBox_PlayList.SetSelected(PlayIndex, true);
                    }
                }
                else
                {
                    // ① 選択前の可視範囲を取得
                    int firstVisibleBefore = ListBox_PlayList.TopIndex;
                    // Same visible-range arithmetic as above, measured before the selection moves
                    // so the check below compares against the old view.
                    int visibleCount = ListBox_PlayList.ClientSize.Height / ListBox_PlayList.ItemHeight;
                    int lastVisibleBefore = firstVisibleBefore + visibleCount - 1;

                    // ② 選択を変更（範囲外なら自動スクロールされる）
                    ListBox_PlayList.SetSelected(cuedIndex, true);
                    // Refresh repaints the list with the new selection before TopIndex is
                    // adjusted.
                    ListBox_PlayList.Refresh();

                    // ③ 元の可視範囲から外れていた場合だけ補正（範囲内ならそのままでOK）
                    if (cuedIndex < firstVisibleBefore || cuedIndex > lastVisibleBefore)
                    {
                        // Example: rows 10–19 visible and cuedIndex 25, so TopIndex becomes 25 and
                        // the cued row sits at the top; a cued row already in view leaves the
                        // scroll position alone.
                        ListBox_PlayList.TopIndex = cuedIndex;
                    }
                }

                // Each branch above leaves one row selected, so PlayIndex takes it, NextIndex is
                // made equal so no cue carries over into the new track, and the range-selection
                // markers restart at that row.
                PlayIndex = ListBox_PlayList.SelectedIndex;
                NextIndex = PlayIndex;
                selectionAnchor = PlayIndex; // 範囲選択の基点
                selectionCurrent = PlayIndex; // 範囲選択の現在位置
                oldCurrent = PlayIndex; // 範囲選択の古い位置

                if (single)
                {
                    CheckBox_Repeat.Text = "Repeat";
                }

                // リピート再生の場合
                // 次曲のファイルを取得 -> 再生

                string selectedFile = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";
                string filePath = Path.Combine(appBasePath, "music", selectedFile);


                // A blank row or a file no longer in the music folder ends the transition with
                // only a console message, leaving the row selected and nothing playing; the status
                // updates at the end of the method are skipped too.
                if (string.IsNullOrWhiteSpace(selectedFile) || !File.Exists(filePath))
                {
                    Console.WriteLine($"再生ファイルが見つかりません: {filePath}");
                    return;
                }

                // The length and waveform are loaded before Play or Pause, so the labels and
                // trackbar already describe the new track; the file work inside runs on a worker
                // thread while the form stays responsive.
                await LoadWaveformAndUpdateUIAsync(filePath, selectedFile);

                Arrow();

                // With Ready checked the new track is only cued: Stop(true) rebuilds the display,
                // and Pause, finding nothing loaded, prepares the audio for the selected row and
                // leaves it paused at position 0.
                if (isReady)
                {
                    Stop(true);
                    Pause();
                }
                else
                {
                    Play();
                }
            }
            else
            {
                // With Repeat off, All mode stops after the last row, and single mode stops after
                // the current track unless another row was cued.
                if (PlayIndex == cuedIndex)
                {
                    if (all)
                    {
                        //一番下の行の曲かどうか計算をしながら、
                        // リストボックスに指定したアイテムにフォーカスを設定する。

                        int currentFirstVisibleIndex = ListBox_PlayList.TopIndex;
                        int visibleItems = ListBox_PlayList.ClientSize.Height / ListBox_PlayList.ItemHeight;
                        int currentLastVisibleIndex = currentFirstVisibleIndex + visibleItems - 1;

                        // 次の選択位置が可視範囲の最終行にあるか
                        bool willReachLastVisible = PlayIndex == currentLastVisibleIndex;

                        // 最終行かどうか確認
                        if (PlayIndex == ListBox_PlayList.Items.Count - 1)
                        {
                            // 最後の曲で止まる → 最終曲にフォーカス
                            ListBox_PlayList.SetSelected(PlayIndex, true);
                            // Stop(true) resets the player with the last row shown again;
                            // returning here skips the status updates at the end of the method.
                            Stop(true);
                            return;
                        }
                        else
                        {
                            ListBox_PlayList.SetSelected(PlayIndex + 1, true);

                            // 可視範囲の最終行に達する場合は視点を1つ下げる
                            if (willReachLastVisible)
                            {
                                ListBox_PlayList.TopIndex = PlayIndex + 1;
                            }
                        }
                    }
                    else
                    {
                        ListBox_PlayList.SetSelected(PlayIndex, true);
                        // これしないとストップしない
                        TrackBar_Time.Value = 0;
                        // Returning here leaves the finished single track selected with no new
                        // audio loaded, and the status updates below are skipped.
                        return;
                    }
                }
                else
                {
                    // ① 選択前の可視範囲を取得
                    int firstVisibleBefore = ListBox_PlayList.TopIndex;
                    int visibleCount = ListBox_PlayList.ClientSize.Height / ListBox_PlayList.ItemHeight;
                    int lastVisibleBefore = firstVisibleBefore + visibleCount - 1;

                    // ② 選択を変更（範囲外なら自動スクロールされる）
                    ListBox_PlayList.SetSelected(cuedIndex, true);
                    ListBox_PlayList.Refresh();

                    // ③ 元の可視範囲から外れていた場合だけ補正（範囲内ならそのままでOK）
                    if (cuedIndex < firstVisibleBefore || cuedIndex > lastVisibleBefore)
                    {
                        ListBox_PlayList.TopIndex = cuedIndex;
                    }
                }

                // As in the repeat branch, PlayIndex follows the single selected row and NextIndex
                // matches it, but the range-selection markers are not reset here.
                PlayIndex = ListBox_PlayList.SelectedIndex;
                NextIndex = PlayIndex;

                if (single)
                {
                    CheckBox_Repeat.Text = "Repeat";

                    // In single mode with Ready, the row is cued paused; without Ready, the branch
                    // that is taken ends in Stop(true).
                    if (isReady)
                    {
                        Stop(true);
                        Pause();
                    }
                    else
                    {
                        if (PlayIndex == NextIndex)
                        {
                            Stop(true);
                            return;
                        }
                        else
                        {
                            Play();
                        }
                    }
                }
                else
                {

                    // リピート再生ではない場合
                    // 次曲のファイルを取得 -> 再生

                    string selectedFile = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";
                    string filePath = Path.Combine(appBasePath, "music", selectedFile);

                    // Same missing-file handling as the repeat branch: console message and return,
                    // with nothing loaded.
                    if (string.IsNullOrWhiteSpace(selectedFile) || !File.Exists(filePath))
                    {
                        Console.WriteLine($"再生ファイルが見つかりません: {filePath}");
                        return;
                    }

                    await LoadWaveformAndUpdateUIAsync(filePath, selectedFile);

                    Arrow();

                    // Same Ready handling as the repeat branch: cue the track paused, or play it
                    // straight away.
                    if (isReady)
                    {
                        Stop(true);
                        Pause();
                    }
                    else
                    {
                        Play();
                    }
                }
            }

            // Reached only on paths that did not return early; clearing both fields means the next
            // stop event starts without a leftover manual flag or reason.
            Hakei_Hyoji(); // 画像表示を更新（再生中/停止中）
            ListCount();
            wasManuallyStopped = false;
            lastStopReason = PlaybackStopReason.None;
        }

        // 停止の理由（None は未設定フィールドの既定値）
        private enum PlaybackStopReason
        {
            None = 0,
            /// <summary>
            /// ManualStop is set by the Stop button while the output is playing or paused, and
            /// OnPlaybackStopped then does nothing further for that event.
            /// </summary>
            ManualStop,
            /// <summary>
            /// FFwStop makes the stop handler start the newly selected row, and FOStop hands the
            /// decision to the Play/Stop radio buttons.
            /// </summary>
            FFwStop,
            FOStop,
        }

        //-----------------------
        // 再生停止イベント
        //-----------------------
        private async void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            // An output built off the UI thread raises this on NAudio's thread.
            if (InvokeRequired)
            {
                // The call is re-queued onto the UI thread only while the form still has a live
                // handle; BeginInvoke returns at once, so the audio thread is not held while the
                // transition runs, and the finally block below runs in the re-queued call.
                if (!IsDisposed && IsHandleCreated)
                {
                    try { BeginInvoke(new Action(() => OnPlaybackStopped(sender, e))); }
                    catch { }
                }
                return;
            }

            // The try/finally spans the awaits, so the reset and unsubscription in finally happen
            // only after the whole transition has finished.
            try
            {
                // 曲の自然終了（理由より先に判定する）
                if (sender == waveOut && isPlaying && !isPaused && !isStopping)
                {
                    // A natural end needs the event to come from the current output while it was
                    // playing unpaused with no Stop in progress; Stop sets isStopping and nulls
                    // waveOut, so stops it causes fall through to the reason checks, and an output
                    // error is logged and stopped instead of advancing.
                    if (e.Exception != null)
                    {
                        Error(ListBox_PlayList.Text, "PlaybackStopped", e.Exception.Message);
                        Stop(true);
                    }
                    else
                    {
                        await HandlePlaybackTransitionAsync();
                    }
                }
                else if (lastStopReason == PlaybackStopReason.FFwStop)
                {
                    // Ffw selected the new row but started nothing; paused means already cued.
                    if (!isPlaying && !isPaused)
                    {
                        Play();
                    }
                }
                else if (lastStopReason == PlaybackStopReason.FOStop)
                {
                    // After a fade-out stop, the Play radio button continues to the next track as
                    // on a natural end, and the Stop radio button resets the player; with neither
                    // checked nothing more happens.
                    if (RadioButton_Play.Checked)
                    {
                        await HandlePlaybackTransitionAsync();
                    }
                    else if (RadioButton_Stop.Checked)
                    {
                        Stop(true);
                    }
                }
                // ManualStop and other outputs: Stop has done the UI work already.
            }
            finally
            {
                // This runs for every stop the handler processes, so each reason is used once, and
                // the stopped output's handler is removed so that output cannot call back into the
                // form again.
                lastStopReason = PlaybackStopReason.None;
                wasManuallyStopped = false;
                if (sender is WaveOutEvent stopped)
                {
                    stopped.PlaybackStopped -= OnPlaybackStopped;
                }
            }
        }

        //-----------------------
        // 次曲の表示準備（プレーヤーは作らない）
        //-----------------------
        private async Task LoadWaveformAndUpdateUIAsync(string filePath, string fileName)
        {
            // Play starts from the bar, which still holds the last track's end position.
            TrackBar_Time.Value = 0;
            Label_PlayTime.Text = IntToTime(0);

            // The panel width is read on the UI thread before Task.Run because the worker must not
            // touch controls; with no panel the width is 0, which asks for zero waveform slots.
            int panelWidth = (waveformPanel != null) ? waveformPanel.ClientSize.Width : 0;

            var (lengthMs, waveform) = await Task.Run(() =>
            {
                int ms;
                using (var reader = new AudioFileReader(filePath))
                {
                    ms = (int)reader.TotalTime.TotalMilliseconds;
                }
                // Slots are seconds times panel width: a 180 000 ms track on a 600-pixel panel
                // asks GetWaveformData for 180 × 600 = 108 000 points; the reader only measures
                // the length and is closed before the waveform pass reads the file.
                return (ms, GetWaveformData(filePath, (int)(ms / 1000.0f * panelWidth)));
            });

            // The maximum is one past the length, as in PrepareAudio, so a position equal to the
            // full length still fits; the remaining-time and total labels both start at the full
            // length.
            TrackBar_Time.Maximum = lengthMs + 1;
            Label_LengthTime.Text = IntToTime(lengthMs);
            Label_TotalTime.Text = IntToTime(lengthMs);
            Label_PlayMusic.Text = fileName;
            Label_NextMusic.Text = "";

            if (waveformPanel != null)
            {
                waveformPanel.WaveformData = waveform;
            }
        }

        //-----------------------
        // 再生・一時停止ボタンの色を戻す
        //-----------------------
        private void ResetButtonColors()
        {
            // Button_Stop is left alone: StopToNext reads its SkyBlue as state.
            Color fore = (colorThemeMode == 0) ? Color.FromArgb(64, 64, 64) : Color.White;

            // Theme 0 gets dark-gray text and every other theme white, undoing the active colours
            // that UpdatePlayPauseUI applies.
            Button_Play.BackColor = Color.Transparent;
            Button_Play.ForeColor = fore;
            Button_Pause.BackColor = Color.Transparent;
            Button_Pause.ForeColor = fore;
        }


        //-------------
        // 削除した場合
        //-------------
        public void RemoveMissingTrackOnPlay()
        {

            if (ListBox_PlayList.Items.Count == 0)
            {
                return; // リストが空なら何もしない
            }

            // 削除対象情報を取得
            string fileName = ListBox_PlayList.Items[PlayIndex].ToString();
            // The warning names the PlayIndex row, captured before removal, while the row removed
            // is the selected one, or PlayIndex when nothing is selected; only that single row is
            // removed.
            int index = ListBox_PlayList.SelectedIndex;
            if (index < 0) index = PlayIndex; // 選択なしなら再生中を対象に

            // 削除
            ListBox_PlayList.Items.RemoveAt(index);

            // 選択調整
            if (ListBox_PlayList.Items.Count > 0)
            {
                // 次に選ぶインデックスを安全に決定
                int newIndex;
                // The row that slid into the removed row's place is selected, or row 0 when the
                // last row went: with five rows and index 4 removed, four remain and 4 ≥ 4 gives
                // row 0.
                if (index >= ListBox_PlayList.Items.Count)
                {
                    // 削除前インデックスがリスト範囲外 → 先頭に戻す
                    newIndex = 0;
                }
                else
                {
                    newIndex = index;
                }

                ListBox_PlayList.SetSelected(newIndex, true);
                PlayIndex = newIndex;
                NextIndex = newIndex;
                Label_NextMusic.Text = "";
                // Stop(false) refreshes the labels and waveform for the new row, without
                // Stop(true)'s auto-advance and memory cleanup.
                Stop(false);

            }
            else
            {
                // リスト空なら初期化
                PlayIndex = 0;
                NextIndex = 0;

                // On an empty list Stop would return at once, so the output, reader and timer are
                // released directly here.
                Label_PlayMusic.Text = "";
                Label_NextMusic.Text = "";
                waveOut?.Stop();
                waveOut?.Dispose();
                waveOut = null;
                audioFileReader?.Dispose();
                audioFileReader = null;
                Hakei_Hyoji();
                timer1?.Stop();
            }

            
            // The warning is shown whether or not rows remain, after the list has already been
            // updated.
            MessageBox.Show($"{fileName} は [musicフォルダ] に存在しません。\n他のウィンドウで削除された可能性があります。\nリストから除外されます。", "ファイルが見つかりません",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

        }


        //-----------------------
        // プレイヤーーー始動ーーー
        //-----------------------
        private void Timer1_Tick(object? sender, EventArgs e)
        {
            // Ticks while paused or stopped do nothing, which is why Pause can leave timer1
            // running.
            if (audioFileReader == null || waveOut == null || waveOut.PlaybackState != NAudio.Wave.PlaybackState.Playing)
            {
                return;
            }

            int positionMs = (int)audioFileReader.CurrentTime.TotalMilliseconds;
            int remainingMs = (int)audioFileReader.TotalTime.TotalMilliseconds - positionMs;

            // フェードイン処理
            if (isFadingIn)
            {
                // progress is the elapsed share of fadeInTimeMs: with fadeInTimeMs 2000, 500 ms
                // elapsed and fadeTargetVolume 80, the volume is 80 × 0.25 / 100 = 0.2; a
                // stopwatch drives it, so late ticks don't stretch the ramp.
                double elapsedMs = fadeInWatch.Elapsed.TotalMilliseconds;
                double progress = elapsedMs / fadeInTimeMs;

                if (progress >= 1.0)
                {
                    // At completion the exact target volume is set, the volume trackbar is enabled
                    // again and focus returns to the list.
                    isFadingIn = false;
                    waveOut.Volume = fadeTargetVolume / 100f;
                    fadeInWatch.Stop();
                    TrackBar_Vol.Enabled = true;
                    ListBox_PlayList.Focus();
                }
                else
                {
                    waveOut.Volume = (float)(fadeTargetVolume * progress) / 100f;
                }

            }

            Label_PlayTime.Text = IntToTime(positionMs);
            // While playing, Label_LengthTime shows the time remaining, whereas Stop and
            // LoadWaveformAndUpdateUIAsync put the full length there.
            Label_LengthTime.Text = IntToTime(remainingMs);

            // positionMs の範囲チェック
            if (positionMs <= TrackBar_Time.Maximum)
            {
                // The maximum is length + 1, so a position read beyond it is clamped instead of
                // letting the TrackBar assignment throw.
                TrackBar_Time.Value = positionMs;
            }
            else
            {
                TrackBar_Time.Value = TrackBar_Time.Maximum;
            }

        }

        //--------------------------------------
        // errorをlog/error.txtに記録する
        //--------------------------------------
        public void Error(string name, string mode, string err)
        {
            try
            {
                // Each call appends one line of the form “[timestamp] [row text] [mode] [message]
                // ->” to log/error.txt under appBasePath, creating the folder when needed and
                // opening and closing the file per entry.
                string logDirectory = Path.Combine(appBasePath, "log");
                Directory.CreateDirectory(logDirectory);

                string logPath = Path.Combine(logDirectory, "error.txt");

                string timestampstr = (DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");

                using (var writer = new StreamWriter(logPath, true, System.Text.Encoding.UTF8))
                {
                    writer.WriteLine($"[{timestampstr}] [{name}] [{mode}] [{err}] ->");
                }
            }
            catch (Exception ex)
            {
                // A failure to write the log is shown in a message box instead of being thrown, so
                // callers logging from their own catch blocks carry on.
                MessageBox.Show($"ログ保存に失敗しました: {ex.Message}", "Error Logging", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }



        // ポーズボタンのクリック
        private void Button_Pause_Click(object? sender, EventArgs e)
        {

            if (ListBox_PlayList.Items.Count == 0)
            {
                return; // リストが空なら何もしない
            }


            Pause();
            // ポーズ時も矢印移動を有効にする
            ListBox_PlayList.Focus();
        }



        //----------------------
        // 一時停止（曲全体保持）
        //----------------------
        public void Pause()
        {

            if (ListBox_PlayList.Items.Count == 0)
            {
                return; // リストが空なら何もしない
            }

            try
            {
                // Any fade-in or fade-out is cancelled first, even when the track is already
                // paused, so the volume trackbar is usable afterwards.
                isFadingIn = false;
                TrackBar_Vol.Enabled = true;


                if (isFadingOut)
                {
                    CancelFadeOut();
                }

                // A second Pause while already paused returns here and does not resume; only the
                // finally block runs.
                if (isPaused == true)
                {
                    return;
                }

                // A playing track is paused where it is; timer1 keeps running, but Timer1_Tick
                // ignores ticks while the output is not in the Playing state.
                if (isPlaying == true)
                {
                    waveOut?.Pause(); // ＞｜機能（曲全体保持）の一時停止
                    timer1?.Start();  // タイマーを再スタート
                }
                else
                {

                    //------------------------
                    // 再生準備ができていない場合のみ
                    //------------------------

                    if (waveOut == null || audioFileReader == null)
                    {
                        // From a stopped state the audio is built for the selected row;
                        // PrepareAudio rebuilds only when the selection changed or nothing is
                        // loaded, and returns without building anything for a missing file.
                        PrepareAudio(TrackBar_Time.Value);
                        UpdateVolumeMeter(0);
                    }

                    if (audioFileReader != null)
                    {
                        // Whatever position PrepareAudio applied, the reader is rewound here, so a
                        // cue from a stopped state starts at the beginning.
                        audioFileReader.Position = 0; // 再生位置を 0 にリセット
                    }
                    else
                    {
                        Console.WriteLine($"audioFileReader が null のため Position をリセットできません。");
                    }

                    Label_PlayTime.Text = IntToTime(0);
                    TrackBar_Time.Value = 0;
                }

                UpdatePlayPauseUI();

                // A paused track keeps both flags true, so OnPlaybackStopped's natural-end check
                // fails and Stop treats it like a stopped track when choosing the row.
                isPaused = true;
                isPlaying = true;
                isFadeOutCanceled = true;

                // The two Insert menu items are disabled while a track is cued, and isReadyStatus
                // records the cued state.
                InsertIToolStripMenuItem.Enabled = false;
                InsertIToolStripMenuItem1.Enabled = false;
                isReadyStatus = true;

            }
            catch (Exception ex)
            {
                // The log names the selected row before RemoveMissingTrackOnPause removes it.
                Error(ListBox_PlayList.Text, "Pause", ex.Message);
                // 一時停止時にエラーが発生した場合は強制停止
                RemoveMissingTrackOnPause();
                // Any failure while pausing is handled as a missing file: RemoveMissingTrackOnPause removes the
                // selected items, or the current one, and warns.

            }
            finally
            {
                if (isFadingOut)
                {
                    isFadingOut = false;
                }
                isFadingIn = false;
            }

        }


        //----------------
        // フェードアウトのキャンセル
        //----------------
        private void CancelFadeOut()
        {
            if (isFadingOut == false)
                return;

            // Stopping timer2 and the stopwatch halts the fade, and the output volume jumps back
            // to peakVolume rather than keeping the partly faded level.
            timer2?.Stop();
            fadeOutWatch.Stop();
            isFadingOut = false;

            if (waveOut != null)
            {
                waveOut.Volume = (float)peakVolume;
            }
            else
            {
                Console.WriteLine($"waveOut が null のため、音量を戻せません。");
            }

            // Clearing isStopToNext drops a pending stop-after-fade, and the fade-out button
            // returns to its idle colours.
            isFadeOutRequested = false;
            isStopToNext = false;
            UpdateFadeOutButtonColor();

        }

        //----------------------
        // フェードアウトボタン用
        //----------------------
        private void UpdateFadeOutButtonColor()
        {
            // Theme 0 uses dark-gray text and themes 1–4 white; any other theme value leaves the
            // button unchanged, and Stop repeats the same colours inline.
            if (colorThemeMode == 0)
            {
                Button_FadeOut.ForeColor = Color.FromArgb(64, 64, 64);
                Button_FadeOut.BackColor = Color.Transparent;
            }
            else if (colorThemeMode == 1)
            {
                Button_FadeOut.ForeColor = Color.White;
                Button_FadeOut.BackColor = Color.Transparent;
            }
            else if (colorThemeMode == 2)
            {
                Button_FadeOut.ForeColor = Color.White;
                Button_FadeOut.BackColor = Color.Transparent;
            }
            else if (colorThemeMode == 3)
            {
                Button_FadeOut.ForeColor = Color.White;
                Button_FadeOut.BackColor = Color.Transparent;
            }
            else if (colorThemeMode == 4)
            {
                Button_FadeOut.ForeColor = Color.White;
                Button_FadeOut.BackColor = Color.Transparent;
            }
        }

        //--------------------------
        // 一時停止中にリストの項目を削除した場合
        //--------------------------
        public void RemoveMissingTrackOnPause()
        {

            if (ListBox_PlayList.Items.Count == 0)
            {
                return; // リストが空なら何もしない
            }

            // The name is read before removal because the warning at the end needs it.
            string fileName = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";

            // Indices are sorted ascending so the loop below can delete from the highest down;
            // with nothing selected, the playing row is removed.
            var selectedIndices = ListBox_PlayList.SelectedIndices.Cast<int>().OrderBy(i => i).ToList();
            if (selectedIndices.Count == 0)
                selectedIndices.Add(PlayIndex);

            // 再生強制停止
            waveOut?.Stop();
            // The output and reader are released before the list changes, so nothing keeps playing
            // from a row that is being removed.
            waveOut?.Dispose();
            audioFileReader?.Dispose();
            waveOut = null;
            audioFileReader = null;

            // 複数選択項目削除
            for (int i = selectedIndices.Count - 1; i >= 0; i--)
            {
                // Example: with rows 2 and 5 selected, 5 is removed first and then 2; removing 2
                // first would shift the old row 5 to index 4.
                ListBox_PlayList.Items.RemoveAt(selectedIndices[i]);
            }

            // 楽曲名表示をクリア
            Label_PlayMusic.Text = "";
            Label_NextMusic.Text = "";

            // 削除後に安全な位置を選ぶ
            if (ListBox_PlayList.Items.Count > 0)
            {
                // The lowest removed index becomes the new selection, the row that moved into its
                // place: six rows with 4 and 5 removed leave four, and 4 ≥ 4 wraps to row 0.
                int newIndex = selectedIndices[0];
                if (newIndex >= ListBox_PlayList.Items.Count)
                {
                    newIndex = 0; // 範囲外なら先頭
                }

                ListBox_PlayList.SetSelected(newIndex, true);
                PlayIndex = newIndex;
                NextIndex = newIndex;
            }
            else
            {
                // 全削除された場合
                PlayIndex = 0;
                NextIndex = 0;
                TrackBar_Time.Value = 0;
                Label_PlayTime.Text = IntToTime(0);
                Label_LengthTime.Text = "";
                Label_TotalTime.Text = "";
                waveOut?.Stop();
                waveOut?.Dispose();
                waveOut = null;
                audioFileReader?.Dispose();
                audioFileReader = null;
                timer1?.Stop();
                Hakei_Reset();
            }

            // 変更フラグ・件数表示
            isChangeList = ListBox_PlayList.Items.Count != 0;
            // isChangeList is true only while rows remain, and Label_Cnt is written directly from
            // the new count.
            Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();

            ListBox_PlayList.Focus();

            // 再生ボタンの色を戻す
            isPlaying = false;
            // The flags are cleared last, and the buttons take SystemColors.Control here rather
            // than the Transparent that ResetButtonColors uses.
            isPaused = false;
            isReadyStatus = false;
            Button_Play.BackColor = SystemColors.Control;
            Button_Pause.BackColor = SystemColors.Control;

            // 楽曲がフォルダ内に存在しない旨を通知
            MessageBox.Show($"{fileName} は [musicフォルダ] に存在しません。\n他のウィンドウで削除された可能性があります。\nリストから除外されます。", "ファイルが見つかりません",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        //----------------
        // オーディオエンジン始動
        //----------------
        private void PrepareAudio(int resumePositionMs)
        {

            // SelectedIndex is used directly as an index into Items, so a row must be selected
            // before this is called.
            var index = ListBox_PlayList.SelectedIndex;

            // --- 再生準備 ---
            // 選択曲が変わった場合、または再生準備ができていない場合のみ実行
            if (index != lastSelectedIndex || audioFileReader == null || waveOut == null)
            {
                // When the same row is already loaded with both objects alive, nothing is rebuilt
                // and resumePositionMs is ignored.
                string selectedFile = ListBox_PlayList.Items[index]?.ToString() ?? "";
                string filePath = Path.Combine(appBasePath, "music", selectedFile);

                if (string.IsNullOrWhiteSpace(selectedFile) || !File.Exists(filePath))
                {
                    // A missing file only logs to the console and returns, leaving any earlier
                    // reader and output as they were.
                    Console.WriteLine($"再生ファイルが見つかりません: {filePath}");
                    return;
                }

                // The previous reader and output are disposed before being replaced, so only one
                // file stays open.
                audioFileReader?.Dispose();
                waveOut?.Dispose();

                audioFileReader = new NAudio.Wave.AudioFileReader(filePath);

                // 音量メーター計算用
                var sampleAggregator = new SampleAggregator(audioFileReader);
                // The aggregator sits between the reader and the output, and its MaximumCalculated
                // level feeds the meter; this handler can run off the UI thread, which
                // UpdateVolumeMeter handles by re-queuing itself.
                sampleAggregator.MaximumCalculated += (s, level) =>
                {
                    UpdateVolumeMeter(level);  // UIスレッドに渡す
                };

                waveOut = new NAudio.Wave.WaveOutEvent
                {
                    DesiredLatency = Latency
                };

                // Volume is applied only after waveOut is assigned, because ApplyVolumeChange sets
                // it on the current output.
                ApplyVolumeChange();

                // A resume point at or past the end restarts at 0: with a 180 000 ms track, the
                // bar maximum of 180 001 becomes position 0.
                if (resumePositionMs >= (int)audioFileReader.TotalTime.TotalMilliseconds)
                {
                    resumePositionMs = 0; // リセットして先頭から
                }

                audioFileReader.CurrentTime = TimeSpan.FromMilliseconds(resumePositionMs);

                // The output is initialised with the aggregator rather than the reader, so the
                // sound passes through the meter, and it reads from the CurrentTime set just
                // above.
                waveOut.Init(sampleAggregator); // sound → メーター
                int lengthTime = (int)audioFileReader.TotalTime.TotalMilliseconds;
                // The +1 lets the trackbar hold a position equal to the full length.
                TrackBar_Time.Maximum = (lengthTime + 1);
                Label_LengthTime.Text = IntToTime(lengthTime);
                Label_TotalTime.Text = IntToTime(lengthTime);
                Label_PlayTime.Text = IntToTime(resumePositionMs);
                TrackBar_Time.Value = resumePositionMs;
                // Pause leaves the new output initialised without starting it, and timer1 begins
                // updating the display once it plays.
                waveOut.Pause();

                timer1?.Start();

                // PlayIndex and NextIndex move to the loaded row only when it was rebuilt.
                PlayIndex = ListBox_PlayList.SelectedIndex;
                NextIndex = PlayIndex;
            }

        }

        //----------------
        // ボタンーーー再生
        //----------------
        private void UpdatePlayPauseUI()
        {
            // Themes 1–4 get black text, theme 0 keeps its current text colour, and both buttons
            // always get the active backgrounds.
            if (colorThemeMode >= 1 && colorThemeMode <= 4)
            {
                Button_Play.ForeColor = Color.Black;
                Button_Pause.ForeColor = Color.Black;
            }

            Button_Play.BackColor = Color.GreenYellow;
            Button_Pause.BackColor = Color.Coral;
        }

        //-------------
        // ボタンーーー停止
        //-------------
        private void Button_Stop_Click(object? sender, EventArgs e)
        {

            if (ListBox_PlayList.Items.Count == 0)
            {
                return; // リストが空なら何もしない
            }

            // A fade-in is abandoned, so the volume trackbar is usable after stopping.
            isFadingIn = false;
            TrackBar_Vol.Enabled = true;  // トラックバーを再度有効化

            if (waveOut != null)
            {
                var state = waveOut.PlaybackState;
                if (state == NAudio.Wave.PlaybackState.Playing || state == NAudio.Wave.PlaybackState.Paused)
                {
                    // ManualStop is set only when the output is running or paused, and
                    // OnPlaybackStopped then skips any follow-up for the stop event this press
                    // causes.
                    lastStopReason = PlaybackStopReason.ManualStop;
                    wasManuallyStopped = true;
                }
            }

            Stop(true);
            ListBox_PlayList.Focus();
        }

        //--------------------
        // 停止（リセット）
        //--------------------
        public void Stop(bool isManual = false)
        {

            if (InvokeRequired)
            {
                // Unlike UpdateVolumeMeter, this waits with Invoke, so a caller on another thread
                // returns only after the UI has been reset.
                Invoke(new Action(() => Stop(isManual)));
                return;
            }

            if (ListBox_PlayList.Items.Count == 0)
            {
                return; // リストが空なら何もしない
            }

            // isStopping tells OnPlaybackStopped that a stop raised during this method is not a
            // natural track end; it is cleared in finally.
            isStopping = true;

            try
            {
                // Layout is suspended for the many label and list changes and resumed on both the
                // normal and the error path.
                this.SuspendLayout();

                int playIdx = PlayIndex;
                int nextIdx = NextIndex;

                //------------------------------------------------
                // リジューム再生、再生準備ができている場合、
                // 次曲を再生するか否かのロジック
                //------------------------------------------------

                if (shouldAutoAdvanceOnStop & isManual)
                {
                    // リジューム再生中は、一時停止をスキップして、
                    // 次曲と認識するため。
                    if (isPlaying == true && isPaused == false)
                    {
                        // Only manual stops with auto-advance enabled move PlayIndex. In All mode
                        // a running track moves to the cued row if one differs, otherwise to the
                        // next row, wrapping from the last to 0: with five rows, playIdx 4 and
                        // nextIdx 4, PlayIndex becomes 0. Single mode moves only to a cued row.
                        if (RadioButton_All.Checked)
                        {

                            if (playIdx == ListBox_PlayList.Items.Count - 1)
                            {
                                // 現在が最後の曲なら先頭に進む
                                if (playIdx != nextIdx)
                                {
                                    PlayIndex = nextIdx;
                                }
                                else
                                {
                                    PlayIndex = 0;
                                }
                            }
                            else
                            {
                                // 現在の曲が最後の曲でなかった場合
                                if (playIdx == nextIdx)
                                {
                                    // 次の曲に進む
                                    PlayIndex += 1;
                                }
                                else
                                {
                                    PlayIndex = nextIdx;
                                }
                            }
                        }
                        else
                        {
                            // 単曲再生のロジック
                            if (playIdx != nextIdx)
                            {
                                PlayIndex = nextIdx;
                            }
                        }
                    }
                    else if (isPlaying == true && isPaused == true || isPlaying == false && isPaused == false)
                    {
                        // A paused (cued) or fully stopped track jumps only to a cued row; &&
                        // binds tighter than ||, so the test reads (playing and paused) or
                        // (neither).
                        if (playIdx != nextIdx)
                        {
                            PlayIndex = nextIdx;
                        }
                    }
                    // Only the chosen PlayIndex row is left selected, because PlayIndex is read
                    // back from SelectedIndex further down.
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SetSelected(PlayIndex, true);
                    ListBox_PlayList.Invalidate(); // 再描画を促す
                    Hakei_Hyoji();
                }
                // end of 楽曲場所の取得と更新


                // ストップでフェードアウト終了した場合や
                // Label_NextMusicにLAMPを表示させた状態で
                // 再生そのものを終了する場合は
                // フェードアウトの状態を初期化する
                if (isStopToNext == true)
                {
                    // Clearing isStopToNext and the request drops a stop that was waiting for a
                    // fade-out; the button colours match UpdateFadeOutButtonColor.
                    timer2?.Stop();
                    isStopToNext = false;
                    isFadeOutRequested = false;
                    if (colorThemeMode == 0)
                    {
                        Button_FadeOut.ForeColor = Color.FromArgb(64, 64, 64);
                        Button_FadeOut.BackColor = Color.Transparent;
                    }
                    else if (colorThemeMode == 1)
                    {
                        Button_FadeOut.ForeColor = Color.White;
                        Button_FadeOut.BackColor = Color.Transparent;
                    }
                    else if (colorThemeMode == 2)
                    {
                        Button_FadeOut.ForeColor = Color.White;
                        Button_FadeOut.BackColor = Color.Transparent;
                    }
                    else if (colorThemeMode == 3)
                    {
                        Button_FadeOut.ForeColor = Color.White;
                        Button_FadeOut.BackColor = Color.Transparent;
                    }
                    else if (colorThemeMode == 4)
                    {
                        Button_FadeOut.ForeColor = Color.White;
                        Button_FadeOut.BackColor = Color.Transparent;
                    }
                }

                timer1?.Stop();
                isReadyStatus = false;

                if (isPlaying == true)
                {
                    // While a track was active, the selection is forced back to PlayIndex, so the
                    // SelectedIndex read next returns it even if another row was clicked
                    // meanwhile.
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SetSelected(PlayIndex, true);
                }

                if (RadioButton_Single.Checked)
                {
                    CheckBox_Repeat.Text = "Repeat";
                }

                // From here PlayIndex follows the selection and NextIndex equals it, so any cue is
                // dropped and the range-selection markers restart there.
                PlayIndex = ListBox_PlayList.SelectedIndex;
                NextIndex = PlayIndex; // 次曲初期化

                selectionAnchor = PlayIndex;
                selectionCurrent = PlayIndex;
                oldCurrent = PlayIndex;

                // 楽曲名表示をクリア
                Label_PlayMusic.Text = "";
                Label_NextMusic.Text = "";

                ResetButtonColors();

                if (waveOut != null)
                {
                    // The output is stopped before it is disposed; its PlaybackStopped event is
                    // then kept from looking like a natural end by isStopping and the nulled
                    // waveOut.
                    waveOut.Stop();
                    waveOut.Dispose();
                    waveOut = null;
                }

                if (audioFileReader != null)
                {
                    audioFileReader.Dispose();
                    audioFileReader = null;
                }

                // UIスレッド：メモリ軽量化だけ最低限
                if (isManual)
                {
                    // Only manual stops request a garbage collection.
                    LightMemoryCleanup();
                }

                TrackBar_Time.Value = 0;
                ListCount();

                // A missing or unreadable file throws here or when the reader opens it. The catch
                // then calls RemoveMissingTrackOnStop, which drops it from the list and warns.
                string refreshNext = ListBox_PlayList.Items[NextIndex]?.ToString() ?? "";
                string refreshPath = Path.Combine(appBasePath, "music", refreshNext);
                int lengthMs = 0;

                // isPlaying still holds its value from before the stop, since it is cleared only
                // at the end; when the selected track was active only its length is read and the
                // current waveform is kept, otherwise the waveform is rebuilt for NextIndex.
                if (!(isPlaying == true && PlayIndex == ListBox_PlayList.SelectedIndex))
                {
                    using (var reader = new NAudio.Wave.AudioFileReader(refreshPath))
                        lengthMs = (int)reader.TotalTime.TotalMilliseconds;

                    if (waveformPanel != null)
                    {
                        // 実際の表示領域幅で解像度を決める
                        int slotCount = (int)(lengthMs / 1000f * waveformPanel.ClientSize.Width);
                        // As in LoadWaveformAndUpdateUIAsync, the slot count is seconds times
                        // panel width, for example 180 × 600 = 108 000.
                        waveformPanel.WaveformData = GetWaveformData(refreshPath, slotCount);
                        Hakei_Hyoji();
                    }
                    else
                    {
                        Console.WriteLine($"waveformPanel が null のため、解像度を計算できません。");
                    }
                }
                else
                {
                    using (var reader = new NAudio.Wave.AudioFileReader(refreshPath))
                        lengthMs = (int)reader.TotalTime.TotalMilliseconds;
                }

                Label_PlayMusic.Text = "";
                Label_NextMusic.Text = "";
                // Label_PlayMusic ends up showing the cued row's name, and the remaining-time and
                // total labels both show its full length.
                Label_PlayMusic.Text = refreshNext;
                Label_PlayTime.Text = IntToTime(0);
                Label_LengthTime.Text = IntToTime(lengthMs);
                Label_TotalTime.Text = IntToTime(lengthMs);

                // With waveOut already null, this only refreshes the dB label and its colour.
                ApplyVolumeChange(); // 音量再適用
                UpdateVolumeMeter(0); // 音量が0でも画像を更新する
                Arrow(); // 再生矢印を移動

                this.ResumeLayout();

                // The flags are cleared last, after the checks above have used their old values.
                isPlaying = false;
                isPaused = false;



            }
            catch (Exception ex)
            {
                // The try's SuspendLayout is resumed here; the nested Stop in RemoveMissingTrackOnStop resumes only
                // its own.
                this.ResumeLayout();
                // The log takes the selected row's text before RemoveMissingTrackOnStop removes
                // rows.
                Error(ListBox_PlayList.Text, "Stop", $"予期しないエラー: {ex.Message}");
                // 停止中にエラーが発生した場合も強制停止
                RemoveMissingTrackOnStop();

            }
            finally
            {
                // This also runs after the nested Stop inside RemoveMissingTrackOnStop, so
                // isStopping is false once the outer call returns.
                isStopping = false;
                isFadingOut = false;
                isFadingIn = false;

                if (retryPlay)
                {
                    // retryPlay is cleared before Play, so if Play leads back into Stop, the retry
                    // happens only once.
                    retryPlay = false;
                    Play(); // 再生を再試行
                }
            }


        }

        //----------------------
        // メモリ軽量化
        //----------------------
        private void LightMemoryCleanup()
        {
            // Requests a generation-2 collection in Optimized mode, which lets the runtime skip it
            // when not worthwhile, and asks for it non-blocking and without compaction.
            GC.Collect(2, GCCollectionMode.Optimized, false, false);
        }

        //--------------------
        // エラー発生時の強制停止
        //--------------------
        public void RemoveMissingTrackOnStop()
        {
            // オーディオを強制停止
            if (waveOut != null)
            {
                // Each step swallows its own exception. RemoveMissingTrackOnStop runs from catch blocks and must
                // still clear the fields and the list.
                try { waveOut.Stop(); } catch { }
                try { waveOut.Dispose(); } catch { }
                waveOut = null;
            }

            if (audioFileReader != null)
            {
                try { audioFileReader.Dispose(); } catch { }
                audioFileReader = null;
            }

            TrackBar_Time.Value = 0;

            // With an empty list, only the display is reset and no warning is shown.
            if (ListBox_PlayList.Items.Count == 0)
            {
                // リストが空なら停止・表示リセットだけして終了
                Label_PlayMusic.Text = "";
                Label_NextMusic.Text = "";
                isChangeList = false;
                ListCount();
                Label_Cnt.Text = "0";
                return;
            }

            // 通常はエラー発生時の停止処理
            // エラーが発生した曲はリストから削除して、
            // 削除される前の位置にカーソルを移動させる

            string? fileName = ListBox_PlayList.Items[PlayIndex].ToString();

            // The warning names the PlayIndex row, while the rows removed are the selected ones,
            // or PlayIndex when nothing is selected.
            var selectedIndices = ListBox_PlayList.SelectedIndices.Cast<int>().OrderBy(i => i).ToList();
            if (selectedIndices.Count == 0)
                selectedIndices.Add(PlayIndex);

            // Highest index first, as in RemoveMissingTrackOnPause, so earlier removals don't shift the indices still
            // to be removed.
            for (int i = selectedIndices.Count - 1; i >= 0; i--)
            {
                ListBox_PlayList.Items.RemoveAt(selectedIndices[i]);
            }

            // 選択位置を更新
            if (ListBox_PlayList.Items.Count > 0)
            {
                // Same rule as RemoveMissingTrackOnPause: the lowest removed index, or row 0 when
                // that index is past the end.
                int newIndex = selectedIndices[0];
                if (newIndex >= ListBox_PlayList.Items.Count)
                {
                    newIndex = 0; // 範囲外なら先頭
                }

                ListBox_PlayList.SetSelected(newIndex, true);
                PlayIndex = newIndex;
                NextIndex = newIndex;
                Label_NextMusic.Text = "";
            }
            else
            {
                // 全削除時の初期化
                PlayIndex = 0;
                NextIndex = 0;
                Label_PlayMusic.Text = "";
                Label_NextMusic.Text = "";
                Hakei_Reset();
            }

            // Stop(false) loads the display for the new selection. If that file also fails, Stop's
            // catch calls this method again, so each further unreadable row is removed with its
            // own warning. On an emptied list, Stop returns immediately.
            Stop(false);

            // 変更フラグ・件数表示
            isChangeList = ListBox_PlayList.Items.Count != 0;
            ListBox_PlayList.Focus();
            ListCount();
            Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString();

            // 楽曲がフォルダ内に存在しない旨を通知
            MessageBox.Show($"{fileName} は [musicフォルダ] に存在しません。\n他のウィンドウで削除された可能性があります。\nリストから除外されます。", "ファイルが見つかりません",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

        }

        //------------
        // 前の曲へ
        //------------
        private void Button_Rew_Click(object? sender, EventArgs e)
        {
            if (ListBox_PlayList.Items.Count == 0)
            {
                return; // リストが空なら何もしない
            }

            Rew();
            ListBox_PlayList.Focus();
        }

        //-----------------------
        // 音量の適用（0-100 のバー → 出力と dB 表示）
        //-----------------------
        public void ApplyVolumeChange()
        {
            int value = TrackBar_Vol.Value;

            try
            {
                if (waveOut != null)
                {
                    // The 0–100 bar maps linearly to output volume 0.0–1.0, clamped; with no
                    // output this step is skipped and the label is still updated.
                    waveOut.Volume = Math.Max(0f, Math.Min(1f, value / 100f));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("音量を設定できません: " + ex.Message);
            }

            // Attenuation in dB: 100 gives "0.0", 50 gives "6.0", 0 gives "∞".
            Label_Vol.Text = (value <= 0)
                ? "∞"
                : (20 * Math.Log10(100.0 / value)).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);

            // ChangeMode の色分けと同じ
            if (Label_Vol.Text == "0.0")
            {
                // InvariantCulture keeps the decimal separator a '.', so these string checks work
                // in any locale; only 100 yields “0.0” (99 gives 20·log10(100/99) ≈ 0.09, shown as
                // “0.1”), 25 gives “12.0”, and ∞ is red in every theme.
                Label_Vol.ForeColor = (colorThemeMode == 0) ? Color.Blue : Color.Aqua;
            }
            else if (Label_Vol.Text == "∞")
            {
                Label_Vol.ForeColor = Color.Red;
            }
            else
            {
                Label_Vol.ForeColor = (colorThemeMode == 0) ? Color.Green : Color.SpringGreen;
            }
        }

        //-----------------------
        // 音量メーター描画
        //-----------------------
        public void UpdateVolumeMeter(float level = 0f)
        {
            if (InvokeRequired)
            {
                // BeginInvoke, never Invoke: the audio thread holds the stream lock in Read.
                if (!IsDisposed && !Disposing && IsHandleCreated)
                {
                    try
                    {
                        BeginInvoke(new Action(() =>
                        {
                            // A level arriving after Stop or Pause is dropped.
                            if (isPlaying && !isPaused)
                            {
                                // The re-queued call runs on the UI thread, so it goes straight to
                                // drawing.
                                UpdateVolumeMeter(level);
                            }
                        }));
                    }
                    catch (InvalidOperationException) { } // ObjectDisposedException included
                }
                return;
            }

            int w = PictureBox_Vol.Width;
            int h = PictureBox_Vol.Height;
            // A zero-sized meter cannot back a Bitmap, so nothing is drawn.
            if (w == 0 || h == 0)
            {
                return;
            }

            // Levels outside 0–1 are clamped, so the bar never exceeds the box.
            float v = Math.Max(0f, Math.Min(1f, level));

            // DrawInitialVolumeMeter と同じ見た目に、下から伸びるバーを加える
            var bmp = new Bitmap(w, h);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.DimGray);

                // With h 100 and level 0.37, the bar fills 37 pixels from y 63 down; the 5-pixel
                // strip drawn next covers the bottom of the bar.
                int barHeight = (int)(h * v);
                g.FillRectangle(Brushes.LimeGreen, 0, h - barHeight, w, barHeight);

                g.FillRectangle(Brushes.DarkSlateGray, 0, h - 5, w, 5);
                g.DrawRectangle(Pens.Gray, 0, 0, w - 1, h - 1);
            }

            // A new bitmap is made for every level, and the previous one is disposed, so each
            // update releases the old image's GDI resources.
            PictureBox_Vol.Image?.Dispose();
            PictureBox_Vol.Image = bmp;
        }


    }
}
