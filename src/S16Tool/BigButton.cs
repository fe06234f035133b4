/*
 * Builds a clickable image button from three layers: this control shows a background image, a
 * child PictureBox draws the face, and a Label inside that child carries the caption. Both child
 * layers share the same handlers. Hovering either one swaps the face to a highlighted image and
 * turns the caption white. Pressing shifts the caption right until release, and a click raises
 * ButtonClickEvent with this control as sender. GreyButton switches to a second, wider image set,
 * and the hover handlers then follow that set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool
{
    public class BigButton : PictureBox
    {
        private PictureBox btn;
        private Label btnText;
        /// <summary>
        /// Selects which image set the hover and leave handlers use; it changes only through
        /// GreyButton.
        /// </summary>
        private bool grey;

        public event EventHandler<EventArgs> ButtonClickEvent;


        public BigButton()
            : base()
        {
            btn = new PictureBox();
            btnText = new Label();

            this.Size = new Size(160, 36);
            this.Image = (Image)Properties.Resources.btn_back;
            btn.Size = this.Size;
            btn.BackColor = Color.Transparent;
            btn.Image = (Image)Properties.Resources.btn;
            btn.Cursor = Cursors.Hand;
            // The label covers part of the face, so it gets the same handlers as the face;
            // otherwise pointer events over the caption would be lost.
            btn.MouseEnter += new EventHandler(mouseEnter);
            btn.MouseLeave += new EventHandler(mouseLeave);
            btn.Click += new EventHandler(mouseClick);
            // Down moves the caption 1 px right and Up moves it 1 px back, giving a pressed look.
            btn.MouseDown += btn_MouseDown;
            btn.MouseUp += btn_MouseUp;

            btnText.Size = new Size(130, 18);
            btnText.AutoSize = false;
            btnText.Location = new Point(15, 5);
            btnText.Font = new Font("Verdana", 7, FontStyle.Bold);
            btnText.BackColor = Color.Transparent;
            btnText.ForeColor = Color.Black;
            btnText.TextAlign = ContentAlignment.BottomCenter;
            btnText.Cursor = Cursors.Hand;
            btnText.MouseEnter += new EventHandler(mouseEnter);
            btnText.MouseLeave += new EventHandler(mouseLeave);
            btnText.Click += new EventHandler(mouseClick);
            btnText.MouseDown += btn_MouseDown;
            btnText.MouseUp += btn_MouseUp;

            this.Controls.Add(btn);
            // The label is parented to the face rather than to this control, so its location (15,
            // 5) is relative to the face.
            btn.Controls.Add(btnText);
            grey = false;
        }

        private void btn_MouseUp(object sender, MouseEventArgs e)
        {
            btnText.Location = new Point(btnText.Location.X - 1, btnText.Location.Y);
        }

        private void btn_MouseDown(object sender, MouseEventArgs e)
        {
            btnText.Location = new Point(btnText.Location.X + 1, btnText.Location.Y);
        }

        public bool GreyButton
        {
            get { return grey; }
            set
            {
                // Only the true case changes anything here: the width grows from 160 to 168 and
                // the caption moves from x 15 to 23, a shift of the same 8 pixels.
                if (value)
                {
                   this.Image = (Image)Properties.Resources.btn_back2; 
                   btn.Image = (Image)Properties.Resources.btn2;
                   this.Size = new Size(168, 36);
                   btnText.Location = new Point(23, 5);
                }
                grey = value;
            }
        }

        public string ButtonText
        {
            get { return btnText.Text; }
            set { btnText.Text = value; }
        }

        public int ButtonIndex
        {
            get; set;
        }

        private void mouseEnter(object sender, EventArgs e)
        {
            if (grey)
	        {
		        btn.Image = Properties.Resources.btn_red2;
	        }
	        else
	        {
                btn.Image = (Image)Properties.Resources.btn_red;
            }
            btnText.ForeColor = Color.White;
        }

        private void mouseLeave(object sender, EventArgs e)
        {
            if (grey)
            {
                btn.Image = (Image)Properties.Resources.btn2;
            }
            else
            {
                btn.Image = (Image)Properties.Resources.btn;
            }
            btnText.ForeColor = Color.Black;
        }

        private void mouseClick(object sender, EventArgs e)
        {
            OnButtonClickEvent(e);
        }

        protected virtual void OnButtonClickEvent(EventArgs e)
        {
            // Copying the delegate into a local before the null check means a handler removed on
            // another thread between the check and the call cannot cause a null reference.
            var handler = ButtonClickEvent;

            if (handler != null)
			{
			    handler(this, e);
			}
        }
    }
}
