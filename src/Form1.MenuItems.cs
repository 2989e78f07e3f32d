/*
 * Handles the main form's menus and controls: colour themes, fade-in time, the shortcut dialog,
 * help windows, the playlist context menu, the numeric text box, playback-mode buttons, and
 * opening or appending playlist text files. Fade-in items carry a millisecond Tag from
 * InitFadeInMenuTags, and SetFadeinTimeChecked reads that Tag, applies it and mirrors the check
 * across both fade menus. Playlist files are read line by line, and each name is kept only if it
 * exists under appBasePath\music. The handlers share colorThemeMode, isPlaying/isPaused,
 * PlayIndex/NextIndex, the range-selection fields and Settings.Default.LastPlaylistFolder, and
 * they hand off to helpers such as ChangeMode and PrepareNextTrack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using NAudio.Wave;
using System.Drawing;
using System.Configuration;   // ApplicationSettingsBase のため

namespace Mob;

public partial class Form1 : Form
{
    #region

    // ブラウン
    private void BrownBToolStripMenuItem_Click(object sender, EventArgs e)
    {

        // Mode 2 is the value STNContextMenuStrip_Opened maps to the brown check mark; it is set
        // before ChangeMode so ChangeMode sees the new mode.
        colorThemeMode = 2;

        ChangeMode();
    }

    // ネイビー
    private void MidnightBlueMToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Mode 3 matches the MidnightBlue check in STNContextMenuStrip_Opened.
        colorThemeMode = 3;

        ChangeMode();

    }

    // ダークグリーン
    private void DarkGreenGToolStripMenuItem_Click(object sender, EventArgs e)
    {

        // Mode 4 matches the DarkGreen check in STNContextMenuStrip_Opened.
        colorThemeMode = 4;

        ChangeMode();
    }

    // F.I {int}s

    private void FadeinTimeSecOneToolStripMenuItem_Click(object sender, EventArgs e)
    {

        // SetFadeinTimeChecked already writes the button text from a 1000 Tag. The fixed text
        // after it still labels the button when the helper returned early because the Tag was not
        // an int.
        SetFadeinTimeChecked((ToolStripMenuItem)sender);

        Button_FadeIn.Text = "F.I 1S";
    }

    private void FadeinTimeSecTwoToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SetFadeinTimeChecked((ToolStripMenuItem)sender);

        Button_FadeIn.Text = "F.I 2S";
    }

    private void FadeinTimeSecThreeToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SetFadeinTimeChecked((ToolStripMenuItem)sender);

        Button_FadeIn.Text = "F.I 3S";
    }

    private void FadeinTimeSecFourToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SetFadeinTimeChecked((ToolStripMenuItem)sender);

        Button_FadeIn.Text = "F.I 4S";
    }

    private void FadeinTimeSecFiveToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SetFadeinTimeChecked((ToolStripMenuItem)sender);

        Button_FadeIn.Text = "F.I 5S";
    }

    private void SecToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The Sec* handlers are the lower control-menu copies of the fade-in items. They follow
        // the same path through SetFadeinTimeChecked, so either menu changes the same setting.
        SetFadeinTimeChecked((ToolStripMenuItem)sender);
        Button_FadeIn.Text = "F.I 1S";
    }

    private void SecToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SetFadeinTimeChecked((ToolStripMenuItem)sender);
        Button_FadeIn.Text = "F.I 2S";
    }

    private void SecToolStripMenuItem2_Click(object sender, EventArgs e)
    {
        SetFadeinTimeChecked((ToolStripMenuItem)sender);
        Button_FadeIn.Text = "F.I 3S";
    }

    private void SecToolStripMenuItem3_Click(object sender, EventArgs e)
    {
        SetFadeinTimeChecked((ToolStripMenuItem)sender);
        Button_FadeIn.Text = "F.I 4S";
    }

    private void SecToolStripMenuItem4_Click(object sender, EventArgs e)
    {
        SetFadeinTimeChecked((ToolStripMenuItem)sender);
        Button_FadeIn.Text = "F.I 5S";
    }

    /// <summary>
    /// Checks only the clicked item within its own strip, then applies the time from its Tag. The
    /// loop casts every item in the owner to ToolStripMenuItem, so the strip is expected to hold
    /// only menu items.
    /// </summary>
    private void SetFadeinTimeChecked(ToolStripMenuItem selectedItem)
    {
        // When the item has no current parent strip, no check marks change and no fade time is
        // applied.
        ToolStrip? owner = selectedItem.GetCurrentParent();

        if (owner == null)
            return;

        foreach (ToolStripMenuItem item in owner.Items)
        {
            item.Checked = ReferenceEquals(item, selectedItem);
        }

        // The Tag must be an int number of milliseconds assigned by InitFadeInMenuTags. If it is
        // not, only the check marks in this strip change.
        if (selectedItem.Tag is not int fadeMs)
            return;

        ApplyFadeInTime(fadeMs);

        // Mirrors the choice into the other menu. For example, picking 3000 in the lower menu also
        // checks FadeinTimeSecThreeToolStripMenuItem in the upper one.
        SyncFadeInMenuChecks(fadeMs);

        // Integer division drops fractions: 3000 gives "F.I 3S", and a Tag of 2500 would give "F.I
        // 2S".
        Button_FadeIn.Text = $"F.I {fadeMs / 1000}S";
    }

    /// <summary>
    /// Both loops compare each Tag with fadeMs, so exactly the items whose Tag equals fadeMs end up
    /// checked. Items without an int Tag keep their current state.
    /// </summary>
    private void SyncFadeInMenuChecks(int fadeMs)
    {
        // 上側メニュー
        foreach (ToolStripMenuItem item in FadeinTimeIToolStripMenuItem.DropDownItems)
        {
            if (item.Tag is not int value)
                continue;

            item.Checked = (value == fadeMs);
        }

        // 下部コントロールメニュー
        foreach (ToolStripMenuItem item in FadeinTimeIToolStripMenuItem1.DropDownItems)
        {
            if (item.Tag is not int value)
                continue;

            item.Checked = (value == fadeMs);
        }
    }

    /// <summary>
    /// Tags are milliseconds. Both menus use the same five values, so SyncFadeInMenuChecks can
    /// match items across them by Tag alone.
    /// </summary>
    private void InitFadeInMenuTags()
    {
        // 上側メニュー
        FadeinTimeSecOneToolStripMenuItem.Tag = 1000;
        FadeinTimeSecTwoToolStripMenuItem.Tag = 2000;
        FadeinTimeSecThreeToolStripMenuItem.Tag = 3000;
        FadeinTimeSecFourToolStripMenuItem.Tag = 4000;
        FadeinTimeSecFiveToolStripMenuItem.Tag = 5000;

        // 下部コントロールメニュー
        SecToolStripMenuItem.Tag = 1000;
        SecToolStripMenuItem1.Tag = 2000;
        SecToolStripMenuItem2.Tag = 3000;
        SecToolStripMenuItem3.Tag = 4000;
        SecToolStripMenuItem4.Tag = 5000;
    }
    #endregion

    #region ヘルプメニュー

    private void KeysSettingKToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The flag stays true for as long as ShowDialog blocks and is cleared as soon as the
        // dialog returns, whatever the result.
        isModalDialogOpen = true;

        // ★ 現在のショートカットマップを渡す
        using var dlg = new ShortcutSettingDialog(
            this,
            currentShortcutMap   // ★ Form1 の現在のマップを渡す
        );

        var result = dlg.ShowDialog();

        isModalDialogOpen = false;

        // Only OK replaces the map. Cancel or closing the dialog leaves currentShortcutMap
        // untouched and writes nothing.
        if (result == DialogResult.OK)
        {
            // ★ 反映前に JSON 保存
            currentShortcutMap = dlg.GetUpdatedShortcuts();
            // The save runs after the assignment because SaveShortcutSettings serializes
            // currentShortcutMap, not the dialog's result.
            SaveShortcutSettings();
        }
    }

    /// <summary>
    /// Writes the current map as indented JSON, using ToString for both key and value, to the path
    /// from GetShortcutSettingsPath. Any failure in creating the folder, converting or writing is
    /// caught and shown in a message box. The in-memory map stays updated even when the file is
    /// not.
    /// </summary>
    private void SaveShortcutSettings()
    {
        try
        {
            string path = GetShortcutSettingsPath();

            // ★ フォルダが無ければ作成
            string? dir = Path.GetDirectoryName(path);
            // A null or empty directory part, as for a bare file name, skips folder creation and
            // writes relative to the current directory.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // ★ ディクショナリ → 辞書(Dictionary<string,string>) へ変換して保存
            var dict = currentShortcutMap.ToDictionary(
                kvp => kvp.Key.ToString(),   // Enum → 文字列
                kvp => kvp.Value.ToString()  // Keys → 文字列
            );

            string json = JsonConvert.SerializeObject(dict, Formatting.Indented);
            // WriteAllText replaces any existing file, so the JSON always holds the whole map, not
            // a merge.
            File.WriteAllText(path, json);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "ショートカット設定の保存に失敗しました。\n" + ex.Message,
                "エラー",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }

    private void StopToNextSToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Shares StopToNext with the context-menu item at StopToNextToolStripMenuItem_Click.
        StopToNext();
    }

    #endregion

    #region HelpHToolStrip

    // 開いていないときと開いているときの色
    private void HelpHToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
    {

        // Modes 1 to 4 turn the Help caption white when the dropdown closes and black while it is
        // open. Mode 0 leaves the fore colour as it is.
        if (colorThemeMode == 1 || colorThemeMode == 2 || colorThemeMode == 3 || colorThemeMode == 4)
        {
            HelpHToolStripMenuItem.ForeColor = Color.White;
        }
    }

    // 開いているとき
    private void HelpHToolStripMenuItem_DropDownOpened(object sender, EventArgs e)

    {
        if (colorThemeMode == 1 || colorThemeMode == 2 || colorThemeMode == 3 || colorThemeMode == 4)
        {
            HelpHToolStripMenuItem.ForeColor = Color.Black;
        }

        // The error-log item is disabled only while actively playing. It is enabled when stopped
        // or paused.
        if (isPlaying == true && isPaused == false)
        {
            ErrorLogEToolStripMenuItem.Enabled = false;
        }
        else
        {
            ErrorLogEToolStripMenuItem.Enabled = true;
        }
    }

    /// <summary>
    /// Opens a non-modal About window placed near Form1's top-right corner, kept inside the monitor
    /// work area of the screen Form1 is on.
    /// </summary>
    private void AboutAToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // FormAbout　の　Location にする
        var form = new FormAbout()
        {
            StartPosition = FormStartPosition.Manual
        };

        // StartPosition is Manual so the Location set in Shown is not overridden by automatic
        // placement.
        form.Owner = this;

        // 初回 Show の直前に位置を設定したい場合
        form.Shown += (s, e2) =>
        {
            // 大元 Form1 のモニタ情報について
            Rectangle workArea = Screen.FromControl(this).WorkingArea;

            // FormAbout　の　Form1 の Location から + α の　Location にする
            int x = Location.X + Width - form.Width;
            // Starts the window 100 px above Form1 with its right edge aligned to Form1's right
            // edge. For example, Form1 at (100,200) with width 800 and an About window 400 wide
            // gives x=500, y=100.
            int y = Location.Y - 100;

            if (x + form.Width > workArea.Right)
            {
                // Overflowing the right edge pulls the window back so its right side sits 20 px
                // inside the work area.
                x = workArea.Right - form.Width - 20;
            }

            if (x < workArea.Left)
            {
                x = workArea.Left + 20;
            }

            if (y < workArea.Top)
            {
                // When 100 px above Form1 would be above the work area, the window drops to 30 px
                // below Form1's top instead.
                y = Location.Y + 30;
            }

            if (y + form.Height > workArea.Bottom)
            {
                // The bottom check runs last, so it wins over the earlier top adjustment when the
                // window is taller than the space left.
                y = workArea.Bottom - form.Height - 20;
            }

            form.Location = new Point(x, y);
        };

        form.Show();
    }


    private void ManualMToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Each click creates a new ManualForm, so repeated clicks open separate windows. Mode
        // selects the manual content and ReleaseNote selects the release notes.
        var form = new ManualForm(this)
        {
            Mode = ManualForm.ManualMode.Manual
        };
        form.Show();
    }

    private void ReleaseNoteNToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var form = new ManualForm(this)
        {
            Mode = ManualForm.ManualMode.ReleaseNote
        };
        form.Show();
    }

    private void ErrorLogEToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            // The log lives at appBasePath\log\error.txt. If the file does not exist, the user
            // sees the "no errors" message instead of a window.
            string logPath = Path.Combine(appBasePath, "log", "error.txt");

            if (File.Exists(logPath))
            {
                // The window is sized at construction, so form.Width and form.Height are usable
                // for placement before Show.
                var form = new FormErrorLog(logPath, false);

                // === モニタ作業領域取得 ===
                Rectangle workArea = Screen.FromControl(this).WorkingArea;

                // FormErrorLog の表示位置（大元Form1からのオフセット）
                int x = Location.X + Width - form.Width - 20;
                // Places the log window 40 px below Form1's top, with its right edge 20 px inside
                // Form1's right edge.
                int y = Location.Y + 40;

                // === 横方向の補正 ===
                if (x + form.Width > workArea.Right)
                {
                    x = workArea.Right - form.Width - 20;
                }

                if (x < workArea.Left)
                {
                    x = workArea.Left + 20;
                }

                // === 縦方向の補正 ===
                if (y + form.Height > workArea.Bottom)
                {
                    // The bottom clamp runs before the top clamp. With a work area from 0 to 1000
                    // and a form 1100 tall, the bottom rule gives -120 and the top rule then
                    // corrects it to 20.
                    y = workArea.Bottom - form.Height - 20;
                }

                if (y < workArea.Top)
                {
                    y = workArea.Top + 20;
                }

                // === 補正後の座標を適用 ===
                form.Location = new Point(x, y);

                // === 表示 ===

                form.Owner = this;
                // The form is shown modelessly with Form1 as owner, so it stays above Form1
                // without blocking it.
                form.Show(this);
            }
            else
            {
                MessageBox.Show("現在 error はありません。", "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
            }
        }
        catch (Exception ex)
        {
            // Errors from reading or showing the log are reported and swallowed here, not
            // propagated.
            MessageBox.Show("エラーログの表示中に問題が発生しました。\n" + ex.Message,
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    // ============================================================
    // ここから　STNContextMenuStrip　イベント
    // ============================================================
    // Copy

    private void CopyCToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        // Each context-menu edit command runs the same operation as elsewhere and then returns
        // focus to the playlist so keyboard control continues there.
        Copy();

        ListBox_PlayList.Focus();
    }

    // Cut

    private void CutXToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        Cut();

        ListBox_PlayList.Focus();
    }

    // Insert Up

    private void UToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        InsertU();

        ListBox_PlayList.Focus();
    }

    // Insert Down

    private void DToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        InsertD();

        ListBox_PlayList.Focus();
    }

    // Ascending

    private void AscendingAToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SortA();

        ListBox_PlayList.Focus();
    }

    // Descending

    private void DescendingDToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SortD();

        ListBox_PlayList.Focus();
    }

    // Random

    private void RandomRToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        SortR();

        ListBox_PlayList.Focus();
    }

    // Clear

    private void ClearDToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        // Clear and ClearAll, unlike the other context-menu commands, do not refocus the playlist.
        Clear();
    }

    // ClearAll

    private void ClearAllAToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        ClearA();
    }

    private void STNContextMenuStrip_Opened(object sender, EventArgs e)
    {
        // Refreshes the theme check marks from colorThemeMode each time the menu opens, so exactly
        // one of the five is checked for modes 0 to 4. Any other value leaves the marks unchanged.
        if (colorThemeMode == 0)
        {
            NormalNToolStripMenuItem1.Checked = true;
            DarkDToolStripMenuItem1.Checked = false;
            BrownBToolStripMenuItem1.Checked = false;
            MidnightBlueMToolStripMenuItem1.Checked = false;
            DarkGreenGToolStripMenuItem1.Checked = false;
        }
        else if (colorThemeMode == 1)
        {
            NormalNToolStripMenuItem1.Checked = false;
            DarkDToolStripMenuItem1.Checked = true;
            BrownBToolStripMenuItem1.Checked = false;
            MidnightBlueMToolStripMenuItem1.Checked = false;
            DarkGreenGToolStripMenuItem1.Checked = false;
        }
        else if (colorThemeMode == 2)
        {
            NormalNToolStripMenuItem1.Checked = false;
            DarkDToolStripMenuItem1.Checked = false;
            BrownBToolStripMenuItem1.Checked = true;
            MidnightBlueMToolStripMenuItem1.Checked = false;
            DarkGreenGToolStripMenuItem1.Checked = false;
        }
        else if (colorThemeMode == 3)
        {
            NormalNToolStripMenuItem1.Checked = false;
            DarkDToolStripMenuItem1.Checked = false;
            BrownBToolStripMenuItem1.Checked = false;
            MidnightBlueMToolStripMenuItem1.Checked = true;
            DarkGreenGToolStripMenuItem1.Checked = false;
        }
        else if (colorThemeMode == 4)
        {
            NormalNToolStripMenuItem1.Checked = false;
            DarkDToolStripMenuItem1.Checked = false;
            BrownBToolStripMenuItem1.Checked = false;
            MidnightBlueMToolStripMenuItem1.Checked = false;
            DarkGreenGToolStripMenuItem1.Checked = true;
        }

        // The StopToNext check mirrors shouldAutoAdvanceOnStop at open time rather than being
        // toggled by the click itself.
        if (shouldAutoAdvanceOnStop)
        {
            StopToNextToolStripMenuItem.Checked = true;
        }
        else
        {
            StopToNextToolStripMenuItem.Checked = false;
        }
    }

    private void StopToNextToolStripMenuItem_Click(object sender, EventArgs e)
    {
        StopToNext();
    }
    // ============================================================
    // ここまで　STNContextMenuStrip　イベント
    // ============================================================
    #endregion

    #region TextBox_Fo

    // Enter

    private void TextBox_Fo_Enter(object sender, EventArgs e)
    {
        // Disabling the IME keeps input in direct character mode, which suits this digits-only
        // box.
        TextBox_Fo.ImeMode = ImeMode.Disable;
    }

    // KeyDown

    private void TextBox_Fo_KeyDown(object sender, KeyEventArgs e)
    {
        // Keys go to the form-wide shortcut handler. Setting Handled in KeyDown does not suppress
        // KeyPress, so typed digits still reach TextBox_Fo_KeyPress and the box.
        HandleGlobalKeyDown(e);

        e.Handled = true;
    }

    // KeyPress

    private void TextBox_Fo_KeyPress(object sender, KeyPressEventArgs e)
    {
        // Backspace is let through; every other character outside '0' to '9' is rejected. Minus
        // signs and decimal points can therefore not be typed.
        if (e.KeyChar == (char)Keys.Back)
        {
            return;
        }
        if (e.KeyChar < '0' || '9' < e.KeyChar) e.Handled = true;
    }

    // KeyUp

    private void TextBox_Fo_KeyUp(object sender, KeyEventArgs e)
    {
        // Enter moves focus to the playlist, which raises Leave and normalizes the value. Other
        // keys go to the form-wide KeyUp handler.
        if (e.KeyCode == Keys.Enter)
        {
            ListBox_PlayList.Focus();
        }
        else
        {
            HandleGlobalKeyUp(e);
        }
    }

    // Leave

    private void TextBox_Fo_Leave(object sender, EventArgs e)
    {
        // TextBox_Fo.Text が空なら "3"

        if (string.IsNullOrWhiteSpace(TextBox_Fo.Text))
        {
            // Normalizes the value on leaving: empty becomes "3", a value of 10 or more becomes
            // "10", and unparsable text becomes "3". Values below 10 stay exactly as typed, so
            // "07" stays "07" and "0" stays "0".
            TextBox_Fo.Text = "3";
        }
        else
        {
            // TextBox_Fo.Text が10より大きくなってしまうときは、"10" にする

            if (int.TryParse(TextBox_Fo.Text, out int value))
            {

                if (value >= 10)
                {
                    TextBox_Fo.Text = "10";
                }
            }
            else
            {
                TextBox_Fo.Text = "3";
            }
        }
    }
    #endregion

    #region コントロール

    // R

    private void CheckBox_Ready_Click(object sender, EventArgs e)
    {
        // Records whether Ready was clicked while playback was running; the flag is cleared when
        // it is clicked while stopped.
        if (isPlaying)
        {
            readyPressedDuringPlay = true;
        }
        else
        {
            readyPressedDuringPlay = false;
        }

        if (ListBox_PlayList.Items.Count != 0)
        {

            ListBox_PlayList.Focus();
        }
    }

    //  Repeat

    private void CheckBox_Repeat_Click(object sender, EventArgs e)
    {
        // Repeat only recomputes the next track when the selection is on the last item. That is
        // the only case here where PrepareNextTrack is called on a Repeat click.
        if (ListBox_PlayList.Items.Count != 0)
        {
            ListBox_PlayList.Focus();

            // ListBox_PlayList.SelectedIndex が最後の曲の番号のとき、ListBox_PlayList.Items.Count - 1

            if (ListBox_PlayList.SelectedIndex == ListBox_PlayList.Items.Count - 1)
            {
                PrepareNextTrack();
            }

        }

        // Caption rules: in Single mode, equal PlayIndex and NextIndex always show "Repeat";
        // otherwise the caption is "Next Play" when checked and "Repeat" when unchecked. Any other
        // mode shows "Repeat All".
        if (RadioButton_Single.Checked)
        {
            // 曲が停止している時点で PlayIndex と NextIndex が同じであれば、リピートとなる

            if (PlayIndex == NextIndex)
            {
                CheckBox_Repeat.Text = "Repeat";
            }
            else
            {
                if (CheckBox_Repeat.Checked)
                {
                    CheckBox_Repeat.Text = "Next Play";
                }
                else
                {
                    CheckBox_Repeat.Text = "Repeat";
                }
            }
        }
        else
        {
            CheckBox_Repeat.Text = "Repeat All";
        }
    }

    // RadioButton_All

    private void RadioButton_All_Click(object sender, EventArgs e)
    {
        // RadioButton_All and RadioButton_Stop recompute the next track; RadioButton_Single and
        // RadioButton_Play only refocus. All four do nothing on an empty list.
        if (ListBox_PlayList.Items.Count != 0)
        {
            PrepareNextTrack();

            ListBox_PlayList.Focus();
        }
    }

    // RadioButton_Single

    private void RadioButton_Single_Click(object sender, EventArgs e)
    {
        if (ListBox_PlayList.Items.Count != 0)
        {
            ListBox_PlayList.Focus();
        }
    }

    // RadioButton_Play

    private void RadioButton_Play_Click(object sender, EventArgs e)
    {
        if (ListBox_PlayList.Items.Count != 0)
        {
            ListBox_PlayList.Focus();
        }
    }

    // RadioButton_Stop

    private void RadioButton_Stop_Click(object sender, EventArgs e)
    {
        if (ListBox_PlayList.Items.Count != 0)
        {
            PrepareNextTrack();

            ListBox_PlayList.Focus();
        }
    }

    #endregion

    #region ExtraStrip 

    // Open

    private void EXOpenOToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // 開くファイルダイアログ作成

        using OpenFileDialog ofd = new();

        // -----------------------------
        // ① playlistフォルダを初期ディレクトリに
        // -----------------------------
        string playlistDir = string.IsNullOrEmpty(Settings.Default.LastPlaylistFolder)
                             ? Path.Combine(appBasePath, "playlist")
                             : Settings.Default.LastPlaylistFolder;

        // ★ フォルダが存在しなければ強制的に playlist に戻す
        if (!Directory.Exists(playlistDir))
            playlistDir = Path.Combine(appBasePath, "playlist");

        // playlistDir is the remembered folder, or appBasePath\playlist when none is remembered or
        // the remembered folder no longer exists.
        ofd.InitialDirectory = playlistDir;
        ofd.Filter = "テキストファイル (*.txt)|*.txt|すべてのファイル (*.*)|*.*";
        ofd.Title = "Open";
        ofd.RestoreDirectory = true; // 閉じた後にカレントディレクトリを元に戻す

        // Cancel leaves the current playlist untouched. Any other dialog result goes on to replace
        // it.
        if (ofd.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }

        string[] filePaths = ofd.FileNames;

        // Only the first selected path is read, and its folder becomes the remembered playlist
        // folder.
        string fileName = Path.GetFileName(filePaths[0]);
        string folderPath = Path.GetDirectoryName(filePaths[0]) ?? string.Empty;

        Settings.Default.LastPlaylistFolder = folderPath;

        isChangeList = false;

        int missingCount = 0;

        // ファイル　ListBox_PlayList

        ListBox_PlayList.Items.Clear();

        // ファイル名　Label_PlayListName

        Label_PlayListName.Text = "";

        // Range-selection state is reset after the list is emptied and before the new items
        // arrive.
        ResetRangeState_PlayList();

        // Each non-empty UTF-8 line is a file name relative to appBasePath\music. For example,
        // lines "a.mp3", "", "b.mp3" with b.mp3 missing load only a.mp3 and set missingCount to 1.
        using (var sr = new StreamReader(Path.Combine(folderPath, fileName), Encoding.UTF8))
        {
            while (!sr.EndOfStream)
            {
                // 1行読み込む

                string? musicName = sr.ReadLine();

                // list が　空であれば以下の処理を無視して繰り返し

                if (string.IsNullOrEmpty(musicName)) continue;

                if (File.Exists(Path.Combine(appBasePath, "music", musicName)))
                {
                    // List に musicName を追加

                    ListBox_PlayList.Items.Add(musicName);
                }
                else
                {
                    // 存在しない曲をカウント

                    missingCount++;
                }
            }
        }

        if (missingCount > 0)
        {
            MessageBox.Show("再生できない曲が" + missingCount.ToString() + "曲あります");
            isChangeList = true;
        }
        else
        {
            isChangeList = false;
        }

        // The playlist label shows the file name without its extension, even when no song was
        // loaded.
        Label_PlayListName.Text = Path.GetFileNameWithoutExtension(fileName);

        // ListBox_PlayList に曲があれば先頭の曲の波形を表示

        if (ListBox_PlayList.Items.Count != 0)
        {
            // 先頭のアイテムを選択する

            ListBox_PlayList.SetSelected(0, true);

            // 範囲選択の状態を初期化する

            selectionAnchor = 0;
            selectionCurrent = 0;
            selectionDirection = SelectionDirection.None;

            // After SetSelected(0), ListBox.Text is the first item's text, so the waveform and
            // labels describe track 0.
            string? musicFile = ListBox_PlayList.Text;

            string filepath = Path.Combine(appBasePath, "music", musicFile);

            // 秒数を　Label_LengthTime.Text

            using (var reader = new AudioFileReader(filepath))
            {
                // Length is whole milliseconds, truncated from the reader's total time.
                int length = (int)reader.TotalTime.TotalMilliseconds;

                if (waveformPanel == null)
                {
                    Console.WriteLine("waveformPanel が初期化されていません。波形描画をスキップします。");
                    // This return leaves the whole handler, so the count label, indices, meter and
                    // dropSource are not updated in that case.
                    return;
                }

                int width = Math.Max(1, waveformPanel.ClientSize.Width);

                // One sample per pixel per second of audio: a 180000 ms track on a 600 px panel
                // asks for 180 × 600 = 108000 samples, with a minimum of 1.
                int numSamples = Math.Max(1, (int)((length / 1000f) * width));

                waveformPanel.WaveformData = GetWaveformData(filepath, numSamples);

                // 時間表示をリセット

                Label_LengthTime.Text = IntToTime(length);
                Label_TotalTime.Text = IntToTime(length);
                Label_PlayTime.Text = IntToTime(0);
                TrackBar_Time.Value = 0;
                // The trackbar runs from 0 to length + 1 and starts at 0.
                TrackBar_Time.Maximum = length + 1;
            }

            Label_Cnt.Text = (ListBox_PlayList.Items.Count).ToString();

            // フォーカスを絞ってFocus

            ListBox_PlayList.Focus();

            // プログラム上の文字列にListBox上でハイライトされているアイテム(曲名 拡張子を除く)を入れる
            Label_PlayMusic.Text = ListBox_PlayList.Text;

            // PlayIndex と NextIndex を 0 にする

            PlayIndex = 0;
            // Both indices start at 0 before ListCount and PrepareNextTrack derive the next track
            // from them.
            NextIndex = 0;
            ListCount();
            PrepareNextTrack();

            isChangeList = false;

            // ボリュームメーターをリセット

            UpdateVolumeMeter(0);

            // 波形描画
            Hakei_Hyoji();
        }
        else
        {
            Label_PlayMusic.Text = "";
        }

        // dropSource is cleared whether or not the list ended up empty.
        dropSource = 0;
    }

    // Add

    private void EXAddAToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // 項目数を取得

        int startIndex = ListBox_PlayList.Items.Count;   // 追加開始位置
        // New items are appended from the old count. With 5 existing items and 3 added, they land
        // at indices 5 to 7 and selection moves to 5.
        int oldCount = startIndex;                       // 旧カウント

        //------------------------------

        using var ofd = new OpenFileDialog();

        // Uses the same folder fallback as Open. Unlike Open, RestoreDirectory is not set here.
        string playlistDir = string.IsNullOrEmpty(Settings.Default.LastPlaylistFolder)
                              ? Path.Combine(appBasePath, "playlist")
                              : Settings.Default.LastPlaylistFolder;

        if (!Directory.Exists(playlistDir))
            playlistDir = Path.Combine(appBasePath, "playlist");

        ofd.InitialDirectory = playlistDir;
        ofd.Filter = "テキストファイル (*.txt)|*.txt|すべてのファイル (*.*)|*.*";
        ofd.Title = "Add";

        if (ofd.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }

        string[] filePaths = ofd.FileNames;

        string fileName = Path.GetFileName(filePaths[0]);
        string folderPath = Path.GetDirectoryName(filePaths[0]) ?? string.Empty;

        Settings.Default.LastPlaylistFolder = folderPath;

        // 読み込み開始前に初期化

        int missingCount = 0;
        int addedCnt = 0;

        using (var sr = new StreamReader(Path.Combine(folderPath, fileName), Encoding.UTF8))
        {
            while (!sr.EndOfStream)
            {
                string? musicName = sr.ReadLine();
                if (string.IsNullOrEmpty(musicName))
                    continue;

                string fullPath = Path.Combine(appBasePath, "music", musicName);

                if (File.Exists(fullPath))
                {
                    ListBox_PlayList.Items.Add(musicName);
                    addedCnt++;
                }
                else
                {
                    missingCount++;
                }
            }
        }

        if (missingCount > 0)
        {
            // Missing songs are reported, but the found ones stay appended.
            MessageBox.Show("再生できない曲が" + missingCount + "曲あります");
        }

        // ファイル名

        if (oldCount == 0)
        {
            // The playlist name changes only when the list was empty before. Appending to an
            // existing list keeps its name.
            Label_PlayListName.Text = Path.GetFileNameWithoutExtension(fileName);
        }

        if (addedCnt > 0)
        {
            // Selection and the range anchor move to the first appended item so further range
            // selection starts there.
            ListBox_PlayList.ClearSelected();
            ListBox_PlayList.SetSelected(startIndex, true);

            selectionAnchor = startIndex;
            selectionCurrent = startIndex;
            selectionDirection = SelectionDirection.None;
        }

        if (isPlaying == false)
        {
            // When not playing, Stop(false) is called even if nothing was added.
            Stop(false);
        }
        else if (addedCnt > 0)
        {
            // During playback the first appended track becomes the next one to play. The
            // next-track label, the count and the prepared track follow it.
            NextIndex = startIndex;
            Label_NextMusic.Text = ListBox_PlayList.Items[startIndex].ToString();
            PrepareNextTrack();

            Label_Cnt.Text = (ListBox_PlayList.Items.Count).ToString();

            ListCount();
        }

        // dropSource is cleared here as in Open, except when the dialog is cancelled.
        dropSource = 0;
    }

    // Edit

    private void EditEToolStripMenuItem_Click(object sender, EventArgs e)
    {
        Form3Open();
    }

    // FormSelect Open

    public void Form3Open()
    {
        // Keeps a single Edit window. It is created again only when none exists or the previous
        // one has been disposed, for example after closing. Otherwise the existing window is shown
        // again and its title reset.
        if (editForm == null || editForm.IsDisposed)
        {
            // Form3 が存在しない（初回）か、破棄済みの場合は作り直す

            editForm = new Form3(this);

            // 親を設定してデザイナや表示位置を親基準に
            editForm.Owner = this;

            // タイトル	

            editForm.Text = "Edit";

            // 表示

            editForm.Show();
        }
        else
        {
            // Form3 が存在する場合は表示するだけ

            editForm.Show();

            editForm.Text = "Edit";
        }

    }

    #endregion
}
