/*
 * Draws one row of four text columns (time, function, title, status) and reports when the mouse
 * enters or leaves the function and title columns. Column rectangles are recomputed on every size
 * change. OnPaint draws into them and the hit-test properties read them. Mouse hover, leave and
 * move are passed to a replaceable state object. Each state decides the next state and raises the
 * public enter and leave events, so the events come out in order as the pointer crosses the
 * columns.
 */
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool
{
    public class EventRowControl : UserControl
    {
        /// <summary>
        /// These are default (empty) rectangles until OnSizeChanged runs SetClientRectangles, so
        /// nothing is drawn and no hit test succeeds before then.
        /// </summary>
        private Rectangle timeArea;
        private Rectangle functionArea;
        private Rectangle titleArea;
        private Rectangle statusArea;

        /// <summary>
        /// The current mouse state. It is replaced with a new state object on every transition and
        /// starts as MouseLeft.
        /// </summary>
        private EventRowControlState itsState;

        public event System.EventHandler MouseHoverOverFunction;
        public event System.EventHandler MouseHoverOverTitle;
        public event System.EventHandler MouseLeaveFunction;
        public event System.EventHandler MouseLeaveTitle;

        public EventRowControl()
        {
            itsState = new MouseLeft(this);
        }

        public string Time { get; set; }
        public string Function { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, this.Time, this.Font, timeArea, this.ForeColor, TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(e.Graphics, this.Function, this.Font, functionArea, this.ForeColor, TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(e.Graphics, this.Title, this.Font, titleArea, this.ForeColor, TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(e.Graphics, this.Status, this.Font, statusArea, this.ForeColor, TextFormatFlags.VerticalCenter);
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            this.SetClientRectangles();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// The base handler isn't called in these three overrides, so the standard MouseHover,
        /// MouseLeave and MouseMove events are not raised for this control.
        /// </summary>
        protected override void OnMouseHover(System.EventArgs e)
        {
            itsState.OnMouseHover(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            itsState.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            itsState.OnMouseMove(e);
        }

        #region "Client Rectangle Setting"
        private void SetClientRectangles()
        {
            // Integer division makes px one percent of the width, rounded down. For a width of
            // 250, px is 2, giving widths 50, 60, 60 and 30; the last 50 pixels stay unused.
            // Widths under 100 give px 0 and zero-width columns.
            int px = this.ClientRectangle.Width / 100;
            int timeWidth = px * 25;
            int fnWidth = px * 30;
            int statusWidth = px * 15;

            timeArea = new Rectangle
                (
                    this.ClientRectangle.Location,
                    new Size(timeWidth, this.ClientRectangle.Height)
                );

            functionArea = new Rectangle
                (
                    new Point(timeArea.Location.X + timeArea.Width, this.ClientRectangle.Location.Y),
                    new Size(fnWidth, this.ClientRectangle.Height)
                );

            // The title column uses fnWidth, so the title and function columns are the same width
            // (30 each).
            titleArea = new Rectangle
                (
                    new Point(functionArea.Location.X + functionArea.Width, this.ClientRectangle.Location.Y),
                    new Size(fnWidth, this.ClientRectangle.Height)
                );

            statusArea = new Rectangle
                (
                    new Point(titleArea.Location.X + titleArea.Width, this.ClientRectangle.Location.Y),
                    new Size(statusWidth, this.ClientRectangle.Height)
                );
        }
        #endregion

        #region "Events for serving"

        #region "On functions"
        private void OnMouseHoverOverFunction(System.EventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call can't leave a null delegate to invoke.
            var handler = this.MouseHoverOverFunction;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnMouseHoverOverTitle(System.EventArgs e)
        {
            var handler = this.MouseHoverOverTitle;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnMouseLeaveFunction(System.EventArgs e)
        {
            var handler = this.MouseLeaveFunction;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnMouseLeaveTitle(System.EventArgs e)
        {
            var handler = this.MouseLeaveTitle;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        private bool DoesFunctionAreaContainMouse
        {
            get
            {
                // MousePosition is in screen coordinates and is converted to client coordinates
                // before it is tested against the column rectangle.
                return functionArea.Contains(this.PointToClient(MousePosition));
            }
        }

        private bool DoesTitleAreaContainMouse
        {
            get
            {
                return titleArea.Contains(this.PointToClient(Control.MousePosition));
            }
        }

        #endregion

        #region "Control states"

        /// <summary>
        /// Base state: every handler does nothing by default, and each subclass overrides only the
        /// transitions it needs.
        /// </summary>
        private abstract class EventRowControlState
        {
            protected readonly EventRowControl theControl;

            public EventRowControlState(EventRowControl control)
            {
                theControl = control;
            }

            public virtual void OnMouseHover(System.EventArgs e) { }
            public virtual void OnMouseLeave(System.EventArgs e) { }
            public virtual void OnMouseMove(System.EventArgs e) { }
        }

        private class MouseLeft : EventRowControlState
        {
            public MouseLeft(EventRowControl control)
                : base(control)
            {
            }

            /// <summary>
            /// Only a hover, not a plain move, takes the control out of this state. The function
            /// column is checked before the title column.
            /// </summary>
            public override void OnMouseHover(System.EventArgs e)
            {
                if (theControl.DoesFunctionAreaContainMouse)
                {
                    theControl.itsState = new MouseOverFunction(theControl);
                }
                else if (theControl.DoesTitleAreaContainMouse)
                {
                    theControl.itsState = new MouseOverTitle(theControl);
                }
                else
                {
                    theControl.itsState = new MouseOverDontCare(theControl);
                }
            }
        }

        /// <summary>
        /// The pointer is over the control but outside both watched columns, so no event is raised
        /// here.
        /// </summary>
        private class MouseOverDontCare : EventRowControlState
        {
            public MouseOverDontCare(EventRowControl control)
                : base(control)
            {
            }

            public override void OnMouseLeave(System.EventArgs e)
            {
                theControl.itsState = new MouseLeft(theControl);
            }

            public override void OnMouseMove(System.EventArgs e)
            {
                if (theControl.DoesTitleAreaContainMouse)
                {
                    theControl.itsState = new MouseOverTitle(theControl);
                }
                else if (theControl.DoesFunctionAreaContainMouse)
                {
                    theControl.itsState = new MouseOverFunction(theControl);
                }
            }
        }

        /// <summary>
        /// Entering this state raises MouseHoverOverFunction from the constructor, so every
        /// transition into it announces the hover.
        /// </summary>
        private class MouseOverFunction : EventRowControlState
        {
            public MouseOverFunction(EventRowControl control)
                : base(control)
            {
                theControl.OnMouseHoverOverFunction(new System.EventArgs());
            }

            public override void OnMouseLeave(System.EventArgs e)
            {
                theControl.OnMouseLeaveFunction(e);
                theControl.itsState = new MouseLeft(theControl);
            }

            public override void OnMouseMove(System.EventArgs e)
            {
                if (!theControl.DoesFunctionAreaContainMouse)
                {
                    // The leave event fires before the next state is built. If the next state is
                    // MouseOverTitle, its constructor raises the title hover, so subscribers see
                    // leave first and hover second.
                    theControl.OnMouseLeaveFunction(e);

                    if (theControl.DoesTitleAreaContainMouse)
                    {
                        theControl.itsState = new MouseOverTitle(theControl);
                    }
                    else
                    {
                        theControl.itsState = new MouseOverDontCare(theControl);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors MouseOverFunction for the title column. The constructor raises
        /// MouseHoverOverTitle, and leaving raises MouseLeaveTitle before the switch.
        /// </summary>
        private class MouseOverTitle : EventRowControlState
        {
            public MouseOverTitle(EventRowControl control)
                : base(control)
            {
                theControl.OnMouseHoverOverTitle(new System.EventArgs());
            }

            public override void OnMouseLeave(System.EventArgs e)
            {
                theControl.OnMouseLeaveTitle(e);
                theControl.itsState = new MouseLeft(theControl);
            }

            public override void OnMouseMove(System.EventArgs e)
            {
                if (!theControl.DoesTitleAreaContainMouse)
                {
                    theControl.OnMouseLeaveTitle(e);

                    if (theControl.DoesFunctionAreaContainMouse)
                    {
                        theControl.itsState = new MouseOverFunction(theControl);
                    }
                    else
                    {
                        theControl.itsState = new MouseOverDontCare(theControl);
                    }
                }
            }
        }

        #endregion
    }
}
