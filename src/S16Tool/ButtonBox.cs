/*
 * Lays out six buttons side by side, keeps each hidden until a text setter gives it non-empty
 * text, and turns a click on any button into one ButtonClicked event carrying that button's
 * 1-based number. The constructor places the buttons once; the write-only properties then only
 * change their text, visibility or enabled state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool
{
    /// <summary>
    /// The row of six page buttons along the bottom of the main window. A button without text is
    /// hidden; a click raises ButtonClicked with the button's number, 1 to 6.
    /// </summary>
    public class ButtonBox : UserControl
    {
        private const int BUTTON_COUNT = 6;
        private const int BUTTON_GAP = 8;

        private readonly BigButton[] itsButtons = new BigButton[BUTTON_COUNT];

        public event Action<int> ButtonClicked;

        public ButtonBox()
        {
            for (int i = 0; i < BUTTON_COUNT; i++)
            {
                BigButton button = new BigButton();
                button.ButtonIndex = i + 1;
                // Each button starts one width plus the gap after the previous one; with a
                // 100-pixel-wide button and the 8-pixel gap, the third (i = 2) sits at x = 216.
                button.Location = new Point(i * (button.Width + BUTTON_GAP), 0);
                button.Visible = false;
                button.ButtonClickEvent += button_Click;
                itsButtons[i] = button;
                this.Controls.Add(button);
            }
            // The width includes a gap after the last button, and the first button's size stands
            // for all six.
            this.Size = new Size(BUTTON_COUNT * (itsButtons[0].Width + BUTTON_GAP), itsButtons[0].Height);
        }

        public string Button1Text { set { SetText(0, value); } }
        public string Button2Text { set { SetText(1, value); } }
        public string Button3Text { set { SetText(2, value); } }
        public string Button4Text { set { SetText(3, value); } }
        public string Button5Text { set { SetText(4, value); } }
        public string Button6Text { set { SetText(5, value); } }

        public bool ButtonsEnabled
        {
            set
            {
                foreach (BigButton button in itsButtons)
                {
                    button.Enabled = value;
                }
            }
        }

        private void SetText(int index, string text)
        {
            itsButtons[index].ButtonText = text;
            itsButtons[index].Visible = !string.IsNullOrEmpty(text);
        }

        private void button_Click(object sender, EventArgs e)
        {
            ButtonClicked?.Invoke(((BigButton)sender).ButtonIndex);
        }
    }
}
