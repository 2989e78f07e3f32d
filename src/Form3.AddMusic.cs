/*
 * Fills ListBox2 from a playlist text file and opens a track-adding window whose TracksAdded event
 * inserts tracks into ListBox3. That handler then rebuilds ListBox3's selection state
 * (selectedIndices3, anchorIndex3, selectionCurrent3) from the list box itself. Other handlers
 * enable Rewrite and Delete only when selectedIndices2 holds exactly one entry, and turn on the
 * IME when a search box gains focus. Dispose releases the designer components before the base
 * form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Mob
{
    public partial class Form3 : Form
    {
        private void LoadPlaylistToListBox2(string playlistPath)
        {
            // Clearing before the existence check leaves ListBox2 empty when the file is missing.
            ListBox2.Items.Clear();

            if (!File.Exists(playlistPath))
                return;

            try
            {
                List<string> loadedItems = new List<string>();

                using (StreamReader reader = new StreamReader(playlistPath, System.Text.Encoding.UTF8))
                {
                    string? line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Whitespace-only lines are dropped, but other lines are kept untrimmed,
                        // so " b" stays " b".
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            loadedItems.Add(line);
                        }
                    }
                }
                // playlistItems is replaced only after the whole file is read; on an exception it
                // keeps its earlier value while ListBox2 stays cleared.
                playlistItems = loadedItems.ToArray();
                ListBox2.Items.AddRange(playlistItems);
            }
            catch (Exception ex)
            {
                Error("Trace", "LoadPlaylistToListBox2", ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        private void AddMusicMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddMusic();
        }

        private void AddMusicMToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            AddMusic();
        }

        private void AddMusic()
        {
            // Each call creates a new window and attaches a new TracksAdded handler to it.
            f4Instance = new(_fm1, this);
            f4Instance.Owner = this;
            f4Instance.StartPosition = FormStartPosition.Manual;
            // Centres the window over this form, then shifts it 60 pixels left.
            f4Instance.Location = new(
                Location.X + (Width - f4Instance.Width) / 2 - 60,
                Location.Y + (Height - f4Instance.Height) / 2
            );

            f4Instance.TracksAdded += (tracks) =>
            {
                if (tracks == null || tracks.Count == 0)
                    return;

                int targetIndex;

                // With items 2 and 5 selected, tracks go in from index 6; with no selection they
                // are appended at the end.
                if (ListBox3.SelectedIndices.Count > 0)
                {
                    targetIndex = ListBox3.SelectedIndices[ListBox3.SelectedIndices.Count - 1] + 1;
                }
                else
                {
                    targetIndex = ListBox3.Items.Count;
                }

                ListBox3.ClearSelected();

                List<int> addedIndices = new();

                foreach (string track in tracks)
                {
                    ListBox3.Items.Insert(targetIndex, track);
                    addedIndices.Add(targetIndex);
                    targetIndex++;
                }

                // Selection is applied after all inserts, since every insert shifts later items
                // down; the new tracks occupy consecutive indices from the original targetIndex.
                foreach (int index in addedIndices)
                {
                    ListBox3.SetSelected(index, true);
                }

                // The anchor and current index are set to the last selected index, which is the
                // last new track, or to -1 when nothing ended up selected.
                selectedIndices3.Clear();
                foreach (var index in ListBox3.SelectedIndices)
                {
                    selectedIndices3.Add((int)index);
                }

                if (selectedIndices3.Count > 0)
                {
                    int last = selectedIndices3[^1];
                    anchorIndex3 = last;
                    selectionCurrent3 = last;
                }
                else
                {
                    anchorIndex3 = -1;
                    selectionCurrent3 = -1;
                }
            };

            f4Instance.Show();
        }

        private void RewriteContextMenuStrip_Opened(object? sender, EventArgs e)
        {
            // Zero or several selected playlist items disable both Rewrite and Delete.
            if (selectedIndices2.Count == 1)
            {
                RewriteRToolStripMenuItem1.Enabled = true;
                DeleteIToolStripMenuItem1.Enabled = true;
            }
            else
            {
                RewriteRToolStripMenuItem1.Enabled = false;
                DeleteIToolStripMenuItem1.Enabled = false;
            }
        }

        private void TextBox_MusicSearch_Enter(object sender, EventArgs e)
        {
            ImeMode = ImeMode.On;

            // Selecting item 0 and resetting anchor, current and direction to it gives keyboard
            // selection a defined starting point.
            if (ListBox2.Items.Count > 0 && ListBox2.SelectedIndex < 0)
            {
                ListBox2.SelectedIndex = 0;
                selectionAnchor2 = 0;
                selectionCurrent2 = 0;
                selectionDirection2 = SelectionDirection2.None;
            }
        }

        private void TextBox_search_Enter(object sender, EventArgs e)
        {
            ImeMode = ImeMode.On;
        }

        protected override void Dispose(bool disposing)
        {
            // components is null when the designer created no components.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
