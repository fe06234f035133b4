/*
 * Pairs a selection list with an action button and a loading indicator. The comma-separated option
 * string decides the layout. Several options show a drop-down list. A single option is shown as a
 * plain label. A single empty option, which is what splitting "" yields, shows "Not found" and
 * disables the button. Loading disables input and shows the icon until UpdateList supplies new
 * options and re-enables both controls. Selection changes are forwarded as SelectionChanged with
 * the new index, and button clicks as ButtonClicked.
 */
using S16Tool.Properties;

using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines
{
    internal class ListAndButtonLine : AdvancedLine
    {
        private string[] enums;
        private int val;
        private Label OneValueUI;
        private ComboBox itsComboBox;
        private Button itsButton;
        private PictureBox loadingIcon;
        private readonly bool longbox;
        private readonly string buttonTitle;

        public ListAndButtonLine(string name, string title, string buttonTitle, string enums, int initValue, bool longBox) : base(name, title)
        {
            this.enums = enums.Split(new char[] { ',' });
            // A single non-empty option forces index 0. Otherwise initValue is kept even when out
            // of range: "a,b" with 5 keeps 5, which CreateUI routes to its "<Over>" text branch.
            val = this.enums.Length == 1 && this.enums[0] != "" ? 0 : initValue;
            longbox = longBox;
            this.buttonTitle = buttonTitle;
        }

        public override bool Enabled
        {
            // Only the list is toggled here; the button is governed by BothUIEnabled.
            set => itsComboBox.Enabled = value;
        }

        public override string ValueString
        {
            get => val.ToString();
            set
            {
                int i;
                // int.Parse throws on non-numeric input. An index at or beyond the option count is
                // ignored and the previous value kept; for example, "3" with two options changes
                // nothing.
                i = int.Parse(value);
                if (i < enums.Length)
                {
                    val = i;
                    if (val < enums.Length)
                    {
                        itsComboBox.SelectedIndex = val;
                    }
                    else
                    {
                        itsComboBox.Text = "<!> " + val.ToString();
                    }
                }
            }
        }

        public void UpdateList(string _enums, int _current)
        {
            // Rebuilds the list: clears it, re-splits the option string and reselects using the
            // same rule as the constructor.
            itsComboBox.Items.Clear();
            enums = _enums.Split(new char[] { ',' });
            val = enums.Length == 1 && enums[0] != "" ? 0 : _current;
            foreach (string s in enums)
            {
                itsComboBox.Items.Add(s);
            }
            if (val < enums.Length)
            {
                itsComboBox.SelectedIndex = val;
            }
            else
            {
                itsComboBox.Text = "<Over> " + val.ToString();
            }
            if (enums.Length == 1)
            {
                if (enums[0] == "")
                {
                    itsComboBox.Visible = false;
                    OneValueUI.Text = Strings.T("Not found");
                    OneValueUI.Visible = true;
                    itsButton.Enabled = false;
                    // Raises SelectionChanged directly so listeners hear of the "Not found" state;
                    // it reports the combo box's current SelectedIndex.
                    ItsComboBox_SelectedIndexChanged(this, null);
                }
                else
                {
                    itsComboBox.Visible = false;
                    OneValueUI.Text = enums[0];
                    OneValueUI.Visible = true;
                    itsComboBox.SelectedIndex = 0;
                    itsButton.Enabled = true;
                }
            }
            else
            {
                OneValueUI.Visible = false;
                itsComboBox.Visible = true;
                itsButton.Enabled = true;
            }
            // Ends a Loading phase by hiding the icon, re-enabling through BothUIEnabled and
            // focusing the button. BothUIEnabled still keeps the button off when the only option
            // is empty.
            loadingIcon.Visible = false;
            BothUIEnabled = true;
            itsButton.Focus();
        }

        public string TextOnButton
        {
            set => itsButton.Text = value;
        }

        public void Loading()
        {
            // Pairs with UpdateList, which hides the icon again. BringToFront puts the icon above
            // the other controls in the box.
            loadingIcon.Visible = true;
            BothUIEnabled = false;
            loadingIcon.BringToFront();
        }

        public event Action ButtonClicked;

        public event Action<int> SelectionChanged;

        public override void CreateUI(int ypos)
        {
            base.CreateUI(ypos);

            OneValueUI = new Label();
            {
                OneValueUI.Font = Fonts.f1;
                OneValueUI.ForeColor = Color.Black;
                OneValueUI.Location = new Point(197, ypos);
                OneValueUI.BackColor = Color.FromArgb(239, 239, 239);
                // Matches the combo box width so either control fills the same slot: 220 for long
                // boxes, otherwise 150.
                OneValueUI.Width = longbox ? 220 : 150;
            }

            itsComboBox = new ComboBox();
            {
                itsComboBox.Font = Fonts.f1;
                itsComboBox.ForeColor = Color.Black;
                itsComboBox.BackColor = Colors.controlBackground;
                itsComboBox.Location = new Point(200, ypos - 4);
                itsComboBox.Width = longbox ? 220 : 150;
                itsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                foreach (string s in enums)
                {
                    itsComboBox.Items.Add(s);
                }

                if (val < enums.Length)
                {
                    itsComboBox.SelectedIndex = val;
                }
                else
                {
                    itsComboBox.Text = "<Over> " + val.ToString();
                }
                // Attached after the initial selection above, so building the list raises no
                // SelectionChanged.
                itsComboBox.SelectedIndexChanged += ItsComboBox_SelectedIndexChanged;
            }

            if (enums.Length == 1)
            {
                if (enums[0] == "")
                {
                    itsComboBox.Visible = false;
                    OneValueUI.Text = Strings.T("Not found");
                    OneValueUI.Visible = true;
                }
                else
                {
                    itsComboBox.Visible = false;
                    OneValueUI.Text = enums[0];
                    OneValueUI.Visible = true;
                    itsComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                OneValueUI.Visible = false;
            }
            itsButton = new Button();
            {
                itsButton.Font = Fonts.f1;
                itsButton.Text = buttonTitle;
                itsButton.ForeColor = Color.Black;
                itsButton.Cursor = Cursors.Hand;
                itsButton.Size = new Size(75, 23);
                itsButton.Click += ItsButton_Click;
                // Both branches give x 450, so the button's position does not depend on longbox.
                itsButton.Location = longbox
                    ? new Point(450, ypos - 5)
                    : new Point(450, ypos - 5);
                // A single empty option ("Not found") leaves nothing to act on, so the button
                // starts disabled.
                if (enums.Length == 1 && enums[0] == "")
                {
                    itsButton.Enabled = false;
                }
            }

            loadingIcon = new PictureBox();
            {
                loadingIcon.Size = new Size(15, 15);
                // Sits 18 pixels left of the list, at x 200 - 18 = 182.
                loadingIcon.Location = new Point(itsComboBox.Location.X - 18, ypos);
                loadingIcon.Image = Properties.Resources.wait_bw;
                loadingIcon.BackColor = Color.Transparent;
                loadingIcon.SizeMode = PictureBoxSizeMode.Zoom;
                loadingIcon.Visible = false;
            }

            parent.BoxUI.Controls.Add(itsButton);
            parent.BoxUI.Controls.Add(itsComboBox);
            parent.BoxUI.Controls.Add(OneValueUI);
            parent.BoxUI.Controls.Add(loadingIcon);
        }

        private bool BothUIEnabled
        {
            set
            {
                itsComboBox.Enabled = value;
                // The button is enabled only when a first option exists and is non-empty. For
                // example, a list holding just "" gives false whatever value is passed.
                itsButton.Enabled = itsComboBox.Items.Count >= 1 && itsComboBox.Items[0].ToString() != "" ? value : false;
            }
        }

        private void ItsButton_Click(object sender, EventArgs e)
        {
            ButtonClicked?.Invoke();
        }

        private void ItsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectionChanged?.Invoke(itsComboBox.SelectedIndex);
        }
    }
}
