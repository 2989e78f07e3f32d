/*
 * Routes keyboard input for the player's main form into playback, volume, playlist-editing and
 * window-size actions. Keys come from three sources, checked in order: fixed keys, a user-assigned
 * shortcut map, and fixed Ctrl combinations. ProcessCmdKey handles keys pressed on this form and
 * keeps a one-shot lock, so a held key fires once. HandleDelegatedKey lets child forms replay a
 * key here without that lock or the map, and map actions run through HandleShortcutAction. OnKeyUp
 * clears the lock and the hold flags so the next press is accepted, while the playback state
 * (isPlaying, isPaused, waveOut and the manual-stop markers) is shared with the rest of the form.
 */
using NAudio.Wave;
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Mob
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returning true marks a key as consumed so no control sees it; returning false or
        /// deferring to base lets normal processing continue. The checks run in a set order: Enter,
        /// then the repeat lock, then fixed keys, then the shortcut map, then fixed Ctrl
        /// combinations. So a fixed key such as F5 or Left wins over a map entry, while a map entry
        /// wins over Ctrl+C, Ctrl+V and the other combinations below.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter キーが最初にTextBoxへ渡って処理されるのを先回りして防ぐ

            if (keyData == Keys.Enter && ActiveControl is TextBoxBase)
                return false; // 編集中は Enter を TextBox に渡す

            // These keys bypass the repeat lock, so holding one keeps firing. None of them has a
            // case in the switch below, so they reach only the shortcut map or base; for example,
            // an unmapped Up or Down gets the default handling of the focused control.
            bool isImmediateKey =
                keyData == Keys.F2 || keyData == Keys.F3 ||
                keyData == Keys.PageUp || keyData == Keys.PageDown ||
                keyData == Keys.Up || keyData == Keys.Down || (keyData == Keys.Oemcomma || keyData == Keys.OemPeriod);

            // A key that differs from the last one always clears the lock, so pressing a new key
            // while another is held is accepted at once.
            if (lastKey != keyData)
            {
                shortcutLocked = false; 
                lastKey = keyData;
            }

            // Trace for a held F7: the first message finds lastKey different, unlocks, records F7,
            // then sets the lock and runs. Each auto-repeat finds lastKey equal and the lock set,
            // so it returns true and does nothing until OnKeyUp clears the lock.
            if (!isImmediateKey)
            {
                if (shortcutLocked)
                    return true;

                shortcutLocked = true;
            }


            switch (keyData)
            {
                case Keys.Escape:
                    this.Close();
                    return true;

                case Keys.F11: // 全画面切替
                    CycleFormSize();
                    return true;

                // F1 jumps the trackbar to 100 and records 100 as previousVolumeValue before
                // ApplyVolumeChange runs; the meter is refreshed right after, and focus is then
                // moved to the playlist.
                case Keys.F1: // ボリュームMAX
                    TrackBar_Vol.Value = 100;
                    previousVolumeValue = 100;
                    ApplyVolumeChange();
                    UpdateVolumeMeter(); // ★これを直接呼ぶ
                                         // フォーカスを戻す
                    ListBox_PlayList.Focus();
                    return true;

                // The manual-stop markers are written only when output is Playing or Paused.
                // Pressing F5 while stopped, or with no output device, leaves the earlier stop
                // reason untouched, but Stop(isManual: true) is still called in every case.
                case Keys.F5:
                    // ★ ユーザーの停止であることをマークしておく
                    if (waveOut != null)
                    {
                        var state = waveOut.PlaybackState;
                        if (state == PlaybackState.Playing || state == PlaybackState.Paused)
                        {
                            lastStopReason = PlaybackStopReason.ManualStop;
                            wasManuallyStopped = true;
                        }
                    }
                    Stop(isManual: true);
                    return true;

                case Keys.F6: // F6で戻す
                    Button_Rew.PerformClick();
                    return true;

                // F7 goes through TogglePlayPause, which, unlike Ctrl+F6, neither checks for an
                // empty playlist nor sets keyHeld.
                case Keys.F7: // F7で再生
                    TogglePlayPause();
                    return true;

                case Keys.F8: //  F8で進む
                    Button_Ffw.PerformClick();
                    return true;

                // Left and Right repeat F6 and F8 through the same button clicks, so they share
                // whatever the Rew and Ffw click handlers do.
                case Keys.Left:
                    Button_Rew.PerformClick();
                    return true;

                case Keys.Right:
                    Button_Ffw.PerformClick();
                    return true;

                default:
                    // The map is searched by value: the first action whose assigned key equals
                    // keyData is taken. When no entry matches, FirstOrDefault returns the enum's
                    // default value, and the action is dispatched only when the result differs
                    // from None. If two actions share a key, only the first one found runs.
                    if (currentShortcutMap != null)
                    {
                        var action = currentShortcutMap
                            .Where(kvp => kvp.Value == keyData)
                            .Select(kvp => kvp.Key)
                            .FirstOrDefault();

                        if (action != ShortcutAction.None)
                        {
                            HandleShortcutAction(action);
                            return true;
                        }
                    }

                    if (keyData == (Keys.Control | Keys.C))
                    { Copy(); return true; }

                    else if (keyData == (Keys.Control | Keys.X))
                    { Cut(); return true; }

                    else if (keyData == (Keys.Control | Keys.A))
                    {
                        // Setting SelectedIndex to -1 drops the current selection first, then
                        // every item is selected one by one. ListCount runs afterwards so it sees
                        // the full selection; on an empty list the loop does nothing.
                        ListBox_PlayList.SelectedIndex = -1; // 選択状態をリセット
                        for (int i = 0; i < ListBox_PlayList.Items.Count; i++)
                        { ListBox_PlayList.SetSelected(i, true); } // すべての項目を選択状態にする 
                        ListCount();
                        return true;
                    }// Ctrl + Aで全選択

                    else if (keyData == (Keys.Control | Keys.L))
                    {
                        // Only one edit window exists at a time: the hidden one made at start
                        // is shown, a disposed one is made again.
                        Form3Open();
                        return true;
                    }
                    else if (keyData == (Keys.Control | Keys.O))
                    {
                        // ★ このフォーム自体が「表示されていない」場合は何もしない
                        if (!this.Visible)
                            return true;

                        // ★ Open ボタンが「存在する or 押せる状態」なら通す
                        // （ユーザー視点：Form1 が開いている ＝ Open は操作可能）
                        if (Button_Open.Visible && !Button_Open.Enabled)
                            return true;

                        // ★ 条件を満たしたときだけ実行
                        Button_Open.PerformClick();
                        return true;
                    }

                    else if (keyData == (Keys.Control | Keys.V))
                    {
                        // With insertion disabled, Ctrl+V is still consumed, so it never reaches a
                        // focused control as a paste.
                        if (!insertEnabled)
                        { return true; } // フォームの挿入が有効である場合のみ実行

                        // The dialog is modal to this form, and its result picks the insert
                        // method: Yes calls InsertU, No calls InsertD, and any other result, such
                        // as closing the dialog, inserts nothing. The using block disposes the
                        // dialog once it returns.
                        using (var dlg = new FormInsertDialog())
                        {
                            var result = dlg.ShowDialog(this); // ShowDialog(this)にすることでモーダルにする
                            if (result == DialogResult.Yes)
                            {
                                InsertU();
                            }
                            else if (result == DialogResult.No)
                            {
                                InsertD();
                            }
                        }

                        return true;
                    }

                    // Fixed Ctrl+F-key bindings are reached only when neither the map nor the Ctrl
                    // letter combinations above took the key.
                    switch (keyData)
                    {
                        case Keys.Control | Keys.F1:
                            Button_Play.PerformClick();
                            return true;

                        case Keys.Control | Keys.F2:
                            Button_Pause.PerformClick();
                            return true;

                        case Keys.Control | Keys.F3:
                            Button_Stop.PerformClick();
                            return true;

                        case Keys.Control | Keys.F4:
                            Button_FadeIn.PerformClick();
                            return true;

                        case Keys.Control | Keys.F5:
                            Button_FadeOut.PerformClick();
                            return true;

                        // Ctrl+F6 toggles between play and pause and does nothing on an empty
                        // playlist. keyHeld is set so that other hold checks treat the key as down
                        // until OnKeyUp clears it.
                        case Keys.Control | Keys.F6:
                            if (ListBox_PlayList.Items.Count > 0)
                            {
                                keyHeld = true;
                                if (isPlaying)
                                {
                                    if (isPaused)
                                    {
                                        if (waveOut != null)
                                        {
                                            // Removing the handler before adding it leaves exactly
                                            // one OnPlaybackStopped subscription on this waveOut,
                                            // however often a resume happens. Adding alone would
                                            // stack handlers, and each stop would run the handler
                                            // several times.
                                            waveOut.PlaybackStopped -= OnPlaybackStopped;
                                            waveOut.PlaybackStopped += OnPlaybackStopped;
                                            Play();
                                        }
                                        else
                                        {
                                            Console.WriteLine("waveOut が null のため、PlaybackStopped イベントを操作できません。");
                                        }
                                    }
                                    else
                                    {
                                        Pause();
                                    }
                                }
                                else
                                {
                                    Play();
                                }
                            }

                            return true;

                        // Ctrl+F7 is a play/stop toggle: no device, Stopped or Paused all lead to
                        // Play, and only Playing stops. Before stopping, the stop reason is set to
                        // manual, so the flags are already in place when Stop and any stop event
                        // run.
                        case Keys.Control | Keys.F7:
                            {
                                if (waveOut == null || waveOut.PlaybackState == PlaybackState.Stopped)
                                {
                                    Play();
                                }
                                else if (waveOut.PlaybackState == PlaybackState.Paused)
                                {
                                    Play();
                                }
                                else if (waveOut.PlaybackState == PlaybackState.Playing)
                                {
                                    lastStopReason = PlaybackStopReason.ManualStop;
                                    wasManuallyStopped = true;
                                    Stop(isManual: true);
                                }
                            }
                            return true;

                        case Keys.Control | Keys.F8:
                            {
                                VolumeDown();
                                return true;
                            }

                        case Keys.Control | Keys.F9:
                            {
                                VolumeUp();
                                return true;
                            }

                        // Ctrl+F10 to Ctrl+F12 are consumed with no action, so base never sees
                        // them. A map entry for one of them still runs, because the map is checked
                        // first.
                        case Keys.Control | Keys.F10:
                            {
                                return true;
                            }

                        case Keys.Control | Keys.F11:
                            {
                                return true;
                            }
                        case Keys.Control | Keys.F12:
                            {
                                return true;
                            }

                        default:
                            // Every other key, including an immediate key with no map entry, gets
                            // the default WinForms handling.
                            return base.ProcessCmdKey(ref msg, keyData);
                    }
            }
        }

        /// <summary>
        /// Toggles playback: when not playing it calls Play, and when playing and not paused it
        /// calls Pause. When paused, it re-subscribes the stop handler once and resumes with Play.
        /// If waveOut is null while paused, nothing happens at all.
        /// </summary>
        private void TogglePlayPause()
        {
            if (isPlaying)
            {
                if (isPaused)
                {
                    if (waveOut != null)
                    {
                        waveOut.PlaybackStopped -= OnPlaybackStopped;
                        waveOut.PlaybackStopped += OnPlaybackStopped;
                        Play();
                    }
                }
                else
                {
                    Pause();
                }
            }
            else
            {
                Play();
            }
        }

        // 子フォームからの委譲用：キーを再現して処理
        public bool HandleDelegatedKey(Keys keyData)
        {
            // Replays a key forwarded from a child form. It skips both the repeat lock and the
            // shortcut map, so only these fixed bindings apply. F2 and F3 change volume here,
            // while on this form they fall through to the map. Returning false tells the caller
            // the key was not handled.
            switch (keyData)
            {
                // Unlike F1 on this form, this path leaves previousVolumeValue unchanged.
                case Keys.F1:
                    TrackBar_Vol.Value = 100;
                    ApplyVolumeChange();
                    UpdateVolumeMeter(); // ★ これを直接呼ぶ
                    return true;

                case Keys.F2:
                    VolumeDown();
                    return true;

                case Keys.F3:
                    VolumeUp();
                    return true;

                case Keys.F5:
                    Button_Stop.PerformClick();
                    return true;

                // F6 and F8 act once per hold: the first press sets keyHeld, and later presses are
                // ignored until something clears it, such as OnKeyUp here. F6 calls Rew directly
                // and then moves focus back to this form.
                case Keys.F6:
                    if (!keyHeld && ListBox_PlayList.Items.Count > 0)
                    {
                        keyHeld = true;
                        Rew();
                    }
                    this.Focus();
                    return true;

                // F7 sets keyHeld but never checks it, so it toggles on every delegated press,
                // repeats included.
                case Keys.F7:
                    if (ListBox_PlayList.Items.Count > 0)
                    {
                        keyHeld = true;

                        if (isPlaying)
                        {
                            if (isPaused)
                            {
                                if (waveOut != null)
                                {
                                    waveOut.PlaybackStopped -= OnPlaybackStopped;
                                    waveOut.PlaybackStopped += OnPlaybackStopped;
                                    Play();
                                }
                                else
                                {
                                    Console.WriteLine("waveOut が null のため、PlaybackStopped イベントを操作できません。");
                                }
                            }
                            else
                            {
                                Pause();
                            }
                        }
                        else
                        {
                            Play();
                        }
                    }
                    return true;

                case Keys.F8:
                    if (!keyHeld && ListBox_PlayList.Items.Count > 0)
                    {
                        keyHeld = true;
                        Button_Ffw.PerformClick();
                    }
                    return true;

                case Keys.Control | Keys.L:
                    Form3Open();
                    return true;

                case Keys.F11:
                    CycleFormSize();
                    return true;

                case Keys.Control | Keys.F1:
                    Button_Play.PerformClick();
                    return true;

                case Keys.Control | Keys.F2:
                    Button_Pause.PerformClick();
                    return true;

                case Keys.Control | Keys.F3:
                    Button_Stop.PerformClick();
                    return true;

                case Keys.Control | Keys.F4:
                    Button_FadeIn.PerformClick();
                    return true;

                case Keys.Control | Keys.F5:
                    Button_FadeOut.PerformClick();
                    return true;

                case Keys.Control | Keys.F6:
                    if (ListBox_PlayList.Items.Count > 0)
                    {
                        keyHeld = true;
                        if (isPlaying)
                        {
                            if (isPaused)
                            {
                                if (waveOut != null)
                                {
                                    waveOut.PlaybackStopped -= OnPlaybackStopped;
                                    waveOut.PlaybackStopped += OnPlaybackStopped;
                                    Play();
                                }
                                else
                                {
                                    Console.WriteLine("waveOut が null のため、PlaybackStopped イベントを操作できません。");
                                }
                            }
                            else
                            {
                                Pause();
                            }
                        }
                        else
                        {
                            Play();
                        }
                    }
                    return true;

                // This follows the same play/stop rule as Ctrl+F7 in ProcessCmdKey: only Playing
                // stops, and every other state, including no device, calls Play.
                case Keys.Control | Keys.F7:
                    if (waveOut == null || waveOut.PlaybackState == PlaybackState.Stopped)
                    {
                        Play();
                    }
                    else if (waveOut.PlaybackState == PlaybackState.Paused)
                    {
                        Play();
                    }
                    else if (waveOut.PlaybackState == PlaybackState.Playing)
                    {
                        lastStopReason = PlaybackStopReason.ManualStop;
                        wasManuallyStopped = true;
                        Stop(true);
                    }
                    return true;

                case Keys.Control | Keys.F8:
                    VolumeDown();
                    return true;

                case Keys.Control | Keys.F9:
                    VolumeUp();
                    return true;

                case Keys.Control | Keys.F10:
                    return true;

                case Keys.Control | Keys.F11:
                    return true;

                case Keys.Control | Keys.F12:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs the action that the user map assigned to a key. Most actions click the matching
        /// button, so its Click handler's logic applies. Pause, StopToNext and the toggles instead
        /// call methods or change the controls directly. An action with no case here does nothing.
        /// </summary>
        private void HandleShortcutAction(ShortcutAction action)
        {
            switch (action)
            {
                case ShortcutAction.Play:
                    Button_Play.PerformClick();
                    break;

                case ShortcutAction.Pause:
                    Pause();
                    break;

                case ShortcutAction.Stop:
                    Button_Stop.PerformClick();
                    break;

                case ShortcutAction.Rew:
                    Button_Rew.PerformClick();
                    break;

                case ShortcutAction.Ffw:
                    Button_Ffw.PerformClick();
                    break;

                case ShortcutAction.FadeIn:
                    Button_FadeIn.PerformClick();
                    break;

                case ShortcutAction.FadeOut:
                    Button_FadeOut.PerformClick();
                    break;

                case ShortcutAction.ReadyToggle:
                    CheckBox_Ready.Checked = !CheckBox_Ready.Checked;
                    // The flag is true only when Ready has just been switched on while a track is
                    // playing; switching Ready off, or toggling it while idle, clears the flag.
                    readyPressedDuringPlay = CheckBox_Ready.Checked && isPlaying;
                    break;

                case ShortcutAction.RepeatToggle:
                    CheckBox_Repeat.Checked = !CheckBox_Repeat.Checked;

                    // PrepareNextTrack runs again after the change only when the selected item is
                    // the last one in a non-empty playlist.
                    if (ListBox_PlayList.Items.Count > 0 &&
                        ListBox_PlayList.SelectedIndex == ListBox_PlayList.Items.Count - 1)
                    {
                        PrepareNextTrack();
                    }
                    break;

                case ShortcutAction.ModeToggle:
                    // Switching from All to Single first stores the current selection in
                    // NextIndex, which is -1 when nothing is selected. Switching back to All
                    // leaves NextIndex as it was.
                    if (RadioButton_All.Checked)
                    {
                        NextIndex = ListBox_PlayList.SelectedIndex;
                        RadioButton_Single.Checked = true;
                    }
                    else
                    {
                        RadioButton_All.Checked = true;
                    }

                    if (ListBox_PlayList.Items.Count != 0)
                    {
                        ListBox_PlayList.Focus();
                        if (ListBox_PlayList.SelectedIndex == ListBox_PlayList.Items.Count - 1)
                        {
                            PrepareNextTrack();
                        }
                    }
                    // Both mode radio buttons lose TabStop each time, so Tab does not land on them
                    // after the toggle.
                    RadioButton_All.TabStop = false;
                    RadioButton_Single.TabStop = false;
                    break;

                case ShortcutAction.FadeBehaviorToggle:
                    // Setting Stop to the opposite of Play's new state keeps exactly one of the
                    // two options checked after each toggle.
                    RadioButton_Play.Checked = !RadioButton_Play.Checked;
                    RadioButton_Stop.Checked = !RadioButton_Play.Checked;
                    RadioButton_Play.TabStop = false;
                    RadioButton_Stop.TabStop = false;
                    break;

                case ShortcutAction.StopToNext:
                    StopToNext();
                    break;

                // PlayStopToggle1 and PlayStopToggle2 run the same play/stop rule as Ctrl+F7, so
                // two separate keys can be bound to it.
                case ShortcutAction.PlayStopToggle1:
                    if (waveOut == null || waveOut.PlaybackState == PlaybackState.Stopped)
                    {
                        Play();
                    }
                    else if (waveOut.PlaybackState == PlaybackState.Paused)
                    {
                        Play();
                    }
                    else if (waveOut.PlaybackState == PlaybackState.Playing)
                    {
                        lastStopReason = PlaybackStopReason.ManualStop;
                        wasManuallyStopped = true;
                        Stop(true);
                    }
                    break;
                case ShortcutAction.PlayStopToggle2:
                    if (waveOut == null || waveOut.PlaybackState == PlaybackState.Stopped)
                    {
                        Play();
                    }
                    else if (waveOut.PlaybackState == PlaybackState.Paused)
                    {
                        Play();
                    }
                    else if (waveOut.PlaybackState == PlaybackState.Playing)
                    {
                        lastStopReason = PlaybackStopReason.ManualStop;
                        wasManuallyStopped = true;
                        Stop(true);
                    }
                    break;

                // Only a playing, unpaused track is paused; both the paused state and the stopped
                // state call Play.
                case ShortcutAction.PlayPauseToggle:
                    if (isPlaying && !isPaused)
                    {
                        Pause();
                    }
                    else if (isPlaying && isPaused)
                    {
                        Play();
                    }
                    else
                    {
                        Play();
                    }
                    break;
            }
        }

        // key up
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releasing any key resets every hold and lock flag below, not only those the released
            // key set; only isShiftDown depends on which key went up.
            if (e.KeyCode == Keys.ShiftKey) isShiftDown = false;

            SeekkeyHeld = false;
            keySDown = false;
            keyHeld = false;
            ffwLock = false;
            isSwitchingTrack = false;
            rewLock = false;
            // ============================
            // ★ shortcutLocked を必ず解除
            // ============================
            shortcutLocked = false;
            // Clearing lastKey makes the next press count as new even when it is the same key, so
            // the lock in ProcessCmdKey starts fresh.
            lastKey = Keys.None;

            base.OnKeyUp(e);
        }

        /// <summary>
        /// Steps the window through a fixed cycle: Small to Medium (674 by 514), Medium to
        /// Maximized, and Maximized back to Small (607 by 463). For both normal sizes, WindowState
        /// is set to Normal before Size and Location are assigned, so the new size applies to the
        /// visible window, and both reuse rememberedLocation. If currentSize holds any other value,
        /// no case matches, but the layout is still reapplied.
        /// </summary>
        private void CycleFormSize()
        {
            // フォームのサイズを次の状態に変更
            switch (currentSize)
            {
                case FormSizeMode.Small:
                    // 通常サイズに戻す
                    this.WindowState = FormWindowState.Normal;
                    this.Size = new Size(674, 514);
                    this.Location = rememberedLocation;
                    currentSize = FormSizeMode.Medium;
                    break;

                case FormSizeMode.Medium:
                    // 最大化
                    isMaximizedByCycle = true;
                    // isMaximizedByCycle is set only in this case; nothing in this method clears
                    // it.
                    this.WindowState = FormWindowState.Maximized;
                    currentSize = FormSizeMode.Maximized;
                    break;

                case FormSizeMode.Maximized:
                    // 縮小モードに戻す
                    this.WindowState = FormWindowState.Normal;
                    this.Size = new Size(607, 463);
                    this.Location = rememberedLocation;
                    currentSize = FormSizeMode.Small;
                    break;
            }

            // The layout is rebuilt for the new mode first, and only then is the mode recorded in
            // lastAppliedSize.
            ApplyLayoutForSizeMode(currentSize);
            lastAppliedSize = currentSize;
        }

        /// <summary>
        /// Stores the fade-in length in milliseconds exactly as given, with no range check, so
        /// whatever the caller passes is what readers of fadeInTimeMs see.
        /// </summary>
        private void ApplyFadeInTime(int ms)
        {
            fadeInTimeMs = ms;
        }
    }
}
