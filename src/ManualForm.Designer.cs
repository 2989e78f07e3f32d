namespace Mob
{
    partial class ManualForm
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
            Button_Prev = new System.Windows.Forms.Button();
            Button_Next = new System.Windows.Forms.Button();
            Label_Page = new System.Windows.Forms.Label();
            Panel1 = new System.Windows.Forms.Panel();
            Label_Zoom = new System.Windows.Forms.Label();
            Label_ZoomOut = new System.Windows.Forms.Label();
            Label_ZoomIn = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // Button_Prev
            // 
            Button_Prev.Location = new System.Drawing.Point(12, 876);
            Button_Prev.Name = "Button_Prev";
            Button_Prev.Size = new System.Drawing.Size(85, 33);
            Button_Prev.TabIndex = 1;
            Button_Prev.Text = "Prev";
            Button_Prev.UseVisualStyleBackColor = true;
            Button_Prev.Click += Button_Prev_Click;
            // 
            // Button_Next
            // 
            Button_Next.Location = new System.Drawing.Point(553, 876);
            Button_Next.Name = "Button_Next";
            Button_Next.Size = new System.Drawing.Size(85, 33);
            Button_Next.TabIndex = 2;
            Button_Next.Text = "Next";
            Button_Next.UseVisualStyleBackColor = true;
            Button_Next.Click += Button_Next_Click;
            // 
            // Label_Page
            // 
            Label_Page.AutoSize = true;
            Label_Page.Location = new System.Drawing.Point(314, 885);
            Label_Page.Name = "Label_Page";
            Label_Page.Size = new System.Drawing.Size(38, 15);
            Label_Page.TabIndex = 3;
            Label_Page.Text = "label1";
            // 
            // Panel1
            // 
            Panel1.Location = new System.Drawing.Point(23, 27);
            Panel1.Name = "Panel1";
            Panel1.Size = new System.Drawing.Size(615, 843);
            Panel1.TabIndex = 4;
            // 
            // Label_Zoom
            // 
            Label_Zoom.AutoSize = true;
            Label_Zoom.Location = new System.Drawing.Point(314, 7);
            Label_Zoom.Name = "Label_Zoom";
            Label_Zoom.Size = new System.Drawing.Size(35, 15);
            Label_Zoom.TabIndex = 5;
            Label_Zoom.Text = "100%";
            // 
            // Label_ZoomOut
            // 
            Label_ZoomOut.AutoSize = true;
            Label_ZoomOut.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            Label_ZoomOut.ForeColor = System.Drawing.Color.Blue;
            Label_ZoomOut.Location = new System.Drawing.Point(279, 3);
            Label_ZoomOut.Name = "Label_ZoomOut";
            Label_ZoomOut.Size = new System.Drawing.Size(26, 21);
            Label_ZoomOut.TabIndex = 6;
            Label_ZoomOut.Text = "⊖";
            Label_ZoomOut.Click += Label_ZoomOut_Click;
            // 
            // Label_ZoomIn
            // 
            Label_ZoomIn.AutoSize = true;
            Label_ZoomIn.Font = new System.Drawing.Font("Yu Gothic UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 128);
            Label_ZoomIn.ForeColor = System.Drawing.Color.Blue;
            Label_ZoomIn.Location = new System.Drawing.Point(355, 3);
            Label_ZoomIn.Name = "Label_ZoomIn";
            Label_ZoomIn.Size = new System.Drawing.Size(26, 21);
            Label_ZoomIn.TabIndex = 7;
            Label_ZoomIn.Text = "⊕";
            Label_ZoomIn.Click += Label_ZoomIn_Click;
            // 
            // ManualForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(651, 921);
            Controls.Add(Label_ZoomIn);
            Controls.Add(Label_ZoomOut);
            Controls.Add(Label_Zoom);
            Controls.Add(Panel1);
            Controls.Add(Label_Page);
            Controls.Add(Button_Next);
            Controls.Add(Button_Prev);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ManualForm";
            ShowIcon = false;
            Text = "ManualForm";
            Activated += ManualForm_Activated;
            Deactivate += ManualForm_Deactivate;
            Load += ManualForm_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button Button_Prev;
        private System.Windows.Forms.Button Button_Next;
        private System.Windows.Forms.Label Label_Page;
        private System.Windows.Forms.Panel Panel1;
        private System.Windows.Forms.Label Label_Zoom;
        private System.Windows.Forms.Label Label_ZoomOut;
        private System.Windows.Forms.Label Label_ZoomIn;
    }
}
