using NAudio.Wave;
using System.ComponentModel;
using System.Diagnostics;

namespace Mob
{
    // 内部でのみ使う軽量ペア型
    internal record Pair2<T1, T2>(T1 OriginalPath, T2 FileName);

    #region  コーディング用メモ
    // それどこの記述忘れそう。表記きめときます。
    // private sealed class 匿名メソッド用のクラス
    // その他クラスはメソッド内削除
    // application.exePath→application.startUpPath 
        // Form_Load　フォーム表示
        // InitializeComponent　コントロール初期化
        // condition == true ? a:b 条件演算子。condtion が true の場合はa 、false の場合は b を返す。
    #endregion
    public partial class Form3 : Form
    {
        #region 変数定義=============================================================================
        // 1. 基本設定・パス
        private string startupPath = string.Empty;

        // Folder名
        private const string MusicFolderName = "Music"; // 音楽フォルダ
        private const string PlaylistFolderName = "Playlist"; // プレイリストフォルダ
        private const string DefaultFolderName = "【 デフォルト 】"; // デフォルトフォルダ（ListBox2などで使用）

        /// <summary>
        /// The field is static and set once from the start-up folder.
        /// MergeAndMoveOldPlaylistsToNewFormat later points it at the Playlist_App location.
        /// </summary>
        private static string DefaultPath = Path.Combine(Application.StartupPath, "【 デフォルト 】");

        // 2. 状態管理フラグ・フォーム参照
        private bool allowCloseForever = false;
        private PlWindow? displayForm;//Music_List

        // 3. フォーム同期用フィールド
        // 最後に同期したフォルダ
        private string? lastSyncedFolder = null;
        // 同期したタイムスタンプ（ファイルが編集されたかどうかの簡易チェック）
        private DateTime lastSyncedTime = DateTime.MinValue;
        // 再生中ランプを点滅させるタイマー
        private static System.Windows.Forms.Timer? playingLampBlinkTimer = null;
        // ランプの現在の色管理
        private static Color playingLampBaseColor = Color.Orange;
        // 点滅中フラグ
        private static bool playingLampBlinking = false;
        #endregion ==================================================================================

        // 選択移動の方向
        private enum SelectionDirection2
        {
            None = 0,
            Up = 1,
            Down = 2,
        }

        public Form3()
        {
            InitializeComponent();
        }

        #region プログラム起動時=====================================================================

        private void Form3_Load(object sender, EventArgs e)
        {
            try
            {
                //パス設定
                startupPath = Application.StartupPath;
                // エントリ類はここで一度だけ作る（Designerに合わせて既存ファイルは変更しない）
                _ = GetOrCreateMyMusicMenuItem(this.contextMenuStrip1);
                // If contextMenuStrip1 is null, the item is created on a new menu that is never
                // shown.
                _ = GetOrCreateDisplayNameMenuItem(this.contextMenuStrip1 ?? new ContextMenuStrip());

                // 再生中ランプ点滅用タイマー初期化（UIスレッドで生成）
                try
                {
                    // 初回作成時のみ色を確定
                    if (playingLampBlinkTimer == null)
                    {
                        // コストが最小、かつ最も高く見える色を決定
                        PlayingOnListOrange = DecidePlayingLampColor();
                        // The timer is static, so the lamp colour is decided only when the first
                        // Form3 in the process loads. Later instances keep that colour.
                        playingLampBaseColor = PlayingOnListOrange;

                        // The timer ticks every 500 ms but is not started here.
                        playingLampBlinkTimer = new System.Windows.Forms.Timer { Interval = 500 };
                    }
                }
                catch
                {
                    // タイマー初期化失敗は致命的ではない。以降の処理で null を扱う。
                }

                WindowState = FormWindowState.Normal;
                this.Activate();

                // ############################################################################
                //・旧」フォルダがないの場合、新規に作成し名前を変更する
                // ############################################################################
                // check OldMusicFolder
                // 新旧Music_Foldr があるならMerge
                MergeOldMusicFolders();
                //check Old playlist
                MergeAndMoveOldPlaylistsToNewFormat();

                // 正式なパスを再確認しておく
                string musicFolderPath = GetMusicFolderPath();

                //プレイリストのパスを startupPath+Playlist とする。なければプレイリスト・デフォルトを作成
                listFileBox1.ListFileFolderPath = Path.Combine(startupPath, PlaylistFolderName);

                // The merges above may have returned early, so the music and playlist folders are
                // created here if still missing. This comes before UpdateListFile reads the
                // playlist folder.
                if (!Directory.Exists(musicFolderPath)) Directory.CreateDirectory(musicFolderPath);
                if (!Directory.Exists(listFileBox1.ListFileFolderPath)) Directory.CreateDirectory(listFileBox1.ListFileFolderPath);
                // 【 デフォルト】も「Music」の子として作成
                if (!Directory.Exists(DefaultPath)) Directory.CreateDirectory(DefaultPath);

                //　ここでListFilesを反映する
                listFileBox1.UpdateListFile(acceptedFeatures: 4);

                // Music_List.Form の表示を非同期に行う（UIブロッキングを避けるため）
                try
                {
                    // Discarding the task means exceptions thrown after the method's first await
                    // never reach this catch; only synchronous failures do.
                    var _ = ShowDisplayNameWindowAsync();
                }
                catch { /* 表示が失敗しても本体処理は継続する */ }

                // 起動時1回だけ検索欄を初期化
                maskedTextBox1.Text = "";

                // 内部でリピート状態を管理（デフォルト: 有効）
                isRepeatModeEnabled = true;
                ListBox3.PlayingListBox = true;
                displayForm = Music_List.Instance;
                // 一覧2または3がフォーカスを持つかどうかを表す状態フラグ
                listFiletF = true;
                isMusicMenu = false;
                // ファイナライザの抑止
                GC.SuppressFinalize(this);

                // 表示名の管理↓ #####################################################################
                // Base 表示名を DisplayName フォルダから取得（なければ作成して空にする）
                // 管理者権限が必要な場合は user1 では DisplayName が作成できないため一時的フォルダを使う
                Display_Name._baseDisplayName = DisplayName.GetBaseDisplayName() ?? string.Empty;

                // テキストBoxに初期を文字列　footer表示
                if (textBox2.Text == "" && textBox2.ReadOnly == true)
                {
                    // エラー回避のため try-catch を挿入（元コードを変更しない形で）
                    try
                    {
                        textBox2.Text = $"  n [un:呼出]";
                    }
                    catch (Exception exMsg)
                    {
                        MessageBox.Show( string.Concat("申し訳ございません。5555訳のわからないエラーが発生しました。\n",
                                                       "【内容】", exMsg.Message, "\n",
                                                       @"【記号】:_5555"), "");
                    }
                }
                // モジュール3
                // 拡張子の登録
                RefreshAudioExtensions();
                // 【mp3Free】が存在しなければ作成して左上付近に “【mp3Free】„投げ縄リンク.lnk” を作る
                StartUpModule3();

                // モジュール4　起動フラグ
                this.InitializeBootFlag(); // ← これを追加（モジュール4の初期化を促す）
                        // ############################################
                        // moduleHost への登録の最小ポイント（起動処理）
                        // ############################################
                try
                {
                    // InitializeBootFlag の次あたり
                    moduleHost.StartAll(); // ★ 全モジュール起動
                }
                catch (Exception ex)
                {
                    MessageBox.Show("StartAll failed:\n" + ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above skips every remaining startup step, including
                // module start.
                MessageBox.Show($"程式の起動に失敗しました。\n情報元：{ex.Message}", "起動失敗");
            }
        }

        #endregion=================================================================================

        // ###############################################################################################
        // ここより、音楽フォルダを2つ（ 「旧・Music_Folder」　と　「Music_Folder」）を1つにMergeし、さらに子のフォルダをチェックする機能
        // ###############################################################################################
        // ここから　
        // 旧 Music_Folder の共定義（このクラスのみで使用）
        private static readonly string[] OldMusicFolderNames = new[]
        {
            // 過去バージョンで使っていたフォルダ名をここにすべて列挙する
            "old_Music_Folder",
            "Oldm_Music_Folder",
            "【 旧・Music_Folder 】"
        };
        // 旧 Music_Folder の候補パス一覧（親 + フォルダ名）
        private string[] OldMusicFolderCandidates =>
                OldMusicFolderNames
                    .Select(name => Path.Combine(startupPath, name))
                    .ToArray();

        /// <summary>
        /// Only one old playlist folder name is recognised.
        /// </summary>
        private static readonly string[] OldPlaylistFolderNames = { "old_Playlist_Folder" };
        private string[] OldPlaylistFolderCandidates =>
            OldPlaylistFolderNames
                .Select(name => Path.Combine(startupPath, name))
                .ToArray();

        // 旧 Music_Folder を Music_Folder に統合するメソッド
        // 旧 Music_Folder（複数名候補）を Music_Folder にマージする
        private void MergeOldMusicFolders()
        {
            string id = string.Empty;
            // The merge runs only when the current music folder path passes the check. id records
            // the step reached, so it is appended to the error message.
            try { id = "4847"; if (!GetMusicFolderPath().IsFolderPathValid(true)) return; } catch (Exception ex) { MessageBox.Show(string.Concat(ex.Message, id)); }
            try
            {
                id = "4849";
                // Each old folder name is combined with startupPath, and only paths that pass
                // IsFolderPathValid are scanned. If none exist, the list is empty and nothing is
                // copied.
                var oldFolders = OldMusicFolderCandidates.Where(f => f.IsFolderPathValid()).ToList();
                var mainFolder = GetMusicFolderPath();
                // AllDirectories also collects files in subfolders, but every file is copied flat
                // into the music folder root. Two files with the same name in different subfolders
                // therefore map to the same destination path.
                var allFiles = oldFolders.SelectMany(oldFolder =>
                    Directory.GetFiles(oldFolder, "*", SearchOption.AllDirectories));

                // 存在するファイルのみ
                var validFiles = allFiles.Where(File.Exists);

                // ファイル名・パスの成形（OriginalPath と FileName のみ）
                var fileInfos = validFiles.Select(f => new Pair2<string, string>(f, Path.GetFileName(f))).ToList();

                id = "4850";
                // backupFolderPath is written under backupPathLock because other code reads it
                // under the same lock.
                lock (backupPathLock)
                {
                    backupFolderPath = GetMusicFolderPath(); // 音楽フォルダのパスを変数に入れて
                }
                id = "4851";
                // This is a local copy, so the background loop keeps using this path even if
                // backupFolderPath changes later.
                string musicPath = backupFolderPath;

                id = "4852";
                // ファイル名の正規化（非同期・並列処理に変更して画面をブロックしない）
                // UI 操作はバックグラウンドスレッドで行わない方針:
                var uiActions = new List<Action>();
                // The merge loop runs on a thread pool thread and is not awaited, so Form3_Load
                // goes on with the playlist merge and folder creation while files may still be
                // copying. Message boxes and ListBox3 changes are queued as actions in uiActions
                // rather than run here, so controls are never touched from this thread.
                _ = Task.Run(() =>
                {
                    foreach (var fileInfo in fileInfos)
                    {
                        var srcPath = fileInfo.OriginalPath;
                        var fileName = fileInfo.FileName;
                        // 元のファイルパスを変数に入れる（ファイル名は変更しない）
                        // 元ファイルパスに正規化が必要なら処理しておく（ファイル名部分のみ）
                        if (!fileName.IsNormalized())
                        {
                            // Normalize() with no argument uses Unicode form C, which is the form
                            // IsNormalized() checks. For example, "e" plus a combining acute
                            // accent (2 chars) becomes the single character "é" (1 char), so names
                            // that look the same compare equal.
                            var normalized = fileName.Normalize();
                            var srcDir = Path.GetDirectoryName(srcPath) ?? string.Empty;
                            if (!string.IsNullOrEmpty(srcDir))
                            {
                                var altPath = Path.Combine(srcDir, normalized);
                                try
                                {
                                    // The rename stays in the same folder and changes only the
                                    // name's encoding. If it succeeds, the copy below reads from
                                    // the renamed path and uses the normalised name for the
                                    // destination.
                                    File.Move(srcPath, altPath);
                                    srcPath = altPath; // 以後は正規化済みのパスを使う
                                    fileName = normalized;
                                }
                                catch (Exception ex)
                                {
                                    // ファイル名の成形（正規化）に失敗したらエラー表示
                                    uiActions.Add(() => MessageBox.Show($"ファイル名の正規化に失敗しました:\n{fileName}\n{ex.Message}"));
                                    // If a file cannot be renamed, it is left where it is and is
                                    // not copied at all.
                                    continue;
                                }
                            }
                        }
                        // 音楽ファイル判定（拡張子のみ大文字を小文字に揃える）
                        var ext = Path.GetExtension(fileName)?.ToLowerInvariant();

                        // 音楽ファイルの場合
                        if (!string.IsNullOrWhiteSpace(ext) && Form2.NAudioFileValidator.IsSupportedExtension(ext))
                        {

                            // コピー先のパスを作る（Music_Folder直下にコピー）
                            var destPath = Path.Combine(musicPath, fileName);

                            // 同名ファイルがあれば上書き確認
                            if (File.Exists(destPath))
                            {
                                // The destination is captured for the queued prompt, which runs
                                // later and can only overwrite after the user answers Yes.
                                string tempDest = destPath;
                                uiActions.Add(() =>
                                {

                                    var result = System.Windows.Forms.MessageBox.Show(
                                        $"{fileName} は既に存在します。\n上書きしますか？", "",
                                        System.Windows.Forms.MessageBoxButtons.YesNo,
                                        System.Windows.Forms.MessageBoxIcon.Question);

                                    // ListBox3 is searched by the bare file name, so the matching
                                    // entry is selected only when an item text equals that name
                                    // exactly.
                                    var pos = ListBox3.Items.IndexOf(fileName);
                                    if (pos >= 0)
                                    {
                                        ListBox3.SetSelected(pos, true);
                                    }
                                    if (result == System.Windows.Forms.DialogResult.Yes)
                                    {
                                        // The overwrite copy runs off the UI thread so a large
                                        // file does not freeze the dialog's caller.
                                        Task.Run(() =>
                                        {
                                            try
                                            {
                                                File.Copy(srcPath, tempDest, true);
                                            }
                                            catch (Exception ex)
                                            {
                                                // Copy errors come from a pool thread, so the
                                                // message box is marshalled to the UI thread with
                                                // BeginInvoke.
                                                this.BeginInvoke(new Action(() => System.Windows.Forms.MessageBox.Show("コピーに失敗しました: " + ex.Message)));
                                            }
                                        });
                                    }
                                });
                            }
                            else
                            {
                                try
                                {
                                    // The destination was checked to be absent, so nothing is
                                    // expected there. With overwrite set to true, a file that
                                    // appears between the check and the copy is replaced without
                                    // asking.
                                    File.Copy(srcPath, destPath, true);
                                    uiActions.Add(() =>
                                    {
                                        ListBox3.Items.Add(fileName);
                                        // 自動選択（追加したアイテムを選択状態にする）
                                        ListBox3.SetSelected(ListBox3.Items.Count - 1, true);
                                    });
                                }
                                catch (Exception ex)
                                {
                                    uiActions.Add(() => MessageBox.Show("コピーに失敗しました: " + ex.Message));
                                }
                            }
                        }
                    }
                });

            }
            catch (Exception)
            {
                // Enumeration runs when the list is built above, so an error while listing old
                // folders ends the merge here with no message.
                return;
            }
        }
        // 旧 プレイリスト を Playlist_Folder に統合するメソッド
        private void MergeAndMoveOldPlaylistsToNewFormat()
        {
            try
            {
                // Playlists are merged only when the music folder check passes, the same gate as
                // the music merge.
                if (!GetMusicFolderPath().IsFolderPathValid(true))
                    return;

                // If no old playlist folder exists, oldFiles is empty and only the default folder
                // is moved.
                var candidates = OldPlaylistFolderCandidates
                    .Where(f => f.IsFolderPathValid())
                    .ToList();

                // 親フォルダの値は(startupPath＋\＋"【 デフォルト 】")
                TxtToToml.ConvertIfTxtFound(
                     Path.Combine(startupPath, "【 デフォルト 】"),
                   Path.Combine(startupPath, "【 デフォルト 】"));

                // Directory関数：フォルダを作成するメソッド
                Directory.CreateDirectory(DefaultPath);

                // 親フォルダ
                string thFolder = Path.Combine(startupPath, PlaylistFolderName + "_App");

                // 【 デフォルト 】を子フォルダに移動
                try
                {
                    var newDefault = Path.Combine(thFolder, DefaultFolderName);
                    // DefaultPath is static, so after the move every later use, including the
                    // CreateDirectory in Form3_Load, targets the folder under Playlist_App. It is
                    // reassigned even when the old folder did not exist.
                    if (Directory.Exists(DefaultPath))
                    {
                        DefaultPath.MoveFolder(newDefault);
                    }
                    // thFolderの中に【 デフォルト 】が入ったため、参照パスを更新
                    DefaultPath = newDefault;
                }
                catch
                {
                    // 移動失敗しても処理は継続
                }

                // 古いフォルダ内のファイルを取得
                var oldFiles = candidates
                    .SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                     .Where(f =>
                        !string.Equals(Path.GetFileName(f), Form1.P_SettingFile, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(Path.GetFileName(f), Form1.ListBox1SettingFile, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(Path.GetFileName(f), Form1.ListBox2SettingFile, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(Path.GetFileName(f), Form1.ListBox3SettingFile, StringComparison.OrdinalIgnoreCase)
                    )
                    .ToList();

                // 新しい保存先に変換して保存
                foreach (var src in oldFiles)
                {
                    // The settings files named by Form1 are filtered out above by file name,
                    // case-insensitively, in any subfolder. Only the remaining files are
                    // converted.
                    var newPath = TxtToToml.ConvertPlaylistFile(src, PlaylistFolderName, MusicFolderName, moveInsteadOfCopy: true);

                    // モードに応じてコピー or 移動
                    if (!Properties.Settings.Default.clone_checkBox)
                    {
                        // コピーする
                        File.Copy(src, newPath, true);
                    }

                    // 古いフォルダが空になっていたら削除
                    try
                    {
                        // The old folders are checked after each file, and a folder is deleted
                        // only once it has no entries left. Deletion errors are ignored, so a
                        // locked folder simply stays.
                        foreach (var oldFolder in candidates)
                        {
                            if (Directory.Exists(oldFolder) &&
                                !Directory.GetFileSystemEntries(oldFolder).Any())
                            {
                                Directory.Delete(oldFolder, true);
                            }
                        }
                    }
                    catch
                    {
                        /* 削除できない場合は無視 */
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("旧プレイリストの統合に失敗しました: " + ex.Message);
            }
        }


        // ★よく間違えるから警告追加
        // ここから、サブメニュー（by.Designer）
        #region サブメニューです。Designer.csのContextMenuStrip1 に登録した名称と違うのでなまえを間違えないでください。
        #region サブメニュー(Designer登録版）
        private void 将来の実装に向けてToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Form videoForm = new VideoForm();
                if (videoForm == null)
                {
                    videoForm.ShowDialog();
                }
            }
            catch
            {
                return;
            }

        }

        private void 以下drumLoop機能のON_OFFでToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using var infoFrom = new Form4(null!);
                infoFrom.ShowDialog();
            }
            catch
            {
                return;
            }
        }

        private void MetadataEditorMenu_Click(object sender, EventArgs e)
        {
            Metadata_Editor? editorForm = null;
            try
            {
                string id = "1";
                id = "2";
                editorForm = new Metadata_Editor(randomPlayCheckBox); // checkBox7参照

                id = "3";
                _ = editorForm.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Concat(ex.Message, "_3593"));
            }
            finally
            {
                // Dispose runs whether ShowDialog returned or threw.
                editorForm?.Dispose();
            }
        }

        private void 保存ToolStripMenuItem_Click(object? sender, EventArgs e)
        {

            try
            {
                ListBox3.Refresh();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Concat(ex.Message, "_7594"));
            }
        }

        private void 開くToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            ListBox3.Refresh();
        }

        private void About_Click(object sender, EventArgs e)
        {
            Form? myMusicStoryForm = null;
            System.Diagnostics.Process? stProcess = null;
            try
            {
                string id = "1";
                if (ShouldOpenExternalBrowser())
                {

                    id = "2";
                    string targetUrl = TargetHtmlPath;

                    // UseShellExecute must be true so a file path or URL opens in its default
                    // handler. The .NET default is false, which would try to run the target as a
                    // program.
                    var psi = new ProcessStartInfo
                    {
                        FileName = targetUrl,
                        UseShellExecute = true
                    };

                    stProcess = Process.Start(psi);
                    _ = stProcess?.Handle;
                    return;
                }

                id = "3";
                myMusicStoryForm = new MyMusicStory();
                if (myMusicStoryForm == null) return;

                id = "4";
                // ShowDialog blocks, so the footer message appears only after the story window
                // closes.
                myMusicStoryForm.ShowDialog();
                CentralMessenger.ShowMessageToFooter("デ=  // 取扱説明書__3011  ", Color.Orange, Color.BlueViolet);
            }
            catch (Exception ex)
            {
                MessageBox.Show("アプリの起動に失敗しました。\n" + ex.Message, "失敗");
            }
        }

        private void 終了ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The flag is set before Close so it is already true when the closing events run.
            allowCloseForever = true;
            this.Close();
        }

        private void マウス操作ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.contextMenuStrip1 == null) return;
                // The menu opens at the cursor when hidden and closes when visible.
                if (this.contextMenuStrip1.Visible == false)
                {
                    this.contextMenuStrip1.Show(Cursor.Position);
                }
                else
                {
                    this.contextMenuStrip1.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"上位の右クリックメニューが起動できませんでした\n理由_2834{ex.Message}\n");
            }
        }

        private void 設定リセットToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult dr = MessageBox.Show("このアプリを再起動します。\nよろしいですか？", "バージョン情報", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                if (dr == DialogResult.OK)
                {
                    // Settings go back to their defaults before the new instance starts, so the
                    // new process reads the reset values.
                    Properties.Settings.Default.Reset();
                    Process.Start("Mob.exe");
                    this.Close();
                }
            }
            catch (Exception exx)
            {
                MessageBox.Show($"設定を初期化できませんでした\n理由_2933{exx.Message}\n");
                return;
            }

        }

        #endregion

        #endregion
        // サブメニュー終端




    }
}
