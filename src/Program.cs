/*
 * Starts the application. It refuses to start when 70% or more of physical memory is in use,
 * stores the memory figures in AppConfig and installs global exception logging. It then shows a
 * splash for half a second and runs Form1. IsInitializing is true throughout this sequence.
 * Exceptions on the UI thread or other threads, and unobserved ones from tasks, all reach Error,
 * which appends a timestamped line to log/error.txt under the startup folder and swallows its own
 * failures.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Mob
{
    public static class Program
    {
        /// <summary>
        /// Set just before Application.Run; it stays true if startup ends early because memory is
        /// short.
        /// </summary>
        public static bool IsInitializing = false;   // 起動中フラグ

        public static bool IsDevMode { get; private set; } = false;

        [STAThread]
        static void Main()
        {
            IsInitializing = true;   // 起動開始

            // === メモリ情報取得 ===
            var computerInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
            // TotalPhysicalMemory is an unsigned value, cast here so the subtraction and ratio use
            // signed arithmetic.
            long totalMemory = (long)computerInfo.TotalPhysicalMemory;
            // Compares the machine's used physical memory with its total, as Form1's
            // CheckMemoryUsage does. For example, 7 GB of 10 GB gives 0.7, which is enough to stop startup.
            long usedMemory = totalMemory - (long)computerInfo.AvailablePhysicalMemory;
            double usageRatio = (double)usedMemory / totalMemory;

            // 使用率が 70% を超えている場合
            if (usageRatio >= 0.7)
            {
                // Returning here skips Application.Run, so no main window opens.
                MessageBox.Show(
                    "メモリ使用率が 70% を超えています。\n新しいフォームは開けません。",
                    "制限",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return; // ★ Form1 を開かず終了（フォームを展開しない）
            }

            // === メモリ情報をアプリケーション設定に記憶 ===
            Helpers.AppConfig.TotalMemoryBytes = totalMemory;
            // These values are captured once, at startup.
            Helpers.AppConfig.UsedMemoryBytes = usedMemory;

            // === 開発モード ===
            IsDevMode = true;

            // === グローバル例外ハンドラ ===
            SetupGlobalExceptionHandlers();

            // SetCompatibleTextRenderingDefault must be called before the first window is created,
            // so it precedes the splash.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // === スプラッシュ画面の展開 ===
            using (SplashForm splash = new SplashForm())
            {
                // No message loop runs yet, so Refresh forces the splash to paint before the
                // thread sleeps. The using block disposes it after Close.
                splash.Show();                 // 画面展開
                splash.Refresh();              // 強制描画
                Thread.Sleep(500);             // 表示時間（500ms）
                splash.Close();                // 終了
            }


            IsInitializing = false;    // 起動終了
            // Blocks until Form1 closes.
            Application.Run(new Form1());
        }

        /// <summary>
        /// 全体的に未処理例外をキャッチします
        /// </summary>
        private static void SetupGlobalExceptionHandlers()
        {
            // UI スレッドの例外
            Application.ThreadException += (sender, e) =>
            {
                // With this handler attached, WinForms logs the UI-thread exception instead of
                // showing its default dialog, and the application keeps running.
                LogException("ThreadException", "UI", e.Exception);
            };

            // 非 UI スレッドの例外（Fatal）
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                // ExceptionObject may be something other than an Exception, which is logged with a
                // fixed message instead.
                var ex = e.ExceptionObject as Exception;

                if (ex != null)
                {
                    LogException("UnhandledException", "Fatal", ex);
                }
                else
                {
                    Error("UnhandledException", "Fatal", "非例外オブジェクトがスローされました");
                }
            };

            // 未処理の Task 例外
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                LogException("UnobservedTaskException", "Async", e.Exception);
                // Marks the exception as observed after it is logged.
                e.SetObserved();
            };
        }

        /// <summary>
        /// 共通ログ書き出し関数。
        /// 一部の例外に対するカスタムロジックを組み込む際は、ここに書いてください
        /// </summary>
        private static void LogException(string name, string mode, Exception ex)
        {
            // Joins message and stack trace into one entry for Error.
            Error(name, mode, "Message: " + ex.Message + " | StackTrace: " + ex.StackTrace);
        }

        /// <summary>
        /// 例外処理から共通ログ書き出し関数を呼び出した後に実行される関数。
        /// </summary>
        public static void Error(string name, string mode, string err)
        {
            try
            {
                // Each call creates the folder if needed and appends one line. Any I/O failure is
                // silently dropped, so logging never throws into a handler.
                string dir = Path.Combine(Application.StartupPath, "log");
                Directory.CreateDirectory(dir);

                string file = Path.Combine(dir, "error.txt");

                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                string msg = $"[{time}] [{name}] [{mode}] [{err}] ->{Environment.NewLine}";

                File.AppendAllText(file, msg, Encoding.UTF8);
            }
            catch
            {
                // ログファイルも書けない場合はここに来る
            }
        }
    }
}
