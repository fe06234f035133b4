/*
 * Shows a live text reading in a read-only box after the title. The box starts empty and disabled.
 * Each value written through ValueString enables it, and Invalidate disables it again, so a
 * disabled box marks a reading that is absent or no longer current. Subclasses can write through
 * the protected TextBoxText or reach ValueUI directly.
 */
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines
{
    internal class OnlineTextLine : OnlineLine
    {
        protected TextBox ValueUI;

        public OnlineTextLine(string name) : base(name, ItemType.text, 0, 1, 0)
        {
        }

        /// <summary>
        /// Lets subclasses pass their own arguments through to the base constructor instead of the
        /// text defaults.
        /// </summary>
        public OnlineTextLine(string name, ItemType type, int typeId, int order, int index) : base(name, type, typeId, order, index)
        {
        }

        public override string ValueString
        {
            set => TextBoxText = value;
        }

        public override void CreateUI(int ypos)
        {
            base.CreateUI(ypos);

            ValueUI = new TextBox();
            {
                ValueUI.Text = "";
                ValueUI.Font = Fonts.f1;
                ValueUI.ForeColor = Color.Black;
                ValueUI.BackColor = Colors.controlBackground;
                ValueUI.Location = new Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_ONLINE_VALUE, ypos - 4);
                ValueUI.Width = WIDTH_ONLINE_VALUE;
                ValueUI.ReadOnly = true;
                // Stays disabled until the first value arrives through TextBoxText.
                ValueUI.Enabled = false;
                ValueUI.Cursor = Cursors.Default;
            }

            parent.BoxUI.Controls.Add(ValueUI);
        }

        public override void Invalidate()
        {
            if (ValueUI != null)
            {
                ValueUI.Enabled = false;
            }
        }

        protected string TextBoxText
        {
            set
            {
                // Values written before CreateUI are dropped.
                if (ValueUI == null)
                {
                    return;
                }

                ValueUI.Text = value;
                ValueUI.Enabled = true;
            }
        }
    }
}
