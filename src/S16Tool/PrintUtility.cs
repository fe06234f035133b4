/*
 * Measures strings through a throwaway 1×1 bitmap's Graphics, and uses those sizes to centre text
 * in a rectangle.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace S16Tool
{
    static class PrintUtility
    {
        public static Size GetStringSizeInPixels(string str, Font f)
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                SizeF size = g.MeasureString(str, f);
                return size.ToSize();
            }
        }
        public static Point GetStringLocationByBox(Rectangle box, string str, Font f)
        {
            // For a box at (0, 0) sized 100×40 and text measuring 30×10, the result is (35, 15).
            // ToSize truncates fractions.
            return new Point(box.X + box.Width / 2 - GetStringSizeInPixels(str, f).Width / 2, box.Y + box.Height / 2 - GetStringSizeInPixels(str, f).Height / 2);

        }
    }
}
