namespace Mob
{
    /// <summary>
    /// Ctrl+V の貼り付け位置。Yes = 上（InsertU）、No = 下（InsertD）、閉じる = Cancel。
    /// </summary>
    public class FormInsertDialog : Form
    {
        public FormInsertDialog()
        {
            Text = "Insert";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(242, 110);

            var label = new Label { Text = "挿入する位置を選んでください。", AutoSize = true, Location = new Point(19, 20) };
            var buttonUp = new Button { Text = "↑", Bounds = new Rectangle(33, 60, 85, 33), DialogResult = DialogResult.Yes };
            var buttonDown = new Button { Text = "↓", Bounds = new Rectangle(132, 60, 85, 33), DialogResult = DialogResult.No };

            Controls.Add(label);
            Controls.Add(buttonUp);
            Controls.Add(buttonDown);
        }

        /// <summary>
        /// × ボタンなどで閉じた場合は Cancel 扱い。
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.None)
            {
                DialogResult = DialogResult.Cancel;
            }

            base.OnFormClosing(e);
        }
    }
}
