namespace Mob
{
    /// <summary>
    /// Form4.ApplyTheme's colours for the dialogs built in code: modes 1-4 differ only in the
    /// form background; 0 and unknown modes keep the system colours.
    /// </summary>
    internal static class DialogTheme
    {
        public static void Apply(Form form, int mode)
        {
            switch (mode)
            {
                case 1: form.BackColor = Color.Black; break;
                case 2: form.BackColor = Color.SaddleBrown; break;
                case 3: form.BackColor = Color.MidnightBlue; break;
                case 4: form.BackColor = Color.DarkSlateGray; break;
                default: return;
            }

            foreach (Control c in form.Controls)
            {
                c.ForeColor = Color.White;
                if (c is ListBox || c is ListView || c is TextBox)
                {
                    c.BackColor = Color.FromArgb(0, 0, 64);
                }
                else if (c is Button b)
                {
                    b.FlatStyle = FlatStyle.Flat;
                }
            }
        }
    }
}
