/*
 * Implements the main window of a playlist audio player built on WinForms and NAudio. The
 * constructor builds the controls, loads key shortcuts from JSON (or uses built-in defaults), and
 * sets up double buffering and two 1 ms timers. Form1_Load then restores persisted UI settings,
 * adds a latency picker to the Setup menu, and starts a 5‑second memory poll that colours
 * LabelStatus. Selecting a playlist item and calling Hakei_Hyoji resolves the file under the music
 * folder and computes a per-pixel amplitude envelope on a worker thread. The envelope is then
 * pushed into waveformPanel on the UI thread.
 */
using Mob.Helpers;
using Microsoft.VisualBasic.Devices;
using NAudio.Wave;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Mob
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Maps each shortcut action to one key. It is replaced wholesale by LoadShortcutSettings,
        /// so an action missing from the saved file has no binding at all.
        /// </summary>
        private Dictionary<ShortcutAction, Keys> currentShortcutMap = new Dictionary<ShortcutAction, Keys>();
        public WaveformPanel waveformPanel;
        private FormSizeMode currentSize = FormSizeMode.Medium;
        private string[] pasteBuffer = Array.Empty<string>();
        private RenameDialog renameDialog;
        /// <summary>
        /// Volume on the 0–100 slider scale, unlike gVolume, which is a 0–1 gain.
        /// </summary>
        public float previousVolumeValue = 100f;
        private PlaybackStopReason lastStopReason;
        private Point mouseDownPoint = Point.Empty;
        /// <summary>
        /// Fade-in length in milliseconds. Form1_Load overwrites the 3000 default through
        /// ApplyFadeInTime, after clamping the saved value.
        /// </summary>
        private int fadeInTimeMs = 3000;

        private Size lastClientSize = Size.Empty;
        /// <summary>
        /// Starts at -1 so the first device count ever read can never match it.
        /// </summary>
        private int lastDeviceCount = -1;
        private bool wasManuallyStopped = false;
        private bool gaplessTriggered = false;
        private bool switchInProgress = false;
        private int PreparedNextIndex;
        public int PlayIndex;
        public int NextIndex;
        private bool readyPressedDuringPlay = false;
        private bool isReadyStatus = false;
        private bool isFadeOutCanceled = false;
        public bool isChangeList;
        private int mouseDownIndex;
        private int dragCurrentIndex;
        private float gVolume = 1.0f;
        private double peakVolume = 0.0;
        /// <summary>
        /// -1 means no row has been selected yet.
        /// </summary>
        private int lastSelectedIndex = -1;
        private bool insertEnabled;
        private bool isStopToNext = false;
        public bool shouldAutoAdvanceOnStop = false;
        public List<int> selectedIndices = new List<int>(); // 多数選択用
        public int oldCurrent = -1;            // 前回の選択位置（トラッキング用）
        public int selectionAnchor = -1;       // 最後に明示的に選択した位置（Shift+↓run用）
        private int lastExplicitSelection = -1;
        public int selectionCurrent = -1;      // 現在の足場（Shift押下中に更新）
        private bool isFadeOutRequested = false;
        public int dropSource;           // ドラッグ元インデックス
        public int ChangeForm;
        public int colorThemeMode = 0;
        public bool isDraggingOutsideList = false;
        private int beforeFadeOutIndex = 0;
        /// <summary>
        /// Output latency in milliseconds, always one of the combo box values: 120, 130, 140, 180
        /// or 300.
        /// </summary>
        private int Latency;
        public bool Form1Active = true;

        private ComboBox comboLatency;
        private Form2 selectForm;
        private Form3 editForm;

        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.Timer memoryTimer;

        private bool shortcutLocked;
        private Keys? lastKey;
        private Point rememberedLocation;
        private bool suppressLocationMemory;
        private bool layoutApplied;
        private FormSizeMode lastAppliedSize;
        private FormSizeMode sizeBeforeMaximizeByButton_SizeChanged;
        private FormSizeMode sizeBeforeMinimize;
        private FormWindowState lastWindowState;
        private bool isMaximizedByButton;
        private bool isMaximizedByCycle;
        private FormSizeMode sizeBeforeMaximizeByButton;
        private bool retryPlay;
        private bool lastIsPlaying;
        private bool lastAudioReaderExists;
        private bool lastNextAudioReaderExists;
        private bool lastNextWaveOutExists;
        private AudioFileReader nextAudioFileReader;
        private WaveOutEvent nextWaveOut;
        private bool monitorRunning;
        private bool isRewProcessing;
        private bool isStopping;
        private bool rewLock;
        private bool ffwLock;
        private bool isSwitchingTrack;

        /// <summary>
        /// async void, so exceptions cannot reach a caller; the try block logs both synchronous
        /// failures and any fault from the awaited analysis. The selection is checked against the
        /// item count before the path is built, and an out-of-range index is logged and ends the
        /// call.
        /// </summary>
        public async void Hakei_Hyoji()
        {
            try
            {
                string filePath = "";
                int index = ListBox_PlayList.SelectedIndex;

                if (index >= 0 && index < ListBox_PlayList.Items.Count)
                {
                    string selectedItem = ListBox_PlayList.Items[index]?.ToString() ?? string.Empty;
                    filePath = GetMusicFilePath(selectedItem);
                }
                else
                {
                    Program.Error("Empty", "Hyoji", "Error form1.cs line438.");
                    return; // 何も選択されていない場合は処理中断
                }
                // 非同期タスクとして実行
                await ShowWaveformAsync(filePath);
            }
            catch (Exception ex)
            {
                Program.Error("HakeiHyoji", "HakeiError", ex.ToString());
            }
        }

        // A playlist item is a bare file name in the music folder. NAudio opens it for shared
        // reading, so no copy is made.
        private string GetMusicFilePath(string itemText)
        {
            // Path.Combine returns itemText unchanged when it is already an absolute path, so such
            // an entry bypasses the music folder.
            return Path.Combine(appBasePath, "music", itemText);
        }


        /// <summary>
        /// Setting WaveformData to null and invalidating clears the drawn envelope. It works even
        /// when the panel has not been created.
        /// </summary>
        public void Hakei_Reset()
        {
            if (waveformPanel != null)
                waveformPanel.WaveformData = null;
            waveformPanel?.Invalidate();
        }        


        private int fadeTargetVolume;
        /// <summary>
        /// Created in the constructor before InitializeComponent, so both stopwatches exist before
        /// any control event can use them.
        /// </summary>
        Stopwatch fadeInWatch;
        private bool isFadingIn;
        Stopwatch fadeOutWatch;
        double fadeDurationMs;
        private bool isFadingOut = false;

        public bool isFirstUpAfterAdd = false;  // 追加直後の最初の上移動を検知するためのフラグ
        private bool dragLocked = false;
        private bool isModalDialogOpen;
        public bool keyHeld = false;
        public bool keySDown = false;
        public bool isShiftDown;
        private SelectionDirection selectionDirection;
        public bool SeekkeyHeld;
        private bool preventClear;

        private Label Label_PlayListName;
        public Label Label_Vol;
        public Label Label_PlayMusic;
        public Label Label_NextMusic;
        private Label Label_Next;
        public Label Label_SelNxt;
        public Label Label_Sel;
        private Label Label_Cul;
        public Label Label_Cnt;
        public Label Label_PlayTime;
        public Label Label_LengthTime;
        public Label Label_TotalTime;
        private Label label3;
        private Label label4;
        private Label label2;
        private Label label1;
        private Label label5;
        private Label label6;
        public Label LabelStatus;
        public string appBasePath;
        public bool isPlaying = false;
        public bool isPaused = false;
        public AudioFileReader audioFileReader;
        public WaveOutEvent waveOut;
        public AudioFileReader reader;
        public WaveOutEvent output;
        public Button Button_Open;
        private ToolStripMenuItem RenameRToolStripMenuItem;
        private ToolStripMenuItem RenameRToolStripMenuItem1;
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, bool wParam, IntPtr lParam);
        /// <summary>
        /// Win32 message number for WM_SETREDRAW. Sending it with wParam false and then true
        /// suspends and resumes a control's painting around bulk updates.
        /// </summary>
        private const int WM_SETREDRAW = 11;

        private IContainer components;

        public Button Button_Play;
        public Button Button_Pause;
        public Button Button_Stop;
        public Button Button_Rew;
        public Button Button_Ffw;
        public Button Button_FadeIn;
        public Button Button_FadeOut;
        public ListBox ListBox_PlayList;
        public TrackBar TrackBar_Vol;
        public TrackBar TrackBar_Time;

        private MenuStrip MenuStrip1;
        private ToolStripMenuItem FileFToolStripMenuItem;
        private ToolStripMenuItem PlaylistOpenToolStripMenuItem;
        private ToolStripMenuItem SaveSToolStripMenuItem;
        private ToolStripMenuItem CloseXToolStripMenuItem;
        private ToolStripMenuItem EXOpenOToolStripMenuItem;
        private ToolStripMenuItem EXAddAToolStripMenuItem;
        private ToolStripMenuItem EditEToolStripMenuItem;
        private ToolStripMenuItem ListLToolStripMenuItem;
        private ToolStripMenuItem CopyCToolStripMenuItem;
        private ToolStripMenuItem CutXToolStripMenuItem;
        private ToolStripMenuItem InsertIToolStripMenuItem;
        private ToolStripMenuItem SortSToolStripMenuItem;
        private ToolStripMenuItem ClearDToolStripMenuItem;
        private ToolStripMenuItem ClearAllAToolStripMenuItem;
        private ToolStripMenuItem UToolStripMenuItem;
        private ToolStripMenuItem DToolStripMenuItem;
        private ToolStripMenuItem AscendingAToolStripMenuItem;
        private ToolStripMenuItem DescendingDToolStripMenuItem;
        private ToolStripMenuItem RandomRToolStripMenuItem;
        private ToolStripMenuItem SetupSToolStripMenuItem;
        private ToolStripMenuItem DisplayModeDToolStripMenuItem;
        private ToolStripMenuItem NormalNToolStripMenuItem;
        private ToolStripMenuItem DarkDToolStripMenuItem;
        private ToolStripMenuItem BrownBToolStripMenuItem;
        private ToolStripMenuItem MidnightBlueMToolStripMenuItem;
        private ToolStripMenuItem DarkGreenGToolStripMenuItem;
        private ToolStripMenuItem FadeinTimeIToolStripMenuItem;
        private ToolStripMenuItem FadeinTimeSecOneToolStripMenuItem;
        private ToolStripMenuItem FadeinTimeSecTwoToolStripMenuItem;
        private ToolStripMenuItem FadeinTimeSecThreeToolStripMenuItem;
        private ToolStripMenuItem FadeinTimeSecFourToolStripMenuItem;
        private ToolStripMenuItem FadeinTimeSecFiveToolStripMenuItem;
        private ToolStripMenuItem KeysSettingKToolStripMenuItem;
        private ToolStripMenuItem StopToNextSToolStripMenuItem;
        private ToolStripMenuItem HelpHToolStripMenuItem;
        private ToolStripMenuItem AboutAToolStripMenuItem;
        private ToolStripMenuItem ManualMToolStripMenuItem;
        private ToolStripMenuItem ReleaseNoteNToolStripMenuItem;
        private ToolStripMenuItem ErrorLogEToolStripMenuItem;
        private ContextMenuStrip ListContextMenuStrip;
        private ContextMenuStrip STNContextMenuStrip;
        private ToolStripMenuItem CopyCToolStripMenuItem1;
        private ToolStripMenuItem CutXToolStripMenuItem1;
        private ToolStripMenuItem InsertIToolStripMenuItem1;
        private ToolStripMenuItem UToolStripMenuItem1;
        private ToolStripMenuItem DToolStripMenuItem1;
        private ToolStripMenuItem SortSToolStripMenuItem1;
        private ToolStripMenuItem AscendingAToolStripMenuItem1;
        private ToolStripMenuItem DescendingDToolStripMenuItem1;
        private ToolStripMenuItem RandomRToolStripMenuItem1;
        private ToolStripMenuItem ClearDToolStripMenuItem1;
        private ToolStripMenuItem ClearAllAToolStripMenuItem1;

        private ToolStripMenuItem StopToNextToolStripMenuItem;
        private GroupBox GroupBox_Mode;
        private GroupBox GroupBox_Fade;
        public TextBox TextBox_Fo;
        public CheckBox CheckBox_Repeat;
        public CheckBox CheckBox_Ready;
        public RadioButton RadioButton_All;
        public RadioButton RadioButton_Single;
        public RadioButton RadioButton_Stop;
        public RadioButton RadioButton_Play;

        private PictureBox PictureBox_Vol;

        private ToolStripMenuItem DisplayModeDToolStripMenuItem1;
        private ToolStripMenuItem NormalNToolStripMenuItem1;
        private ToolStripMenuItem DarkDToolStripMenuItem1;
        private ToolStripMenuItem BrownBToolStripMenuItem1;
        private ToolStripMenuItem MidnightBlueMToolStripMenuItem1;
        private ToolStripMenuItem DarkGreenGToolStripMenuItem1;
        private ToolStripMenuItem FadeinTimeIToolStripMenuItem1;
        private ToolStripMenuItem SecToolStripMenuItem;
        private ToolStripMenuItem SecToolStripMenuItem1;
        private ToolStripMenuItem SecToolStripMenuItem2;
        private ToolStripMenuItem SecToolStripMenuItem3;
        private ToolStripMenuItem SecToolStripMenuItem4;
        private ToolStripMenuItem KeysSettingKToolStripMenuItem1;

        public int BottomCurrent;

        public Form1()
        {
            fadeOutWatch = new Stopwatch();
            fadeInWatch = new Stopwatch();
            appBasePath = AppDomain.CurrentDomain.BaseDirectory;
            InitializeComponent();
            AutoScaleMode = AutoScaleMode.None;
            // The helper forms are created once and owned by this window, so they stay above it
            // and close with it. Form3 also receives this form in its constructor.
            selectForm = new Form2() { Owner = this };
            editForm = new Form3(this);
            editForm.Owner = this;

            // A 1 ms interval asks the WinForms timer to tick as often as it can; the real rate is
            // bounded by the message loop and system timer resolution.
            timer1 = new System.Windows.Forms.Timer();
            timer1.Interval = 1;
            timer1.Tick += Timer1_Tick;
            timer2 = new System.Windows.Forms.Timer();
            timer2.Interval = 1;
            timer2.Tick += Timer2_Tick;

            Label_PlayListName.Text = "";
            Label_PlayMusic.Text = "";
            Label_NextMusic.Text = "";
            // Provisional defaults; Form1_Load replaces them with the saved radio button state.
            RadioButton_All.Checked = true;
            RadioButton_Play.Checked = true;
            TrackBar_Time.MouseWheel += TrackBar_Time_MouseWheel;
            // OwnerDrawVariable makes the list box paint its items through owner-draw events and
            // ask for each item's height separately.
            ListBox_PlayList.DrawMode = DrawMode.OwnerDrawVariable;
            InitializeControlRendering();
            LoadShortcutSettings();
        }

        /// <summary>
        /// Marking the wheel event handled stops TrackBar_Time from moving on its own. The wheel
        /// therefore cannot seek while a track is playing and unpaused, but it still moves the bar
        /// when paused or stopped.
        /// </summary>
        private void TrackBar_Time_MouseWheel(object sender, EventArgs e)
        {
            if (isPlaying && !isPaused)
            {
                if (e is HandledMouseEventArgs handledArgs)
                {
                    handledArgs.Handled = true;
                }
            }
        }

        private void InitializeControlRendering()
        {
            SetDoubleBuffered(ListBox_PlayList);
            SetDoubleBuffered(TrackBar_Time);
        }

        /// <summary>
        /// Control.DoubleBuffered is a protected property, so it is set through reflection with the
        /// NonPublic flag. Painting into an off-screen buffer reduces flicker when the list or
        /// track bar redraws often.
        /// </summary>
        private static void SetDoubleBuffered(Control control)
        {
            control.GetType().InvokeMember(
                "DoubleBuffered",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.SetProperty,
                null,
                control,
                new object[] { true });
        }

        /// <summary>
        /// Three outcomes: no file gives the default map; a file whose JSON is null gives an empty
        /// map, which disables every shortcut; otherwise the saved pairs are used. A key name that
        /// is not a ShortcutAction makes Enum.Parse throw, so the whole file is rejected, an error
        /// is shown, and the defaults are used. A value Keys cannot parse only unbinds that one
        /// action as Keys.None. For example, {"Pause":"M"} yields Pause→M and no other bindings.
        /// </summary>
        private void LoadShortcutSettings()
        {
            try
            {
                string path = GetShortcutSettingsPath();
                if (File.Exists(path))
                {
                    var saved = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
                    if (saved != null)
                    {
                        currentShortcutMap = saved.ToDictionary(
                            kvp => (ShortcutAction)Enum.Parse(typeof(ShortcutAction), kvp.Key),
                            kvp => Enum.TryParse(kvp.Value, out Keys key) ? key : Keys.None);
                    }
                    else
                    {
                        currentShortcutMap = new Dictionary<ShortcutAction, Keys>();
                    }
                }
                else
                {
                    currentShortcutMap = GetDefaultShortcutMap();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ショートカット設定の読み込みに失敗しました。\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                currentShortcutMap = GetDefaultShortcutMap();
            }
        }

        /// <summary>
        /// Ten bindings used when no settings file exists or loading fails.
        /// </summary>
        private static Dictionary<ShortcutAction, Keys> GetDefaultShortcutMap()
        {
            return new Dictionary<ShortcutAction, Keys>
            {
                { ShortcutAction.Pause, Keys.M },
                { ShortcutAction.Stop, Keys.N },
                { ShortcutAction.FadeOut, Keys.F },
                { ShortcutAction.ReadyToggle, Keys.Q },
                { ShortcutAction.RepeatToggle, Keys.W },
                { ShortcutAction.ModeToggle, Keys.E },
                { ShortcutAction.FadeBehaviorToggle, Keys.R },
                { ShortcutAction.StopToNext, Keys.P },
                { ShortcutAction.PlayStopToggle1, Keys.Space },
                { ShortcutAction.PlayPauseToggle, Keys.Enter }
            };
        }

        private static string GetShortcutSettingsPath()
        {
            // An appSettings entry with this name, when present and non-empty, takes precedence
            // over the default path.
            string configured = ConfigurationManager.AppSettings["ShortcutSettingsPath"];
            if (!string.IsNullOrEmpty(configured))
            {
                return configured;
            }
            // The default lies beside the exe, where config/ is created. A relative configured
            // path still resolves against the current working directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "shortcuts.json");
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Shows the usage rate stored in AppConfig until the first memory timer tick refreshes
            // it. This start-up check only chooses orange or green, never red.
            if (AppConfig.IsMemoryWarning)
            {
                LabelStatus.BackColor = Color.Orange;
                LabelStatus.Text = $"{AppConfig.UsageRate:P0}";
            }
            else
            {
                LabelStatus.BackColor = Color.GreenYellow;
                LabelStatus.Text = $"{AppConfig.UsageRate:P0}";
            }

            // The working directory can differ from appBasePath, so this cleanup targets wherever
            // the process was started from, and only on Windows.
            string currentDir = Environment.CurrentDirectory;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                CleanDotUnderscoreFilesRecursively(currentDir);
            }

            rememberedLocation = Location;
            KeyPreview = true;
            CheckBox_Ready.Checked = Settings.Default.CheckBox_Ready;
            CheckBox_Repeat.Checked = Settings.Default.CheckBox_Repeat;
            shouldAutoAdvanceOnStop = Settings.Default.shouldAutoAdvanceOnStop;
            colorThemeMode = Settings.Default.colorThemeMode;
            DrawInitialVolumeMeter();
            ChangeMode();

            // When neither saved flag is set, such as on first run, repeat-all is chosen. If both
            // are set, both assignments run, and for radio buttons that share a container the
            // later assignment takes effect.
            if (!Settings.Default.RadioButton_All && !Settings.Default.RadioButton_Single)
            {
                RadioButton_All.Checked = true;
            }
            else
            {
                RadioButton_All.Checked = Settings.Default.RadioButton_All;
                RadioButton_Single.Checked = Settings.Default.RadioButton_Single;
            }

            // Without a saved choice this falls back to Stop, overriding the Play default chosen
            // in the constructor.
            if (!Settings.Default.RadioButton_Play && !Settings.Default.RadioButton_Stop)
            {
                RadioButton_Stop.Checked = true;
            }
            else
            {
                RadioButton_Play.Checked = Settings.Default.RadioButton_Play;
                RadioButton_Stop.Checked = Settings.Default.RadioButton_Stop;
            }

            try
            {
                TextBox_Fo.Text = Settings.Default.TextBox_Fo.ToString();
            }
            catch (Exception ex)
            {
                Program.Error("Form1_Load", "Settings", ex.ToString());
            }

            // Only Small and Medium are restored; any other saved size, or an unparsable string,
            // starts the window at Medium.
            if (Enum.TryParse(Settings.Default.LastSizeMode, out FormSizeMode savedSize)
                && (savedSize == FormSizeMode.Small || savedSize == FormSizeMode.Medium))
            {
                currentSize = savedSize;
            }
            else
            {
                currentSize = FormSizeMode.Medium;
            }

            Label_SelNxt.Text = "";
            RadioButton_All.TabStop = false;
            RadioButton_Single.TabStop = false;
            RadioButton_Play.TabStop = false;
            RadioButton_Stop.TabStop = false;

            InitFadeInMenuTags();
            int fadeMs = Settings.Default.FadeInTimeMs;
            // Saved fade-in times outside 1–5 seconds reset to 3 s. The label uses integer
            // division, so a saved 2500 would read "F.I 2S".
            if (fadeMs < 1000 || fadeMs > 5000)
            {
                fadeMs = 3000;
            }
            ApplyFadeInTime(fadeMs);
            SyncFadeInMenuChecks(fadeMs);
            Button_FadeIn.Text = $"F.I {fadeMs / 1000}S";

            memoryTimer = new System.Windows.Forms.Timer();
            memoryTimer.Interval = 5000;
            // Polls memory every 5 seconds on the UI thread. While usage stays high, each tick
            // writes another log entry.
            memoryTimer.Tick += (s, ev) => CheckMemoryUsage();
            memoryTimer.Start();

            var latencyPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                WrapContents = false
            };

            var latencyLabel = new Label
            {
                Text = "Latency:",
                AutoSize = true,
                Margin = new Padding(0, 6, 0, 0)
            };

            comboLatency = new ComboBox();
            comboLatency.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are boxed ints, so Contains and the later pattern match on int work by
            // value equality.
            comboLatency.Items.AddRange(new object[] { 120, 130, 140, 180, 300 });
            int savedLatency = Settings.Default.LatencyValue;
            // A saved latency that is not offered falls back to 140. The selection is set before
            // any handler is attached, so no change event fires here.
            comboLatency.SelectedItem = comboLatency.Items.Contains(savedLatency) ? savedLatency : 140;
            comboLatency.Width = 50;
            // This handler runs first among the two attached. Refocusing is queued with
            // BeginInvoke so it happens after the current event completes, returning keyboard
            // focus to the form so its shortcuts work again.
            comboLatency.SelectedIndexChanged += (s, args) =>
            {
                if (comboLatency.SelectedItem is int value)
                {
                    Latency = value;
                }
                BeginInvoke(new Action(() =>
                {
                    Activate();
                    Focus();
                }));
            };

            var unitLabel = new Label
            {
                Text = "ms",
                AutoSize = true,
                Margin = new Padding(3, 8, 0, 0)
            };

            // The direct cast cannot fail because SelectedItem was set to an existing int item
            // just above.
            Latency = (int)comboLatency.SelectedItem;

            latencyPanel.Controls.Add(latencyLabel);
            latencyPanel.Controls.Add(comboLatency);
            latencyPanel.Controls.Add(unitLabel);

            var latencyHost = new ToolStripControlHost(latencyPanel)
            {
                AutoSize = true,
                AutoToolTip = false,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            // Hosting the panel in a ToolStripControlHost places a real combo box inside the Setup
            // drop-down menu.
            SetupSToolStripMenuItem.DropDownItems.Add(latencyHost);

            // The second handler tears down the pre-built next-track output and reader, then calls
            // PrepareNextTrack so the upcoming track is built again under the new latency. The
            // currently playing output is left untouched.
            comboLatency.SelectedIndexChanged += (s, args) =>
            {
                if (comboLatency.SelectedItem is int value)
                {
                    Latency = value;
                    nextWaveOut?.Stop();
                    nextWaveOut?.Dispose();
                    nextWaveOut = null;
                    nextAudioFileReader?.Dispose();
                    nextAudioFileReader = null;
                    PrepareNextTrack();
                }
            };
        }

        /// <summary>
        /// Used memory is computed as total minus available physical memory. The 90% check comes
        /// first and returns, so a critical reading never also logs a warning. Example: 16384 MB
        /// total with 1024 MB available gives 15360/16384 = 0.9375, so the label turns red, shows
        /// about 94%, and an error is logged. Dividing by 1048576 converts bytes to MB.
        /// </summary>
        public void CheckMemoryUsage()
        {
            var info = new ComputerInfo();
            ulong total = info.TotalPhysicalMemory;
            ulong available = info.AvailablePhysicalMemory;
            ulong used = total - available;
            double usage = (double)used / total;

            AppConfig.TotalMemoryBytes = (long)total;
            AppConfig.UsedMemoryBytes = (long)used;
            AppConfig.UsageRate = usage;

            if (usage >= 0.9)
            {
                LabelStatus.BackColor = Color.Red;
                LabelStatus.Text = $"{usage:P0}";
                Program.Error("MemoryCheck", "Critical", $"使用率が90%を超えました: Used={used / 1048576}MB, Total={total / 1048576}MB");
                return;
            }
            if (usage >= 0.8)
            {
                LabelStatus.BackColor = Color.Orange;
                LabelStatus.Text = $"{usage:P0}";
                Program.Error("MemoryCheck", "Warning", $"使用率が80%を超えました: Used={used / 1048576}MB, Total={total / 1048576}MB");
                return;
            }
            LabelStatus.BackColor = Color.GreenYellow;
            LabelStatus.Text = $"{usage:P0}";
        }

        /// <summary>
        /// Returns one value per output point, for example one per pixel. totalSamples counts
        /// frames per channel: a 180 s file at 44100 Hz has 7,938,000, so with resolution 800 each
        /// point covers 9922 frames. Each frame becomes the mean absolute value across channels.
        /// Each point blends 40% of the bucket peak with 60% of its mean, so short spikes show
        /// without dominating. Because the division truncates, leftover frames at the end are
        /// ignored. Points never reached, as in very short files, stay 0.
        /// </summary>
        public static float[] GetWaveformData(string filePath, int resolution)
        {
            if (resolution <= 0) return Array.Empty<float>();

            try
            {
                using var reader = new AudioFileReader(filePath);

                int channels = reader.WaveFormat.Channels;
                int sampleRate = reader.WaveFormat.SampleRate;
                long totalSamples = (long)(reader.TotalTime.TotalSeconds * sampleRate);
                long samplesPerPoint = Math.Max(1, totalSamples / resolution);

                // bufferサイズは固定（読み込み単位）
                int bufferSize = 4096 * channels;
                float[] buffer = new float[bufferSize];

                float[] waveform = new float[resolution];
                long currentSampleCount = 0;
                int pointIndex = 0;
                float max = 0f;
                float sum = 0f;
                int count = 0;

                while (true)
                {
                    int samplesRead = reader.Read(buffer, 0, buffer.Length);
                    // Read returns 0 only at end of stream; that ends the loop even if fewer than
                    // resolution points were filled.
                    if (samplesRead == 0) break;

                    for (int i = 0; i < samplesRead; i += channels)
                    {
                        float monoSample = 0;
                        for (int ch = 0; ch < channels; ch++)
                        {
                            monoSample += Math.Abs(buffer[i + ch]);
                        }
                        monoSample /= channels;

                        if (monoSample > max) max = monoSample;

                        sum += monoSample;
                        count++;

                        currentSampleCount++;

                        // Aggregation resolution単位で記録
                        if (currentSampleCount >= samplesPerPoint)
                        {
                            // Defensive bound; the break below already stops filling once the last
                            // point is written.
                            if (pointIndex < resolution)
                            {
                                float avg = (count > 0) ? (sum / count) : 0f;
                                waveform[pointIndex] = max * 0.4f + avg * 0.6f;
                            }
                            pointIndex++;
                            currentSampleCount = 0;
                            max = 0f;
                            sum = 0f;
                            count = 0;

                            if (pointIndex >= resolution) break;
                        }
                    }

                    // すでに指定した解像度に達していたら解析ループを終了
                    if (pointIndex >= resolution) break;
                }

                return waveform;
            }
            catch (Exception ex)
            {
                Program.Error("GetWaveformData", "Waveform", ex.ToString());
                // On any failure a zero-filled array of the requested length is returned, so
                // callers draw a flat line rather than receiving null.
                return new float[resolution];
            }
        }


        /// <summary>
        /// Returns the number of waveform output devices the system reports.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutGetNumDevs();

        private async Task ShowWaveformAsync(string filePath)
        {
            // The analysis runs on the thread pool so decoding a whole file does not freeze the
            // window. The resolution is the panel width, giving one point per pixel. After the
            // await, execution resumes on the UI thread, where the panel is updated.
            float[] waveform = await Task.Run(() => GetWaveformData(filePath, waveformPanel.Width));
            ApplyWaveformToPanel(waveform);
        }

        /// <summary>
        /// Resets the scroll offset and stretches the data across the panel's client width. With
        /// one point per pixel of Width, PixelsPerSample is about 1, or slightly less when a border
        /// makes the client area narrower.
        /// </summary>
        private void ApplyWaveformToPanel(float[] waveform)
        {
            if (waveformPanel == null) return;

            waveformPanel.WaveformData = waveform;
            waveformPanel.OffsetX = 0;

            if (waveform != null && waveform.Length > 0)
                waveformPanel.PixelsPerSample = (float)waveformPanel.ClientSize.Width / waveform.Length;
            waveformPanel.VerticalScale = 4f;

            waveformPanel.SampleStep = 1;

            // Theme 0 is drawn in blue; every other theme value uses aqua.
            waveformPanel.WaveformColor = (colorThemeMode == 0) ? System.Drawing.Color.Blue : System.Drawing.Color.Aqua;

            waveformPanel.Invalidate();
        }
    }
}
