/*
 * Modal picker for a List code. It shows the cheat's description above the code's texts, laid out
 * in the given number of columns inside the given area, with OK and Cancel. OK, or a double-click
 * on an entry, closes it with DialogResult.OK, and SelectedCheat is then the chosen text.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DSSaveEditor
{
    public class ChooseCheatName : Form
    {
        private ListBox m_list;
        private Button m_okButton;

        /// <summary>
        /// The chosen entry's text, or null while nothing is chosen.
        /// </summary>
        public string SelectedCheat
        {
            get { return m_list.SelectedItem as string; }
        }

        /// <summary>
        /// The keys of values are codes, and only their texts are listed, so a text that stands
        /// under several keys is listed once for each.
        /// </summary>
        public ChooseCheatName(string description, Dictionary<string, string> values, int cols, int width, int height)
        {
            Text = description;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(width + 20, height + 80);

            Label label = new Label() { Text = description, AutoEllipsis = true, Location = new Point(10, 10), Size = new Size(width, 20) };
            m_list = new ListBox() { IntegralHeight = false, Location = new Point(10, 35), Size = new Size(width, height) };
            if (cols > 1)
            {
                m_list.MultiColumn = true;
                m_list.ColumnWidth = width / cols;
            }
            foreach (string text in values.Values)
                m_list.Items.Add(text);

            m_okButton = new Button() { Text = "OK", DialogResult = DialogResult.OK, Enabled = false, Location = new Point(width - 150, height + 45) };
            Button cancelButton = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(width - 65, height + 45) };
            m_list.SelectedIndexChanged += (sender, e) => m_okButton.Enabled = m_list.SelectedIndex >= 0;
            m_list.DoubleClick += (sender, e) =>
            {
                if (m_list.SelectedIndex >= 0)
                    DialogResult = DialogResult.OK;
            };
            AcceptButton = m_okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { label, m_list, m_okButton, cancelButton });
        }
    }
}
