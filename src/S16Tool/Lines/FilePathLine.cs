/*
 * Edits a file path through a text box, a "..." select button and an optional action button.
 * Leaving the text box commits its text through ValueString, which refreshes both tool tips and
 * re-evaluates the action button, and then raises PathChanged. The select button only raises
 * SelectButtonClicked; the caller is expected to choose a path and write it back through
 * ValueString. The action button is enabled only while the line is enabled and the path is
 * non-empty.
 */
using S16Tool.Properties;

using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines
{
    public class FilePathLine : AdvancedLine
    {
        private string val;
        /// <summary>
        /// Remembers the last requested enabled state so ValueString can reapply it after the path
        /// changes.
        /// </summary>
        private bool uiEnabled = true;
        private Button actionButton;
        private Button selectButton;
        private TextBox ValueUI;
        private ToolTip ValueUITip;
        private ToolTip ButtonTip;
        private readonly bool buttonVisible;

        private readonly string buttonTitle;

        public FilePathLine(string name, string title, string initValue, string buttonTitle, bool areButtonsVisible)
            : base(name, title)
        {
            val = initValue;
            buttonVisible = areButtonsVisible;
            this.buttonTitle = buttonTitle;
        }

        public override bool Enabled
        {
            set
            {
                // Needs both an enabled line and a non-empty path; for example, Enabled = true
                // with an empty text box still leaves the action button disabled.
                actionButton.Enabled = (value && ValueUI.Text != "");
                uiEnabled = value;
            }
        }

        public override string ValueString
        {
            get => val;
            // Requires CreateUI to have run, because the setter writes to the text box and both
            // tool tips.
            set
            {
                val = value;
                ValueUI.Text = val;
                ValueUITip.SetToolTip(ValueUI, ValueUI.Text);
                ButtonTip.SetToolTip(selectButton, ValueUI.Text);
                // Reapplies the enabled rule against the new text, so clearing the path disables
                // the action button.
                Enabled = uiEnabled;
            }
        }

        public event EventHandler SelectButtonClicked;

        public event Action PerformOperationClicked;

        public event Action<string, FilePathLine> PathChanged;

        public override void CreateUI(int ypos)
        {
            base.CreateUI(ypos);
            ValueUI = new TextBox();
            {
                ValueUI.Font = Fonts.f1;
                ValueUI.ForeColor = Color.Black;
                ValueUI.BackColor = Colors.controlBackground;
                ValueUI.Location = new Point(200, ypos - 4);
                ValueUI.Width = 180;
                ValueUI.Text = val;
                ValueUI.Leave += ValueUI_Leave;
            }

            actionButton = new Button();
            {
                actionButton.Font = Fonts.f1;
                actionButton.Text = buttonTitle;
                actionButton.ForeColor = Color.Black;
                actionButton.Cursor = Cursors.Hand;
                actionButton.Location = new Point(420, ypos - 6);
                // Widens the button by 50 pixels over its default width.
                actionButton.Size = new Size(actionButton.Size.Width + 50, actionButton.Size.Height);
                actionButton.Click += ActionButton_Click;
                actionButton.Enabled = val != "";
            }

            selectButton = new Button();
            {
                selectButton.Font = Fonts.f1;
                selectButton.Text = "...";
                selectButton.ForeColor = Color.Black;
                selectButton.Cursor = Cursors.Hand;
                selectButton.Location = new Point(380, ypos - 6);
                // Takes the action button's height so the two buttons line up.
                selectButton.Size = new Size(30, actionButton.Size.Height);
                selectButton.Click += SelectButton_Click;
            }

            ValueUITip = new ToolTip();
            {
                ValueUITip.SetToolTip(ValueUI, ValueUI.Text);
                ValueUITip.AutoPopDelay = 0;
                ValueUITip.ReshowDelay = 0;
            }

            ButtonTip = new ToolTip();
            {
                ButtonTip.SetToolTip(selectButton, ValueUI.Text);
                ButtonTip.AutoPopDelay = 0;
                ButtonTip.ReshowDelay = 0;
            }

            // When hidden, the action button is created but never added. The text box is then
            // widened by 130 and the select button moved 130 to the right to fill the space: width
            // 180 becomes 310 and x 380 becomes 510.
            if (buttonVisible)
            {
                parent.BoxUI.Controls.Add(actionButton);
            }
            else
            {
                ValueUI.Size = new Size(ValueUI.Width + 130, ValueUI.Height);
                selectButton.Location = new Point(selectButton.Location.X + 130, selectButton.Location.Y);
            }
            parent.BoxUI.Controls.Add(selectButton);
            parent.BoxUI.Controls.Add(ValueUI);
        }

        private void ValueUI_Leave(object sender, EventArgs e)
        {
            // Commits through ValueString first so the tool tips and the action button are updated
            // before listeners see the new path.
            ValueString = ValueUI.Text;
            if (PathChanged != null)
            {
                PathChanged(val, this);
            }
        }

        private void ActionButton_Click(object sender, EventArgs e)
        {
            PerformOperationClicked?.Invoke();
        }

        private void SelectButton_Click(object sender, EventArgs e)
        {
            // Passes this line as sender so a shared handler can tell which line was clicked.
            SelectButtonClicked?.Invoke(this, e);
        }
    }
}
