/*
 * Corrections page: a FunctionPage built with onlyConfig false and onlyConnected true, whose only
 * own member is its translated title.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class AdCorrectionsPage : FunctionPage
    {
        public AdCorrectionsPage(Panel _parent)
            : base(_parent, false, true)
        {
        }

        public override string Name
        {
            get
            {
                return Strings.T("Corrections");
            }
        }
    }
}
