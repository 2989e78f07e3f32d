/*
 * Handles the main form's events that act on the playlist ListBox, driven by the shared PlayIndex
 * and NextIndex row positions. On deactivation and elsewhere the selection is redrawn to mark the
 * playing row and the next row, and renaming works on the NextIndex row. Renaming copies the file
 * under music/ to the new name and then rewrites the matching playlist entries and the now-playing
 * or next labels. A right double-click while paused releases the old audio reader and output,
 * builds a new chain for one row, and resets the time bar, labels and waveform. Songs dropped in
 * from elsewhere are added to the Select window's list.
 */
using NAudio.Wave;
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Mob
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Marks the form inactive. The Open button turns black only when no modal dialog is up,
        /// and the selection is rebuilt unless preventClear is set.
        /// </summary>
        private void Form1_Deactivate(object sender, EventArgs e)
        {
            Form1Active = false;
            if (!isModalDialogOpen)
            {
                Button_Open.BackColor = Color.Black;
            }

            if (!preventClear)
            {
                UpdateListSelection();
            }
        }

        // Selects the playing row and the next row. Play while already playing does only this.
        private void UpdateListSelection()
        {
            // WM_SETREDRAW false stops painting while the selection is cleared and rebuilt, so the
            // list does not flicker. The true call and Refresh below repaint it once.
            SendMessage(ListBox_PlayList.Handle, WM_SETREDRAW, false, IntPtr.Zero);
            ListBox_PlayList.ClearSelected();
            if (PlayIndex >= 0 && PlayIndex < ListBox_PlayList.Items.Count)
            {
                ListBox_PlayList.SetSelected(PlayIndex, true);
            }
            if (NextIndex >= 0 && NextIndex < ListBox_PlayList.Items.Count && NextIndex != PlayIndex)
            {
                ListBox_PlayList.SetSelected(NextIndex, true);
            }
            SendMessage(ListBox_PlayList.Handle, WM_SETREDRAW, true, IntPtr.Zero);
            ListBox_PlayList.Refresh();
            // The shift-selection anchor and the cursor move to NextIndex, so keyboard range
            // selection starts from the next row.
            selectionAnchor = NextIndex;
            selectionCurrent = NextIndex;
        }

        private void RenameRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Rename();
        }

        private void RenameRToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Rename();
        }

        /// <summary>
        /// Works on the NextIndex row. For example, "a.mp3" gives base "a" and extension ".mp3". A
        /// dialog answer of "b" becomes "b.mp3", because the original extension is always kept.
        /// </summary>
        private void Rename()
        {
            if (NextIndex < 0 || NextIndex >= ListBox_PlayList.Items.Count) return;
            int currentIndex = NextIndex;
            string fullName = ListBox_PlayList.Items[currentIndex].ToString();
            string ext = Path.GetExtension(fullName);
            string oldBaseName = Path.GetFileNameWithoutExtension(fullName);
            renameDialog = new RenameDialog(this);
            renameDialog.InitialName = oldBaseName;
            renameDialog.FileExt = ext;
            renameDialog.TargetIndex = currentIndex;
            try
            {
                isModalDialogOpen = true;
                if (renameDialog.ShowDialog(this) != DialogResult.OK) return;
                string newName = renameDialog.NewName + renameDialog.FileExt;
                // A name already in the list is refused. This includes leaving the name unchanged,
                // since the old entry still matches.
                if (ListBox_PlayList.Items.Cast<string>().Any(n => n == newName))
                {
                    MessageBox.Show($"プレイリスト内に {newName} が既に存在します。", "名前の重複", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Collects every row holding the same file name, with its position, so duplicate
                // entries can be renamed together.
                var indices = ListBox_PlayList.Items.Cast<string>()
                    .Select((name, idx) => new { name, idx })
                    .Where(x => x.name == fullName)
                    .ToList();
                bool renameAll = false;
                if (indices.Count > 1)
                {
                    // Only shown when the name appears more than once. Cancel aborts, Yes renames
                    // all matches, and any other answer keeps only the row being renamed.
                    using (var choiceDlg = new RenameChoiceDialog(indices.Count))
                    {
                        var choice = choiceDlg.ShowDialog(this);
                        if (choice == DialogResult.Cancel) return;
                        renameAll = (choice == DialogResult.Yes);
                        if (!renameAll)
                        {
                            indices = indices.Where(d => d.idx == currentIndex).ToList();
                        }
                    }
                }
                string oldFile = Path.Combine(appBasePath, "music", fullName);
                string newFile = Path.Combine(appBasePath, "music", newName);
                // The file is copied rather than moved, so the old file stays in music/. With
                // overwrite false, an existing target throws. That exception passes through the
                // finally block before any list entry changes.
                File.Copy(oldFile, newFile, false);
                foreach (var item in indices)
                {
                    ListBox_PlayList.Items[item.idx] = newName;
                }
                if (renameAll)
                {
                    if (Label_PlayMusic.Text == fullName) Label_PlayMusic.Text = newName;
                    if (Label_NextMusic.Text == fullName) Label_NextMusic.Text = newName;
                }
                else
                {
                    // For a single-row rename, the now-playing label changes when nothing is
                    // playing or when the next row is the playing row. Otherwise the next-song
                    // label changes.
                    if (!isPlaying || PlayIndex == NextIndex)
                    {
                        if (Label_PlayMusic.Text == fullName) Label_PlayMusic.Text = newName;
                    }
                    else
                    {
                        if (Label_NextMusic.Text == fullName) Label_NextMusic.Text = newName;
                    }
                }
                ListBox_PlayList.SelectedIndex = currentIndex;
            }
            finally
            {
                // Runs on every exit, including the early returns and a failed copy. It clears the
                // modal flag and disposes the dialog.
                isModalDialogOpen = false;
                renameDialog.Dispose();
                renameDialog = null;
            }
        }

        private void RadioButton_All_CheckedChanged(object sender, EventArgs e)
        {
            // With Repeat All off, the label reads "Repeat" when the next row is the playing row.
            // Otherwise it reads "Next Play" when checked and "Repeat" when unchecked.
            if (RadioButton_All.Checked) CheckBox_Repeat.Text = "Repeat All";
            else
            {
                if (PlayIndex == NextIndex)
                {
                    CheckBox_Repeat.Text = "Repeat";
                    return;
                }
                if (CheckBox_Repeat.Checked) CheckBox_Repeat.Text = "Next Play";
                else CheckBox_Repeat.Text = "Repeat";
            }
        }


        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            // shortcutLocked is set on the first key press and cleared on key release, so held
            // keys share one locked state.
            if (!shortcutLocked)
            {
                shortcutLocked = true;
            }
        }

        private void Form1_KeyUp(object sender, KeyEventArgs e)
        {
            shortcutLocked = false;
        }

        private void ListBox_PlayList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a right-button double-click while paused takes effect. The hit row must exist
            // and differ from PlayIndex, but the row loaded is the one at NextIndex. Play and next
            // then point to it.
            if (e.Button == MouseButtons.Right && isPaused)
            {
                int hitIndex = GetClickedIndex(ListBox_PlayList, e);
                if (hitIndex < 0) return;
                if (PlayIndex != hitIndex)
                {
                    isReadyStatus = true;
                    ListBox_PlayList.ClearSelected();
                    ListBox_PlayList.SetSelected(NextIndex, true);
                    PlayIndex = ListBox_PlayList.SelectedIndex;
                    NextIndex = PlayIndex;
                    selectionAnchor = PlayIndex;
                    selectionCurrent = PlayIndex;
                    oldCurrent = PlayIndex;
                    ListBox_PlayList.Refresh();
                    string playingMusicFileName = ListBox_PlayList.Items[PlayIndex]?.ToString() ?? "";
                    string playingMusicFilePath = Path.Combine(appBasePath, "music", playingMusicFileName);
                    // The paused track's reader and output are released first. The handler is
                    // removed before disposal, so stopping the old output is not a track end.
                    audioFileReader?.Dispose();
                    if (waveOut != null) { waveOut.PlaybackStopped -= OnPlaybackStopped; }
                    waveOut?.Dispose();
                    audioFileReader = new AudioFileReader(playingMusicFilePath);
                    var sampleAggregator = new SampleAggregator(audioFileReader);
                    sampleAggregator.MaximumCalculated += (s, level) =>
                    {
                        UpdateVolumeMeter(level);
                    };
                    waveOut = new WaveOutEvent();
                    waveOut.DesiredLatency = Latency;
                    waveOut.Init(sampleAggregator);
                    // The track length is truncated to whole milliseconds. The bar's Maximum is
                    // one above it, so the value can reach the full length.
                    int maxMilliseconds = (int)audioFileReader.TotalTime.TotalMilliseconds;
                    TrackBar_Time.Maximum = maxMilliseconds + 1;
                    if (waveformPanel != null)
                    {
                        // Uses one waveform point per pixel for each second of audio. For example,
                        // 180000 ms at 600 pixels wide gives 180 × 600 = 108000 points.
                        int numPoints = (int)(maxMilliseconds / 1000f * waveformPanel.ClientSize.Width);
                        waveformPanel.WaveformData = GetWaveformData(playingMusicFilePath, numPoints);
                        // Rewinds the new reader so playback starts at zero.
                        audioFileReader.CurrentTime = TimeSpan.Zero;
                    }
                    else
                    {
                        Console.WriteLine("waveformPanel が null のため、波形データの描画をスキップします。");
                    }
                    Label_LengthTime.Text = IntToTime(maxMilliseconds);
                    Label_TotalTime.Text = IntToTime(maxMilliseconds);
                    Label_PlayMusic.Text = playingMusicFileName;
                    Label_NextMusic.Text = "";
                    TrackBar_Time.Value = 0;
                    Label_PlayTime.Text = IntToTime(0);
                    PrepareNextTrack();
                    Hakei_Hyoji();
                    UpdateVolumeMeter(0.0f);
                    Arrow();
                    ListCount();
                }
            }
        }

        private void Form1_Enter(object sender, EventArgs e)
        {
            // Disables IME input while the form has focus, so key presses arrive as plain keys.
            this.ImeMode = ImeMode.Disable;
        }

        // The Select window's list, for Form3's Explorer drop.
        public ListBox SelectListBox => selectForm.ListBox1;

        // Lists a song dropped into music/ in the Select window. A closed window rescans music/
        // when it is opened again.
        public void AddSongToSelectList(string songName)
        {
            // Does nothing when the Select window has not been made or has been disposed.
            if (selectForm == null || selectForm.IsDisposed) return;
            // Select's search rebuilds its list from allTrackNames, so the song joins it there too.
            if (!selectForm.allTrackNames.Contains(songName)) selectForm.allTrackNames = selectForm.allTrackNames.Append(songName).ToArray();
            // Skips songs already shown, so repeated drops add no duplicate rows.
            if (selectForm.ListBox1.Items.Contains(songName)) return;
            selectForm.ListBox1.Items.Add(songName);
        }

        /// <summary>
        /// Disposes the designer's component container when called from Dispose(), then lets the
        /// base form release its handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
