namespace Mob
{
    partial class RenameChoiceDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            LabelMessage = new System.Windows.Forms.Label();
            ButtonAll = new System.Windows.Forms.Button();
            ButtonSingle = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // LabelMessage
            // 
            LabelMessage.AutoSize = true;
            LabelMessage.Location = new System.Drawing.Point(19, 29);
            LabelMessage.Name = "LabelMessage";
            LabelMessage.Size = new System.Drawing.Size(38, 15);
            LabelMessage.TabIndex = 0;
            LabelMessage.Text = "label1";
            // 
            // ButtonAll
            // 
            ButtonAll.Location = new System.Drawing.Point(132, 90);
            ButtonAll.Name = "ButtonAll";
            ButtonAll.Size = new System.Drawing.Size(85, 33);
            ButtonAll.TabIndex = 2;
            ButtonAll.Text = "ALL";
            ButtonAll.UseVisualStyleBackColor = true;
            ButtonAll.Click += ButtonAll_Click;
            // 
            // ButtonSingle
            // 
            ButtonSingle.Location = new System.Drawing.Point(33, 90);
            ButtonSingle.Name = "ButtonSingle";
            ButtonSingle.Size = new System.Drawing.Size(85, 33);
            ButtonSingle.TabIndex = 1;
            ButtonSingle.Text = "Select Only";
            ButtonSingle.UseVisualStyleBackColor = true;
            ButtonSingle.Click += ButtonSingle_Click;
            // 
            // RenameChoiceDialog
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(242, 135);
            Controls.Add(ButtonSingle);
            Controls.Add(ButtonAll);
            Controls.Add(LabelMessage);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RenameChoiceDialog";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Pattern";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label LabelMessage;
        private System.Windows.Forms.Button ButtonAll;
        private System.Windows.Forms.Button ButtonSingle;
    }
}
