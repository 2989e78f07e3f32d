/*
 * A modal picker for a replacement file. The constructor lays out the controls and fills the list
 * from the files array, and each edit of the search text refills it through
 * SearchNormalizer.IsFuzzyMatch. A double-click, the OK button and Enter (through AcceptButton)
 * all go through Accept, which sets Tag and closes by setting DialogResult. Cancel or Esc closes
 * with DialogResult.Cancel and leaves Tag unset.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Mob
{
    /// <summary>
    /// Lets the user pick the music file that replaces currentName. On OK, Tag holds a
    /// RewriteResult with OldName = currentName and NewName = the chosen file name.
    /// </summary>
    public class RewriteTrackDialog : Form
    {
        private readonly string _currentName;
        private readonly string[] _files;
        private readonly Form1 _form1;

        private readonly TextBox TextBox_Search = new TextBox();
        private readonly ListBox ListBox_Files = new ListBox();
        private readonly Button Button_OK = new Button();
        private readonly Button Button_Cancel = new Button();

        // owner is not stored: the caller's ShowDialog(this) makes it the parent, and the
        // dialog is centred on it.
        public RewriteTrackDialog(string currentName, int listWidth, string[] files, Form owner, Form1 fm)
        {
            _currentName = currentName;
            _files = files;
            _form1 = fm;

            Text = "Rewrite";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // The width is the list width plus a 10 px margin on each side, so listWidth 400 gives
            // a 420 px client area.
            ClientSize = new Size(listWidth + 20, 380);

            // 検索欄（IME オン）
            TextBox_Search.SetBounds(10, 10, listWidth, 23);
            TextBox_Search.ImeMode = ImeMode.On;
            TextBox_Search.TextChanged += (s, e) => FillList();

            ListBox_Files.SetBounds(10, 40, listWidth, 290);
            ListBox_Files.DoubleClick += (s, e) => Accept();

            Button_OK.Text = "OK";
            // With listWidth 400, OK spans x 240–320 and Cancel spans 330–410, so Cancel's right
            // edge lines up with the list's right edge at 10 + 400.
            Button_OK.SetBounds(listWidth - 160, 340, 80, 30);
            Button_OK.Click += (s, e) => Accept();

            Button_Cancel.Text = "Cancel";
            Button_Cancel.SetBounds(listWidth - 70, 340, 80, 30);
            // This button closes the dialog with no handler. OK has no DialogResult, so it closes
            // only when Accept sets one.
            Button_Cancel.DialogResult = DialogResult.Cancel;

            AcceptButton = Button_OK;
            CancelButton = Button_Cancel;
            Controls.AddRange(new Control[] { TextBox_Search, ListBox_Files, Button_OK, Button_Cancel });

            DialogTheme.Apply(this, fm.colorThemeMode);
            // The search box starts empty, and "" matches every file, so the whole list is shown
            // and the current name can be found in it.
            FillList();
            ListBox_Files.SelectedItem = currentName; // 今の曲があれば選択しておく
        }

        // 検索語に合う曲だけを元の順で並べる
        private void FillList()
        {
            ListBox_Files.BeginUpdate();
            ListBox_Files.Items.Clear();
            // Clearing the items also drops the selection, so typing in the search box discards an
            // earlier pick.
            ListBox_Files.Items.AddRange(_files.Where(f => SearchNormalizer.IsFuzzyMatch(f, TextBox_Search.Text)).ToArray());
            ListBox_Files.EndUpdate();
        }

        // 選択がなければ開いたまま
        private void Accept()
        {
            if (ListBox_Files.SelectedItem == null) return;

            // SelectedItem is one of the _files strings, so ToString gives the file name
            // unchanged.
            Tag = new RewriteResult { OldName = _currentName, NewName = ListBox_Files.SelectedItem.ToString() };
            DialogResult = DialogResult.OK;
        }

        // 親の Button_Open はこのダイアログがアクティブな間だけ点灯（RenameDialog と同じ）
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            _form1.Button_Open.BackColor = Color.OrangeRed;
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            _form1.Button_Open.BackColor = Color.Black;
        }
    }
}
