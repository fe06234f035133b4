/*
 * Drives a side menu whose eleven labels map by position to a page array, and reports user actions
 * through three events. A click on a label, or a call to OpenMenuItem, only records the expected
 * page and label and raises MenuElementClicked. The green highlight moves only when the host later
 * calls AllowPageChange. SetVisibilityOfMenuElements stacks the visible labels in 30-pixel rows.
 * The set button and parameter-set combo box are then inserted above the back label, each pushing
 * the back label and bottom image down 36 pixels.
 */
namespace S16Tool.Resources
{
    using S16Tool.Properties;
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// This class handles the main menu.
    /// </summary>
    public partial class Menu : UserControl
    {
        /// <summary>
        /// Indexed in parallel with menuElements, so page i belongs to label i. UpdateTexts needs
        /// at least ten entries, and a click on the back label reads entry 10.
        /// </summary>
        private Page[] availablePages;

        /// <summary>
        /// Pending selection set by menu_Click or OpenMenuItem and cleared by AllowPageChange;
        /// while either is null, AllowPageChange does nothing.
        /// </summary>
        private Page expectedPage;
        private Label expectedMenu, lastSelectedMenu;

        /// <summary>
        /// Slots 0 to 8 hold menu_0 to menu_8, slot 9 print_menu and slot 10 menu_back; this order
        /// must match availablePages and the visibility array.
        /// </summary>
        private Label[] menuElements = new Label[11];

        public event Action<Page, bool> MenuElementClicked;
        public event Action MenuButtonClicked;
        public event Action<byte> MenuComboBoxChanged;

        public Menu()
        {
            InitializeComponent();
            menuElements[0] = menu_0;
            menuElements[1] = menu_1;
            menuElements[2] = menu_2;
            menuElements[3] = menu_3;
            menuElements[4] = menu_4;
            menuElements[5] = menu_5;
            menuElements[6] = menu_6;
            menuElements[7] = menu_7;
            menuElements[8] = menu_8;
            menuElements[9] = print_menu;
            menuElements[10] = menu_back;
        }


        public void InitPages(Page[] pages)
        {
            this.availablePages = pages;

            // set the texts of the available elements
            this.UpdateTexts();
        }

        public void SetVisibilityOfMenuElements(MenuVisibility visibility)
        {
            // The array is read at indexes 0 to 10, so it needs at least eleven entries.
            bool[] _visibility = visibility.GetArray();

            // Both hides run unconditionally; their 36-pixel shifts are overwritten by the
            // relayout below whenever the menu is shown.
            HideSetButton();
            HideParsetList();
            // The whole control hides when no entry is true, and the early return below then skips
            // the relayout.
            this.menu_center.Visible = this.menu_bottom.Visible = this.menu_top.Visible = this.Visible = _visibility.Any(x => x);

            // update visibility of all items based on given array
            for (int i = 0; i < this.menuElements.Length; i++)
            {
                this.menuElements[i].Visible = _visibility[i];
            }

            if (!this.menu_top.Visible)
            {
                return;
            }

            // reArrange all items based on their visibility
            int visibleCounter = 0;
            // Each visible label takes the next 30-pixel row under the top image; for three
            // visible labels the rows start at y 10, 40 and 70, leaving the bottom image at 100.
            foreach (Label menu in this.menuElements)
            {
                if (menu.Visible)
                {
                    // only visible ones are increasing the counter
                    menu.Location = new Point(0, this.menu_top.Size.Height + visibleCounter * 30);
                    visibleCounter++;
                }
            }

            this.menu_bottom.Location = new Point(0, (this.menu_top.Size.Height + visibleCounter * 30));
            SetStatusIconLocation();
            // Continuing the three-label example, the center strip becomes 90 high, and
            // SetStatusIconLocation has already put the indicator at 100 + 32 + 10 = 142.
            this.menu_center.Size = new Size(190, 30 * visibleCounter);
        }

        /// <summary>
        /// Commits the selection recorded by menu_Click or OpenMenuItem: the old label is reset to
        /// gray and the expected label turns green. With offline true the set button and combo box
        /// are left as they are.
        /// </summary>
        public void AllowPageChange(bool offline)
        {
            // this should be called when device is not busy or some failure occurred
            // mostly called by main application

            if (this.expectedMenu == null || this.expectedPage == null)
            {
                return;
            }

            // set color of last selected menu to default gray
            if (lastSelectedMenu != null)
            {
                Image lastImage = lastSelectedMenu.Image;
                lastSelectedMenu.Image = Resources.menu_bg2;
                // The replaced image is disposed after assignment, so the label never holds a
                // disposed image.
                lastImage.Dispose();
            }

            // set color of currently selected menu to actual green
            Image expectedImage = expectedMenu.Image;
            expectedMenu.Image = Resources.menuon;
            expectedImage.Dispose();

            if (!offline)
            {
                // Must run before expectedPage is cleared below, because SetMenuButton reads
                // expectedPage.ShowSetButton.
                SetMenuButton();
            }

            lastSelectedMenu = expectedMenu;
            expectedMenu = null;
            expectedPage = null;
        }

        /// <summary>
        /// Raises the click event with forced set to true; a page missing from availablePages gives
        /// index -1 and an IndexOutOfRangeException.
        /// </summary>
        public void OpenMenuItem(Page expected)
        {
            expectedPage = expected;
            expectedMenu = this.menuElements[Array.IndexOf(this.availablePages, expectedPage)];
            this.OnMenuClickEvent(this.expectedPage, true);
        }

        public bool ButtonEnabled
        {
            get
            {
                return this.setButton.Enabled;
            }
            set
            {
                this.setButton.Enabled = value;
            }
        }

        public string ButtonText
        {
            get
            {
                return this.setButton.ButtonText;
            }
            set
            {
                this.setButton.ButtonText = value;
            }
        }

        public void SetLanguage()
        {
            UpdateTexts();
        }

        public status DeviceState
        {
            get
            {
                return this.itsStateIndicator.ActualState;
            }
            set
            {
                this.itsStateIndicator.ActualState = value;
            }
        }


        #region "export events from this module"

        /// <summary>
        /// Raises the menu element clicked event, if anyone is listening
        /// </summary>
        /// <param name="page"></param>
        /// <param name="forced"></param>
        /// <remarks></remarks>
        protected virtual void OnMenuClickEvent(Page page, bool forced)
        {
            // The handler is copied first so it cannot become null between the check and the call.
            Action<Page, bool> handler = this.MenuElementClicked;
            if (handler != null)
            {
                handler(page, forced);
            }
        }

        protected virtual void OnMenuButtonClickEvent(EventArgs e)
        {
            Action handler = this.MenuButtonClicked;
            if (handler != null)
            {
                handler();
            }
        }

        protected void OnMenuComboBoxChangedEvent(byte index)
        {
            Action<byte> handler = this.MenuComboBoxChanged;
            if (handler != null)
            {
                handler(index);
            }
        }



        #endregion


        /// <summary>
        /// Sets the location of status icon, based on actual position of menu_bottom
        /// </summary>
        private void SetStatusIconLocation()
        {
            // Keeps the X position and places the indicator 10 pixels below the bottom image.
            itsStateIndicator.Location = new Point(itsStateIndicator.Location.X, menu_bottom.Location.Y + menu_bottom.Size.Height + 10);
        }

        /// <summary>
        /// Sets the text of each menu element to the lower case name of its page
        /// </summary>
        private void UpdateTexts()
        {
            // Stops before the last slot, so menu_back keeps no text and shows only its arrow
            // icon; the eight leading spaces leave room at the left edge.
            for (int i = 0; i < (this.menuElements.Length - 1); i++)
            {
                this.menuElements[i].Text = "        " + this.availablePages[i].Name.ToLower();
            }
        }

        /// <summary>
        /// visibility for a parset combobox
        /// </summary>
        public void ShowParsetComboBox()
        {
            // Hiding first keeps the 36-pixel offsets from adding up on repeated calls. The list
            // is shown before the button, so the list takes the back label's old row and the
            // button the row after it.
            if (parsetComboBox.Visible)
            {
                HideParsetList();
            }

            if (setButton.Visible)
            {
                HideSetButton();
            }
            
            ShowParsetList();
            ShowSetButton();
        }

        /// <summary>
        /// Visibility for set button at bottom of menu
        /// </summary>
        private void SetMenuButton()
        {
            // Resets both extras and shows the button only for pages that ask for it; the
            // visibility guards keep the 36-pixel shifts balanced.
            if (parsetComboBox.Visible)
            {
                HideParsetList();
            }

            if (setButton.Visible)
            {
                HideSetButton();
            }

            if (expectedPage.ShowSetButton)
            {
                ShowSetButton();
            }
        }

        /// <summary>
        /// The button takes the back label's current row, 22 pixels in; the back label, bottom
        /// image and indicator move down 36, and the center strip grows by the same amount.
        /// </summary>
        private void ShowSetButton()
        {
            this.SuspendLayout();
            
            menu_center.Height += 36;
            setButton.Location = new Point(menu_back.Location.X + 22, menu_back.Location.Y);
            menu_back.Location = new Point(menu_back.Location.X, menu_back.Location.Y + 36);
            menu_bottom.Location = new Point(menu_bottom.Location.X, menu_bottom.Location.Y + 36);
            SetStatusIconLocation();
            setButton.Visible = true;
            setButton.BringToFront();
            
            ResumeLayout();
            PerformLayout();
        }
        
        /// <summary>
        /// Exact reverse of ShowSetButton. It shifts even when the button is already hidden, so the
        /// callers here check Visible first, except where a full relayout follows.
        /// </summary>
        private void HideSetButton()
        {
            this.SuspendLayout();
            
            menu_center.Height -= 36;
            menu_back.Location = new Point(menu_back.Location.X, menu_back.Location.Y - 36);
            menu_bottom.Location = new Point(menu_bottom.Location.X, menu_bottom.Location.Y - 36);
            SetStatusIconLocation();
            setButton.Visible = false;
            
            ResumeLayout(false);
            PerformLayout();
        }
        
        /// <summary>
        /// Same 36-pixel insertion as ShowSetButton, with the combo box 42 pixels in from the left.
        /// </summary>
        private void ShowParsetList()
        {
            this.SuspendLayout();
            
            menu_center.Height += 36;
            parsetComboBox.Location = new Point(menu_back.Location.X + 42, menu_back.Location.Y);
            menu_back.Location = new Point(menu_back.Location.X, menu_back.Location.Y + 36);
            menu_bottom.Location = new Point(menu_bottom.Location.X, menu_bottom.Location.Y + 36);
            SetStatusIconLocation();
            parsetComboBox.Visible = true;
            parsetComboBox.BringToFront();
            
            ResumeLayout();
            PerformLayout();
        }
        
        private void HideParsetList()
        {
            this.SuspendLayout();
            
            menu_center.Height -= 36;
            menu_back.Location = new Point(menu_back.Location.X, menu_back.Location.Y - 36);
            menu_bottom.Location = new Point(menu_bottom.Location.X, menu_bottom.Location.Y - 36);
            SetStatusIconLocation();
            parsetComboBox.Visible = false;
            
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Hover feedback for the page labels; the text turns lighter on enter and back to silver
        /// on leave.
        /// </summary>
        private void menu_MouseEnter(object sender, EventArgs e)
        {
            (sender as Label).ForeColor = Color.WhiteSmoke;
        }

        private void menu_MouseLeave(object sender, EventArgs e)
        {
            (sender as Label).ForeColor = Color.Silver;
        }

        /// <summary>
        /// The label's position in menuElements selects the page, so the back label (slot 10) picks
        /// availablePages[10]. The highlight waits for AllowPageChange.
        /// </summary>
        private void menu_Click(object sender, EventArgs e)
        {
            // mark menu as selected only when user clicked
            expectedMenu = sender as Label;

            // assign corresponding page and fire event to let known to application
            // which page should be displayed when user clicked a menuitem
            expectedPage = availablePages[Array.IndexOf(this.menuElements, sender as Label)];
            this.OnMenuClickEvent(this.expectedPage, false);
        }

        #region "eventfunctions"

        private void back_MouseEnter(object sender, EventArgs e)
        {
            // The arrow icon changes with hover, while the label text keeps its color.
            this.backIcon.Image = Resources.nyil_255;
        }

        private void back_MouseLeave(object sender, EventArgs e)
        {
            this.backIcon.Image = Resources.nyil_190;
        }
        
        /// <summary>
        /// The icon sits on top of menu_back and would otherwise swallow the click, so it forwards
        /// with menu_back as sender and the index lookup finds slot 10.
        /// </summary>
        private void back_Click(object sender, EventArgs e)
        {
            this.menu_Click(this.menu_back, e);
        }
        
        private void setButton_Click(object sender, EventArgs e)
        {
            this.OnMenuButtonClickEvent(e);
        }
        
        /// <summary>
        /// Parset combobox has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void parsetComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection gives SelectedIndex -1, which an unchecked cast turns into 255.
            byte selected = (byte)(sender as ComboBox).SelectedIndex;
            this.OnMenuComboBoxChangedEvent(selected);
        }

        #endregion
        
    }
}
