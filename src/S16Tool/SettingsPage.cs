/*
 * System settings page, built with onlyConfig false and onlyConnected true. It provides its
 * translated title, a print button label and the menu button title.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class SettingsPage : FunctionPage
    {
        public SettingsPage(Panel _parent)
            : base(_parent, false, true)
        {
        }

        public override string Name
        {
            get
            {
                return Strings.T("System settings");
            }
        }

        public override string ButtonTitle1
        {
            get
            {
                return Strings.T("Print");
            }
        }

        public override string MenuButtonTitle
        {
            get
            {
                return Strings.T("Set settings");
            }
        }
    }
}
