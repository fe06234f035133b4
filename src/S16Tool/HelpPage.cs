/*
 * Help page: a plain Page built with onlyConfig false that supplies only its translated title.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class HelpPage : Page
    {
        public HelpPage(Control _parent)
            : base(_parent, false)
        {
        }

        public override string Name
        {
            get
            {
                return Strings.T("Help");
            }
        }
    }
}
