/*
 * Switches the form between size modes and runs NAudio playback of the playlist rows, with each
 * next track loaded ahead of time. Form1_SizeChanged works out a FormSizeMode from the window
 * state and client size, remembering the mode in force before a minimize or a button maximize, and
 * ApplyLayoutForSizeMode lays out the controls for it. Play opens a row from appBasePath/music
 * into an AudioFileReader, which a SampleAggregator wraps for the level meter and a WaveOutEvent
 * plays; PrepareNextTrack then loads the following row into the next* pair and starts a background
 * monitor. At track end the monitor starts that pair, or hands the transition to the UI thread,
 * then makes it the current pair and loads the next row again. WndProc rebuilds the preloaded pair
 * when audio devices change, and Form1_FormClosing refuses to close during playback, offers to
 * save the playlist, stores settings and releases the audio objects.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NAudio.Wave;
using Timer = System.Windows.Forms.Timer;

namespace Mob
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Picks the size mode from the window state and the client area, and applies a layout only
        /// when that mode differs from lastAppliedSize.
        /// </summary>
        private void Form1_SizeChanged(object sender, EventArgs e)
        {
            // Client size equal to the last one seen means nothing to do, so repeated events with
            // the same size skip all of the work below.
            if (this.ClientSize == lastClientSize) return;
            lastClientSize = this.ClientSize;

            FormSizeMode calcSize;

            // The mode in force before minimizing is kept in sizeBeforeMinimize, so a later
            // restore can return to it instead of guessing from the restored size.
            if (this.WindowState == FormWindowState.Minimized)
            {
                sizeBeforeMinimize = currentSize;
                calcSize = FormSizeMode.Minimized;
            }
            else if (this.WindowState == FormWindowState.Maximized)
            {
                // A maximize not started by the size cycle counts as a button maximize. The mode
                // before it goes into sizeBeforeMaximizeByButton_SizeChanged, which is the field
                // read when the window comes back to Normal.
                if (!isMaximizedByCycle)
                {
                    sizeBeforeMaximizeByButton_SizeChanged = currentSize;
                    isMaximizedByButton = true;
                }
                calcSize = FormSizeMode.Maximized;
            }
            else if (lastAppliedSize == FormSizeMode.Maximized && this.WindowState == FormWindowState.Normal)
            {
                // Coming back from a cycle maximize always lands on Medium; from a button maximize
                // it returns to the saved mode; otherwise the client size decides.
                if (isMaximizedByCycle)
                {
                    isMaximizedByCycle = false;
                    calcSize = FormSizeMode.Medium;
                }
                else if (isMaximizedByButton)
                {
                    isMaximizedByButton = false;
                    calcSize = sizeBeforeMaximizeByButton_SizeChanged;
                }
                else
                {
                    // A client area narrower than 674 or shorter than 514 gives Small, so 800x500
                    // is Small (height below 514) and 800x600 is Medium.
                    calcSize = (this.ClientSize.Width < 674 || this.ClientSize.Height < 514)
                                ? FormSizeMode.Small
                                : FormSizeMode.Medium;
                }
            }
            else if (lastAppliedSize == FormSizeMode.Minimized && this.WindowState == FormWindowState.Normal)
            {
                // Restoring from minimize returns to sizeBeforeMinimize, and falls back to the
                // size thresholds only when that is None.
                calcSize = (sizeBeforeMinimize == FormSizeMode.None)
                            ? ((this.ClientSize.Width < 674 || this.ClientSize.Height < 514)
                                ? FormSizeMode.Small
                                : FormSizeMode.Medium)
                            : sizeBeforeMinimize;
            }
            else
            {
                calcSize = (this.ClientSize.Width < 674 || this.ClientSize.Height < 514)
                            ? FormSizeMode.Small
                            : FormSizeMode.Medium;
            }

            // Layout is rebuilt only on a real mode change, so resizing inside the Small range
            // does nothing. The location is recorded for every new mode except Maximized.
            if (calcSize != lastAppliedSize)
            {
                if (calcSize != FormSizeMode.Maximized) { RememberCurrentLocation(); }
                currentSize = calcSize;
                lastAppliedSize = calcSize;
                // currentSize and lastAppliedSize move together here; for Minimized,
                // ApplyLayoutForSizeMode matches no case and only refreshes the playlist
                // indicators.
                ApplyLayoutForSizeMode(calcSize);
            }
        }

        /// <summary>
        /// Stores the window position for use outside this code; a maximized window's position is
        /// not recorded.
        /// </summary>
        private void RememberCurrentLocation()
        {
            if (this.WindowState != FormWindowState.Maximized)
            {
                rememberedLocation = this.Location;
            }
        }

        private void ApplyLayoutForSizeMode(FormSizeMode mode)
        {
            // SuspendLayout and ResumeLayout bracket all the control changes so they settle in one
            // layout pass. Modes not listed in the switch, such as Minimized, only refresh the
            // indicators.
            this.SuspendLayout();

            switch (mode)
            {
                case FormSizeMode.Small:
                    ApplyLayout_Small();
                    break;
                case FormSizeMode.Medium:
                    ApplyLayout_Medium();
                    break;
                case FormSizeMode.Maximized:
                    ApplyLayout_Maximized();
                    break;

            }

            ApplyPlayListIndicators();

            this.ResumeLayout();

        }

        /// <summary>
        /// Acts only on WindowState transitions. A maximize not driven by the cycle is flagged as a
        /// button maximize, and a minimize records the prior mode and marks lastAppliedSize as
        /// Minimized, which is the state the restore-from-minimize branch of Form1_SizeChanged
        /// tests.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {

            if (this.WindowState != lastWindowState)
            {
                if (this.WindowState == FormWindowState.Maximized && !isMaximizedByCycle)
                {
                    isMaximizedByButton = true;
                    sizeBeforeMaximizeByButton = currentSize;
                }
                if (this.WindowState == FormWindowState.Minimized)
                {
                    sizeBeforeMinimize = currentSize;
                    lastAppliedSize = FormSizeMode.Minimized;
                }

                lastWindowState = this.WindowState;
            }
            return;
        }


        /// <summary>
        /// Runs the close sequence: a playback guard, an optional playlist save, a final
        /// confirmation, then saving settings and releasing audio, timers and child forms. Any
        /// cancel sets e.Cancel and returns.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {

            try
            {
                // Playing without pause blocks closing; a paused track does not.
                if (isPlaying && !isPaused)
                {
                    MessageBox.Show("再生中は閉じられません");
                    e.Cancel = true;
                    return;
                }

                // Only a list that has rows and is either unnamed or changed asks about saving; an
                // empty list skips the question.
                if (isChangeList || Label_PlayListName.Text == "")
                {
                    if (ListBox_PlayList.Items.Count != 0)
                    {

                        if (MessageBox.Show((Label_PlayListName.Text == "" ? "プレイリストが保存されていません" : "プレイリストが変更されています") + "\n保存しますか？", "", MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.Yes)
                        {
                            try
                            {
                                SaveFileDialog sfd = new SaveFileDialog();

                                // An unnamed list opens the dialog in the playlist folder under
                                // appBasePath, while a named one opens in the stored
                                // LastPlaylistFolder, or the same default folder when that setting
                                // is empty.
                                if (Label_PlayListName.Text == "")
                                {
                                    sfd.FileName = "*.txt";
                                    sfd.InitialDirectory = Path.Combine(appBasePath, "playlist");
                                }
                                else
                                {
                                    sfd.FileName = Label_PlayListName.Text;
                                    sfd.InitialDirectory = string.IsNullOrEmpty(Properties.Settings.Default.LastPlaylistFolder) ?
                                                            Path.Combine(appBasePath, "playlist") : Properties.Settings.Default.LastPlaylistFolder;
                                }

                                sfd.Filter = "テキストファイル (*.txt)|*.txt|すべてのファイル(*.*)|*.*";

                                if (sfd.ShowDialog() == DialogResult.OK)
                                { // 文字コードは UTF-8 を採用
                                    string outputPath = sfd.FileName;
                                    // The extension check ignores case, so "set1" becomes
                                    // "set1.txt" and "A.TXT" is kept as it is.
                                    if (Path.GetExtension(outputPath).ToLower() != ".txt") { outputPath += ".txt"; }
                                    // Overwrites the file (append is false) with one row per line,
                                    // in list order.
                                    using (var writer = new StreamWriter(outputPath, false, Encoding.UTF8))
                                    {
                                        foreach (var item in ListBox_PlayList.Items) { writer.WriteLine(item.ToString()); }

                                    }
                                    // Cancelling the dialog skips these updates; isChangeList
                                    // stays set and closing goes on to the final confirmation.
                                    Label_PlayListName.Text = Path.GetFileNameWithoutExtension(outputPath);
                                    isChangeList = false;

                                }

                            }
                            catch (Exception ex)
                            {
                                // A failed save cancels the close, so the list is not lost.
                                Error("Close", "プレイリスト保存中に例外", ex.Message);
                                MessageBox.Show("保存中にエラーが発生しました。終了を中止します。");
                                e.Cancel = true;
                                return;
                            }

                        }

                    }
                }

                // Any answer other than Yes keeps the application open, even after a successful
                // save.
                if (MessageBox.Show("終了しますか？", "", MessageBoxButtons.YesNo, MessageBoxIcon.None) != DialogResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }

                // The settings steps run in one try, so an exception in any of them skips the
                // rest, including Save, and is only logged; closing continues either way.
                try
                {
                    //テーマモード
                    Properties.Settings.Default.colorThemeMode = colorThemeMode;
                    //ステイタス
                    Properties.Settings.Default.shouldAutoAdvanceOnStop = shouldAutoAdvanceOnStop;

                    Properties.Settings.Default.CheckBox_Ready = CheckBox_Ready.Checked;
                    Properties.Settings.Default.CheckBox_Repeat = CheckBox_Repeat.Checked;
                    Properties.Settings.Default.RadioButton_All = RadioButton_All.Checked;
                    Properties.Settings.Default.RadioButton_Single = RadioButton_Single.Checked;
                    Properties.Settings.Default.RadioButton_Play = RadioButton_Play.Checked;
                    Properties.Settings.Default.RadioButton_Stop = RadioButton_Stop.Checked;
                    //フェードイン
                    Properties.Settings.Default.FadeInTimeMs = fadeInTimeMs;
                    // フェードアウト時間
                    if (float.TryParse(TextBox_Fo.Text, out float tempFo))
                    { Properties.Settings.Default.TextBox_Fo = tempFo; }
                    // === サイズ状態の保存 ===
                    // Small/Medium のみ Settings.Default に保存
                    if(currentSize == FormSizeMode.Small || currentSize == FormSizeMode.Medium)
                    {
                        // Only Small or Medium is written, as the enum name; a maximized or
                        // minimized window leaves the stored mode unchanged.
                        Properties.Settings.Default.LastSizeMode = currentSize.ToString();

                    }
                    // レイテンシーの保存
                    if (comboLatency?.SelectedItem != null)
                    {
                        // The selected item is unboxed as an int, so the combo box items are
                        // expected to be boxed integers.
                        Properties.Settings.Default.LatencyValue = (int)comboLatency.SelectedItem;
                    }

                    //設定保存
                    Properties.Settings.Default.Save();

                }
                catch (Exception ex)
                {
                    Error("Close", "設定保存中に例外", ex.Message);
                }

                // === 音楽停止・リソース解放 ==
                try
                {
                    // waveOut is cleared on the UI thread first, and the captured instance is then
                    // stopped and disposed on a thread-pool task that the close does not wait for;
                    // that task ignores its own errors.
                    if (waveOut != null) 
                    {
                        var wo = waveOut;
                        waveOut = null;

                        _ = Task.Run(() =>
                        {
                            try { wo.Stop(); } catch { }
                            try { wo.Dispose(); } catch { }
                        });
                    }

                    // The current reader is disposed and cleared synchronously, right after the
                    // task above is started.
                    if (audioFileReader != null) { try { audioFileReader.Dispose(); } catch { } audioFileReader = null; }

                }
                catch (Exception ex) { Error("Close", "音声停止中に例外", ex.Message); }


                try
                {
                    // フォーム破棄（存在する場合）
                    if (selectForm?.Visible == true) { selectForm.Dispose(); }
                    // Only child forms that are visible are disposed; hidden instances are left
                    // alone.
                    if (editForm?.Visible == true) { editForm.Dispose(); }
                }
                catch (Exception ex) { Error("Close", "フォーム破棄中に例外", ex.Message); }

                // === タイマー停止 ===
                try
                {
                    memoryTimer?.Stop();
                    memoryTimer?.Dispose();
                }
                catch (Exception ex) { Error("Close", "タイマー停止中に例外", ex.Message); }

            }
            catch (Exception ex)
            {
                // Any exception that escapes the steps above cancels the close.
                Error("Close", "全体で例外", ex.Message);
                MessageBox.Show("終了処理中にエラーが発生しました。アプリは閉じません。");
                e.Cancel = true;
            }
        }

        //Open ボタンが押された時
        private void Button_Open_Click(object sender, EventArgs e)
        {

            Open();

        }

        /// <summary>
        /// Reuses one Form2 instance owned by this form and creates a new one only when there is
        /// none or it was disposed.
        /// </summary>
        public void Open()  //Openメソッド
        {
            // selectForm が Null か Dispose 済みなら再生成
            if (selectForm == null || selectForm.IsDisposed) { selectForm = new Form2 { Owner = this }; selectForm.Show(); }
            else { selectForm.Show(); } // 既存インスタンスを表示して前面へ

            selectForm.Text = "Select";
            // Shows the item count on both sides of the slash, for example "12 / 12".
            selectForm.Label_All.Text = selectForm.ListBox1.Items.Count.ToString() + " / " + selectForm.ListBox1.Items.Count.ToString();
            selectForm.TextBox1.Focus();
        }

        /// <summary>
        /// Does nothing for an empty playlist; otherwise starts playback and gives focus back to
        /// the list.
        /// </summary>
        private void Button_Play_Click(object sender, EventArgs e) //Playボタン
        {
            if (ListBox_PlayList.Items.Count != 0)
            {
                Play();
                ListBox_PlayList.Focus();
            }
        }

        /// <summary>
        /// Handles three states: already playing, paused, and stopped. The paused and stopped paths
        /// open a fresh reader and output at the track bar position, then preload the next row.
        /// </summary>
        public void Play() //Playメソッド
        {
            // This return comes before the try, so retryPlay stays true and the finally block does
            // not clear it.
            if (isStopping) { retryPlay = true; return; }

            if (ListBox_PlayList.Items.Count == 0) { return; }
            try
            {

                // While paused, a selection of more than two rows is cut down to just the playing
                // row and the next row.
                if (isPaused && ListBox_PlayList.SelectedItems.Count > 2)
                {
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SetSelected(PlayIndex, true);
                    ListBox_PlayList.SetSelected(NextIndex, true);
                }

                // Clearing gaplessTriggered lets the monitor fire again at the end of the track
                // about to start.
                gaplessTriggered = false;
                int seekMs = TrackBar_Time.Value;

                // ①曲が曲を再生中の再生ボタン
                if (isPlaying && !isPaused)
                {

                    // Pressing Play during playback does not restart anything; it only refreshes
                    // the selection and the arrow marks.
                    UpdateListSelection();
                    Arrow_SC();
                    return;
                }

                // ②ポーズ中にシーク
                else if (isPlaying && isPaused)
                {

                    // Resuming from pause does not continue the old output. It reopens the row at
                    // PlayIndex and starts at the track bar position, so a seek made while paused
                    // takes effect.
                    string trackPath = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";

                    string fullPath = Path.Combine(appBasePath, "music", trackPath);

                    audioFileReader?.Dispose();
                    // The handler is removed before disposal so the discarded output cannot raise
                    // OnPlaybackStopped.
                    if (waveOut != null) { waveOut.PlaybackStopped -= OnPlaybackStopped; }
                    waveOut?.Dispose();

                    audioFileReader = new AudioFileReader(fullPath);

                    int totalMs = (int)audioFileReader.TotalTime.TotalMilliseconds;
                    // The track bar maximum is one past the length.
                    TrackBar_Time.Maximum = totalMs + 1;
                    // A seek within 100 ms of the end restarts the track: with totalMs 180000 and
                    // seekMs 179950, playback starts at 0.
                    if (seekMs >= totalMs - 100) { seekMs = 0; }
                    audioFileReader.CurrentTime = TimeSpan.FromMilliseconds(seekMs);

                    // Meter
                    var aggregator = new SampleAggregator(audioFileReader);
                    // The aggregator reports peak levels to the meter while samples pass through
                    // it.
                    aggregator.MaximumCalculated += (s, level) => UpdateVolumeMeter(level);

                    waveOut = new WaveOutEvent();
                    waveOut.DesiredLatency = Latency;
                    waveOut.PlaybackStopped += OnPlaybackStopped;

                    waveOut.Init(aggregator);
                    // The current volume is applied first, then forced to 0 when a fade-in is
                    // pending, so the fade starts from silence.
                    ApplyVolumeChange();
                    if (isFadingIn)
                    {
                        waveOut.Volume = 0f;
                        UpdateVolumeMeter(0f);
                    }

                    waveOut.Play();

                    timer1?.Start();

                    isPlaying = true;
                    isPaused = false;
                    // isReadyStatus is cleared so Ready mode cues again on the next start from
                    // stop.
                    isReadyStatus = false;

                    isFadeOutCanceled = false;

                    SetPlayPauseColors();

                    UpdatePlayUI(seekMs);
                    PrepareNextTrack();


                    return;
                }

                //③停止中の再生①
                else if (!isPlaying && !isPaused)
                {

                    // Stopped: opens the row at PlayIndex, applies the same near-end rule, and
                    // either starts it or cues it for Ready mode.
                    string trackPath = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";

                    string fullPath = Path.Combine(appBasePath, "music", trackPath);

                    audioFileReader?.Dispose();
                    if (waveOut != null) { waveOut.PlaybackStopped -= OnPlaybackStopped; }
                    waveOut?.Dispose();

                    audioFileReader = new AudioFileReader(fullPath);

                    int totalMs = (int)audioFileReader.TotalTime.TotalMilliseconds;
                    if (seekMs >= totalMs - 100) { seekMs = 0; }
                    audioFileReader.CurrentTime = TimeSpan.FromMilliseconds(seekMs);

                    //Meter
                    var aggregator = new SampleAggregator(audioFileReader);
                    aggregator.MaximumCalculated += (s, level) => UpdateVolumeMeter(level);

                    waveOut = new WaveOutEvent();
                    waveOut.DesiredLatency = Latency;

                    // 以前のイベント登録が残っていたら削除してから登録
                    waveOut.PlaybackStopped -= OnPlaybackStopped;
                    waveOut.PlaybackStopped += OnPlaybackStopped;

                    waveOut.Init(aggregator);
                    ApplyVolumeChange();

                    TrackBar_Time.Maximum = totalMs + 1;
                    Label_LengthTime.Text = IntToTime(totalMs);
                    Label_TotalTime.Text = IntToTime(totalMs);

                    // In Ready mode the output is started. If isReadyStatus is already set, it is
                    // paused at once and Pause is highlighted, leaving the track cued; otherwise
                    // it plays and isReadyStatus is set for the next start.
                    if (CheckBox_Ready.Checked)
                    {
                        waveOut.Play();

                        if (isReadyStatus)
                        {
                            waveOut.Pause();
                            isPaused = true;
                            Button_Pause.BackColor = Color.Coral;

                            // Themes 1 to 4 use black text on the coral Pause button; theme 0
                            // keeps its text colour.
                            if (colorThemeMode >= 1 && colorThemeMode <= 4) { Button_Pause.ForeColor = Color.Black; }

                            UpdateVolumeMeter(0);
                        }

                        else { isReadyStatus = true; }

                    }
                    else
                    {
                        // The zero-volume start for fade-in applies only when Ready mode is off.
                        if (isFadingIn)
                        {
                            waveOut.Volume = 0f;
                            UpdateVolumeMeter(0f);
                        }

                        waveOut.Play();
                    }

                    timer1?.Start();

                    isPlaying = true;

                    // PlayIndex and NextIndex both take the selected row. Equal values mean no
                    // next row was chosen, and PrepareNextTrack then follows playlist order.
                    PlayIndex = (ListBox_PlayList.SelectedIndex);
                    NextIndex = PlayIndex;

                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SetSelected(PlayIndex, true);
                    ListBox_PlayList.SelectedIndex = PlayIndex;

                    isFadeOutCanceled = false;

                    Label_PlayMusic.Text = trackPath;
                    Label_NextMusic.Text = "";
                    Button_Play.BackColor = Color.GreenYellow;
                    Button_Play.ForeColor = (colorThemeMode == 0) ? Color.FromArgb(64, 64, 64) : Color.Black;

                    // Both Insert menu items are disabled once playback has started here.
                    InsertIToolStripMenuItem.Enabled = false;
                    InsertIToolStripMenuItem1.Enabled = false;

                    UpdatePlayUI(seekMs);
                    PrepareNextTrack();


                }

                // Timerの生存性を保証（抑止されていた場合は再始動）
                if (timer1 != null && !timer1.Enabled)
                {
                    // A stopped timer1 is restarted and the restart is logged under the selected
                    // row's text.
                    timer1.Start();
                    Error(ListBox_PlayList.Text, "Play", $"timer1 再始動");
                }

            }
            catch (Exception ex)
            {
                // Any failure while starting logs the error with the selected row's text, before
                // RemoveMissingTrackOnPlay removes that row.
                Error(ListBox_PlayList.Text, "Play", ex.Message);
                RemoveMissingTrackOnPlay();
            }
            finally
            {
                // Runs on every path through the try, including the early returns of the playing
                // and paused cases.
                retryPlay = false;
                isRewProcessing = false;
            }
        }

        //TrackBar、Play中のLabel表示変換
        public string IntToTime(int music_time)
        {
            // Splits milliseconds into minutes, seconds and a millisecond remainder: 125432 gives
            // 2, 5 and 432, shown as "2:05:432".
            int minute, second, ms;
            minute = music_time / 1000 / 60;
            second = music_time / 1000 % 60;
            ms = (music_time - (minute * 60000)) - (second * 1000);
            return string.Format("{0:D}:{1:D2}:{2:D3}", minute, second, ms);
        }

        // ============================================================
        // SetPlayPauseColors()
        //
        // 機能:
        //   Playボタンと Pauseボタンの背景色・文字色を現在のテーマ（colorThemeMode）に応じて設定する。
        //
        // 詳細:
        //   - 再生状態 / 一時停止状態のボタンカラーを一貫して更新
        //   - ライト / ダーク / 赤 / 青 / 緑 テーマに対応
        //   - isPlaying / isPaused は変更しない（ロジックはそのまま）
        // ============================================================
        private void SetPlayPauseColors()
        {
            // Play ボタン（再生中の普段用）
            Button_Play.BackColor = Color.GreenYellow;

            // Play's background is always GreenYellow, but its text colour is set only for theme
            // 1. Values outside 0 to 4 leave Pause's colours unchanged.
            switch (colorThemeMode)
            {
                case 0: // ライト
                    Button_Pause.BackColor = SystemColors.ControlLightLight;
                    break;
                case 1: // ダーク
                    Button_Play.ForeColor = Color.Black;
                    Button_Pause.BackColor = Color.Black;
                    Button_Pause.ForeColor = Color.White;
                    break;
                case 2: // レッド
                    Button_Pause.BackColor = Color.SaddleBrown;
                    Button_Pause.ForeColor = Color.White;
                    break;
                case 3: // ブルー
                    Button_Pause.BackColor = Color.MidnightBlue;
                    Button_Pause.ForeColor = Color.White;
                    break;
                case 4:
                    Button_Pause.BackColor = Color.DarkSlateGray;
                    Button_Pause.ForeColor = Color.White;
                    break;
            }
        }

        /// <summary>
        /// Setting TrackBar.Value outside Minimum..Maximum throws, so seekMs must not exceed the
        /// maximum set from the track length.
        /// </summary>
        private void UpdatePlayUI(int seekMs) { Label_PlayTime.Text = IntToTime(seekMs); TrackBar_Time.Value = seekMs; }

        // ============================================================
        // WndProc
        //
        // 機能:
        //   - Windows メッセージ（WM）を直接受け取り、特定のイベントに対応するための
        //     Form1 独自の処理を行う。
        //   - 今回は WM_DEVICECHANGE（= 537）だけを監視対象としている。
        //
        // 詳細:
        //   - 初期化中（Program.IsInitializing）は、デバイス変更メッセージを無視する。
        //   - WM_DEVICECHANGE を受け取ると、
        //     波形出力デバイスの状態と音声ファイルの有無をチェックし、
        //     再生中でない場合・再生中（またはポーズ中）の場合に分岐して
        //     次トラック準備（InterfacePrepareNextTrack）を再実行する。
        //   - 再構成による不整合を防ぐため、Dispose と null 代入を徹底している。
        //   - 例外発生時は Error メソッドを通じてログへ記録する。
        // ============================================================

        protected override void WndProc(ref Message m)
        {
            // While the program is still initializing, every message goes straight to the default
            // handler.
            if (Program.IsInitializing) { base.WndProc(ref m); return; }

            // Reacts only to message 537 whose WParam is 7; every message still reaches
            // base.WndProc at the end.
            if (m.Msg == 537 && (int)m.WParam == 7)//WM_DEVICECHANGE(537)
            {
                // The device count comes from waveOutGetNumDevs and is compared with the count
                // saved after the last successful rebuild.
                int deviceCount = waveOutGetNumDevs();
                bool audioExists = (audioFileReader != null);
                // Not playing: rebuilds the preload only when the presence of a current reader or
                // the device count has changed since the last rebuild.
                if (!isPlaying)
                {

                    if (audioExists != lastAudioReaderExists || deviceCount != lastDeviceCount)
                    {
                        try
                        {
                            InterfacePrepareNextTrack();

                            // The baselines are updated only after a successful rebuild, so a
                            // failure is retried on the next device message.
                            lastIsPlaying = isPlaying;
                            lastAudioReaderExists = (audioFileReader != null);
                            lastDeviceCount = waveOutGetNumDevs();
                        }
                        catch (Exception ex) { Error("ディバイス", "WndProc", "停止中の再構成失敗: " + ex.Message); }
                    }
                }

                else if (isPlaying)
                {
                    // Playing or paused: rebuilds when the current output or reader is missing, or
                    // when the presence of the preloaded reader or output differs from the saved
                    // baseline.
                    audioExists = (audioFileReader != null);
                    bool nextReaderExists = (nextAudioFileReader != null);
                    bool nextWaveExists = (nextWaveOut != null);

                    if ((waveOut == null) || !audioExists || (nextReaderExists != lastNextAudioReaderExists) || (nextWaveExists != lastNextWaveOutExists))
                    {
                        try
                        {

                            // The preloaded pair is disposed and cleared here before
                            // InterfacePrepareNextTrack builds it again against the current device
                            // set.
                            if (nextWaveOut != null) { nextWaveOut.Dispose(); nextWaveOut = null; }
                            if (nextAudioFileReader != null) { nextAudioFileReader.Dispose(); nextAudioFileReader = null; }

                            InterfacePrepareNextTrack();

                            lastNextAudioReaderExists = (nextAudioFileReader != null);
                            lastNextWaveOutExists = (nextWaveOut != null);
                        }
                        catch (Exception ex)
                        {
                            Error("ディバイス", "WndProc", "再生中またはポーズ中の再構成失敗: " + ex.Message);
                            //再構築失敗後にwaveOutが生きていると、次のPlay()で
                            //isPaused => 再開扱い、=> audioFileReader=null => NullReference になる可能性がある。
                            //なので壊れた状態を作らないために waveOut = null で「確実に再生開始扱い」にします。
                            // It is stopped and released first, so it cannot play on out of reach.
                            waveOut?.Stop();
                            waveOut?.Dispose();
                            waveOut = null;
                        }
                    }
                }



            }

            // Default processing always runs, whether or not a rebuild happened.
            base.WndProc(ref m);

        }

        /// <summary>
        /// Disposes the preloaded pair and clears it. A pair that is also the current one (after a
        /// swap next == current) is only cleared.
        /// </summary>
        private void ReleasePreload()
        {
            if (nextWaveOut != waveOut) { nextWaveOut?.Dispose(); }
            if (nextAudioFileReader != audioFileReader) { nextAudioFileReader?.Dispose(); }
            nextAudioFileReader = null;
            nextWaveOut = null;
        }

        /// <summary>
        /// Chooses the row to preload, builds a reader and output for it, and starts the playback
        /// monitor. An invalid row or a missing file leaves the next* fields null.
        /// </summary>
        public void PrepareNextTrack()
        {
            // A NextIndex that differs from PlayIndex is a next row the user chose. Otherwise
            // repeat wraps around: with 5 rows and PlayIndex 4, PreparedNextIndex is 0. On the last row
            // without repeat there is no next track, so an older preload is dropped.
            if (PlayIndex != NextIndex) { PreparedNextIndex = NextIndex; }
            else if (CheckBox_Repeat.Checked) { PreparedNextIndex = (PlayIndex + 1) % ListBox_PlayList.Items.Count; }
            else if (PlayIndex < ListBox_PlayList.Items.Count - 1) { PreparedNextIndex = PlayIndex + 1; }
            else
            {
                // No next track exists, so any older preload is released, taking care not to
                // dispose a pair that is also the current one.
                ReleasePreload();
                return;
            }


            //範囲外チェック
            if (PreparedNextIndex >= ListBox_PlayList.Items.Count)
            {
                // These early exits only clear the next* references and do not dispose them.
                nextAudioFileReader = null;
                nextWaveOut = null;
                System.Console.WriteLine("次のトラックが存在しません");
                return;
            }

            //インデックス外チェック
            if (PreparedNextIndex < 0 || PreparedNextIndex >= ListBox_PlayList.Items.Count)
            {
                nextAudioFileReader = null;
                nextWaveOut = null;
                return;
            }

            //パスチェック（Trim また NULL安全）
            string filename = ListBox_PlayList.Items[PreparedNextIndex]?.ToString()?.Trim() ?? "";
            // A blank name, or one that is only whitespace before Trim, gives no preload.
            if (string.IsNullOrEmpty(filename))
            {
                nextAudioFileReader = null;
                nextWaveOut = null;
                return;
            }

            //ファイル生存確認
            string fullPath = Path.Combine(appBasePath, "music", filename);
            if (!File.Exists(fullPath))
            {
                // A missing file releases the older preload, so a stale track is never started in
                // place of the missing one.
                ReleasePreload();
                return;
            }

            try
            {
                //次のトラックロード初期化
                if (nextWaveOut != null && nextWaveOut != waveOut)
                {
                    nextWaveOut.Dispose();
                    nextWaveOut = null;
                }
                if (nextAudioFileReader != null && nextAudioFileReader != audioFileReader)
                {
                    nextAudioFileReader.Dispose();
                    nextAudioFileReader = null;
                }

                nextAudioFileReader = new AudioFileReader(fullPath);
                // The preloaded reader starts at gVolume; PlaySwitchedTrack later sets the output
                // volume from the volume bar.
                nextAudioFileReader.Volume = gVolume;

                // Meter
                var aggregator = new SampleAggregator(nextAudioFileReader);
                aggregator.MaximumCalculated += (s, level) => UpdateVolumeMeter(level);

                nextWaveOut = new WaveOutEvent();
                nextWaveOut.DesiredLatency = Latency;
                nextWaveOut.Init(aggregator);

                // The monitor is started only from here, after a successful preload; a loop that
                // is already running is left alone.
                StartPlaybackMonitor();
            }
            catch (Exception ex)
            {
                // On failure no preload remains, so at track end SwitchToNextTrack passes the
                // transition to HandlePlaybackTransitionAsync.
                Console.WriteLine("PrepareNextTrack エラー: " + ex.Message);
                nextAudioFileReader = null;
                nextWaveOut = null;
            }
        }

        /// <summary>
        /// Same row choice as PrepareNextTrack, used after device changes. Unlike it, this keeps
        /// any existing preload when there is no next row or the file is missing, and it does not
        /// start the monitor.
        /// </summary>
        public void InterfacePrepareNextTrack()
        {
            if (PlayIndex != NextIndex) { PreparedNextIndex = NextIndex; }
            else if (CheckBox_Repeat.Checked) { PreparedNextIndex = (PlayIndex + 1) % ListBox_PlayList.Items.Count; }
            else if (PlayIndex < ListBox_PlayList.Items.Count - 1) { PreparedNextIndex = PlayIndex + 1; }
            else { return; }

            if (PreparedNextIndex >= ListBox_PlayList.Items.Count)
            {
                nextAudioFileReader = null;
                nextWaveOut = null;
                Console.WriteLine("次のトラックが存在しません");
                return;
            }

            string filename = ListBox_PlayList.Items[PreparedNextIndex]?.ToString() ?? "";
            string fullPath = Path.Combine(appBasePath, "music", filename);
            // A blank name or a missing file only logs and returns, leaving the next* fields as
            // they were.
            if (string.IsNullOrWhiteSpace(filename) || !File.Exists(fullPath))
            {
                Console.WriteLine("再生ファイルが見つかりません: " + fullPath);
                return;
            }

            if (!File.Exists(fullPath))
            {
                Console.WriteLine("ファイルが存在しません: " + fullPath);
                nextAudioFileReader = null;
                nextWaveOut = null;
                return;
            }

            try
            {
                //接続が生きている状態で次の曲に切り替えようとすると、
                //古いWaveOutが残ってファイルがロックされる。
                //nextWaveOut等は「今のオーディオデバイス」に紐づいていることがある。
                //デバイス再構築で既存の接続が無効になると次の曲で落ちる。
                //  ＊対処
                //「次の曲のオブジェクトだけ」を捨てて、作り直す前に Dispose & null にして、作り直す
                //＊注意
                //いま再生している audioFileReader は触らない
                //nextAudioFileReader だけ捨てる
                //  1. nextWaveOut が null 以外なら、waveOut と別物かを確認してから Dispose + null
                //  2. nextAudioFileReader も同様

                if (nextWaveOut != null && nextWaveOut != waveOut)
                {
                    nextWaveOut.Dispose();
                    nextWaveOut = null;
                }

                if (nextAudioFileReader != null && nextAudioFileReader != audioFileReader)
                {
                    nextAudioFileReader.Dispose();
                    nextAudioFileReader = null;
                }

                // 次の曲を作成
                nextAudioFileReader = new AudioFileReader(fullPath);
                nextAudioFileReader.Volume = gVolume;

                // Meter
                var aggregator = new SampleAggregator(nextAudioFileReader);
                aggregator.MaximumCalculated += (s, level) => UpdateVolumeMeter(level);

                nextWaveOut = new WaveOutEvent();
                nextWaveOut.DesiredLatency = Latency;
                nextWaveOut.Init(aggregator);

            }
            catch (Exception ex)
            {
                Console.WriteLine("PrepareNextTrack エラー: " + ex.Message);
                nextAudioFileReader = null;
                nextWaveOut = null;
            }
        }


        /// <summary>
        /// Polls the current track from a thread-pool task. At the end it starts the preloaded or
        /// repeated track, then makes the next* pair current and preloads again.
        /// </summary>
        private void StartPlaybackMonitor()
        {
            // monitorRunning allows one loop at a time; the finally block clears it when the loop
            // ends.
            if (monitorRunning) { return; }
            monitorRunning = true;

            _ = Task.Run(async () =>
            {
                try
                {
                    // The loop lasts only while the current output is Playing, so a pause or stop
                    // ends it, and the next successful PrepareNextTrack starts a new one.
                    while (waveOut != null && waveOut.PlaybackState == PlaybackState.Playing)
                    {
                        try
                        {
                            if (audioFileReader == null)
                        { return; }


                        // timeLeft is length minus position: at 199990 of 200000 ms it is 10, and
                        // the switch happens once it reaches 0 or below.
                        int posMs = (int)audioFileReader.CurrentTime.TotalMilliseconds;
                        int timeLeft = (int)audioFileReader.TotalTime.TotalMilliseconds - posMs;

                        if (ListBox_PlayList.Items.Count > 0)
                        {
                            bool timeToSwitch = timeLeft <= 0;

                            // fadeout 発動したら gaplessTriggered を立てて monitor を止める
                            if (isFadeOutRequested)
                            {
                                // A fade-out request sets gaplessTriggered and ends the monitor,
                                // so no gapless switch follows the fade.
                                gaplessTriggered = true;
                                return;
                            }

                            if (timeToSwitch && !gaplessTriggered)
                            {
                                // gaplessTriggered limits the switch logic to one run per track
                                // end; PlaySwitchedTrack clears it once a new output has started.
                                gaplessTriggered = true;

                                    // --- Single モード (行を動かさず同曲ループ)---
                                    if (RadioButton_Single.Checked)
                                    {
                                        // In Single mode with no chosen next row the same file is
                                        // repeated; with a chosen next row the switch goes to that
                                        // row.
                                        if (PlayIndex == NextIndex)
                                        {
                                            // 同じ曲を継続
                                            SwitchToSameTrack();
                                        }
                                        else
                                        {
                                            // 次の曲に切り替えるが、見た目は動かさない
                                            SwitchToNextTrack();

                                            if (this.InvokeRequired)
                                            {
                                                this.Invoke(new Action(() => { AdjustListBoxScrollForNext(); }));

                                            }
                                            else { AdjustListBoxScrollForNext(); }

                                        }
                                    }

                                    // 停止ロジック（nextIndex = playIndex = 末尾の場合は停止）
                                    else if (!CheckBox_Repeat.Checked && PlayIndex == ListBox_PlayList.Items.Count - 1
                                        && NextIndex == PlayIndex)
                                    {
                                        // The last row without Repeat and with no chosen next row
                                        // stops playback; Invoke blocks this thread until Stop has
                                        // finished on the UI thread.
                                        if (this.InvokeRequired)
                                        {
                                            this.Invoke(new Action(() => { Stop(true); }));
                                        }
                                        else
                                        {
                                            Stop(true);
                                        }
                                        return; // Stop has disposed the pair; no swap
                                    }

                                    // --- 通常モード -- 
                                    else
                                    {
                                        // In normal order the preloaded row is started; the list
                                        // is only scrolled, and the selection is left to
                                        // PlaySwitchedTrack.
                                        SwitchToNextTrack();

                                        if (this.InvokeRequired)
                                        {
                                            this.Invoke(new Action(() =>
                                            {
                                                AdjustListBoxScrollForNext();
                                                // ★ ここで UpdateListSelection() しない
                                            }));
                                        }
                                        else
                                        {
                                            AdjustListBoxScrollForNext();
                                        }
                                    }

                                    // Nothing was started (gaplessTriggered is still set): the
                                    // track-end logic on UI takes over, so no swap to the preload.
                                    if (gaplessTriggered) { return; }

                            }



                            // 曲の再生後の処理
                            if (timeLeft <= 0 && !switchInProgress)
                            {
                                // switchInProgress keeps the swap below from starting twice while
                                // the old pair is being released.
                                switchInProgress = true;

                                    // A held S key is carried over into SeekkeyHeld for the new
                                    // track.
                                    if (keySDown) { SeekkeyHeld = true; }
                                    // 切替
                                    // The old output's handler goes first, so its stop is not
                                    // taken as the end of the track just started.
                                    if (waveOut != null) { waveOut.PlaybackStopped -= OnPlaybackStopped; }
                                    // The old pair is stopped and disposed only after the new
                                    // output is already playing, which keeps the gap between
                                    // tracks small.
                                    waveOut?.Stop();
                                    waveOut?.Dispose();
                                    audioFileReader?.Dispose();

                                    // The preloaded pair becomes current, so afterwards next* and
                                    // the current fields refer to the same objects until
                                    // PrepareNextTrack replaces next*.
                                    waveOut = nextWaveOut;
                                    audioFileReader = nextAudioFileReader;

                                    switchInProgress = false;

                                    if (waveOut != null)
                                    {
                                        // The handler is removed before being added so the new
                                        // output never carries it twice.
                                        waveOut.PlaybackStopped -= OnPlaybackStopped;
                                        waveOut.PlaybackStopped += OnPlaybackStopped;
                                    }
                                    else
                                    {
                                        Console.WriteLine("waveOut が null のため PlaybackStopped イベントを操作できません。");
                                    }

                                // monitorRunning is still true here, so PrepareNextTrack does not
                                // start a second loop; this loop keeps watching the new output.
                                try { PrepareNextTrack(); }
                                catch { gaplessTriggered = false; }
                                // The held-key flag is cleared after every switch.
                                keyHeld = false;

                            }


                        }
                    }
                        catch (ObjectDisposedException ex)
                        {
                           // An object disposed by another thread ends the monitor quietly; other
                           // exceptions leave the loop, and the finally block still clears
                           // monitorRunning.
                           Console.WriteLine("PlaybackMonitor例外: " + ex.Message);
                            return;
                        }
                    // CPU負荷軽減
                    await Task.Delay(1);
                }
                }
                finally { monitorRunning = false; }
            });
        }

        //-----------------------
        // ギャップレス切替（監視スレッドから呼ばれる）
        // 出力はここで開始し、next* の入れ替えは監視ループが行う
        //-----------------------
        private void SwitchToNextTrack()
        {
            // Ready, Single without Repeat, or nothing pre-loaded: start nothing and let the
            // track-end logic run on UI (the old output's own stop event comes later, when that
            // logic has cleared isPlaying or replaced the output).
            if (CheckBox_Ready.Checked || (RadioButton_Single.Checked && !CheckBox_Repeat.Checked)
                || nextWaveOut == null || nextAudioFileReader == null)
            {
                // BeginInvoke only posts the handler to the UI thread and returns;
                // gaplessTriggered stays set, so the monitor returns without swapping.
                BeginInvoke(new Action(async () => await HandlePlaybackTransitionAsync()));
                return;
            }

            // The prepared row becomes the playing row, and NextIndex is set equal to it, meaning
            // no row has been chosen next.
            PlayIndex = PreparedNextIndex;
            NextIndex = PlayIndex;

            PlaySwitchedTrack();
        }

        private void SwitchToSameTrack()
        {
            // Ready mode, or Single without Repeat, does not loop; the transition is left to the
            // UI-thread handler.
            if (CheckBox_Ready.Checked || !CheckBox_Repeat.Checked)
            {
                BeginInvoke(new Action(async () => await HandlePlaybackTransitionAsync()));
                return;
            }

            // 同じ曲を新しく読み込む（インデックスは変えない）
            string fileName = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";
            // A second reader is opened on the same file while the old one is still playing, so
            // the repeat starts from the beginning without reopening the current pair.
            var reader = new AudioFileReader(Path.Combine(appBasePath, "music", fileName));

            // Meter
            var aggregator = new SampleAggregator(reader);
            aggregator.MaximumCalculated += (s, level) => UpdateVolumeMeter(level);

            var output = new WaveOutEvent();
            output.DesiredLatency = Latency;
            output.Init(aggregator);

            // 先読みした次の行は使わない
            ReleasePreload();

            // ReleasePreload runs first so the unused preload is disposed before the repeat pair
            // takes over the next* fields.
            nextAudioFileReader = reader;
            nextWaveOut = output;

            PlaySwitchedTrack();
        }

        /// <summary>
        /// Starts the pair in next* at the volume bar's level and refreshes the UI for PlayIndex.
        /// </summary>
        private void PlaySwitchedTrack()
        {
            // The output volume follows the volume bar: 75 becomes 0.75. Any error while setting
            // it is ignored so the track still starts.
            try { nextWaveOut.Volume = TrackBar_Vol.Value / 100f; } catch { }
            nextWaveOut.Play();
            // Clearing gaplessTriggered tells the monitor loop a new output is playing, so it goes
            // on to swap the pairs.
            gaplessTriggered = false;

            // The row index, name and length are read on the calling thread before the UI update
            // is posted.
            int index = PlayIndex;
            string fileName = ListBox_PlayList.Items[index]?.ToString() ?? "";
            int lengthMs = (int)nextAudioFileReader.TotalTime.TotalMilliseconds;

            // The UI update is posted to the UI thread without waiting, so the monitor carries on
            // while the list and labels refresh.
            BeginInvoke(new Action(() =>
            {
                ListBox_PlayList.ClearSelected();
                ListBox_PlayList.SetSelected(index, true);
                // The selection anchor fields are reset to the playing row so a later range
                // selection starts from it.
                selectionAnchor = index;
                selectionCurrent = index;
                oldCurrent = index;

                Label_PlayMusic.Text = fileName;
                Label_NextMusic.Text = "";

                TrackBar_Time.Maximum = lengthMs + 1;
                TrackBar_Time.Value = 0;
                Label_PlayTime.Text = IntToTime(0);
                Label_LengthTime.Text = IntToTime(lengthMs);
                Label_TotalTime.Text = IntToTime(lengthMs);

                Hakei_Hyoji();
                Arrow();
                ListCount();

                // After a switch PlayIndex == NextIndex (the CheckBox_Repeat rule in Form1.MenuItems.cs).
                CheckBox_Repeat.Text = RadioButton_Single.Checked ? "Repeat" : "Repeat All";
                SetPlayPauseColors();
            }));
        }

        /// <summary>
        /// Scrolls the playlist so the row about to play stays visible, and marshals itself onto
        /// the UI thread when called from the monitor.
        /// </summary>
        private void AdjustListBoxScrollForNext()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(AdjustListBoxScrollForNext));
                return;
            }

            // With a list client area 200 px high and 16 px items, 12 lines fit; with TopIndex 5
            // the last visible row is 16.
            int visibleLines = ListBox_PlayList.ClientSize.Height / ListBox_PlayList.ItemHeight;
            int currentTop = ListBox_PlayList.TopIndex;
            int bottomIndex = currentTop + visibleLines - 1; // 可視の最下行インデックス

            if (PlayIndex == NextIndex)
            {
                // --- Singleモードで最下行の曲がループしたとき ---
                if (PlayIndex == bottomIndex)
                {
                    // A repeating track on the bottom visible row is scrolled to the top, so its
                    // following rows come into view.
                    int target = PlayIndex; // 一番上に持ってくる
                    if (target < ListBox_PlayList.Items.Count)
                    {
                        ListBox_PlayList.TopIndex = target;
                    }
                }
            }

            else if(NextIndex >= 0 && NextIndex < ListBox_PlayList.Items.Count)
            {
                // A chosen next row outside the visible range is moved to the top; a row already
                // on screen is left where it is.
                if (NextIndex < currentTop || NextIndex > bottomIndex)
                { ListBox_PlayList.TopIndex = NextIndex; }
            }
        }
    }
}
