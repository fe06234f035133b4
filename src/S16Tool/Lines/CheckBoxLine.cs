/*
 * Shows a labeled check box row whose state goes in and out of ValueString as the strings "True"
 * and "False" and is reported as CheckBoxChanged with the new bool on each toggle. CreateUI must
 * run before Enabled or ValueString is used, since both touch the check box directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines
{
    internal class CheckBoxLine : AdvancedLine
    {
        private readonly bool initValue;
        private CheckBox itsCheckBox;

        public CheckBoxLine(string name, string title, bool initValue) : base(name, title)
        {
            this.initValue = initValue;
        }

        public override bool Enabled
        {
            set => itsCheckBox.Enabled = value;
        }

        public override string ValueString
        {
            get => itsCheckBox.Checked.ToString();
            // Any string other than exactly "True" unchecks the box; the comparison is
            // case-sensitive and matches the bool.ToString output of the getter.
            set => itsCheckBox.Checked = value == "True";
        }

        public event Action<bool> CheckBoxChanged;

        public override void CreateUI(int ypos)
        {
            base.CreateUI(ypos);

            itsCheckBox = new CheckBox();
            {
                itsCheckBox.Checked = initValue;
                itsCheckBox.Location = new Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_DEVICE_VALUE, ypos - 6);
                // The handler is attached after Checked is set from initValue, so the initial
                // value raises no CheckBoxChanged.
                itsCheckBox.CheckedChanged += ItsCheckBox_CheckedChanged;
            }

            parent.BoxUI.Controls.Add(itsCheckBox);
        }

        private void ItsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBoxChanged?.Invoke(itsCheckBox.Checked);
        }
    }
}
