/*
 * Shared Verdana fonts in 8-point regular and bold, and 10-point bold.
 */
using System.Drawing;

namespace S16Tool
{
    static class Fonts
    {
        public static Font f1 = new Font("Verdana", 8);
        public static Font f1b = new Font("Verdana", 8, FontStyle.Bold);
        public static Font f2 = new Font("Verdana", 10, FontStyle.Bold);
    }
}
