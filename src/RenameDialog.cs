/*
 * Shows a modal prompt for a new file name, prefilled from InitialName with FileExt shown beside
 * the text box. It accepts the name only when it is not blank and no file with that name exists in
 * the music folder under the owner form's appBasePath. The caller sets the properties, shows the
 * dialog, checks for DialogResult.OK and then reads NewName.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace Mob
{
    public class RenameDialog : Form
    {
        /// <summary>
        /// The Button_Open highlight in OnActivated and OnDeactivate reads this field, so it must
        /// be non-null because both methods dereference it whenever focus changes.
        /// </summary>
        private Form1 _form1;

        // デザイナで使う変数
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label Label_CurrentNameTitle;
        private System.Windows.Forms.Label Label_CurrentName;
        private System.Windows.Forms.Label Label_NewNameTitle;
        private System.Windows.Forms.TextBox TextBox_NewName;
        private System.Windows.Forms.Label Label_Ext;
        public System.Windows.Forms.Button Button_Rename;

        // --- プロパティ ---
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string InitialName { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TargetIndex { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FileExt { get; set; }

        /// <summary>
        /// Reads the text box directly, with no trimming and no extension, so callers read it after
        /// the dialog returns OK.
        /// </summary>
        public string NewName => TextBox_NewName.Text;

        public RenameDialog(Form1 form1)
        {
            this.InitializeComponent(); // デザイナで描画を組み立てる

            // --- 手動で初期化するもの ---
            this._form1 = form1;         // 親への参照
        }

        // OKボタンが押された時の処理
        private void Button_Rename_Click(object sender, EventArgs e)
        {
            // Validation uses Owner rather than _form1, so the dialog has to be shown with a Form1
            // as its owner.
            var parent = this.Owner as Form1;
            if (parent == null) return;

            // 名前の空チェック
            if (string.IsNullOrWhiteSpace(TextBox_NewName.Text))
            {
                MessageBox.Show("名前を入力してください。");
                // Button_Rename has DialogResult.OK, and the button assigns that to the form
                // before this handler runs, so resetting it to None is what keeps the form open.
                this.DialogResult = DialogResult.None; // ダイアログを続ける
                return;
            }

            // 重複チェック
            string proposedFilename = TextBox_NewName.Text + FileExt;
            // For example, "song" with FileExt ".mp3" is checked as appBasePath\music\song.mp3, so
            // leaving the prefilled name unchanged finds the current file and is refused.
            string fullPath = Path.Combine(parent.appBasePath, "music", proposedFilename);
            if (File.Exists(fullPath))
            {
                MessageBox.Show("同じ名前のファイルがすでに存在します:\n" + proposedFilename, "名前の重複", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None; // OKで閉じてしまうのを防ぐ
                return;
            }

            // チェックをパスしたので正常終了
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Load runs before the form first appears, so InitialName and FileExt must be set before
        /// ShowDialog for the prefill to appear.
        /// </summary>
        private void RenameDialog_Load(object sender, EventArgs e)
        {
            // --- 初期値のセット ---
            // 元ファイル名の表示
            Label_CurrentName.Text = InitialName;
            TextBox_NewName.Text = InitialName;
            Label_Ext.Text = FileExt;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // No CancelButton is assigned, so this is what makes Escape close the dialog with
            // Cancel, and returning true stops any further handling of the key.
            if (keyData == Keys.Escape)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        // フォームがアクティブになった時
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // 親フォームのボタンを再点灯させる
            _form1.Button_Open.BackColor = System.Drawing.Color.OrangeRed;
        }

        // フォームが非アクティブになった時
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // 親フォームのボタンを消灯させる
            _form1.Button_Open.BackColor = System.Drawing.Color.Black;
        }

        private void RenameDialog_Enter(object sender, EventArgs e)
        {
            // Switches the input method editor on when the Enter event fires.
            this.ImeMode = ImeMode.On;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.Label_CurrentNameTitle = new System.Windows.Forms.Label();
            this.Label_CurrentName = new System.Windows.Forms.Label();
            this.Label_NewNameTitle = new System.Windows.Forms.Label();
            this.TextBox_NewName = new System.Windows.Forms.TextBox();
            this.Label_Ext = new System.Windows.Forms.Label();
            this.Button_Rename = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label_CurrentNameTitle
            // 
            this.Label_CurrentNameTitle.AutoSize = true;
            this.Label_CurrentNameTitle.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label_CurrentNameTitle.Location = new System.Drawing.Point(10, 20);
            this.Label_CurrentNameTitle.Name = "Label_CurrentNameTitle";
            this.Label_CurrentNameTitle.Size = new System.Drawing.Size(93, 17);
            this.Label_CurrentNameTitle.TabIndex = 0;
            this.Label_CurrentNameTitle.Text = "Current Name:";
            // 
            // Label_CurrentName
            // 
            this.Label_CurrentName.AutoSize = true;
            this.Label_CurrentName.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label_CurrentName.ForeColor = System.Drawing.Color.OrangeRed;
            this.Label_CurrentName.Location = new System.Drawing.Point(30, 51);
            this.Label_CurrentName.Name = "Label_CurrentName";
            this.Label_CurrentName.Size = new System.Drawing.Size(24, 21);
            this.Label_CurrentName.TabIndex = 1;
            this.Label_CurrentName.Text = "\"\"";
            // 
            // Label_NewNameTitle
            // 
            this.Label_NewNameTitle.AutoSize = true;
            this.Label_NewNameTitle.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label_NewNameTitle.Location = new System.Drawing.Point(10, 90);
            this.Label_NewNameTitle.Name = "Label_NewNameTitle";
            this.Label_NewNameTitle.Size = new System.Drawing.Size(76, 17);
            this.Label_NewNameTitle.TabIndex = 2;
            this.Label_NewNameTitle.Text = "New Name:";
            // 
            // TextBox_NewName
            // 
            this.TextBox_NewName.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TextBox_NewName.Location = new System.Drawing.Point(16, 115);
            this.TextBox_NewName.Name = "TextBox_NewName";
            this.TextBox_NewName.Size = new System.Drawing.Size(220, 29);
            this.TextBox_NewName.TabIndex = 3;
            // 
            // Label_Ext
            // 
            this.Label_Ext.AutoSize = true;
            this.Label_Ext.Font = new System.Drawing.Font("Yu Gothic UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label_Ext.Location = new System.Drawing.Point(232, 121);
            this.Label_Ext.Name = "Label_Ext";
            this.Label_Ext.Size = new System.Drawing.Size(42, 20);
            this.Label_Ext.TabIndex = 4;
            this.Label_Ext.Text = ".mp3";
            // 
            // Button_Rename
            // 
            this.Button_Rename.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button_Rename.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Button_Rename.Location = new System.Drawing.Point(185, 163);
            this.Button_Rename.Name = "Button_Rename";
            this.Button_Rename.Size = new System.Drawing.Size(85, 33);
            this.Button_Rename.TabIndex = 5;
            this.Button_Rename.Text = "Rename";
            this.Button_Rename.UseVisualStyleBackColor = true;
            this.Button_Rename.Click += new System.EventHandler(this.Button_Rename_Click);
            // 
            // RenameDialog
            // 
            this.AcceptButton = this.Button_Rename;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(280, 209);
            this.Controls.Add(this.Button_Rename);
            this.Controls.Add(this.Label_Ext);
            this.Controls.Add(this.TextBox_NewName);
            this.Controls.Add(this.Label_NewNameTitle);
            this.Controls.Add(this.Label_CurrentName);
            this.Controls.Add(this.Label_CurrentNameTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RenameDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RenameDialog";
            this.Load += new System.EventHandler(this.RenameDialog_Load);
            this.Enter += new System.EventHandler(this.RenameDialog_Enter);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
