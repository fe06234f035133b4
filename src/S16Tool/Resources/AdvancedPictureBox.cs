/*
 * Swaps the box to its hover image and lifts it one pixel while the mouse is over it, then
 * restores the remembered image and position when the mouse leaves.
 */
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Resources
{
    public class AdvancedPictureBox : PictureBox
    {
        private Image mouseEnterImage;
        private Image defaultImage;

        public AdvancedPictureBox()
        {
            MouseEnter += AdvancedPictureBox_MouseEnter;
            MouseLeave += AdvancedPictureBox_MouseLeave;
        }

        void AdvancedPictureBox_MouseLeave(object sender, System.EventArgs e)
        {
            Image = defaultImage;
            Location = new Point(Location.X, Location.Y + 1);
        }

        void AdvancedPictureBox_MouseEnter(object sender, System.EventArgs e)
        {
            // The current image is captured on every enter, so an image assigned while hovering is
            // replaced by the older one on leave.
            defaultImage = Image;
            Image = MouseEnterImage;
            Location = new Point(Location.X, Location.Y - 1);
        }


        public Image MouseEnterImage
        {
            get { return mouseEnterImage; }
            set { mouseEnterImage = value; }
        }
    }
}
