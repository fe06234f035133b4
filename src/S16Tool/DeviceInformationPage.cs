/*
 * Device information page, built with onlyConfig true. It supplies its translated title and the
 * label of its single button, which sets the device time.
 */
using System.Windows.Forms;

namespace S16Tool
{
    public sealed class DeviceInformationPage : FunctionPage
    {
        public DeviceInformationPage(Panel parent)
            : base(parent, true)
        {
        }

        public override string Name
        {
            get
            {
                return Strings.T("Device information");
            }
        }

        public override string ButtonTitle1
        {
            get
            {
                return Strings.T("Set device time");
            }
        }
    }
}
