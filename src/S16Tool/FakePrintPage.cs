/*
 * Menu entry that opens a separate window instead of showing content in the panel. Show creates a
 * LedTitleForm, titles it with the page name and brings it to the front without waiting for it to
 * close.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class FakePrintPage : Page
    {
        public FakePrintPage(Control parent)
            : base(parent, false, false)
        {
        }

        public override string Name
        {
            get
            {
                return Strings.T("Print LED titles");
            }
        }

        public override bool Show(MainForm ui)
        {
            LedTitleForm form = LedTitleForm.CreateInstance();
            form.Text = Name;
            form.Show();
            form.BringToFront();
            return false;
        }

        /// <summary>
        /// Nothing is edited on this page, so leaving is always allowed, and Leave and Resize have
        /// no layout to save or adjust.
        /// </summary>
        public override bool IsLeavePermitted(AppMode currentMode)
        {
            return true;
        }
        public override void Leave()
        {
        }

        public override void Resize(int width, int height)
        {
        }
    }
}
