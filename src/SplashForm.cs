namespace Mob
{
    /// <summary>
    /// 起動時に一瞬だけ出す画面。メッセージループ前に Refresh で描く。
    /// </summary>
    public class SplashForm : Form
    {
        public SplashForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 150);
            BackColor = Color.FromArgb(64, 64, 64);
            Controls.Add(new Label
            {
                Text = "Mob",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font(Font.FontFamily, 28F, FontStyle.Bold),
                ForeColor = Color.White
            });
        }

        // Program calls this before any message loop runs. Under Mono the window is mapped only
        // when its pending events are handled, so they are handled first.
        public override void Refresh()
        {
            Application.DoEvents();
            base.Refresh();
        }
    }
}
