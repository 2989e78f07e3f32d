using System.Windows.Forms;

namespace Mob;

public partial class Form3 : Form
{

    /// <summary>
    /// Builds the three lists, menus and controls; only ListBox3 accepts drops.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form3));
        MenuStrip1 = new System.Windows.Forms.MenuStrip();
        FileFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        PlaylistTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        SaveSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        DeleteDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        PlaylistItemWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        RewriteRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        DeleteIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        MusicMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        AddMusicMToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        ExportEToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        ListBox1 = new System.Windows.Forms.ListBox();
        FormContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
        SaveSToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        DeleteDToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        ListBox2 = new System.Windows.Forms.ListBox();
        RewriteContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
        RewriteRToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        DeleteIToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        ListBox3 = new System.Windows.Forms.ListBox();
        ListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
        AddMusicMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
        ExportEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        SaveSToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
        Button_Right = new System.Windows.Forms.Button();
        Button_Add = new System.Windows.Forms.Button();
        TextBox_search = new System.Windows.Forms.TextBox();
        TextBox_MusicSearch = new System.Windows.Forms.TextBox();
        RadioButton_Resume = new System.Windows.Forms.RadioButton();
        RadioButton_Clear = new System.Windows.Forms.RadioButton();
        MenuStrip1.SuspendLayout();
        FormContextMenuStrip.SuspendLayout();
        RewriteContextMenuStrip.SuspendLayout();
        ListContextMenuStrip.SuspendLayout();
        SuspendLayout();
        // 
        // MenuStrip1
        // 
        MenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { FileFToolStripMenuItem });
        MenuStrip1.Location = new System.Drawing.Point(0, 0);
        MenuStrip1.Name = "MenuStrip1";
        MenuStrip1.Size = new System.Drawing.Size(736, 24);
        MenuStrip1.TabIndex = 0;
        MenuStrip1.Text = "menuStrip1";
        // 
        // FileFToolStripMenuItem
        // 
        FileFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { PlaylistTToolStripMenuItem, PlaylistItemWToolStripMenuItem, MusicMToolStripMenuItem });
        FileFToolStripMenuItem.Name = "FileFToolStripMenuItem";
        FileFToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
        FileFToolStripMenuItem.Text = "File (&F)";
        FileFToolStripMenuItem.DropDownClosed += FileFToolStripMenuItem_DropDownClosed;
        FileFToolStripMenuItem.DropDownOpened += FileFToolStripMenuItem_DropDownOpened;
        // 
        // PlaylistTToolStripMenuItem
        // 
        PlaylistTToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { SaveSToolStripMenuItem, DeleteDToolStripMenuItem });
        PlaylistTToolStripMenuItem.Name = "PlaylistTToolStripMenuItem";
        PlaylistTToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
        PlaylistTToolStripMenuItem.Text = "Playlist (&T)";
        // 
        // SaveSToolStripMenuItem
        // 
        SaveSToolStripMenuItem.Name = "SaveSToolStripMenuItem";
        SaveSToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
        SaveSToolStripMenuItem.Text = "Save (&S)";
        SaveSToolStripMenuItem.Click += SaveSToolStripMenuItem_Click_1;
        // 
        // DeleteDToolStripMenuItem
        // 
        DeleteDToolStripMenuItem.Name = "DeleteDToolStripMenuItem";
        DeleteDToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
        DeleteDToolStripMenuItem.Text = "Delete (&D)";
        DeleteDToolStripMenuItem.Click += DeleteDToolStripMenuItem_Click;
        // 
        // PlaylistItemWToolStripMenuItem
        // 
        PlaylistItemWToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { RewriteRToolStripMenuItem, DeleteIToolStripMenuItem });
        PlaylistItemWToolStripMenuItem.Name = "PlaylistItemWToolStripMenuItem";
        PlaylistItemWToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
        PlaylistItemWToolStripMenuItem.Text = "Playlist Items (&W)";
        // 
        // RewriteRToolStripMenuItem
        // 
        RewriteRToolStripMenuItem.Name = "RewriteRToolStripMenuItem";
        RewriteRToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
        RewriteRToolStripMenuItem.Text = "Rewrite (&R)";
        RewriteRToolStripMenuItem.Click += RewriteRToolStripMenuItem_Click;
        // 
        // DeleteIToolStripMenuItem
        // 
        DeleteIToolStripMenuItem.Name = "DeleteIToolStripMenuItem";
        DeleteIToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
        DeleteIToolStripMenuItem.Text = "Delete (&I)";
        DeleteIToolStripMenuItem.Click += DeleteIToolStripMenuItem_Click;
        // 
        // MusicMToolStripMenuItem
        // 
        MusicMToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { AddMusicMToolStripMenuItem1, ExportEToolStripMenuItem1 });
        MusicMToolStripMenuItem.Name = "MusicMToolStripMenuItem";
        MusicMToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
        MusicMToolStripMenuItem.Text = "Music (&M)";
        // 
        // AddMusicMToolStripMenuItem1
        // 
        AddMusicMToolStripMenuItem1.Name = "AddMusicMToolStripMenuItem1";
        AddMusicMToolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
        AddMusicMToolStripMenuItem1.Text = "Add Music (&M)";
        AddMusicMToolStripMenuItem1.Click += AddMusicMToolStripMenuItem1_Click;
        // 
        // ExportEToolStripMenuItem1
        // 
        ExportEToolStripMenuItem1.Name = "ExportEToolStripMenuItem1";
        ExportEToolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
        ExportEToolStripMenuItem1.Text = "Export (&E)";
        ExportEToolStripMenuItem1.Click += ExportEToolStripMenuItem1_Click;
        // 
        // ListBox1
        // 
        ListBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        ListBox1.ContextMenuStrip = FormContextMenuStrip;
        ListBox1.Font = new System.Drawing.Font("MS UI Gothic", 13.8F);
        ListBox1.FormattingEnabled = true;
        ListBox1.Location = new System.Drawing.Point(11, 30);
        ListBox1.Margin = new System.Windows.Forms.Padding(0);
        ListBox1.Name = "ListBox1";
        ListBox1.Size = new System.Drawing.Size(186, 382);
        ListBox1.TabIndex = 1;
        ListBox1.TabStop = false;
        ListBox1.Click += ListBox1_Click;
        ListBox1.Enter += ListBox1_Enter;
        ListBox1.KeyDown += ListBox1_KeyDown;
        ListBox1.KeyPress += ListBox1_KeyPress;
        ListBox1.KeyUp += ListBox1_KeyUp;
        // 
        // FormContextMenuStrip
        // 
        FormContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { SaveSToolStripMenuItem1, DeleteDToolStripMenuItem1 });
        FormContextMenuStrip.Name = "FormContextMenuStrip";
        FormContextMenuStrip.Size = new System.Drawing.Size(127, 48);
        FormContextMenuStrip.Opened += FormContextMenuStrip_Opened;
        // 
        // SaveSToolStripMenuItem1
        // 
        SaveSToolStripMenuItem1.Name = "SaveSToolStripMenuItem1";
        SaveSToolStripMenuItem1.Size = new System.Drawing.Size(126, 22);
        SaveSToolStripMenuItem1.Text = "Save (&S)";
        SaveSToolStripMenuItem1.Visible = false;
        SaveSToolStripMenuItem1.Click += SaveSToolStripMenuItem1_Click;
        // 
        // DeleteDToolStripMenuItem1
        // 
        DeleteDToolStripMenuItem1.Name = "DeleteDToolStripMenuItem1";
        DeleteDToolStripMenuItem1.Size = new System.Drawing.Size(126, 22);
        DeleteDToolStripMenuItem1.Text = "Delete (&D)";
        DeleteDToolStripMenuItem1.Click += DeleteDToolStripMenuItem1_Click;
        // 
        // ListBox2
        // 
        ListBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        ListBox2.ContextMenuStrip = RewriteContextMenuStrip;
        ListBox2.Font = new System.Drawing.Font("MS UI Gothic", 13.8F);
        ListBox2.FormattingEnabled = true;
        ListBox2.Location = new System.Drawing.Point(205, 30);
        ListBox2.Margin = new System.Windows.Forms.Padding(0);
        ListBox2.Name = "ListBox2";
        ListBox2.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        ListBox2.Size = new System.Drawing.Size(235, 382);
        ListBox2.TabIndex = 2;
        ListBox2.TabStop = false;
        ListBox2.QueryContinueDrag += ListBox2_QueryContinueDrag;
        ListBox2.KeyDown += ListBox2_KeyDown;
        ListBox2.KeyPress += ListBox2_KeyPress;
        ListBox2.KeyUp += ListBox2_KeyUp;
        ListBox2.MouseDown += ListBox2_MouseDown;
        ListBox2.MouseLeave += ListBox2_MouseLeave;
        ListBox2.MouseMove += ListBox2_MouseMove;
        ListBox2.MouseUp += ListBox2_MouseUp;
        // 
        // RewriteContextMenuStrip
        // 
        RewriteContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { RewriteRToolStripMenuItem1, DeleteIToolStripMenuItem1 });
        RewriteContextMenuStrip.Name = "RewriteContextMenuStrip";
        RewriteContextMenuStrip.Size = new System.Drawing.Size(132, 48);
        RewriteContextMenuStrip.Opened += RewriteContextMenuStrip_Opened;
        // 
        // RewriteRToolStripMenuItem1
        // 
        RewriteRToolStripMenuItem1.Name = "RewriteRToolStripMenuItem1";
        RewriteRToolStripMenuItem1.Size = new System.Drawing.Size(131, 22);
        RewriteRToolStripMenuItem1.Text = "Rewrite (&R)";
        RewriteRToolStripMenuItem1.Click += RewriteRToolStripMenuItem1_Click;
        // 
        // DeleteIToolStripMenuItem1
        // 
        DeleteIToolStripMenuItem1.Name = "DeleteIToolStripMenuItem1";
        DeleteIToolStripMenuItem1.Size = new System.Drawing.Size(131, 22);
        DeleteIToolStripMenuItem1.Text = "Delete (&I)";
        DeleteIToolStripMenuItem1.Click += DeleteIToolStripMenuItem1_Click;
        // 
        // ListBox3
        // 
        ListBox3.AllowDrop = true;
        ListBox3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        ListBox3.ContextMenuStrip = ListContextMenuStrip;
        ListBox3.Font = new System.Drawing.Font("MS UI Gothic", 13.8F);
        ListBox3.FormattingEnabled = true;
        ListBox3.Location = new System.Drawing.Point(479, 30);
        ListBox3.Margin = new System.Windows.Forms.Padding(0);
        ListBox3.Name = "ListBox3";
        ListBox3.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        ListBox3.Size = new System.Drawing.Size(235, 382);
        ListBox3.TabIndex = 3;
        ListBox3.TabStop = false;
        ListBox3.DragDrop += ListBox3_DragDrop;
        ListBox3.DragEnter += ListBox3_DragEnter;
        ListBox3.DragLeave += ListBox3_DragLeave;
        ListBox3.QueryContinueDrag += ListBox3_QueryContinueDrag;
        ListBox3.KeyDown += ListBox3_KeyDown;
        ListBox3.KeyPress += ListBox3_KeyPress;
        ListBox3.KeyUp += ListBox3_KeyUp;
        ListBox3.MouseDown += ListBox3_MouseDown;
        ListBox3.MouseLeave += ListBox3_MouseLeave;
        ListBox3.MouseMove += ListBox3_MouseMove;
        ListBox3.MouseUp += ListBox3_MouseUp;
        // 
        // ListContextMenuStrip
        // 
        ListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { AddMusicMToolStripMenuItem, CopyCToolStripMenuItem, CutXToolStripMenuItem, InsertIToolStripMenuItem, SortSToolStripMenuItem, ClearDToolStripMenuItem, ClearAllAToolStripMenuItem, ExportEToolStripMenuItem, SaveSToolStripMenuItem2 });
        ListContextMenuStrip.Name = "ListContextMenuStrip";
        ListContextMenuStrip.Size = new System.Drawing.Size(154, 202);
        ListContextMenuStrip.Opening += ListContextMenuStrip_Opening;
        // 
        // AddMusicMToolStripMenuItem
        // 
        AddMusicMToolStripMenuItem.Name = "AddMusicMToolStripMenuItem";
        AddMusicMToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
        AddMusicMToolStripMenuItem.Text = "Add Music (&M)";
        AddMusicMToolStripMenuItem.Click += AddMusicMToolStripMenuItem_Click;
        // 
        // CopyCToolStripMenuItem
        // 
        CopyCToolStripMenuItem.Name = "CopyCToolStripMenuItem";
        CopyCToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
        CopyCToolStripMenuItem.Text = "Copy (&C)";
        CopyCToolStripMenuItem.Click += CopyCToolStripMenuItem_Click;
        // 
        // CutXToolStripMenuItem
        // 
        CutXToolStripMenuItem.Name = "CutXToolStripMenuItem";
        CutXToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
        CutXToolStripMenuItem.Text = "Cut (&X)";
        CutXToolStripMenuItem.Click += CutXToolStripMenuItem_Click;
        // 
        // InsertIToolStripMenuItem
        // 
        InsertIToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { UToolStripMenuItem, DToolStripMenuItem });
        InsertIToolStripMenuItem.Name = "InsertIToolStripMenuItem";
        InsertIToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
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
        SortSToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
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
        ClearDToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
        ClearDToolStripMenuItem.Text = "Clear (&D)";
        ClearDToolStripMenuItem.Click += ClearDToolStripMenuItem_Click;
        // 
        // ClearAllAToolStripMenuItem
        // 
        ClearAllAToolStripMenuItem.Name = "ClearAllAToolStripMenuItem";
        ClearAllAToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
        ClearAllAToolStripMenuItem.Text = "Clear All (&A)";
        ClearAllAToolStripMenuItem.Click += ClearAllAToolStripMenuItem_Click;
        // 
        // ExportEToolStripMenuItem
        // 
        ExportEToolStripMenuItem.Name = "ExportEToolStripMenuItem";
        ExportEToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
        ExportEToolStripMenuItem.Text = "Export (&E)";
        ExportEToolStripMenuItem.Click += ExportEToolStripMenuItem_Click;
        // 
        // SaveSToolStripMenuItem2
        // 
        SaveSToolStripMenuItem2.Name = "SaveSToolStripMenuItem2";
        SaveSToolStripMenuItem2.Size = new System.Drawing.Size(153, 22);
        SaveSToolStripMenuItem2.Text = "Save (&S)";
        SaveSToolStripMenuItem2.Click += SaveSToolStripMenuItem2_Click;
        // 
        // Button_Right
        // 
        Button_Right.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        Button_Right.BackColor = System.Drawing.Color.Transparent;
        Button_Right.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Bold);
        Button_Right.Location = new System.Drawing.Point(442, 212);
        Button_Right.Name = "Button_Right";
        Button_Right.Size = new System.Drawing.Size(34, 34);
        Button_Right.TabIndex = 6;
        Button_Right.TabStop = false;
        Button_Right.Text = ">>";
        Button_Right.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        Button_Right.UseVisualStyleBackColor = false;
        Button_Right.Click += Button_Right_Click;
        // 
        // Button_Add
        // 
        Button_Add.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        Button_Add.BackColor = System.Drawing.Color.Transparent;
        Button_Add.Font = new System.Drawing.Font("MS UI Gothic", 12F);
        Button_Add.Location = new System.Drawing.Point(632, 405);
        Button_Add.Name = "Button_Add";
        Button_Add.Size = new System.Drawing.Size(86, 33);
        Button_Add.TabIndex = 7;
        Button_Add.TabStop = false;
        Button_Add.Text = "Add";
        Button_Add.UseVisualStyleBackColor = false;
        Button_Add.Click += Button_Add_Click;
        // 
        // TextBox_search
        // 
        TextBox_search.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        TextBox_search.Font = new System.Drawing.Font("MS UI Gothic", 12F);
        TextBox_search.Location = new System.Drawing.Point(10, 410);
        TextBox_search.Margin = new System.Windows.Forms.Padding(2);
        TextBox_search.Name = "TextBox_search";
        TextBox_search.Size = new System.Drawing.Size(186, 23);
        TextBox_search.TabIndex = 8;
        TextBox_search.TabStop = false;
        TextBox_search.TextChanged += TextBox_search_TextChanged;
        TextBox_search.Enter += TextBox_search_Enter;
        TextBox_search.KeyDown += TextBox_search_KeyDown;
        TextBox_search.KeyPress += TextBox_search_KeyPress;
        TextBox_search.KeyUp += TextBox_search_KeyUp;
        // 
        // TextBox_MusicSearch
        // 
        TextBox_MusicSearch.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        TextBox_MusicSearch.Font = new System.Drawing.Font("MS UI Gothic", 12F);
        TextBox_MusicSearch.Location = new System.Drawing.Point(205, 410);
        TextBox_MusicSearch.Margin = new System.Windows.Forms.Padding(2);
        TextBox_MusicSearch.Name = "TextBox_MusicSearch";
        TextBox_MusicSearch.Size = new System.Drawing.Size(235, 23);
        TextBox_MusicSearch.TabIndex = 9;
        TextBox_MusicSearch.TabStop = false;
        TextBox_MusicSearch.TextChanged += TextBox_MusicSearch_TextChanged;
        TextBox_MusicSearch.Enter += TextBox_MusicSearch_Enter;
        TextBox_MusicSearch.KeyDown += TextBox_MusicSearch_KeyDown;
        TextBox_MusicSearch.KeyPress += TextBox_MusicSearch_KeyPress;
        TextBox_MusicSearch.KeyUp += TextBox_MusicSearch_KeyUp;
        // 
        // RadioButton_Resume
        // 
        RadioButton_Resume.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        RadioButton_Resume.AutoSize = true;
        RadioButton_Resume.BackColor = System.Drawing.Color.Transparent;
        RadioButton_Resume.Font = new System.Drawing.Font("MS UI Gothic", 10.2F);
        RadioButton_Resume.Location = new System.Drawing.Point(483, 412);
        RadioButton_Resume.Margin = new System.Windows.Forms.Padding(2);
        RadioButton_Resume.Name = "RadioButton_Resume";
        RadioButton_Resume.Size = new System.Drawing.Size(71, 18);
        RadioButton_Resume.TabIndex = 10;
        RadioButton_Resume.TabStop = true;
        RadioButton_Resume.Text = "Resume";
        RadioButton_Resume.UseVisualStyleBackColor = false;
        RadioButton_Resume.Click += RadioButton_Resume_Click;
        // 
        // RadioButton_Clear
        // 
        RadioButton_Clear.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        RadioButton_Clear.AutoSize = true;
        RadioButton_Clear.BackColor = System.Drawing.Color.Transparent;
        RadioButton_Clear.Font = new System.Drawing.Font("MS UI Gothic", 10.2F);
        RadioButton_Clear.Location = new System.Drawing.Point(554, 412);
        RadioButton_Clear.Margin = new System.Windows.Forms.Padding(2);
        RadioButton_Clear.Name = "RadioButton_Clear";
        RadioButton_Clear.Size = new System.Drawing.Size(56, 18);
        RadioButton_Clear.TabIndex = 11;
        RadioButton_Clear.TabStop = true;
        RadioButton_Clear.Text = "Clear";
        RadioButton_Clear.UseVisualStyleBackColor = false;
        RadioButton_Clear.Click += RadioButton_Clear_Click;
        // 
        // Form3
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(736, 446);
        Controls.Add(RadioButton_Clear);
        Controls.Add(RadioButton_Resume);
        Controls.Add(TextBox_MusicSearch);
        Controls.Add(TextBox_search);
        Controls.Add(Button_Add);
        Controls.Add(Button_Right);
        Controls.Add(ListBox3);
        Controls.Add(ListBox2);
        Controls.Add(ListBox1);
        Controls.Add(MenuStrip1);
        Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        MainMenuStrip = MenuStrip1;
        MaximizeBox = false;
        MinimizeBox = false;
        MinimumSize = new System.Drawing.Size(752, 485);
        Name = "Form3";
        ShowIcon = false;
        Text = "Form3";
        Activated += Form3_Activated;
        Deactivate += Form3_Deactivate;
        FormClosing += Form3_FormClosing;
        Load += Form3_Load;
        Shown += Form3_Shown;
        MenuStrip1.ResumeLayout(false);
        MenuStrip1.PerformLayout();
        FormContextMenuStrip.ResumeLayout(false);
        RewriteContextMenuStrip.ResumeLayout(false);
        ListContextMenuStrip.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
}
