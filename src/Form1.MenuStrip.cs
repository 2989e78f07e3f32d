/*
 * Handles the File, List and Setup menus of the main form. Opening a drop-down enables its items
 * from the playlist's track count and the playing state, and for themes 1 to 4 turns the menu
 * title black. Closing the drop-down turns the title back to white. Save writes every playlist
 * entry as one line of a UTF-8 text file, then records the folder, the playlist name and a cleared
 * isChangeList. List commands hand off to the form's edit and sort helpers and mostly put focus
 * back on the playlist. Theme items set colorThemeMode before ChangeMode runs.
 */
namespace Mob
{
    public partial class Form1
    {

        /// <summary>
        /// ファイルを開くダイアログ
        /// </summary>
        private OpenFileDialog FileOpenSub = new OpenFileDialog();


        #region FileMenu(ファイル)


        /// <summary>
        /// 戻した色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileFToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            //ファイルの色を戻す
            if (colorThemeMode == 1 || colorThemeMode == 2 || colorThemeMode == 3 || colorThemeMode == 4)
            {
                // Themes 1 to 4 keep menu titles white, and the opened handler turns this title
                // black, so closing restores white. Theme 0 is never recolored here.
                FileFToolStripMenuItem.ForeColor = Color.White;
            }

        }
        /// <summary>
        /// ファイルメニューを開いている時にすべてに色をぬる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileFToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            // Opening another file is offered only while nothing is playing.
            if (isPlaying)
            {
                EXOpenOToolStripMenuItem.Enabled = false;
            }
            else
            {
                EXOpenOToolStripMenuItem.Enabled = true;
            }
            // Save ends up enabled exactly when the list holds at least one track.
            if (ListBox_PlayList.Items.Count > 0)
            {
                if (Label_PlayListName.Text == "")
                {
                    SaveSToolStripMenuItem.Enabled = false;
                }
                else
                {
                    SaveSToolStripMenuItem.Enabled = true;
                }
                SaveSToolStripMenuItem.Enabled = true;
            }
            else
            {
                SaveSToolStripMenuItem.Enabled = false;
                SaveSToolStripMenuItem.Enabled = false;
            }

            //色
            if (colorThemeMode == 1 || colorThemeMode == 2 || colorThemeMode == 3 || colorThemeMode == 4)
            {
                // The title stays black while the drop-down is open, and the closed handler undoes
                // it.
                FileFToolStripMenuItem.ForeColor = Color.Black;
            }
        }



        /// <summary>
        /// リストをテキストに保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // An empty list is never written: the user is told, and no dialog opens.
            if (ListBox_PlayList.Items.Count == 0)
            {
                MessageBox.Show("リストに曲がありません");
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            // A list that has never been saved or loaded has an empty name label, so the dialog
            // starts in the playlist folder under appBasePath with a *.txt pattern. Otherwise it
            // offers the current name in the last folder saved to, falling back to the same
            // playlist folder when no folder is stored yet.
            if (string.IsNullOrEmpty(Label_PlayListName.Text))
            {
                //最初の保存はインストールフォルダ内のプレイリストに保存
                sfd.FileName = "*.txt";
                sfd.InitialDirectory = Path.Combine(appBasePath, "playlist");
            }
            else
            {
                //現在のリストファイル名を表示
                // ファイル名を設定
                sfd.FileName = Label_PlayListName.Text;
                // フォルダを設定（現在のフォルダを最初に）
                sfd.InitialDirectory = string.IsNullOrEmpty(Properties.Settings.Default.LastPlaylistFolder)
                    ? Path.Combine(appBasePath, "playlist")
                    : Properties.Settings.Default.LastPlaylistFolder;
            }
            //ファイルダイアログ記入
            sfd.Filter = "テキストファイル (*.txt)|*.txt|すべてのファイル(*.*)|*.*";
            // Cancel leaves the list, the name label and isChangeList untouched.
            sfd.Title = "Save as";
            if (sfd.ShowDialog() != DialogResult.OK)
                return;

            //拡張子を補って保存
            string filePath = sfd.FileName;
            // The check ignores case: "rock.TXT" is kept as it is, "rock" becomes "rock.txt" and
            // "rock.m3u" becomes "rock.m3u.txt".
            if (Path.GetExtension(filePath).ToLower() != ".txt")
                filePath += ".txt";

            //保存実行
            using (StreamWriter sw = new StreamWriter(filePath, false, System.Text.Encoding.UTF8))
            {
                // The file is overwritten rather than appended to (false). Encoding.UTF8 makes
                // StreamWriter write a byte order mark before the first line.
                foreach (var item in ListBox_PlayList.Items)
                {
                    // Each entry is written as its ToString text on its own line, in list order.
                    sw.WriteLine(item.ToString());
                }
            }
            // ★ ここで保存先フォルダを記憶
            Properties.Settings.Default.LastPlaylistFolder = Path.GetDirectoryName(filePath);
            // Reached only after the writer has closed without an exception, so the name label and
            // isChangeList below change only once a file has been written.
            MessageBox.Show("保存しました");

            //現在のリストファイル名を変える
            Label_PlayListName.Text = System.IO.Path.GetFileNameWithoutExtension(filePath);
            //changeListに覚え書き
            isChangeList = false;
            // The label now carries the saved name without its extension, so the next Save offers
            // that name, and focus returns to the playlist.
            ListBox_PlayList.Focus();
        }


        /// <summary>
        /// 閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Close runs the form's normal closing sequence, the same as the window's close
            // button.
            Close();

        }


        #endregion

        #region ListMenu(リスト)


        /// <summary>
        /// リストのメニュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListLToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            //リストの色
            if (colorThemeMode == 1 || colorThemeMode == 2 || colorThemeMode == 3 || colorThemeMode == 4)
            {
                // Same theme rule as the File menu: the title goes back to white when the
                // drop-down closes, for themes 1 to 4 only.
                ListLToolStripMenuItem.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// リストのメニューを開いている時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListLToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            // 曲がリストに存在しない場合
            if (ListBox_PlayList.Items.Count == 0)
            {
                //挿入
                InsertIToolStripMenuItem.Enabled = insertEnabled;

                //複写
                CopyCToolStripMenuItem.Enabled = false;
                //切り取り
                CutXToolStripMenuItem.Enabled = false;
                //並べ替え
                SortSToolStripMenuItem.Enabled = false;
                //リネーム
                RenameRToolStripMenuItem1.Enabled = false;
            }
            // 曲がリストに一曲しか無かった場合
            else if (ListBox_PlayList.Items.Count == 1)
            {
                //挿入
                InsertIToolStripMenuItem.Enabled = insertEnabled;

                //複写
                CopyCToolStripMenuItem.Enabled = true;
                //切り取り
                CutXToolStripMenuItem.Enabled = true;
                //並べ替え
                SortSToolStripMenuItem.Enabled = false;
            }
            // 曲がリストに一曲よりも多い場合
            else
            {
                //挿入
                InsertIToolStripMenuItem.Enabled = insertEnabled;

                //複写
                CopyCToolStripMenuItem.Enabled = true;
                //切り取り
                CutXToolStripMenuItem.Enabled = true;
                //並べ替え
                SortSToolStripMenuItem.Enabled = true;
            }

            //クリアとクリアオール
            if (ListBox_PlayList.Items.Count > 0)
            {
                // Clear, Clear All and Rename need at least one track. Above, Insert always
                // follows insertEnabled, Copy and Cut need one track and Sort needs two.
                ClearDToolStripMenuItem.Enabled = true;
                RenameRToolStripMenuItem1.Enabled = true;
                ClearAllAToolStripMenuItem.Enabled = true;
            }
            else
            {
                // With no tracks there is nothing to clear, and Rename was already turned off in
                // the empty-list branch above.
                ClearDToolStripMenuItem.Enabled = false;
                ClearAllAToolStripMenuItem.Enabled = false;
            }

            //リストの色
            if (colorThemeMode == 1 || colorThemeMode == 2 || colorThemeMode == 3 || colorThemeMode == 4)
            {
                // The title turns black while the menu is open, as in the File menu.
                ListLToolStripMenuItem.ForeColor = Color.Black;
            }
        }


        /// <summary>
        /// リスト(複写)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Focus returns to the playlist after the helper runs, so the list keeps keyboard
            // input. The Cut, Insert and Sort handlers below follow the same pattern.
            Copy();
            ListBox_PlayList.Focus();

        }

        /// <summary>
        /// リスト(切り取り)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CutXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Cut();
            ListBox_PlayList.Focus();

        }

        /// <summary>
        /// リスト(挿入上)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InsertU();
            ListBox_PlayList.Focus();

        }

        /// <summary>
        /// リスト(挿入下)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InsertD();
            ListBox_PlayList.Focus();

        }

        /// <summary>
        /// リスト(昇順)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AscendingAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // SortA, SortD and SortR can be reached only with two or more tracks, since the opened
            // handler enables Sort from that count.
            SortA();
            ListBox_PlayList.Focus();

        }

        /// <summary>
        /// リスト(降順)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DescendingDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SortD();
            ListBox_PlayList.Focus();

        }

        /// <summary>
        /// リスト(ランダム順)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RandomRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SortR();
            ListBox_PlayList.Focus();

        }

        /// <summary>
        /// リスト(削除)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clear and ClearA can be reached only when the list has a track, because of the
            // opened handler. Unlike the edit handlers, these two do not refocus the list here.
            Clear();
        }




        /// <summary>
        /// リスト(リストクリア)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearAllAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClearA();

        }

        #endregion

        #region SetupMenu(セットアップ)

        /// <summary>
        /// 色を戻す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetupSToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            //セットアップの色を戻す
            if (colorThemeMode == 1 || colorThemeMode == 2 || colorThemeMode == 3 || colorThemeMode == 4)
            {
                // Restores the white title on close for themes 1 to 4, matching the other menus.
                SetupSToolStripMenuItem.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// セットアップメニューを開いていたら
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetupSToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            //現在のテーマにチェックを付ける
            if (colorThemeMode == 0)
            {
                // Exactly one of the five theme items is checked: the one matching colorThemeMode
                // 0 to 4. A value outside that range leaves the check marks as they were. Theme 0
                // keeps the Setup title color, while 1 to 4 turn it black like the other menus.
                NormalNToolStripMenuItem.Checked = true;
                DarkDToolStripMenuItem.Checked = false;
                BrownBToolStripMenuItem.Checked = false;
                MidnightBlueMToolStripMenuItem.Checked = false;
                DarkGreenGToolStripMenuItem.Checked = false;
            }
            else if (colorThemeMode == 1)
            {
                NormalNToolStripMenuItem.Checked = false;
                DarkDToolStripMenuItem.Checked = true;
                BrownBToolStripMenuItem.Checked = false;
                MidnightBlueMToolStripMenuItem.Checked = false;
                DarkGreenGToolStripMenuItem.Checked = false;

                //色を変える
                SetupSToolStripMenuItem.ForeColor = Color.Black;

            }
            else if (colorThemeMode == 2)
            {
                NormalNToolStripMenuItem.Checked = false;
                DarkDToolStripMenuItem.Checked = false;
                BrownBToolStripMenuItem.Checked = true;
                MidnightBlueMToolStripMenuItem.Checked = false;
                DarkGreenGToolStripMenuItem.Checked = false;

                //色を変える
                SetupSToolStripMenuItem.ForeColor = Color.Black;
            }
            else if (colorThemeMode == 3)
            {
                NormalNToolStripMenuItem.Checked = false;
                DarkDToolStripMenuItem.Checked = false;
                BrownBToolStripMenuItem.Checked = false;
                MidnightBlueMToolStripMenuItem.Checked = true;
                DarkGreenGToolStripMenuItem.Checked = false;

                //色を変える
                SetupSToolStripMenuItem.ForeColor = Color.Black;
            }
            else if (colorThemeMode == 4)
            {
                NormalNToolStripMenuItem.Checked = false;
                DarkDToolStripMenuItem.Checked = false;
                BrownBToolStripMenuItem.Checked = false;
                MidnightBlueMToolStripMenuItem.Checked = false;
                DarkGreenGToolStripMenuItem.Checked = true;

                //色を変える
                SetupSToolStripMenuItem.ForeColor = Color.Black;
            }

            //停止時に次の曲へ進むかどうか
            if (shouldAutoAdvanceOnStop)
            {
                // The check mark mirrors shouldAutoAdvanceOnStop each time the menu opens, and the
                // flag itself is not changed here.
                StopToNextSToolStripMenuItem.Checked = true;
            }
            else
            {
                StopToNextSToolStripMenuItem.Checked = false;
            }
        }

        /// <summary>
        /// ノーマルモードに変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NormalNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The mode is stored before ChangeMode runs, so ChangeMode sees the new value.
            colorThemeMode = 0;
            ChangeMode();
        }

        /// <summary>
        /// ダークモードに変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DarkDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Dark is mode 1, one of the values for which the menu handlers switch the title
            // between white and black.
            colorThemeMode = 1;
            ChangeMode();
        }





        #endregion

    }
}
