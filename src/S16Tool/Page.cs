/*
 * Serves as the base for the main form's screens, each tied to a parent control that is shown or
 * hidden. Show checks the application mode and device connection, hides the current page, makes
 * this one current, and refreshes the button-bar titles from the virtual title properties. Button
 * presses reach the page as numbered or menu calls that raise events subscribed elsewhere. The
 * menu button and parameter-set list are offered only when something has subscribed to their
 * events.
 */
using System;
using System.Windows.Forms;

namespace S16Tool
{
    public abstract class Page
    {
        public abstract String Name { get; }

        readonly Control parent;
        readonly bool visibleOnlyWithConfig;
        readonly bool visibleOnlyConnected;

        public event Action Button1Clicked;
        public event Action Button2Clicked;
        public event Action Button3Clicked;
        public event Action Button4Clicked;
        public event Action Button5Clicked;
        public event Action Button6Clicked;
        public event Action MenuButtonClicked;
        public event Action<byte> MenuComboBoxChanged;
        public event Action Shown;

        public Page(Control _parent, bool _onlyConfig, bool _onlyConnected)
        {
            parent = _parent;
            visibleOnlyWithConfig = _onlyConfig;
            visibleOnlyConnected = _onlyConnected;
        }

        /// <summary>
        /// A single flag sets both the configuration and the connection requirement.
        /// </summary>
        public Page(Control _parent, bool _onlyconfig) : this(_parent, _onlyconfig, _onlyconfig) { }
       
        public Control Parent { get { return parent; } }

        public virtual string ButtonTitle1 { get { return ""; } }
        public virtual string ButtonTitle2 { get { return ""; } }
        public virtual string ButtonTitle3 { get { return ""; } }
        public virtual string ButtonTitle4 { get { return ""; } }
        public virtual string ButtonTitle5 { get { return ""; } }
        public virtual string ButtonTitle6 { get { return ""; } }
        public virtual string MenuButtonTitle { get { return ""; } }

        /// <summary>
        /// True only when some handler is subscribed to MenuButtonClicked.
        /// </summary>
        public bool ShowSetButton
        {
            get { return MenuButtonClicked != null; }
        }
        public bool ShowParsetList
        {
            get { return MenuComboBoxChanged != null; }
        }

        public virtual bool Show(MainForm ui)
        {
            // When the current mode forbids leaving, nothing changes and Show returns false.
            if (!ui.itsAppMode.IsPageLeaveAllowed()) return false;

            if (ui.itsAppMode.IsConnectionNeeded)
            {
                if (visibleOnlyConnected && ui.programState != Status.Running && ui.programState != Status.Operating)
                {
                    MainForm.Information(Strings.T("The requested page cannot be displayed. Device is disconnected."));
                    return false;
                }
                // Without configuration data, the user is asked whether to download it. On yes,
                // the device restart is requested and the page is still shown, but the Shown event
                // is not raised in that case. Shown is raised only in the else branch, and only
                // when a connection is needed.
                if (visibleOnlyWithConfig && !ui.itsAppMode.IsConfigNeeded)
                {
                    if (!MainForm.Question(Strings.T("The informations about the device are not available. Would you like to download them from the device?"))) return false;
                    ui.RestartDeviceToIdentificate();
                }
                else PerformShown();
            }

            // The previous page hides its parent before this page becomes current.
            ui.itsCurrentPage.Leave();
            ui.itsCurrentPage = this;

            // Layout is suspended while the name, visibility, focus, button titles and scroll
            // position change, then applied once.
            parent.SuspendLayout();
            ui.page_name.Text = Name;
            parent.Visible = true;
            parent.Focus();

            UpdateButtonTitles(ui.itsButtonBox, ui.menu);

            Scroll();

            parent.ResumeLayout(true);

            return true;
        }

        /// <summary>
        /// The base version always allows leaving and ignores currentMode.
        /// </summary>
        public virtual bool IsLeavePermitted(AppMode currentMode)
        {
            parent.Focus();
            return true;
        }

        public virtual void Leave()
        {
            parent.Visible = false;
        }

        /// <summary>
        /// Numbers outside 1..6 do nothing.
        /// </summary>
        public void PerformButtonFunction(int buttonNumber)
        {
            switch (buttonNumber)
            {
                case 1:
                    PerformAction(Button1Clicked);
                    break;
                case 2:
                    PerformAction(Button2Clicked);
                    break;
                case 3:
                    PerformAction(Button3Clicked);
                    break;
                case 4:
                    PerformAction(Button4Clicked);
                    break;
                case 5:
                    PerformAction(Button5Clicked);
                    break;
                case 6:
                    PerformAction(Button6Clicked);
                    break;
            }
        }

        public void PerformMenuButtonFunction()
        {
            PerformAction(MenuButtonClicked);
        }

        public void PerformListBoxChangedFunction(byte index)
        {
            if (MenuComboBoxChanged != null)
                MenuComboBoxChanged(index);
        }

        public void PerformShown()
        {
            if (this.Shown != null)
                Shown();
        }

        public virtual void Resize(int width, int height)
        {
            parent.Width = width;
            parent.Height = height;
        }

        /// <summary>
        /// Empty hook that Show calls after the page becomes visible.
        /// </summary>
        public virtual void Scroll()
        {            
        }

        private void UpdateButtonTitles(ButtonBox bb, S16Tool.Resources.Menu menu)
        {
            bb.Button1Text = ButtonTitle1;
            bb.Button2Text = ButtonTitle2;
            bb.Button3Text = ButtonTitle3;
            bb.Button4Text = ButtonTitle4;
            bb.Button5Text = ButtonTitle5;
            bb.Button6Text = ButtonTitle6;
            menu.ButtonText = MenuButtonTitle;
        }

        /// <summary>
        /// Does nothing when no handler is subscribed. For a delegate with several subscribers,
        /// Method names the last one.
        /// </summary>
        private void PerformAction(Action action)
        {
            if (action == null) return;
            Log.Detailed("Button clicked: " + action.Method.Name);
            action();
        }
    }
}
