/*
 * Shows a row of two side-by-side buttons, each forwarding its click as its own parameterless
 * event. CreateUI does not call the base implementation, so whatever the base class builds there
 * is not added. The first button's caption doubles as the title passed to the base constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines
{
    internal class DoubleButtonLine : AdvancedLine
    {
        private Button button1;
        private Button button2;
        private readonly string button1Title;
        private readonly string button2Title;

        public DoubleButtonLine(string name, string button1Title, string button2Title) : base(name, button1Title)
        {
            this.button1Title = button1Title;
            this.button2Title = button2Title;
        }

        public override bool Enabled
        {
            // The chained assignment gives both buttons the same state; it needs CreateUI to have
            // run, because the buttons are null before that.
            set => button1.Enabled = button2.Enabled = value;
        }

        public event Action Button1Clicked;
        public event Action Button2Clicked;

        public override void CreateUI(int ypos)
        {
            button1 = new Button();
            {
                button1.Font = Fonts.f1;
                button1.Text = button1Title;
                button1.ForeColor = Color.Black;
                button1.Cursor = Cursors.Hand;
                // Placed from a fixed left offset rather than after a title control.
                button1.Location = new Point(GAP_BEFORE_BUTTONS, ypos);
                button1.Width = WIDTH_BUTTON;
                button1.Click += Button1_Click;
            }

            button2 = new Button();
            {
                button2.Font = Fonts.f1;
                button2.Text = button2Title;
                button2.Cursor = Cursors.Hand;
                button2.ForeColor = Color.Black;
                // The second button starts where the first ends plus a gap: button1.X +
                // WIDTH_BUTTON + GAP_BW_BUTTONS.
                button2.Location = new Point(button1.Location.X + button1.Width + GAP_BW_BUTTONS, ypos);
                button2.Width = WIDTH_BUTTON;
                button2.Click += Button2_Click;
            }

            parent.BoxUI.Controls.Add(button1);
            parent.BoxUI.Controls.Add(button2);
        }

        private void Button2_Click(object sender, EventArgs e)
        {
            Button2Clicked?.Invoke();
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            Button1Clicked?.Invoke();
        }
    }
}
