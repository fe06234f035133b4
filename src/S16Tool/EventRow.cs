/*
 * Holds one event's time, function, title and status texts and shows them as a row control inside
 * a panel. Rows form a chain that links back through the previous row, from which each row takes
 * its vertical position and its alternating background. CreateUI must run before Bold, UnBold or
 * Remove, since those use the control it creates. Hovering over or leaving the function or title
 * cells raises the matching bold request event with that text, so subscribers can highlight
 * related rows.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace S16Tool
{
    public class EventRow
    {
        public event Action<String> FunctionBoldOnRequest;
        public event Action<String> TitleBoldOnRequest;
        public event Action<String> FunctionBoldOffRequest;
        public event Action<String> TitleBoldOffRequest;

        private readonly String itsTime;
        private readonly String itsFunction;
        private readonly String itsTitle;
        private readonly String itsStatus;
        private EventRowControl theRow;
        private const Int32 gap = 20;
        /// <summary>
        /// Position of the first row; the constructor replaces it for every later row.
        /// </summary>
        private readonly Int32 vPos = gap;
        private EventRow prev;
        private Panel parent;
        private bool evenRow;

        /// <summary>
        /// texts needs at least four entries, in the order time, function, title, status.
        /// </summary>
        public EventRow(Panel _parent, EventRow _prev, String[] texts)
        {
            prev = _prev;
            parent = _parent;
            itsTime = texts[0];
            itsFunction = texts[1];
            itsTitle = texts[2];
            itsStatus = texts[3];
            if (prev == null)
            {
                return;
            }
            // For example, the third row sits at 20 + 20 + 20 = 60. The first row's evenRow stays
            // false, so the second row is even, the third odd, and so on.
            vPos = prev.VerticalPosition + gap;
            evenRow = !prev.IsEven;
        }

        /// <summary>
        /// Recomputed by walking the chain back to the first row, so the cost grows with the row's
        /// place in the chain.
        /// </summary>
        public Int32 VerticalPosition 
        {
            get 
            {
                if (prev == null)
                {
                    return gap;
                }
                else
                {
                    return (prev.VerticalPosition + gap);
                }
            }
        }

        public void Remove()
        {
            // Unhooks the panel handler added in CreateUI so a removed row no longer responds to
            // clicks on the panel.
            parent.MouseClick -= Parent_MouseClick;
            parent.Controls.Remove(theRow);
            theRow.Dispose();
        }

        public void Bold()
        {
            theRow.Font = Fonts.f1b;
        }

        public void UnBold()
        {
            theRow.Font = Fonts.f1;
        }

        public EventRow Previous
        {
            get
            {
                return prev;
            }
        }

        public String Time
        {
            get
            {
                return itsTime;
            }
        }

        public String Function
        {
            get
            {
                return itsFunction;
            }
        }

        public String Title
        {
            get
            {
                return itsTitle;
            }
        }

        public String Status
        {
            get
            {
                return itsStatus;
            }
        }

        public bool IsEven
        {
            get
            {
                return evenRow;
            }
        }

        private void Parent_MouseClick(object sender, MouseEventArgs e)
        {
            parent.Focus();
        }

        #region ui

        public void CreateUI()
        {
            // Stops a second control from being built and added for the same row.
            if (theRow != null)
            {
                return;
            }
            theRow = new EventRowControl();
            theRow.Location = new Point(gap, vPos);
            theRow.Size = new Size(UIParameters.EVENT_WIDTH, gap);
            theRow.Time = itsTime;
            theRow.Function = itsFunction;
            theRow.Title = itsTitle;
            theRow.Status = itsStatus;
            theRow.Font = Fonts.f1;
            theRow.BackColor = (evenRow) ? Colors.eventsBackground : Colors.defaultBackground;
            theRow.MouseClick += new MouseEventHandler(Parent_MouseClick);
            theRow.MouseHoverOverFunction += new EventHandler(functionUI_MouseHover);
            theRow.MouseHoverOverTitle += new EventHandler(titleUI_MouseHover);
            theRow.MouseLeaveFunction += new EventHandler(functionUI_MouseLeave);
            theRow.MouseLeaveTitle += new EventHandler(titleUI_MouseLeave);
            // Each row adds its own handler to the panel's click, next to the one on its control,
            // so clicking either focuses the panel.
            parent.MouseClick += new MouseEventHandler(Parent_MouseClick);
            parent.Controls.Add(theRow);
        }

        private void titleUI_MouseLeave(object sender, EventArgs e)
        {
            OnTitleEvent(itsTitle, false);
        }

        private void functionUI_MouseLeave(object sender, EventArgs e)
        {
            OnFunctionEvent(itsFunction, false);
        }

        private void titleUI_MouseHover(object sender, EventArgs e)
        {
            OnTitleEvent(itsTitle, true);
        }

        private void functionUI_MouseHover(object sender, EventArgs e)
        {
            OnFunctionEvent(itsFunction, true);
        }

        private void OnFunctionEvent(String text, bool on)
        {
            // Copying the chosen delegate to a local before the null check means the check and the
            // call see the same handler list.
            Action<String> eventRequest = (on) ? FunctionBoldOnRequest : FunctionBoldOffRequest;
            if (eventRequest != null)
            {
                eventRequest(text);
            }
        }

        private void OnTitleEvent(String text, bool on)
        {
            Action<String> eventRequest = (on) ? TitleBoldOnRequest : TitleBoldOffRequest;
            if (eventRequest != null)
            {
                eventRequest(text);
            }
        }
        #endregion
    }
}
