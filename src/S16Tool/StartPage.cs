/*
 * Start page: a plain Page built with onlyConfig false, whose title is not translated.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class StartPage : Page
    {
        public StartPage(Control _parent)
            : base(_parent, false)
        {
        }

        public override string Name
        {
            get
            {
                return "Start";
            }
        }
    }
}
