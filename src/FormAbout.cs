namespace Mob
{
    /// <summary>
    /// Help ▸ About。アプリ名とバージョンを表示する。
    /// </summary>
    public class FormAbout : Form
    {
        public FormAbout()
        {
            Text = "About";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 130);

            var label = new Label
            {
                Text = "Mob\nVersion " + typeof(FormAbout).Assembly.GetName().Version,
                TextAlign = ContentAlignment.MiddleCenter,
                Bounds = new Rectangle(10, 10, 240, 70)
            };
            var button = new Button { Text = "OK", Bounds = new Rectangle(90, 88, 80, 30) };
            button.Click += (s, e) => Close();

            Controls.Add(label);
            Controls.Add(button);
            AcceptButton = button;
            CancelButton = button;
        }
    }
}
