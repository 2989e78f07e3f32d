/*
 * Asks whether a rename or a delete should apply only to the selected entry or to every matching
 * entry in the list, and stores the choice in Result. Each constructor sets the title and message
 * for one of the two operations. Either button stores its choice and sets DialogResult.OK, which
 * closes the modal dialog, so the caller reads Result only after ShowDialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mob
{
    public class RewriteChoiceDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label LabelMessage;
        private System.Windows.Forms.Button ButtonSingle;
        private System.Windows.Forms.Button ButtonAll;

        // 結果を呼び出し元に伝えるためのプロパティ
        public RewriteChoice Result { get; private set; }

        /// <summary>
        /// SelectOnly is the zero value, so Result reads as SelectOnly if the dialog is closed from
        /// the title bar without pressing a button.
        /// </summary>
        public enum RewriteChoice
        {
            SelectOnly,
            All
        }

        public RewriteChoiceDialog(string oldName, string newName, int hitCount)
        {
            InitializeComponent();

            // タイトルは Text プロパティに設定する
            this.Text = "Rewrite";
            // メッセージラベルの作成
            this.ButtonAll.Enabled = true;
            LabelMessage.Text = $"『{oldName}』を『{newName}』に書き換えます。" + Environment.NewLine +
                                "このリスト内に複数存在します。" + Environment.NewLine +
                                "どちらに適用しますか？";
        }

        /// <summary>
        /// This is the delete variant, chosen by overload: it takes two arguments where the rename
        /// constructor takes three.
        /// </summary>
        public RewriteChoiceDialog(string targetName, int hitCount)
        {
            InitializeComponent();

            // 1行目は Text プロパティに設定
            this.Text = "Delete";
            // 2行目以降はラベルに設定
            this.ButtonAll.Enabled = true;
            this.LabelMessage.Text = $"『{targetName}』はこのリスト内に複数存在します。" + Environment.NewLine +
                                     "どちらを削除しますか？";
        }

        private void ButtonAll_Click(object sender, EventArgs e)
        {
            this.Result = RewriteChoice.All;
            // Neither button has a DialogResult set in the designer, so assigning it here is what
            // closes the dialog.
            DialogResult = DialogResult.OK;
        }

        private void ButtonSingle_Click(object sender, EventArgs e)
        {
            this.Result = RewriteChoice.SelectOnly;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.LabelMessage = new System.Windows.Forms.Label();
            this.ButtonSingle = new System.Windows.Forms.Button();
            this.ButtonAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LabelMessage
            // 
            this.LabelMessage.AutoSize = true;
            this.LabelMessage.Location = new System.Drawing.Point(13, 29);
            this.LabelMessage.Name = "LabelMessage";
            this.LabelMessage.Size = new System.Drawing.Size(38, 15);
            this.LabelMessage.TabIndex = 0;
            this.LabelMessage.Text = "label1";
            // 
            // ButtonSingle
            // 
            this.ButtonSingle.Location = new System.Drawing.Point(116, 90);
            this.ButtonSingle.Name = "ButtonSingle";
            this.ButtonSingle.Size = new System.Drawing.Size(85, 33);
            this.ButtonSingle.TabIndex = 1;
            this.ButtonSingle.Text = "Select Only";
            this.ButtonSingle.UseVisualStyleBackColor = true;
            this.ButtonSingle.Click += new System.EventHandler(this.ButtonSingle_Click);
            // 
            // ButtonAll
            // 
            this.ButtonAll.Location = new System.Drawing.Point(215, 90);
            this.ButtonAll.Name = "ButtonAll";
            this.ButtonAll.Size = new System.Drawing.Size(85, 33);
            this.ButtonAll.TabIndex = 2;
            this.ButtonAll.Text = "ALL";
            this.ButtonAll.UseVisualStyleBackColor = true;
            this.ButtonAll.Click += new System.EventHandler(this.ButtonAll_Click);
            // 
            // RewriteChoiceDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 135);
            this.Controls.Add(this.ButtonAll);
            this.Controls.Add(this.ButtonSingle);
            this.Controls.Add(this.LabelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RewriteChoiceDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RewriteChoiceDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
