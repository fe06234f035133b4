/*
 * Shared colours for the tool's UI: a red accent for titles, headings and highlights, a blue that
 * marks changed lines, a dark grey text colour and three light grey backgrounds.
 */
using System.Drawing;

namespace S16Tool
{
    static class Colors
    {
        public static Color seltelorRed = Color.FromArgb(161, 44, 44);

        public static Color changedBlue = Color.FromArgb(0, 0, 230);

        public static Color controlBackground = Color.FromArgb(242, 242, 242);

        public static Color eventsBackground = Color.FromArgb(224, 224, 224);

        public static Color defaultBackground = Color.FromArgb(239, 239, 239);

        public static Color eventsFont = Color.FromArgb(68, 68, 68);

    }
}
