/*
 * Holds the shared fonts, black brush, thin pen and spacing used for printed output.
 */
using System.Drawing;

namespace Print
{
    public static class PrintParameters
    {
        public static int GEN_SPACE  = 40;
        /// <summary>
        /// Set once when the class initializes: 40 / 2 = 20. Later changes to GEN_SPACE leave it
        /// unchanged.
        /// </summary>
        public static int LINE_HEIGHT = GEN_SPACE / 2;
        public static Font FONT_TITLE = new Font("Arial", 20);
        public static Font FONT = new Font("Arial", 10);
        public static Font FONT_BOLD = new Font("Arial", 10, FontStyle.Bold);
        public static Brush BRUSH = Brushes.Black;
        public static Pen PEN = new Pen(Color.Black, 0.5f);
    }
}
