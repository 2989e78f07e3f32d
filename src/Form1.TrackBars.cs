/*
 * Handles the volume and seek track bars. Volume changes are applied while the bar moves, then
 * focus goes back to the playlist, or to TextBox_Fo when the list is empty. The seek bar's value
 * is a position in milliseconds. Without loaded audio it is passed to PrepareAudio; otherwise the
 * reader jumps there, the labels show elapsed and remaining time, and playback is paused.
 */
using System.Windows.Forms;

namespace Mob
{
    public partial class Form1
    {
        #region SlideBar






        /// <summary>
        /// TrackBarの動作完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TrackBar_Vol_MouseUp(object sender, MouseEventArgs e)
        {
            // 空のときは常に LogBox へ戻す
            if (ListBox_PlayList.Items.Count == 0)
            {
                TextBox_Fo.Focus();
                return;
            }

            // The meter is zeroed when the volume knob is released.
            UpdateVolumeMeter(0f);

            // ListBox にフォーカスを戻す
            ListBox_PlayList.Focus();
        }

        /// <summary>
        /// TrackBarが更新されている間ずっと
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TrackBar_Vol_Scroll(object sender, EventArgs e)
        {
            // The change is applied before the empty-list check, so the volume follows the bar
            // even with no tracks.
            ApplyVolumeChange();
            // 空のときは常に LogBox へ戻す
            if (ListBox_PlayList.Items.Count == 0)
            {
                TextBox_Fo.Focus();
                return;
            }

            // ListBox にフォーカスを戻す
            ListBox_PlayList.Focus();
        }

        /// <summary>
        /// キーが押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TrackBar_Time_KeyDown(object sender, KeyEventArgs e)
        {
            HandleGlobalKeyDown(e);
            e.Handled = true;   // 文字入力抑止としてのみ使用
        }
        private void TrackBar_Time_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 文字入力はすべて無効
            e.Handled = true;
        }

        private void TrackBar_Time_KeyUp(object? sender, KeyEventArgs e)
        {
            HandleGlobalKeyUp(e);
        }

        private void TrackBar_Time_Scroll(object sender, EventArgs e)
        {
            // Seeking does nothing while the list is empty.
            if (ListBox_PlayList.Items.Count == 0) return;

            int posMs = TrackBar_Time.Value;

            if (audioFileReader == null || waveOut == null)
            {
                // ★ 再生中でなければ「読み込み → 再生しない → 指定位置にシーク」
                PrepareAudio(posMs);
            }
            else
            {
                // ★ いつでも移動する前提
                audioFileReader.CurrentTime = TimeSpan.FromMilliseconds(posMs);

                // 表示更新（再生中・一時停止中どちらでも）
                Label_PlayTime.Text = IntToTime(posMs);

                // Remaining time: a total of 180000 ms at position 60000 ms leaves 120000 ms.
                int left = (int)audioFileReader.TotalTime.TotalMilliseconds - posMs;
                Label_LengthTime.Text = IntToTime(left);

                // 状態に応じた動作
                if (isPlaying && !isPaused)
                {
                    // 再生中 → 一拍置いてから再生継続
                    waveOut.Pause();          // 一時停止
                    isPaused = true;          // UI 上は Pause
                    isReadyStatus = true;     // 再開準備フラグ
                }
                else if (!isPlaying && !isPaused)
                {
                    // Stopped and not paused: Pause() runs and the meter is zeroed. If playback is
                    // already paused, only the position and the labels change.
                    Pause();
                    UpdateVolumeMeter(0f);
                }
                // 停止中の場合：
                //    ・即セットした時間でスタンバイ（Play ボタン準備OK）
                //    ・isReadyStatus は別処理で自動的に解除される    
            }


            // Both paths end by zeroing the meter and refreshing the play/pause display.
            UpdateVolumeMeter(0f);
            UpdatePlayPauseUI();        // ← これで Play ⇔ ＝=カラー反映
        }

        #endregion


    }
}
