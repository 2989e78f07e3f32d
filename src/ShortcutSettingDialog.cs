/*
 * Lists every ShortcutAction except None with its key, taken from a copy of the map, and echoes
 * the selected row's key into a read-only box. Key presses are caught in ProcessCmdKey. Each
 * accepted press is first checked against the reserved keys and against keys bound to other
 * actions, and then the copy, the list row and the box are updated together. OK and Cancel both
 * just close the dialog, and the caller uses DialogResult to decide whether to take
 * GetUpdatedShortcuts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mob
{
    /// <summary>
    /// Edits a copy of the shortcut map: select an action, then press a key (with modifiers) in
    /// the key box. Read GetUpdatedShortcuts only when DialogResult is OK.
    /// </summary>
    public class ShortcutSettingDialog : Form
    {
        /// <summary>
        /// Maps each action to a full key chord, modifier flags included. An action missing from
        /// the map shows an empty Key cell.
        /// </summary>
        private readonly Dictionary<ShortcutAction, Keys> _map;
        private readonly ListView ListView_Actions = new ListView();
        private readonly Label Label_Key = new Label();
        private readonly TextBox TextBox_Key = new TextBox();
        private readonly Button Button_OK = new Button();
        private readonly Button Button_Cancel = new Button();

        // Form1.ProcessCmdKey がマップより先に処理する固定キー
        private static readonly Keys[] ReservedKeys =
            { Keys.Escape, Keys.F1, Keys.F5, Keys.F6, Keys.F7, Keys.F8, Keys.F11, Keys.Left, Keys.Right };

        public ShortcutSettingDialog(Form1 owner, Dictionary<ShortcutAction, Keys> map)
        {
            // コピーを編集する (Cancel で元のマップは変わらない)
            _map = new Dictionary<ShortcutAction, Keys>(map);

            Text = "Keys Setting";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 390);

            ListView_Actions.SetBounds(10, 10, 300, 300);
            ListView_Actions.View = View.Details;
            ListView_Actions.FullRowSelect = true;
            ListView_Actions.MultiSelect = false;
            ListView_Actions.HideSelection = false;
            ListView_Actions.Columns.Add("Action", 150);
            ListView_Actions.Columns.Add("Key", 125);
            // Enum.GetValues returns the values in numeric order, so the rows follow the
            // declaration order. None is skipped so it cannot be bound.
            foreach (ShortcutAction action in Enum.GetValues(typeof(ShortcutAction)))
            {
                if (action == ShortcutAction.None) continue;
                var item = new ListViewItem(action.ToString()) { Tag = action };
                item.SubItems.Add(_map.TryGetValue(action, out Keys k) ? k.ToString() : "");
                ListView_Actions.Items.Add(item);
            }
            ListView_Actions.SelectedIndexChanged += (s, e) => ShowSelectedKey();

            Label_Key.SetBounds(10, 322, 120, 20);
            Label_Key.Text = "キーを押してください:";
            TextBox_Key.SetBounds(135, 319, 175, 20);
            TextBox_Key.ReadOnly = true;

            Button_OK.SetBounds(150, 352, 75, 26);
            Button_OK.Text = "OK";
            Button_OK.DialogResult = DialogResult.OK;
            Button_Cancel.SetBounds(235, 352, 75, 26);
            Button_Cancel.Text = "Cancel";
            Button_Cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = Button_OK;
            CancelButton = Button_Cancel;

            Controls.AddRange(new Control[] { ListView_Actions, Label_Key, TextBox_Key, Button_OK, Button_Cancel });

            // Items[0] is Play, because None is skipped, so a key typed before any other row is
            // chosen binds Play.
            ListView_Actions.Items[0].Selected = true;
            DialogTheme.Apply(this, owner.colorThemeMode);
        }

        public Dictionary<ShortcutAction, Keys> GetUpdatedShortcuts()
        {
            // Returns the dialog's own copy, the same instance on every call.
            return _map;
        }

        private void ShowSelectedKey()
        {
            if (ListView_Actions.SelectedItems.Count == 0) return;
            // SubItems[1] is the Key column, which ProcessCmdKey keeps in step with _map.
            TextBox_Key.Text = ListView_Actions.SelectedItems[0].SubItems[1].Text;
        }

        /// <summary>
        /// While the key box has focus every key (Enter, Tab and arrows too) is taken as the new
        /// binding for the selected action. A modifier alone waits for the main key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Other keys take the normal path, so Enter and Esc still reach AcceptButton and
            // CancelButton when the key box lacks focus or no row is selected.
            if (ActiveControl != TextBox_Key || ListView_Actions.SelectedItems.Count == 0)
                return base.ProcessCmdKey(ref msg, keyData);

            // keyData carries the modifier flags, and masking with KeyCode removes them. For
            // example, Shift pressed while Ctrl is held gives ShiftKey|Shift|Control, which masks
            // to ShiftKey and is swallowed.
            Keys code = keyData & Keys.KeyCode;
            if (code == Keys.ShiftKey || code == Keys.ControlKey || code == Keys.Menu)
                return true;

            ListViewItem item = ListView_Actions.SelectedItems[0];
            var action = (ShortcutAction)item.Tag;

            // The match is on the whole chord, so only bare reserved keys are refused. Ctrl+F5 is
            // not in the table and can be bound.
            if (Array.IndexOf(ReservedKeys, keyData) >= 0)
            {
                MessageBox.Show($"{keyData} は固定のキーのため設定できません。", "Keys Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }
            // A chord held by a different action is refused, not moved. Pressing the selected
            // action's own key again passes this check and rebinds the same chord.
            foreach (var kvp in _map)
            {
                if (kvp.Key != action && kvp.Value == keyData)
                {
                    MessageBox.Show($"{keyData} は {kvp.Key} に設定済みです。", "Keys Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return true;
                }
            }

            // Returning true stops the key here, so the read-only box never receives it.
            _map[action] = keyData;
            item.SubItems[1].Text = keyData.ToString();
            TextBox_Key.Text = keyData.ToString();
            return true;
        }
    }
}
