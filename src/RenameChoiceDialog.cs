/*
 * Asks whether a rename applies to the selected entry only or to all count entries with the same
 * song title. The answer is returned as DialogResult: No for the selected entry only, Yes for all,
 * and Cancel when the dialog is closed otherwise.
 */
using System;
using System.Windows.Forms;

namespace Mob
{
    public partial class RenameChoiceDialog : Form
    {
        public RenameChoiceDialog(int count)
        {
            InitializeComponent();
            LabelMessage.Text =
                $"この曲名はプレイリスト内に {count} 個あります。\n" +
                $"どのように変更しますか？";
        }

        /// <summary>
        /// Closing without a button leaves None, which becomes Cancel, so callers only see three
        /// results.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // × ボタンで閉じられた場合などは Cancel 扱い
            if (DialogResult == DialogResult.None)
            {
                DialogResult = DialogResult.Cancel;
            }

            base.OnFormClosing(e);
        }

        private void ButtonSingle_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No; //今回のみ採用
            Close();
        }

        private void ButtonAll_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes; //常時採用
            Close();
        }
    }
}
