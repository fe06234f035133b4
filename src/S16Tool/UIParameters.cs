/*
 * Layout numbers shared by the UI: margins, gaps, a title position and the height, margin and
 * width of event rows; the const values are fixed at compile time, while the static fields can be
 * changed at run time.
 */
namespace S16Tool
{
    /// <summary>
    /// Static UI parameters
    /// </summary>
    public static class UIParameters
    {
        public const int MAIN_MARGIN = 32;
        public const int H1_MARGIN = 55;
        public const int LOGO_MARGIN = 100;

        public static int LINEGAP = 30;
        public static int MARGIN_TOP = 30;

        public const int EVENT_HEIGTH = 20;
        public const int EVENT_MARGIN = 20;
        public const int EVENT_WIDTH = 700;

        public static int TITLE_X_POS = 30;

        public static int FIELDGAP = 20;
    }
}
