using System.Windows.Forms;

namespace Mob;

public partial class Form1 : Form
{

    /// <summary>
    /// Builds the menus, the two context menus and the controls at their Medium bounds; Shown lays them out again.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        MenuStrip1 = new System.Windows.Forms.MenuStrip();
        FileFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        PlaylistOpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        EXOpenOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        EXAddAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        EditEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        SaveSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        CloseXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ListLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        CopyCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        CutXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        InsertIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        UToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        DToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        SortSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        AscendingAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        DescendingDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        RandomRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ClearDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ClearAllAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        RenameRToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        SetupSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        DisplayModeDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        NormalNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        DarkDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        BrownBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        MidnightBlueMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        DarkGreenGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        FadeinTimeIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        FadeinTimeSecOneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        FadeinTimeSecTwoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        FadeinTimeSecThreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        FadeinTimeSecFourToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        FadeinTimeSecFiveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        KeysSettingKToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        StopToNextSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        HelpHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        AboutAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ManualMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ReleaseNoteNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ErrorLogEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        LabelStatus = new System.Windows.Forms.Label();
        Label_PlayListName = new System.Windows.Forms.Label();
        label3 = new System.Windows.Forms.Label();
        label4 = new System.Windows.Forms.Label();
        Label_PlayMusic = new System.Windows.Forms.Label();
        Label_NextMusic = new System.Windows.Forms.Label();
        Button_Open = new System.Windows.Forms.Button();
        GroupBox_Mode = new System.Windows.Forms.GroupBox();
        CheckBox_Ready = new System.Windows.Forms.CheckBox();
        CheckBox_Repeat = new System.Windows.Forms.CheckBox();
        RadioButton_All = new System.Windows.Forms.RadioButton();
        RadioButton_Single = new System.Windows.Forms.RadioButton();
        ListBox_PlayList = new System.Windows.Forms.ListBox();
        ListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
        CopyCToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        CutXToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        InsertIToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        UToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        DToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        SortSToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        AscendingAToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        DescendingDToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        RandomRToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        ClearDToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        ClearAllAToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        RenameRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        Button_Play = new System.Windows.Forms.Button();
        Button_Pause = new System.Windows.Forms.Button();
        Button_Stop = new System.Windows.Forms.Button();
        STNContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
        StopToNextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        DisplayModeDToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        NormalNToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        DarkDToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        BrownBToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        MidnightBlueMToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        DarkGreenGToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        FadeinTimeIToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        SecToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        SecToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        SecToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
        SecToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
        SecToolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
        KeysSettingKToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        Button_Rew = new System.Windows.Forms.Button();
        Button_Ffw = new System.Windows.Forms.Button();
        Button_FadeIn = new System.Windows.Forms.Button();
        Button_FadeOut = new System.Windows.Forms.Button();
        GroupBox_Fade = new System.Windows.Forms.GroupBox();
        RadioButton_Play = new System.Windows.Forms.RadioButton();
        RadioButton_Stop = new System.Windows.Forms.RadioButton();
        TextBox_Fo = new System.Windows.Forms.TextBox();
        label2 = new System.Windows.Forms.Label();
        Label_Next = new System.Windows.Forms.Label();
        Label_SelNxt = new System.Windows.Forms.Label();
        Label_Sel = new System.Windows.Forms.Label();
        Label_Cul = new System.Windows.Forms.Label();
        Label_Cnt = new System.Windows.Forms.Label();
        PictureBox_Vol = new System.Windows.Forms.PictureBox();
        Label_Vol = new System.Windows.Forms.Label();
        TrackBar_Vol = new System.Windows.Forms.TrackBar();
        label1 = new System.Windows.Forms.Label();
        Label_PlayTime = new System.Windows.Forms.Label();
        label5 = new System.Windows.Forms.Label();
        Label_LengthTime = new System.Windows.Forms.Label();
        label6 = new System.Windows.Forms.Label();
        Label_TotalTime = new System.Windows.Forms.Label();
        TrackBar_Time = new System.Windows.Forms.TrackBar();
        MenuStrip1.SuspendLayout();
        ListContextMenuStrip.SuspendLayout();
        STNContextMenuStrip.SuspendLayout();
        GroupBox_Mode.SuspendLayout();
        GroupBox_Fade.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)TrackBar_Vol).BeginInit();
        ((System.ComponentModel.ISupportInitialize)TrackBar_Time).BeginInit();
        ((System.ComponentModel.ISupportInitialize)PictureBox_Vol).BeginInit();
        SuspendLayout();
        // 
        // MenuStrip1
        // 
        MenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { FileFToolStripMenuItem, ListLToolStripMenuItem, SetupSToolStripMenuItem, HelpHToolStripMenuItem });
        MenuStrip1.Location = new System.Drawing.Point(0, 0);
        MenuStrip1.Name = "MenuStrip1";
        MenuStrip1.Size = new System.Drawing.Size(658, 24);
        MenuStrip1.TabIndex = 0;
        MenuStrip1.Text = "menuStrip1";
        // 
        // FileFToolStripMenuItem
        // 
        FileFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { PlaylistOpenToolStripMenuItem, SaveSToolStripMenuItem, CloseXToolStripMenuItem });
        FileFToolStripMenuItem.Name = "FileFToolStripMenuItem";
        FileFToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
        FileFToolStripMenuItem.Text = "File (&F)";
        FileFToolStripMenuItem.DropDownOpened += FileFToolStripMenuItem_DropDownOpened;
        FileFToolStripMenuItem.DropDownClosed += FileFToolStripMenuItem_DropDownClosed;
        // 
        // PlaylistOpenToolStripMenuItem
        // 
        PlaylistOpenToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { EXOpenOToolStripMenuItem, EXAddAToolStripMenuItem, EditEToolStripMenuItem });
        PlaylistOpenToolStripMenuItem.Name = "PlaylistOpenToolStripMenuItem";
        PlaylistOpenToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        PlaylistOpenToolStripMenuItem.Text = "Playlist (&P)";
        // 
        // EXOpenOToolStripMenuItem
        // 
        EXOpenOToolStripMenuItem.Name = "EXOpenOToolStripMenuItem";
        EXOpenOToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
        EXOpenOToolStripMenuItem.Text = "Open (&O)";
        EXOpenOToolStripMenuItem.Click += EXOpenOToolStripMenuItem_Click;
        // 
        // EXAddAToolStripMenuItem
        // 
        EXAddAToolStripMenuItem.Name = "EXAddAToolStripMenuItem";
        EXAddAToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
        EXAddAToolStripMenuItem.Text = "Add (&A)";
        EXAddAToolStripMenuItem.Click += EXAddAToolStripMenuItem_Click;
        // 
        // EditEToolStripMenuItem
        // 
        EditEToolStripMenuItem.Name = "EditEToolStripMenuItem";
        EditEToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
        EditEToolStripMenuItem.Text = "Edit (&E)";
        EditEToolStripMenuItem.Click += EditEToolStripMenuItem_Click;
        // 
        // SaveSToolStripMenuItem
        // 
        SaveSToolStripMenuItem.Name = "SaveSToolStripMenuItem";
        SaveSToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        SaveSToolStripMenuItem.Text = "Save (&S)";
        SaveSToolStripMenuItem.Click += SaveSToolStripMenuItem_Click;
        // 
        // CloseXToolStripMenuItem
        // 
        CloseXToolStripMenuItem.Name = "CloseXToolStripMenuItem";
        CloseXToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        CloseXToolStripMenuItem.Text = "Close (&X)";
        CloseXToolStripMenuItem.Click += CloseXToolStripMenuItem_Click;
        // 
        // ListLToolStripMenuItem
        // 
        ListLToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { CopyCToolStripMenuItem, CutXToolStripMenuItem, InsertIToolStripMenuItem, SortSToolStripMenuItem, ClearDToolStripMenuItem, ClearAllAToolStripMenuItem, RenameRToolStripMenuItem1 });
        ListLToolStripMenuItem.Name = "ListLToolStripMenuItem";
        ListLToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
        ListLToolStripMenuItem.Text = "List (&L)";
        ListLToolStripMenuItem.DropDownOpened += ListLToolStripMenuItem_DropDownOpened;
        ListLToolStripMenuItem.DropDownClosed += ListLToolStripMenuItem_DropDownClosed;
        // 
        // CopyCToolStripMenuItem
        // 
        CopyCToolStripMenuItem.Name = "CopyCToolStripMenuItem";
        CopyCToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        CopyCToolStripMenuItem.Text = "Copy (&C)";
        CopyCToolStripMenuItem.Click += CopyCToolStripMenuItem_Click;
        // 
        // CutXToolStripMenuItem
        // 
        CutXToolStripMenuItem.Name = "CutXToolStripMenuItem";
        CutXToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        CutXToolStripMenuItem.Text = "Cut (&X)";
        CutXToolStripMenuItem.Click += CutXToolStripMenuItem_Click;
        // 
        // InsertIToolStripMenuItem
        // 
        InsertIToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { UToolStripMenuItem, DToolStripMenuItem });
        InsertIToolStripMenuItem.Name = "InsertIToolStripMenuItem";
        InsertIToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        InsertIToolStripMenuItem.Text = "Insert (&I)";
        // 
        // UToolStripMenuItem
        // 
        UToolStripMenuItem.Name = "UToolStripMenuItem";
        UToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
        UToolStripMenuItem.Text = "↑ (&U)";
        UToolStripMenuItem.Click += UToolStripMenuItem_Click;
        // 
        // DToolStripMenuItem
        // 
        DToolStripMenuItem.Name = "DToolStripMenuItem";
        DToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
        DToolStripMenuItem.Text = "↓ (&D)";
        DToolStripMenuItem.Click += DToolStripMenuItem_Click;
        // 
        // SortSToolStripMenuItem
        // 
        SortSToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { AscendingAToolStripMenuItem, DescendingDToolStripMenuItem, RandomRToolStripMenuItem });
        SortSToolStripMenuItem.Name = "SortSToolStripMenuItem";
        SortSToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        SortSToolStripMenuItem.Text = "Sort (&S)";
        // 
        // AscendingAToolStripMenuItem
        // 
        AscendingAToolStripMenuItem.Name = "AscendingAToolStripMenuItem";
        AscendingAToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
        AscendingAToolStripMenuItem.Text = "Ascending (&A)";
        AscendingAToolStripMenuItem.Click += AscendingAToolStripMenuItem_Click;
        // 
        // DescendingDToolStripMenuItem
        // 
        DescendingDToolStripMenuItem.Name = "DescendingDToolStripMenuItem";
        DescendingDToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
        DescendingDToolStripMenuItem.Text = "Descending (&D)";
        DescendingDToolStripMenuItem.Click += DescendingDToolStripMenuItem_Click;
        // 
        // RandomRToolStripMenuItem
        // 
        RandomRToolStripMenuItem.Name = "RandomRToolStripMenuItem";
        RandomRToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
        RandomRToolStripMenuItem.Text = "Random (&R)";
        RandomRToolStripMenuItem.Click += RandomRToolStripMenuItem_Click;
        // 
        // ClearDToolStripMenuItem
        // 
        ClearDToolStripMenuItem.Name = "ClearDToolStripMenuItem";
        ClearDToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        ClearDToolStripMenuItem.Text = "Clear (&D)";
        ClearDToolStripMenuItem.Click += ClearDToolStripMenuItem_Click;
        // 
        // ClearAllAToolStripMenuItem
        // 
        ClearAllAToolStripMenuItem.Name = "ClearAllAToolStripMenuItem";
        ClearAllAToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        ClearAllAToolStripMenuItem.Text = "Clear All (&A)";
        ClearAllAToolStripMenuItem.Click += ClearAllAToolStripMenuItem_Click;
        // 
        // RenameRToolStripMenuItem1
        // 
        RenameRToolStripMenuItem1.Name = "RenameRToolStripMenuItem1";
        RenameRToolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
        RenameRToolStripMenuItem1.Text = "Rename (&R)";
        RenameRToolStripMenuItem1.Click += RenameRToolStripMenuItem1_Click;
        // 
        // SetupSToolStripMenuItem
        // 
        SetupSToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { DisplayModeDToolStripMenuItem, FadeinTimeIToolStripMenuItem, KeysSettingKToolStripMenuItem, StopToNextSToolStripMenuItem });
        SetupSToolStripMenuItem.Name = "SetupSToolStripMenuItem";
        SetupSToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
        SetupSToolStripMenuItem.Text = "Setup (&S)";
        SetupSToolStripMenuItem.DropDownOpened += SetupSToolStripMenuItem_DropDownOpened;
        SetupSToolStripMenuItem.DropDownClosed += SetupSToolStripMenuItem_DropDownClosed;
        // 
        // DisplayModeDToolStripMenuItem
        // 
        DisplayModeDToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { NormalNToolStripMenuItem, DarkDToolStripMenuItem, BrownBToolStripMenuItem, MidnightBlueMToolStripMenuItem, DarkGreenGToolStripMenuItem });
        DisplayModeDToolStripMenuItem.Name = "DisplayModeDToolStripMenuItem";
        DisplayModeDToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        DisplayModeDToolStripMenuItem.Text = "Display Mode (&D)";
        // 
        // NormalNToolStripMenuItem
        // 
        NormalNToolStripMenuItem.Name = "NormalNToolStripMenuItem";
        NormalNToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
        NormalNToolStripMenuItem.Text = "Normal (&N)";
        NormalNToolStripMenuItem.Click += NormalNToolStripMenuItem_Click;
        // 
        // DarkDToolStripMenuItem
        // 
        DarkDToolStripMenuItem.Name = "DarkDToolStripMenuItem";
        DarkDToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
        DarkDToolStripMenuItem.Text = "Dark (&D)";
        DarkDToolStripMenuItem.Click += DarkDToolStripMenuItem_Click;
        // 
        // BrownBToolStripMenuItem
        // 
        BrownBToolStripMenuItem.Name = "BrownBToolStripMenuItem";
        BrownBToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
        BrownBToolStripMenuItem.Text = "Brown (&B)";
        BrownBToolStripMenuItem.Click += BrownBToolStripMenuItem_Click;
        // 
        // MidnightBlueMToolStripMenuItem
        // 
        MidnightBlueMToolStripMenuItem.Name = "MidnightBlueMToolStripMenuItem";
        MidnightBlueMToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
        MidnightBlueMToolStripMenuItem.Text = "Midnight Blue (&M)";
        MidnightBlueMToolStripMenuItem.Click += MidnightBlueMToolStripMenuItem_Click;
        // 
        // DarkGreenGToolStripMenuItem
        // 
        DarkGreenGToolStripMenuItem.Name = "DarkGreenGToolStripMenuItem";
        DarkGreenGToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
        DarkGreenGToolStripMenuItem.Text = "Dark Green (&G)";
        DarkGreenGToolStripMenuItem.Click += DarkGreenGToolStripMenuItem_Click;
        // 
        // FadeinTimeIToolStripMenuItem
        // 
        FadeinTimeIToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { FadeinTimeSecOneToolStripMenuItem, FadeinTimeSecTwoToolStripMenuItem, FadeinTimeSecThreeToolStripMenuItem, FadeinTimeSecFourToolStripMenuItem, FadeinTimeSecFiveToolStripMenuItem });
        FadeinTimeIToolStripMenuItem.Name = "FadeinTimeIToolStripMenuItem";
        FadeinTimeIToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        FadeinTimeIToolStripMenuItem.Text = "Fade-in Time (&I)";
        // 
        // FadeinTimeSecOneToolStripMenuItem
        // 
        FadeinTimeSecOneToolStripMenuItem.Name = "FadeinTimeSecOneToolStripMenuItem";
        FadeinTimeSecOneToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
        FadeinTimeSecOneToolStripMenuItem.Text = "1 Sec";
        FadeinTimeSecOneToolStripMenuItem.Click += FadeinTimeSecOneToolStripMenuItem_Click;
        // 
        // FadeinTimeSecTwoToolStripMenuItem
        // 
        FadeinTimeSecTwoToolStripMenuItem.Name = "FadeinTimeSecTwoToolStripMenuItem";
        FadeinTimeSecTwoToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
        FadeinTimeSecTwoToolStripMenuItem.Text = "2 Sec";
        FadeinTimeSecTwoToolStripMenuItem.Click += FadeinTimeSecTwoToolStripMenuItem_Click;
        // 
        // FadeinTimeSecThreeToolStripMenuItem
        // 
        FadeinTimeSecThreeToolStripMenuItem.Name = "FadeinTimeSecThreeToolStripMenuItem";
        FadeinTimeSecThreeToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
        FadeinTimeSecThreeToolStripMenuItem.Text = "3 Sec";
        FadeinTimeSecThreeToolStripMenuItem.Click += FadeinTimeSecThreeToolStripMenuItem_Click;
        // 
        // FadeinTimeSecFourToolStripMenuItem
        // 
        FadeinTimeSecFourToolStripMenuItem.Name = "FadeinTimeSecFourToolStripMenuItem";
        FadeinTimeSecFourToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
        FadeinTimeSecFourToolStripMenuItem.Text = "4 Sec";
        FadeinTimeSecFourToolStripMenuItem.Click += FadeinTimeSecFourToolStripMenuItem_Click;
        // 
        // FadeinTimeSecFiveToolStripMenuItem
        // 
        FadeinTimeSecFiveToolStripMenuItem.Name = "FadeinTimeSecFiveToolStripMenuItem";
        FadeinTimeSecFiveToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
        FadeinTimeSecFiveToolStripMenuItem.Text = "5 Sec";
        FadeinTimeSecFiveToolStripMenuItem.Click += FadeinTimeSecFiveToolStripMenuItem_Click;
        // 
        // KeysSettingKToolStripMenuItem
        // 
        KeysSettingKToolStripMenuItem.Name = "KeysSettingKToolStripMenuItem";
        KeysSettingKToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        KeysSettingKToolStripMenuItem.Text = "Keys Setting (&K)";
        KeysSettingKToolStripMenuItem.Click += KeysSettingKToolStripMenuItem_Click;
        // 
        // StopToNextSToolStripMenuItem
        // 
        StopToNextSToolStripMenuItem.Name = "StopToNextSToolStripMenuItem";
        StopToNextSToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        StopToNextSToolStripMenuItem.Text = "Stop To Next (&S)";
        StopToNextSToolStripMenuItem.Click += StopToNextSToolStripMenuItem_Click;
        // 
        // HelpHToolStripMenuItem
        // 
        HelpHToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { AboutAToolStripMenuItem, ManualMToolStripMenuItem, ReleaseNoteNToolStripMenuItem, ErrorLogEToolStripMenuItem });
        HelpHToolStripMenuItem.Name = "HelpHToolStripMenuItem";
        HelpHToolStripMenuItem.Size = new System.Drawing.Size(56, 20);
        HelpHToolStripMenuItem.Text = "Help (&H)";
        HelpHToolStripMenuItem.DropDownOpened += HelpHToolStripMenuItem_DropDownOpened;
        HelpHToolStripMenuItem.DropDownClosed += HelpHToolStripMenuItem_DropDownClosed;
        // 
        // AboutAToolStripMenuItem
        // 
        AboutAToolStripMenuItem.Name = "AboutAToolStripMenuItem";
        AboutAToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        AboutAToolStripMenuItem.Text = "About (&A)";
        AboutAToolStripMenuItem.Click += AboutAToolStripMenuItem_Click;
        // 
        // ManualMToolStripMenuItem
        // 
        ManualMToolStripMenuItem.Name = "ManualMToolStripMenuItem";
        ManualMToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        ManualMToolStripMenuItem.Text = "Manual (&M)";
        ManualMToolStripMenuItem.Click += ManualMToolStripMenuItem_Click;
        // 
        // ReleaseNoteNToolStripMenuItem
        // 
        ReleaseNoteNToolStripMenuItem.Name = "ReleaseNoteNToolStripMenuItem";
        ReleaseNoteNToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        ReleaseNoteNToolStripMenuItem.Text = "Release Note (&N)";
        ReleaseNoteNToolStripMenuItem.Click += ReleaseNoteNToolStripMenuItem_Click;
        // 
        // ErrorLogEToolStripMenuItem
        // 
        ErrorLogEToolStripMenuItem.Name = "ErrorLogEToolStripMenuItem";
        ErrorLogEToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        ErrorLogEToolStripMenuItem.Text = "Error Log (&E)";
        ErrorLogEToolStripMenuItem.Click += ErrorLogEToolStripMenuItem_Click;
        // 
        // LabelStatus
        // 
        LabelStatus.AutoSize = false;
        LabelStatus.Font = new System.Drawing.Font("Yu Gothic UI", 8.25F);
        LabelStatus.Location = new System.Drawing.Point(618, 20);
        LabelStatus.Name = "LabelStatus";
        LabelStatus.Size = new System.Drawing.Size(30, 20);
        LabelStatus.TabIndex = 1;
        LabelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // Label_PlayListName
        // 
        Label_PlayListName.AutoSize = true;
        Label_PlayListName.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold);
        Label_PlayListName.Location = new System.Drawing.Point(326, 22);
        Label_PlayListName.Name = "Label_PlayListName";
        Label_PlayListName.Size = new System.Drawing.Size(51, 16);
        Label_PlayListName.TabIndex = 2;
        Label_PlayListName.Text = "";
        // 
        // label3
        // 
        label3.AutoSize = true;
        label3.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        label3.Location = new System.Drawing.Point(67, 43);
        label3.Name = "label3";
        label3.Size = new System.Drawing.Size(27, 12);
        label3.TabIndex = 3;
        label3.Text = "Play";
        // 
        // label4
        // 
        label4.AutoSize = true;
        label4.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        label4.Location = new System.Drawing.Point(67, 68);
        label4.Name = "label4";
        label4.Size = new System.Drawing.Size(29, 12);
        label4.TabIndex = 4;
        label4.Text = "Next";
        // 
        // Label_PlayMusic
        // 
        Label_PlayMusic.AutoSize = false;
        Label_PlayMusic.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold);
        Label_PlayMusic.Location = new System.Drawing.Point(96, 40);
        Label_PlayMusic.Name = "Label_PlayMusic";
        Label_PlayMusic.Size = new System.Drawing.Size(214, 18);
        Label_PlayMusic.TabIndex = 5;
        Label_PlayMusic.Text = "";
        // 
        // Label_NextMusic
        // 
        Label_NextMusic.AutoSize = false;
        Label_NextMusic.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold);
        Label_NextMusic.Location = new System.Drawing.Point(96, 65);
        Label_NextMusic.Name = "Label_NextMusic";
        Label_NextMusic.Size = new System.Drawing.Size(214, 18);
        Label_NextMusic.TabIndex = 6;
        Label_NextMusic.Text = "";
        // 
        // Button_Open
        // 
        Button_Open.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        Button_Open.Location = new System.Drawing.Point(70, 95);
        Button_Open.Name = "Button_Open";
        Button_Open.Size = new System.Drawing.Size(66, 67);
        Button_Open.TabIndex = 7;
        Button_Open.TabStop = false;
        Button_Open.Text = "Open";
        Button_Open.UseVisualStyleBackColor = false;
        Button_Open.Click += Button_Open_Click;
        // 
        // GroupBox_Mode
        // 
        GroupBox_Mode.Controls.Add(CheckBox_Ready);
        GroupBox_Mode.Controls.Add(CheckBox_Repeat);
        GroupBox_Mode.Controls.Add(RadioButton_All);
        GroupBox_Mode.Controls.Add(RadioButton_Single);
        GroupBox_Mode.Font = new System.Drawing.Font("MS UI Gothic", 10.8F);
        GroupBox_Mode.Location = new System.Drawing.Point(149, 100);
        GroupBox_Mode.Name = "GroupBox_Mode";
        GroupBox_Mode.Size = new System.Drawing.Size(157, 62);
        GroupBox_Mode.TabIndex = 8;
        GroupBox_Mode.Text = "Mode";
        // 
        // CheckBox_Ready
        // 
        CheckBox_Ready.AutoSize = true;
        CheckBox_Ready.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        CheckBox_Ready.Location = new System.Drawing.Point(7, 19);
        CheckBox_Ready.Name = "CheckBox_Ready";
        CheckBox_Ready.Size = new System.Drawing.Size(56, 16);
        CheckBox_Ready.TabIndex = 9;
        CheckBox_Ready.Text = "Ready";
        CheckBox_Ready.Click += CheckBox_Ready_Click;
        // 
        // CheckBox_Repeat
        // 
        CheckBox_Repeat.AutoSize = true;
        CheckBox_Repeat.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        CheckBox_Repeat.Location = new System.Drawing.Point(78, 19);
        CheckBox_Repeat.Name = "CheckBox_Repeat";
        CheckBox_Repeat.Size = new System.Drawing.Size(60, 16);
        CheckBox_Repeat.TabIndex = 10;
        CheckBox_Repeat.Text = "Repeat All";
        CheckBox_Repeat.Click += CheckBox_Repeat_Click;
        // 
        // RadioButton_All
        // 
        RadioButton_All.AutoSize = true;
        RadioButton_All.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        RadioButton_All.Location = new System.Drawing.Point(7, 39);
        RadioButton_All.Name = "RadioButton_All";
        RadioButton_All.Size = new System.Drawing.Size(68, 16);
        RadioButton_All.TabIndex = 11;
        RadioButton_All.Text = "All";
        RadioButton_All.CheckedChanged += RadioButton_All_CheckedChanged;
        RadioButton_All.Click += RadioButton_All_Click;
        // 
        // RadioButton_Single
        // 
        RadioButton_Single.AutoSize = true;
        RadioButton_Single.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        RadioButton_Single.Location = new System.Drawing.Point(78, 39);
        RadioButton_Single.Name = "RadioButton_Single";
        RadioButton_Single.Size = new System.Drawing.Size(54, 16);
        RadioButton_Single.TabIndex = 12;
        RadioButton_Single.Text = "Single";
        RadioButton_Single.Click += RadioButton_Single_Click;
        // 
        // ListBox_PlayList
        // 
        ListBox_PlayList.AllowDrop = true;
        ListBox_PlayList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        ListBox_PlayList.ContextMenuStrip = ListContextMenuStrip;
        ListBox_PlayList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        ListBox_PlayList.Font = new System.Drawing.Font("MS UI Gothic", 13.8F);
        ListBox_PlayList.FormattingEnabled = true;
        ListBox_PlayList.IntegralHeight = true;
        ListBox_PlayList.ItemHeight = 18;
        ListBox_PlayList.Location = new System.Drawing.Point(324, 42);
        ListBox_PlayList.Name = "ListBox_PlayList";
        ListBox_PlayList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        ListBox_PlayList.Size = new System.Drawing.Size(301, 290);
        ListBox_PlayList.TabIndex = 13;
        ListBox_PlayList.DrawItem += ListBox_PlayList_DrawItem;
        ListBox_PlayList.DragDrop += ListBox_PlayList_DragDrop;
        ListBox_PlayList.DragEnter += ListBox_PlayList_DragEnter;
        ListBox_PlayList.QueryContinueDrag += ListBox_PlayList_QueryContinueDrag;
        ListBox_PlayList.Enter += ListBox_PlayList_Enter;
        ListBox_PlayList.KeyDown += ListBox_PlayList_KeyDown;
        ListBox_PlayList.KeyPress += ListBox_PlayList_KeyPress;
        ListBox_PlayList.KeyUp += ListBox_PlayList_KeyUp;
        ListBox_PlayList.MouseDoubleClick += ListBox_PlayList_MouseDoubleClick;
        ListBox_PlayList.MouseDown += ListBox_PlayList_MouseDown;
        ListBox_PlayList.MouseLeave += ListBox_PlayList_MouseLeave;
        ListBox_PlayList.MouseMove += ListBox_PlayList_MouseMove;
        ListBox_PlayList.MouseUp += ListBox_PlayList_MouseUp;
        // 
        // ListContextMenuStrip
        // 
        ListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { CopyCToolStripMenuItem1, CutXToolStripMenuItem1, InsertIToolStripMenuItem1, SortSToolStripMenuItem1, ClearDToolStripMenuItem1, ClearAllAToolStripMenuItem1, RenameRToolStripMenuItem });
        ListContextMenuStrip.Name = "ListContextMenuStrip";
        ListContextMenuStrip.Size = new System.Drawing.Size(154, 224);
        ListContextMenuStrip.Opened += ListContextMenuStrip_Opened;
        // 
        // CopyCToolStripMenuItem1
        // 
        CopyCToolStripMenuItem1.Name = "CopyCToolStripMenuItem1";
        CopyCToolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
        CopyCToolStripMenuItem1.Text = "Copy (&C)";
        CopyCToolStripMenuItem1.Click += CopyCToolStripMenuItem1_Click;
        // 
        // CutXToolStripMenuItem1
        // 
        CutXToolStripMenuItem1.Name = "CutXToolStripMenuItem1";
        CutXToolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
        CutXToolStripMenuItem1.Text = "Cut (&X)";
        CutXToolStripMenuItem1.Click += CutXToolStripMenuItem1_Click;
        // 
        // InsertIToolStripMenuItem1
        // 
        InsertIToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { UToolStripMenuItem1, DToolStripMenuItem1 });
        InsertIToolStripMenuItem1.Name = "InsertIToolStripMenuItem1";
        InsertIToolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
        InsertIToolStripMenuItem1.Text = "Insert (&I)";
        // 
        // UToolStripMenuItem1
        // 
        UToolStripMenuItem1.Name = "UToolStripMenuItem1";
        UToolStripMenuItem1.Size = new System.Drawing.Size(105, 22);
        UToolStripMenuItem1.Text = "↑ (&U)";
        UToolStripMenuItem1.Click += UToolStripMenuItem1_Click;
        // 
        // DToolStripMenuItem1
        // 
        DToolStripMenuItem1.Name = "DToolStripMenuItem1";
        DToolStripMenuItem1.Size = new System.Drawing.Size(105, 22);
        DToolStripMenuItem1.Text = "↓ (&D)";
        DToolStripMenuItem1.Click += DToolStripMenuItem1_Click;
        // 
        // SortSToolStripMenuItem1
        // 
        SortSToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { AscendingAToolStripMenuItem1, DescendingDToolStripMenuItem1, RandomRToolStripMenuItem1 });
        SortSToolStripMenuItem1.Name = "SortSToolStripMenuItem1";
        SortSToolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
        SortSToolStripMenuItem1.Text = "Sort (&S)";
        // 
        // AscendingAToolStripMenuItem1
        // 
        AscendingAToolStripMenuItem1.Name = "AscendingAToolStripMenuItem1";
        AscendingAToolStripMenuItem1.Size = new System.Drawing.Size(155, 22);
        AscendingAToolStripMenuItem1.Text = "Ascending (&A)";
        AscendingAToolStripMenuItem1.Click += AscendingAToolStripMenuItem1_Click;
        // 
        // DescendingDToolStripMenuItem1
        // 
        DescendingDToolStripMenuItem1.Name = "DescendingDToolStripMenuItem1";
        DescendingDToolStripMenuItem1.Size = new System.Drawing.Size(155, 22);
        DescendingDToolStripMenuItem1.Text = "Descending (&D)";
        DescendingDToolStripMenuItem1.Click += DescendingDToolStripMenuItem1_Click;
        // 
        // RandomRToolStripMenuItem1
        // 
        RandomRToolStripMenuItem1.Name = "RandomRToolStripMenuItem1";
        RandomRToolStripMenuItem1.Size = new System.Drawing.Size(155, 22);
        RandomRToolStripMenuItem1.Text = "Random (&R)";
        RandomRToolStripMenuItem1.Click += RandomRToolStripMenuItem1_Click;
        // 
        // ClearDToolStripMenuItem1
        // 
        ClearDToolStripMenuItem1.Name = "ClearDToolStripMenuItem1";
        ClearDToolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
        ClearDToolStripMenuItem1.Text = "Clear (&D)";
        ClearDToolStripMenuItem1.Click += ClearDToolStripMenuItem1_Click;
        // 
        // ClearAllAToolStripMenuItem1
        // 
        ClearAllAToolStripMenuItem1.Name = "ClearAllAToolStripMenuItem1";
        ClearAllAToolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
        ClearAllAToolStripMenuItem1.Text = "Clear All (&A)";
        ClearAllAToolStripMenuItem1.Click += ClearAllAToolStripMenuItem1_Click;
        // 
        // RenameRToolStripMenuItem
        // 
        RenameRToolStripMenuItem.Name = "RenameRToolStripMenuItem";
        RenameRToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
        RenameRToolStripMenuItem.Text = "Rename (&R)";
        RenameRToolStripMenuItem.Click += RenameRToolStripMenuItem_Click;
        // 
        // Button_Play
        // 
        Button_Play.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        Button_Play.Location = new System.Drawing.Point(70, 182);
        Button_Play.Name = "Button_Play";
        Button_Play.Size = new System.Drawing.Size(78, 46);
        Button_Play.TabIndex = 14;
        Button_Play.TabStop = false;
        Button_Play.Text = "Play";
        Button_Play.UseVisualStyleBackColor = false;
        Button_Play.Click += Button_Play_Click;
        // 
        // Button_Pause
        // 
        Button_Pause.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        Button_Pause.Location = new System.Drawing.Point(149, 182);
        Button_Pause.Name = "Button_Pause";
        Button_Pause.Size = new System.Drawing.Size(78, 46);
        Button_Pause.TabIndex = 15;
        Button_Pause.TabStop = false;
        Button_Pause.Text = "Pause";
        Button_Pause.UseVisualStyleBackColor = false;
        Button_Pause.Click += Button_Pause_Click;
        // 
        // Button_Stop
        // 
        Button_Stop.ContextMenuStrip = STNContextMenuStrip;
        Button_Stop.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        Button_Stop.Location = new System.Drawing.Point(228, 182);
        Button_Stop.Name = "Button_Stop";
        Button_Stop.Size = new System.Drawing.Size(78, 46);
        Button_Stop.TabIndex = 16;
        Button_Stop.TabStop = false;
        Button_Stop.Text = "Stop";
        Button_Stop.UseVisualStyleBackColor = false;
        Button_Stop.Click += Button_Stop_Click;
        // 
        // STNContextMenuStrip
        // 
        STNContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { StopToNextToolStripMenuItem, DisplayModeDToolStripMenuItem1, FadeinTimeIToolStripMenuItem1, KeysSettingKToolStripMenuItem1 });
        STNContextMenuStrip.Name = "STNContextMenuStrip";
        STNContextMenuStrip.Size = new System.Drawing.Size(172, 92);
        STNContextMenuStrip.Opened += STNContextMenuStrip_Opened;
        // 
        // StopToNextToolStripMenuItem
        // 
        StopToNextToolStripMenuItem.Name = "StopToNextToolStripMenuItem";
        StopToNextToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
        StopToNextToolStripMenuItem.Text = "Stop To Next (&S)";
        StopToNextToolStripMenuItem.Click += StopToNextToolStripMenuItem_Click;
        // 
        // DisplayModeDToolStripMenuItem1
        // 
        DisplayModeDToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { NormalNToolStripMenuItem1, DarkDToolStripMenuItem1, BrownBToolStripMenuItem1, MidnightBlueMToolStripMenuItem1, DarkGreenGToolStripMenuItem1 });
        DisplayModeDToolStripMenuItem1.Name = "DisplayModeDToolStripMenuItem1";
        DisplayModeDToolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
        DisplayModeDToolStripMenuItem1.Text = "Display Mode (&D)";
        // 
        // NormalNToolStripMenuItem1
        // 
        NormalNToolStripMenuItem1.Name = "NormalNToolStripMenuItem1";
        NormalNToolStripMenuItem1.Size = new System.Drawing.Size(172, 22);
        NormalNToolStripMenuItem1.Text = "Normal (&N)";
        NormalNToolStripMenuItem1.Click += NormalNToolStripMenuItem1_Click;
        // 
        // DarkDToolStripMenuItem1
        // 
        DarkDToolStripMenuItem1.Name = "DarkDToolStripMenuItem1";
        DarkDToolStripMenuItem1.Size = new System.Drawing.Size(172, 22);
        DarkDToolStripMenuItem1.Text = "Dark (&D)";
        DarkDToolStripMenuItem1.Click += DarkDToolStripMenuItem1_Click;
        // 
        // BrownBToolStripMenuItem1
        // 
        BrownBToolStripMenuItem1.Name = "BrownBToolStripMenuItem1";
        BrownBToolStripMenuItem1.Size = new System.Drawing.Size(172, 22);
        BrownBToolStripMenuItem1.Text = "Brown (&B)";
        BrownBToolStripMenuItem1.Click += BrownBToolStripMenuItem1_Click;
        // 
        // MidnightBlueMToolStripMenuItem1
        // 
        MidnightBlueMToolStripMenuItem1.Name = "MidnightBlueMToolStripMenuItem1";
        MidnightBlueMToolStripMenuItem1.Size = new System.Drawing.Size(172, 22);
        MidnightBlueMToolStripMenuItem1.Text = "Midnight Blue (&M)";
        MidnightBlueMToolStripMenuItem1.Click += MidnightBlueMToolStripMenuItem1_Click;
        // 
        // DarkGreenGToolStripMenuItem1
        // 
        DarkGreenGToolStripMenuItem1.Name = "DarkGreenGToolStripMenuItem1";
        DarkGreenGToolStripMenuItem1.Size = new System.Drawing.Size(172, 22);
        DarkGreenGToolStripMenuItem1.Text = "Dark Green (&G)";
        DarkGreenGToolStripMenuItem1.Click += DarkGreenGToolStripMenuItem1_Click;
        // 
        // FadeinTimeIToolStripMenuItem1
        // 
        FadeinTimeIToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { SecToolStripMenuItem, SecToolStripMenuItem1, SecToolStripMenuItem2, SecToolStripMenuItem3, SecToolStripMenuItem4 });
        FadeinTimeIToolStripMenuItem1.Name = "FadeinTimeIToolStripMenuItem1";
        FadeinTimeIToolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
        FadeinTimeIToolStripMenuItem1.Text = "Fade-in Time (&I)";
        // 
        // SecToolStripMenuItem
        // 
        SecToolStripMenuItem.Name = "SecToolStripMenuItem";
        SecToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
        SecToolStripMenuItem.Text = "1 Sec";
        SecToolStripMenuItem.Click += SecToolStripMenuItem_Click;
        // 
        // SecToolStripMenuItem1
        // 
        SecToolStripMenuItem1.Name = "SecToolStripMenuItem1";
        SecToolStripMenuItem1.Size = new System.Drawing.Size(105, 22);
        SecToolStripMenuItem1.Text = "2 Sec";
        SecToolStripMenuItem1.Click += SecToolStripMenuItem1_Click;
        // 
        // SecToolStripMenuItem2
        // 
        SecToolStripMenuItem2.Name = "SecToolStripMenuItem2";
        SecToolStripMenuItem2.Size = new System.Drawing.Size(105, 22);
        SecToolStripMenuItem2.Text = "3 Sec";
        SecToolStripMenuItem2.Click += SecToolStripMenuItem2_Click;
        // 
        // SecToolStripMenuItem3
        // 
        SecToolStripMenuItem3.Name = "SecToolStripMenuItem3";
        SecToolStripMenuItem3.Size = new System.Drawing.Size(105, 22);
        SecToolStripMenuItem3.Text = "4 Sec";
        SecToolStripMenuItem3.Click += SecToolStripMenuItem3_Click;
        // 
        // SecToolStripMenuItem4
        // 
        SecToolStripMenuItem4.Name = "SecToolStripMenuItem4";
        SecToolStripMenuItem4.Size = new System.Drawing.Size(105, 22);
        SecToolStripMenuItem4.Text = "5 Sec";
        SecToolStripMenuItem4.Click += SecToolStripMenuItem4_Click;
        // 
        // KeysSettingKToolStripMenuItem1
        // 
        KeysSettingKToolStripMenuItem1.Name = "KeysSettingKToolStripMenuItem1";
        KeysSettingKToolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
        KeysSettingKToolStripMenuItem1.Text = "Keys Setting (&K)";
        KeysSettingKToolStripMenuItem1.Click += KeysSettingKToolStripMenuItem1_Click;
        // 
        // Button_Rew
        // 
        Button_Rew.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        Button_Rew.Location = new System.Drawing.Point(70, 230);
        Button_Rew.Name = "Button_Rew";
        Button_Rew.Size = new System.Drawing.Size(78, 46);
        Button_Rew.TabIndex = 17;
        Button_Rew.TabStop = false;
        Button_Rew.Text = "Rew";
        Button_Rew.UseVisualStyleBackColor = false;
        Button_Rew.Click += Button_Rew_Click;
        // 
        // Button_Ffw
        // 
        Button_Ffw.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        Button_Ffw.Location = new System.Drawing.Point(149, 230);
        Button_Ffw.Name = "Button_Ffw";
        Button_Ffw.Size = new System.Drawing.Size(78, 46);
        Button_Ffw.TabIndex = 18;
        Button_Ffw.TabStop = false;
        Button_Ffw.Text = "Ffw";
        Button_Ffw.UseVisualStyleBackColor = false;
        Button_Ffw.Click += Button_Ffw_Click;
        // 
        // Button_FadeIn
        // 
        Button_FadeIn.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        Button_FadeIn.Font = new System.Drawing.Font("MV Boli", 12F);
        Button_FadeIn.Location = new System.Drawing.Point(228, 230);
        Button_FadeIn.Name = "Button_FadeIn";
        Button_FadeIn.Size = new System.Drawing.Size(78, 46);
        Button_FadeIn.TabIndex = 19;
        Button_FadeIn.TabStop = false;
        Button_FadeIn.Text = "F.I 3S";
        Button_FadeIn.UseVisualStyleBackColor = false;
        Button_FadeIn.Click += Button_FadeIn_Click;
        // 
        // Button_FadeOut
        // 
        Button_FadeOut.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        Button_FadeOut.Location = new System.Drawing.Point(70, 298);
        Button_FadeOut.Name = "Button_FadeOut";
        Button_FadeOut.Size = new System.Drawing.Size(78, 52);
        Button_FadeOut.TabIndex = 20;
        Button_FadeOut.TabStop = false;
        Button_FadeOut.Text = "F.O";
        Button_FadeOut.UseVisualStyleBackColor = false;
        Button_FadeOut.Click += Button_FadeOut_Click;
        // 
        // GroupBox_Fade
        // 
        GroupBox_Fade.Controls.Add(RadioButton_Play);
        GroupBox_Fade.Controls.Add(RadioButton_Stop);
        GroupBox_Fade.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        GroupBox_Fade.Location = new System.Drawing.Point(231, 292);
        GroupBox_Fade.Name = "GroupBox_Fade";
        GroupBox_Fade.Size = new System.Drawing.Size(76, 59);
        GroupBox_Fade.TabIndex = 21;
        GroupBox_Fade.Text = "Fade";
        // 
        // RadioButton_Play
        // 
        RadioButton_Play.AutoSize = true;
        RadioButton_Play.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        RadioButton_Play.Location = new System.Drawing.Point(15, 16);
        RadioButton_Play.Name = "RadioButton_Play";
        RadioButton_Play.Size = new System.Drawing.Size(45, 16);
        RadioButton_Play.TabIndex = 22;
        RadioButton_Play.Text = "Play";
        RadioButton_Play.Click += RadioButton_Play_Click;
        // 
        // RadioButton_Stop
        // 
        RadioButton_Stop.AutoSize = true;
        RadioButton_Stop.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        RadioButton_Stop.Location = new System.Drawing.Point(15, 36);
        RadioButton_Stop.Name = "RadioButton_Stop";
        RadioButton_Stop.Size = new System.Drawing.Size(46, 16);
        RadioButton_Stop.TabIndex = 23;
        RadioButton_Stop.Text = "Stop";
        RadioButton_Stop.Click += RadioButton_Stop_Click;
        // 
        // TextBox_Fo
        // 
        TextBox_Fo.Location = new System.Drawing.Point(154, 326);
        TextBox_Fo.Name = "TextBox_Fo";
        TextBox_Fo.Size = new System.Drawing.Size(36, 23);
        TextBox_Fo.TabIndex = 24;
        TextBox_Fo.Text = "3";
        TextBox_Fo.Enter += TextBox_Fo_Enter;
        TextBox_Fo.KeyDown += TextBox_Fo_KeyDown;
        TextBox_Fo.KeyPress += TextBox_Fo_KeyPress;
        TextBox_Fo.KeyUp += TextBox_Fo_KeyUp;
        TextBox_Fo.Leave += TextBox_Fo_Leave;
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Font = new System.Drawing.Font("MS UI Gothic", 9F);
        label2.Location = new System.Drawing.Point(191, 333);
        label2.Name = "label2";
        label2.Size = new System.Drawing.Size(24, 12);
        label2.TabIndex = 25;
        label2.Text = "sec";
        // 
        // Label_Next
        // 
        Label_Next.AutoSize = true;
        Label_Next.Font = new System.Drawing.Font("MS UI Gothic", 13.8F, System.Drawing.FontStyle.Bold);
        Label_Next.Location = new System.Drawing.Point(324, 337);
        Label_Next.Name = "Label_Next";
        Label_Next.Size = new System.Drawing.Size(21, 19);
        Label_Next.TabIndex = 26;
        Label_Next.Text = "";
        // 
        // Label_SelNxt
        // 
        Label_SelNxt.AutoSize = true;
        Label_SelNxt.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold);
        Label_SelNxt.Location = new System.Drawing.Point(346, 341);
        Label_SelNxt.Name = "Label_SelNxt";
        Label_SelNxt.Size = new System.Drawing.Size(12, 12);
        Label_SelNxt.TabIndex = 27;
        Label_SelNxt.Text = "";
        // 
        // Label_Sel
        // 
        Label_Sel.AutoSize = true;
        Label_Sel.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold);
        Label_Sel.Location = new System.Drawing.Point(451, 340);
        Label_Sel.Name = "Label_Sel";
        Label_Sel.Size = new System.Drawing.Size(44, 15);
        Label_Sel.TabIndex = 28;
        Label_Sel.Text = "0";
        // 
        // Label_Cul
        // 
        Label_Cul.AutoSize = true;
        Label_Cul.Font = new System.Drawing.Font("MS UI Gothic", 13.8F, System.Drawing.FontStyle.Bold);
        Label_Cul.Location = new System.Drawing.Point(499, 337);
        Label_Cul.Name = "Label_Cul";
        Label_Cul.Size = new System.Drawing.Size(21, 19);
        Label_Cul.TabIndex = 29;
        Label_Cul.Text = "";
        // 
        // Label_Cnt
        // 
        Label_Cnt.AutoSize = true;
        Label_Cnt.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold);
        Label_Cnt.Location = new System.Drawing.Point(577, 340);
        Label_Cnt.Name = "Label_Cnt";
        Label_Cnt.Size = new System.Drawing.Size(48, 15);
        Label_Cnt.TabIndex = 30;
        Label_Cnt.Text = "0";
        // 
        // PictureBox_Vol
        // 
        PictureBox_Vol.Location = new System.Drawing.Point(628, 43);
        PictureBox_Vol.Name = "PictureBox_Vol";
        PictureBox_Vol.Size = new System.Drawing.Size(18, 289);
        PictureBox_Vol.TabIndex = 31;
        // 
        // Label_Vol
        // 
        Label_Vol.AutoSize = true;
        Label_Vol.Location = new System.Drawing.Point(10, 29);
        Label_Vol.Name = "Label_Vol";
        Label_Vol.Size = new System.Drawing.Size(22, 12);
        Label_Vol.TabIndex = 32;
        Label_Vol.Text = "0.0";
        // 
        // TrackBar_Vol
        // 
        TrackBar_Vol.Location = new System.Drawing.Point(9, 47);
        TrackBar_Vol.Maximum = 100;
        TrackBar_Vol.Name = "TrackBar_Vol";
        TrackBar_Vol.Orientation = System.Windows.Forms.Orientation.Vertical;
        TrackBar_Vol.Size = new System.Drawing.Size(45, 398);
        TrackBar_Vol.TabIndex = 33;
        TrackBar_Vol.Value = 100;
        TrackBar_Vol.Scroll += TrackBar_Vol_Scroll;
        TrackBar_Vol.MouseUp += TrackBar_Vol_MouseUp;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold);
        label1.Location = new System.Drawing.Point(63, 447);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(40, 16);
        label1.TabIndex = 34;
        label1.Text = "Time";
        // 
        // Label_PlayTime
        // 
        Label_PlayTime.AutoSize = true;
        Label_PlayTime.Font = new System.Drawing.Font("MS UI Gothic", 13.8F, System.Drawing.FontStyle.Bold);
        Label_PlayTime.Location = new System.Drawing.Point(103, 446);
        Label_PlayTime.Name = "Label_PlayTime";
        Label_PlayTime.Size = new System.Drawing.Size(85, 19);
        Label_PlayTime.TabIndex = 35;
        Label_PlayTime.Text = "0:00:000";
        // 
        // label5
        // 
        label5.AutoSize = true;
        label5.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold);
        label5.Location = new System.Drawing.Point(208, 448);
        label5.Name = "label5";
        label5.Size = new System.Drawing.Size(62, 16);
        label5.TabIndex = 36;
        label5.Text = "Remain";
        // 
        // Label_LengthTime
        // 
        Label_LengthTime.AutoSize = true;
        Label_LengthTime.Font = new System.Drawing.Font("MS UI Gothic", 13.8F, System.Drawing.FontStyle.Bold);
        Label_LengthTime.Location = new System.Drawing.Point(270, 446);
        Label_LengthTime.Name = "Label_LengthTime";
        Label_LengthTime.Size = new System.Drawing.Size(85, 19);
        Label_LengthTime.TabIndex = 37;
        Label_LengthTime.Text = "0:00:000";
        // 
        // label6
        // 
        label6.AutoSize = true;
        label6.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold);
        label6.Location = new System.Drawing.Point(519, 448);
        label6.Name = "label6";
        label6.Size = new System.Drawing.Size(46, 16);
        label6.TabIndex = 38;
        label6.Text = "Total";
        // 
        // Label_TotalTime
        // 
        Label_TotalTime.AutoSize = true;
        Label_TotalTime.Font = new System.Drawing.Font("MS UI Gothic", 13.8F, System.Drawing.FontStyle.Bold);
        Label_TotalTime.Location = new System.Drawing.Point(565, 446);
        Label_TotalTime.Name = "Label_TotalTime";
        Label_TotalTime.Size = new System.Drawing.Size(85, 19);
        Label_TotalTime.TabIndex = 39;
        Label_TotalTime.Text = "0:00:000";
        // 
        // TrackBar_Time
        // 
        TrackBar_Time.Location = new System.Drawing.Point(58, 413);
        TrackBar_Time.Name = "TrackBar_Time";
        TrackBar_Time.Size = new System.Drawing.Size(591, 45);
        TrackBar_Time.TabIndex = 40;
        TrackBar_Time.TickStyle = System.Windows.Forms.TickStyle.None;
        TrackBar_Time.Scroll += TrackBar_Time_Scroll;
        TrackBar_Time.KeyDown += TrackBar_Time_KeyDown;
        TrackBar_Time.KeyPress += TrackBar_Time_KeyPress;
        TrackBar_Time.KeyUp += TrackBar_Time_KeyUp;
        // 
        // Form1
        // 
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        ClientSize = new System.Drawing.Size(658, 475);
        Controls.Add(LabelStatus);
        Controls.Add(Label_PlayListName);
        Controls.Add(label3);
        Controls.Add(label4);
        Controls.Add(Label_PlayMusic);
        Controls.Add(Label_NextMusic);
        Controls.Add(Button_Open);
        Controls.Add(GroupBox_Mode);
        Controls.Add(ListBox_PlayList);
        Controls.Add(Button_Play);
        Controls.Add(Button_Pause);
        Controls.Add(Button_Stop);
        Controls.Add(Button_Rew);
        Controls.Add(Button_Ffw);
        Controls.Add(Button_FadeIn);
        Controls.Add(Button_FadeOut);
        Controls.Add(GroupBox_Fade);
        Controls.Add(TextBox_Fo);
        Controls.Add(label2);
        Controls.Add(Label_Next);
        Controls.Add(Label_SelNxt);
        Controls.Add(Label_Sel);
        Controls.Add(Label_Cul);
        Controls.Add(Label_Cnt);
        Controls.Add(PictureBox_Vol);
        Controls.Add(Label_Vol);
        Controls.Add(TrackBar_Vol);
        Controls.Add(label1);
        Controls.Add(Label_PlayTime);
        Controls.Add(label5);
        Controls.Add(Label_LengthTime);
        Controls.Add(label6);
        Controls.Add(Label_TotalTime);
        Controls.Add(TrackBar_Time);
        Controls.Add(MenuStrip1);
        KeyPreview = true;
        MainMenuStrip = MenuStrip1;
        Name = "Form1";
        Text = "Mob";
        Activated += Form1_Activated;
        Deactivate += Form1_Deactivate;
        FormClosing += Form1_FormClosing;
        Load += Form1_Load;
        LocationChanged += Form1_LocationChanged;
        Resize += Form1_Resize;
        Shown += Form1_Shown;
        SizeChanged += Form1_SizeChanged;
        Enter += Form1_Enter;
        KeyDown += Form1_KeyDown;
        KeyUp += Form1_KeyUp;
        MenuStrip1.ResumeLayout(false);
        MenuStrip1.PerformLayout();
        ListContextMenuStrip.ResumeLayout(false);
        STNContextMenuStrip.ResumeLayout(false);
        GroupBox_Mode.ResumeLayout(false);
        GroupBox_Mode.PerformLayout();
        GroupBox_Fade.ResumeLayout(false);
        GroupBox_Fade.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)TrackBar_Vol).EndInit();
        ((System.ComponentModel.ISupportInitialize)TrackBar_Time).EndInit();
        ((System.ComponentModel.ISupportInitialize)PictureBox_Vol).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
