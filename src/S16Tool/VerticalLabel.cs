using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace S16Tool
{
    /// <summary>
    /// Spin on a Labels orientation
    /// 
    /// To use this Label you simply put it on your form and use as below:
    /// VerticalLabel vLabel1 = new VerticalLabel();
    /// vLabel1.Bounds = new Rectangle(x, y, width, height);
    /// vLabel1.Text = "TEST";
    /// vLabel1.Font = new System.Drawing.Font("Arial", 10F, FontStyle.Bold);
    /// vLabel1.TextAlign = ContentAlignment.MiddleRight
    /// vLabel1.ForeColor = Color.Blue;
    /// Controls.AddRange(new Control[] { vLabel1 });
    /// 
    /// This code will draw a nice "TEST" in Arial-bold . All formatting as with any other label control/
    /// </summary>
    public class VerticalLabel : Label
    {
        /// <summary>
        /// Performend as the Paint-Notification, spins the Graphicobject  
        /// </summary>
        /// <param name="pargs">Arguments as PaintEvent</param>
        override protected void OnPaint(PaintEventArgs pargs)
        {
            SolidBrush drawBrush = new SolidBrush(this.ForeColor);

            // This rotates the text by 270 degrees which is what you want for vertical text that you can read normally.
            pargs.Graphics.TranslateTransform(0, (float)TextRenderer.MeasureText(this.Text, this.Font).Width);
            // Rotating 270 degrees makes the text run upward from the origin, so the earlier
            // downward shift by the text width keeps it inside the control, ending at the top.
            pargs.Graphics.RotateTransform(270);

            pargs.Graphics.DrawString(this.Text, this.Font, drawBrush, 0, 0);
            // Undo the rotation so anything else painted with this Graphics is not turned.
            pargs.Graphics.ResetTransform();
            drawBrush.Dispose();
        }



    }
}
