/*
 * Shows a status icon with a tooltip for a status value. OK hides the icon and turns the tooltip
 * off. Error and Warning show StopImage or WarningImage and, when a message is present, set the
 * tooltip's text, icon and title and turn it on.
 */
using System.Windows.Forms;
using System.Drawing;


namespace S16Tool.Resources
{
    public partial class DeviceStatusIndicator : UserControl
    {
        private status itsState;


        public DeviceStatusIndicator()
        {
            InitializeComponent();
            // Starts at OK, which matches the icon being hidden in the designer settings.
            itsState = new status();
            itsState.value = statusValue.OK;  //Nincs gond
        }


        public Image WarningImage
        {
            get;
            set;
        }


        public Image StopImage
        {
            get;
            set;
        }


        public status ActualState
        {
            get
            {
                return itsState;
            }
            set
            {
                switch (value.value)
                {
                    case statusValue.OK: StatusIcon.Visible = false;
                        toolTip1.Active = false;
                        break;
                    case statusValue.Error: StatusIcon.Image = StopImage;
                        StatusIcon.Visible = true;
                        // With a null message, the tooltip keeps whatever text and active state
                        // the previous status left.
                        if (value.error != null)
                        {
                            toolTip1.SetToolTip(StatusIcon, value.error);
                            toolTip1.ToolTipIcon = ToolTipIcon.Error;
                            toolTip1.ToolTipTitle = Strings.T("Error");
                            toolTip1.Active = true;
                        }
                        break;
                    case statusValue.Warning: StatusIcon.Image = WarningImage;
                        StatusIcon.Visible = true;
                        if (value.warning != null)
                        {
                            toolTip1.ToolTipTitle = Strings.T("Warning");
                            toolTip1.SetToolTip(StatusIcon, value.warning);
                            toolTip1.ToolTipIcon = ToolTipIcon.Warning;
                            toolTip1.Active = true;
                        }
                        break;
                }
                // The new state is stored after the icon update for every value, including values
                // that no case handles.
                itsState = value;
            }
        }
    }
}
