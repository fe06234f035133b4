/*
 * Communication page: a FunctionPage built with onlyConfig false, whose only own member is its
 * translated title.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class ConnectionPage : FunctionPage
    {
        public ConnectionPage(Panel _parent)
            : base(_parent, false)
        {
        }

        public override string Name
        {
            get
            {
                return Strings.T("Communication");
            }
        }
    }
}
