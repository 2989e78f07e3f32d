using System.Drawing;
using System.Windows.Forms;

namespace Mob
{
    partial class Form4
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            TextBox_Search = new TextBox();
            Label_Search = new Label();
            ListBox1 = new ListBox();
            Button_Add = new Button();
            Label_Count = new Label();
            SuspendLayout();
            // 
            // TextBox_Search
            // 
            TextBox_Search.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TextBox_Search.Location = new Point(73, 12);
            TextBox_Search.Name = "TextBox_Search";
            TextBox_Search.Size = new Size(243, 23);
            TextBox_Search.TabIndex = 0;
            TextBox_Search.TabStop = false;
            TextBox_Search.TextChanged += TextBox_Search_TextChanged;
            TextBox_Search.Enter += TextBox_Search_Enter;
            TextBox_Search.KeyDown += TextBox_Search_KeyDown;
            TextBox_Search.KeyPress += TextBox_Search_KeyPress;
            TextBox_Search.KeyUp += TextBox_Search_KeyUp;
            // 
            // Label_Search
            // 
            Label_Search.AutoSize = true;
            Label_Search.Location = new Point(12, 19);
            Label_Search.Name = "Label_Search";
            Label_Search.Size = new Size(42, 15);
            Label_Search.TabIndex = 1;
            Label_Search.Text = "Search";
            // 
            // ListBox1
            // 
            ListBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ListBox1.Font = new Font("MS UI Gothic", 13.8F);
            ListBox1.FormattingEnabled = true;
            ListBox1.Location = new Point(12, 41);
            ListBox1.Name = "ListBox1";
            ListBox1.SelectionMode = SelectionMode.MultiExtended;
            ListBox1.Size = new Size(304, 400);
            ListBox1.TabIndex = 2;
            ListBox1.TabStop = false;
            ListBox1.QueryContinueDrag += ListBox1_QueryContinueDrag;
            ListBox1.KeyDown += ListBox1_KeyDown;
            ListBox1.KeyPress += ListBox1_KeyPress;
            ListBox1.KeyUp += ListBox1_KeyUp;
            ListBox1.MouseDown += ListBox1_MouseDown;
            ListBox1.MouseLeave += ListBox1_MouseLeave;
            ListBox1.MouseMove += ListBox1_MouseMove;
            ListBox1.MouseUp += ListBox1_MouseUp;
            // 
            // Button_Add
            // 
            Button_Add.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Button_Add.Location = new Point(231, 455);
            Button_Add.Name = "Button_Add";
            Button_Add.Size = new Size(85, 33);
            Button_Add.TabIndex = 3;
            Button_Add.TabStop = false;
            Button_Add.Text = "Add";
            Button_Add.UseVisualStyleBackColor = true;
            Button_Add.Click += Button_Add_Click;
            // 
            // Label_Count
            // 
            Label_Count.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            Label_Count.AutoSize = true;
            Label_Count.Font = new Font("MS UI Gothic", 9F, FontStyle.Bold, GraphicsUnit.Point, 128);
            Label_Count.ForeColor = Color.Magenta;
            Label_Count.Location = new Point(11, 460);
            Label_Count.Name = "Label_Count";
            Label_Count.Size = new Size(41, 12);
            Label_Count.TabIndex = 4;
            Label_Count.Text = "label2";
            // 
            // Form4
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(328, 500);
            Controls.Add(Label_Count);
            Controls.Add(Button_Add);
            Controls.Add(ListBox1);
            Controls.Add(Label_Search);
            Controls.Add(TextBox_Search);
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form4";
            ShowIcon = false;
            Text = "Add Music";
            Activated += Form4_Activated;
            Deactivate += Form4_Deactivate;
            Shown += Form4_Shown;
            ResumeLayout(false);
            PerformLayout();
        }

        private TextBox TextBox_Search;
        private Label Label_Search;
        private ListBox ListBox1;
        private Button Button_Add;
        private Label Label_Count;
    }
}
