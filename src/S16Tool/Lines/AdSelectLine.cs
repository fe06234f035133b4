/*
 * Builds a drop-down selector row. The constructor stores the option strings. CreateUI places a
 * drop-down list after the title created by the base class and preselects the first option. Each
 * later change of selection is forwarded as the parameterless SelectionChanged event, and Selected
 * reports the chosen index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines
{
    internal class AdSelectLine : AdvancedLine
    {
        private readonly string[] enums;
        private ComboBox itsComboBox;

        public AdSelectLine(string name, string title, string[] enums) : base(name, title)
        {
            this.enums = enums;
        }

        /// <summary>
        /// Reads 0 before CreateUI has run, because the combo box is still null then.
        /// </summary>
        public int Selected => itsComboBox?.SelectedIndex ?? 0;

        public override bool Enabled
        {
            // Assignments to Enabled are ignored, so this property never disables the combo box.
            set { }
        }

        public event Action SelectionChanged;

        public override void CreateUI(int ypos)
        {
            base.CreateUI(ypos);

            itsComboBox = new ComboBox();
            {
                itsComboBox.Font = Fonts.f1;
                itsComboBox.ForeColor = Color.Black;
                itsComboBox.BackColor = Colors.controlBackground;
                // Positioned from titleUI, so base.CreateUI must run first.
                itsComboBox.Location = new Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_ONLINE_VALUE, ypos - 4);
                itsComboBox.Width = WIDTH_ONLINE_VALUE;
                itsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                itsComboBox.Items.AddRange(enums);
                // Requires a non-empty enums array, since selecting index 0 in an empty ComboBox
                // throws.
                itsComboBox.SelectedIndex = 0;
                itsComboBox.SelectedIndexChanged += ItsComboBox_SelectedIndexChanged;

                parent.BoxUI.Controls.Add(itsComboBox);
            }
        }

        private void ItsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectionChanged?.Invoke();
        }
    }
}
