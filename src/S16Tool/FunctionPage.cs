/*
 * Base for pages made of a vertical stack of Fieldsets in a scrollable panel. Fieldsets are first
 * registered with AddFunction, then laid out by CreateUI or RefreshUI, which share the running
 * yPos; RemoveFunctionByName and Remove give that space back. Changed, SetDefault,
 * RestoreDeviceValue and similar calls fan out over the list in order. Print resumes on each new
 * printed page from the fieldset that ran out of room, and Leave stores the scroll position that
 * Scroll restores.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace S16Tool
{
    public abstract class FunctionPage : Page
    {
        /// <summary>
        /// The list order is the display order and the print order.
        /// </summary>
        public List<Fieldset> functionList = new List<Fieldset>();

        protected readonly Panel parentPanel;
        /// <summary>
        /// Top of the next fieldset to lay out. It starts one gap below the panel top and grows as
        /// fieldsets are placed.
        /// </summary>
        int yPos = UIParameters.FIELDGAP;
        int itsScrollPosition;
        /// <summary>
        /// The fieldset that ended the previous printed page with more to print, or null when
        /// printing starts with the first fieldset.
        /// </summary>
        Fieldset interruptedPrint;

        public FunctionPage(Panel _parent, bool _onlyconfig)
            : base(_parent, _onlyconfig)
        {
            parentPanel = _parent;
        }

        public FunctionPage(Panel parent, bool onlyConfig, bool onlyConnected)
            : base(parent, onlyConfig, onlyConnected)
        {
            parentPanel = parent;
        }

        public override sealed bool IsLeavePermitted(AppMode currentMode)
        {
            // Takes focus off any field being edited before Changed is read.
            Parent.Focus();
            if (Changed)
            {
                if (!MainForm.Question(Strings.T("Are you sure you want to continue? The unsaved changes will be lost.")))
                {
                    return false;
                }

                // Only reached when there were unsaved changes and the user agreed to lose them;
                // an unchanged page returns true without this call.
                currentMode.LeavePage(this);
                return true;
            }
            return true;
        }

        public void AddFunction(Fieldset fs)
        {
            // Only registers the fieldset; its UI is created later by CreateUI or RefreshUI.
            fs.parent = Parent;
            functionList.Add(fs);
        }

        public void CreateUI()
        {
            // Example with gap G: fieldsets of heights 100 and 50 get tops G and 2G+100, and yPos
            // ends at 3G+150. A hidden fieldset still gets its UI but takes no space.
            foreach (Fieldset fs in functionList)
            {
                fs.CreateUI(yPos);
                if (fs.Visible)
                {
                    yPos = yPos + fs.Height + UIParameters.FIELDGAP;
                }
            }

            // A freshly built page starts scrolled to the top.
            itsScrollPosition = parentPanel.VerticalScroll.Minimum;
        }

        public void RefreshUI()
        {
            foreach (Fieldset fs in functionList)
            {
                // Only fieldsets that have no UI yet are built, appended below the ones already
                // laid out.
                if (fs.BoxUI == null)
                {
                    fs.CreateUI(yPos);
                    yPos = yPos + fs.Height + UIParameters.FIELDGAP;
                }
            }
            itsScrollPosition = parentPanel.VerticalScroll.Minimum;
        }

        public void Remove()
        {
            foreach (Fieldset fs in functionList)
            {
                fs.Remove();
            }

            functionList.Clear();
            // Resets the layout so that the next CreateUI starts from the top again.
            yPos = UIParameters.FIELDGAP;
        }

        public override sealed void Resize(int width, int height)
        {
            Parent.Height = height;
            // When widening, the container grows before the fieldsets do; when narrowing, the
            // fieldsets shrink before the container does. Fieldsets get 60 less than the page
            // width, so a width of 800 gives 740.
            if (width > Parent.Width)
            {
                Parent.Width = width;
                foreach (Fieldset fs in functionList)
                {
                    fs.Resize(width - 60);
                }
            }
            else
            {
                foreach (Fieldset fs in functionList)
                {
                    fs.Resize(width - 60);
                }
                Parent.Width = width;
            }
        }

        /// <summary>
        /// Returns the first fieldset with that name, or null.
        /// </summary>
        public Fieldset FindFunctionByName(string name)
        {
            return functionList.Find(x => { return x.Name == name; });
        }

        public Line FindFirstLineByName(string name)
        {
            // Searches the fieldsets in list order and returns the first matching line, or null if
            // none matches.
            foreach (Fieldset fieldset in functionList)
            {
                Line line = fieldset.FindLineByName(name);
                if (line != null)
                {
                    return line;
                }
            }
            return null;
        }

        public void ChangedReset()
        {
            foreach (Fieldset fs in functionList)
            {
                fs.ChangedReset();
            }
        }

        public bool Changed
        {
            get
            {
                return functionList.Exists(x => { return x.Changed == true; });
            }
        }

        public void RemoveFunctionByName(string name)
        {
            Fieldset fieldSet = FindFunctionByName(name);
            if (fieldSet == null)
            {
                return;
            }

            // The height is read before the fieldset's UI is removed. Once the fieldset is out of
            // the list, the entries from index onward are the ones that sat below it.
            int extraSpace = fieldSet.Height;
            int index = functionList.IndexOf(fieldSet);
            fieldSet.Remove();
            functionList.Remove(fieldSet);
            // Moves the fieldsets below it up and gives back the removed fieldset's height, so
            // fieldsets added later are placed right after the others.
            for (int i = index; i < functionList.Count; i++)
            {
                if (functionList[i].BoxUI != null)
                {
                    // Example: if the removed fieldset is 100 high, a box at top 300 moves to 200
                    // - FIELDGAP.
                    functionList[i].BoxUI.Top -= extraSpace + UIParameters.FIELDGAP;
                }
            }
            yPos -= extraSpace + UIParameters.FIELDGAP;
        }

        public void SetDefault()
        {
            functionList.ForEach(x => { x.SetDefault(); });
        }

        public void RestoreDeviceValue()
        {
            foreach (Fieldset fs in functionList)
            {
                // Only fieldsets with changes are set back to their device values.
                if (fs.Changed)
                {
                    fs.RestoreDeviceValue();
                }
            }
        }

        public void SetDeviceValueUI()
        {
            functionList.ForEach(x => { x.SetDeviceValueUI(); });
        }

        public void Print(ref Rectangle printableArea, PrintPageEventArgs e)
        {
            foreach (Fieldset fieldset in functionList)
            {
                // Trace: page one prints fieldsets A and B, and B sets HasMorePages, so B is
                // stored and the loop stops. On the next page A is skipped and B prints again. If
                // B finishes, interruptedPrint is cleared, so C and the later fieldsets print too.
                if ((interruptedPrint == null) || (interruptedPrint == fieldset))
                {
                    fieldset.Print(ref printableArea, e);

                    if (e.HasMorePages)
                    {
                        interruptedPrint = fieldset;
                        break;
                    }

                    interruptedPrint = null;
                }
            }
        }

        public override sealed void Leave()
        {
            // Saved here and put back by Scroll when the page is shown again.
            itsScrollPosition = parentPanel.VerticalScroll.Value;
            base.Leave();
        }

        public override sealed void Scroll()
        {
            // PerformLayout applies the restored scroll value to the panel's layout.
            parentPanel.VerticalScroll.Value = itsScrollPosition;
            parentPanel.PerformLayout();
        }
    }
}
