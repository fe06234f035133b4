/*
 * Abstract base for a titled group of lines, shown in a GroupBox on a parent control and printed
 * as a framed box. Lines are added with AddLine, which makes this fieldset their parent. A
 * subclass's CreateUI calls PrepareLines to pick and sort the lines with a positive Order, then
 * CreateFrame, then CreateLinesUI, which stacks the lines and grows the box as it goes. parent
 * must be set before CreateFrame, because the box's width comes from it. The reset, default and
 * device-value methods pass the call on to every line, and Print places the whole fieldset as one
 * block on the page.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using Print;

namespace S16Tool
{
    public abstract class Fieldset
    {
        /// <summary>
        /// Comparer used to sort linesToShow in PrepareLines.
        /// </summary>
        private static IComparer<Line> defaultComparer = new CompareLinesByOrder();

        private String name;
        private String title = "unknown";
        private bool changed;
        private bool visible;

        /// <summary>
        /// An inactive fieldset is neither built by PrepareLines nor printed.
        /// </summary>
        protected bool active = true;
        public Control parent;
        public readonly List<Line> lines = new List<Line>();
        /// <summary>
        /// Set by PrepareLines and read by CreateLinesUI and Print.
        /// </summary>
        protected List<Line> linesToShow;

        /// <summary>
        /// Running y offset of the next line inside the box, advanced by CreateLinesUI.
        /// </summary>
        protected Int32 Ypos = UIParameters.MARGIN_TOP;

        public GroupBox BoxUI = null;

        public Fieldset(String _name)
        {
            this.name = _name;
        }

        public abstract void CreateUI(Int32 y);

        /// <summary>
        /// Null lines are ignored, but duplicates are not checked and would be added twice.
        /// </summary>
        public virtual void AddLine(Line line)
        {
            if (line == null)
            {
                return;
            }
            line.Parent = this;
            lines.Add(line);
        }

        #region ui
        public void PanelClick(Object sender, EventArgs e)
        {
            BoxUI.Focus();
        }
        #endregion

        #region properties

        public Int32 Height
        {
            get
            {
                // Before CreateFrame there is no box, so the height is reported as 0.
                if (BoxUI != null)
                {
                    return BoxUI.Height;
                }
                return 0;
            }
        }

        public String Name
        {
            get
            {
                return name;
            }
        }

        public String Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                // Keeps the caption of an already built box in step with the title.
                if (BoxUI != null)
                {
                    BoxUI.Text = title;
                }
            }
        }

        public bool Changed
        {
            get
            {
                return changed;
            }
            set
            {
                changed = value;
                // Setting false is turned back to true while any line still reports a change, so
                // the fieldset clears only once all its lines have.
                if (!changed)
                {
                    foreach (Line l in lines)
                    {
                        if (l.Changed)
                        {
                            changed = true;
                        }
                    }
                }
                // Needs BoxUI to exist. Blue marks a change, and red is the colour CreateFrame
                // gives the frame.
                if (changed)
                {
                    BoxUI.ForeColor = Colors.changedBlue;
                }
                else
                {
                    BoxUI.ForeColor = Colors.seltelorRed;
                }
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
        }

        public bool Active
        {
            get
            {
                return active;
            }
        }

        #endregion properties

        public Line FindLineByName(string name)
        {
            return lines.Find(x => x.Name == name);
        }

        public void Remove()
        {
            lines.Clear();
            // With no box built, clearing the line list is all that is needed.
            if (BoxUI == null) 
            {
                return;
            }
            foreach (Control c in BoxUI.Controls)
            {
                c.Dispose();
            }
            BoxUI.Dispose();
            this.parent.Controls.Remove(BoxUI);
        }

        public void Resize(Int32 width)
        {
            if (BoxUI != null)
            {
                BoxUI.Width = width;
            }
        }

        public void ChangedReset()
        {
            foreach (Line l in lines)
            {
                l.Changed = false;
            }
        }

        public void SetDefault()
        {
            foreach (Line l in lines)
            {
                l.SetDefault();
            }
        }

        public void SetDeviceValueUI()
        {
            foreach (Line l in lines)
            {
                l.SetDeviceValueUI();
            }
        }

        public void RestoreDeviceValue()
        {
            foreach (Line l in lines)
            {
                // Only lines marked as changed are put back to their device value.
                if (l.Changed)
                {
                    l.RestoreDeviceValue();
                }
            }
        }

        public virtual void Print(ref Rectangle printableArea, PrintPageEventArgs e)
        {
            // Nothing is printed for an inactive fieldset or one with no lines to show.
            if (!active || linesToShow.Count == 0)
            {
                return;
            }
            //This var is used to know the space the fieldset will take
            int fieldsetHeight = (PrintParameters.LINE_HEIGHT * (linesToShow.Count + 1));
            // The whole box, a title line plus one line per shown line, must fit. For example, 5
            // lines at a line height of 20 need 120 pixels. If it does not fit, more pages are
            // requested and nothing is drawn here.
            if (fieldsetHeight > (printableArea.Size.Height))
            {
                //The fieldset is higher than the remaining space
                //So the fieldset will start in a new page
                e.HasMorePages = true;
                return;
            }
            //Print the fieldset frame with the lines
            this.PrintFrame(ref printableArea, 0, e, linesToShow.Count);
            //Print lines
            foreach (ParamLine l in this.linesToShow)
            {
                // Every shown line must be a ParamLine, because the foreach casts each line to
                // that type.
                l.Print(ref printableArea, e);
            }

            // After the lines, moves the area down by one more line height.
            DecreasePrintArea(ref printableArea);
        }

        protected void CreateFrame(Int32 yPosition)
        {
            this.BoxUI = new GroupBox();
            this.BoxUI.Text = title;
            this.BoxUI.Font = Fonts.f1b;
            this.BoxUI.Location = new Point(30, yPosition);
            this.BoxUI.ForeColor = Colors.seltelorRed;
            // The box spans the parent's width less 30 pixels on each side, matching its left
            // offset of 30.
            this.BoxUI.Width = this.parent.Width - 60;
            // This starting height holds the caption; CreateLinesUI adds to it for each line.
            this.BoxUI.Height = 30;
            this.BoxUI.MouseClick += new MouseEventHandler(PanelClick);
            this.parent.Controls.Add(this.BoxUI);
            this.visible = true;
        }

        protected bool PrepareLines()
        {
            if (!active)
            {
                return false;
            }
            //First list the elements, which have to show on the UI
            linesToShow = lines.FindAll(x => x.Order > 0);
            // Lines with an Order of 0 or less stay hidden. The rest are sorted for display and
            // printing.
            linesToShow.Sort(defaultComparer);
            // The result counts all lines, not only shown ones, so a fieldset whose lines are all
            // hidden still builds an empty frame.
            return (lines.Count > 0);
        }

        protected virtual void CreateLinesUI()
        {
            // Order values act as group numbers, and half a gap is inserted whenever a line's
            // Order exceeds the last one seen. For example, orders 1, 1, 2 with a LINEGAP of 30
            // put the lines at Ypos, Ypos + 30 and Ypos + 75, and the box grows by 105.
            int groupOrder = 1;
            //List them according the order property
            foreach (Line l in this.linesToShow)
            {
                //If it's the first line of a new group augment the space
                if (groupOrder < l.Order)
                {
                    groupOrder = l.Order;
                    this.Ypos += UIParameters.LINEGAP / 2;
                    this.BoxUI.Height += UIParameters.LINEGAP / 2;
                }
                l.CreateUI(Ypos);
                Ypos += UIParameters.LINEGAP;
                this.BoxUI.Height += UIParameters.LINEGAP;
            }
        }

        public static void DecreasePrintArea(ref Rectangle printablearea)
        {
            DecreasePrintArea(ref printablearea, PrintParameters.LINE_HEIGHT);
        }

        public static void DecreasePrintArea(ref Rectangle printablearea, int pixels)
        {
            // Rectangle is a struct, so the ref argument is replaced by a new one moved down and
            // shortened by pixels, with its width kept.
            printablearea = new Rectangle(
                printablearea.Location.X,
                printablearea.Location.Y + pixels,
                printablearea.Size.Width,
                printablearea.Size.Height - pixels
            );
        }

        /// <summary>
        /// Print the fieldset frame (the rectangle that surrounds the fieldset).
        /// </summary>
        /// <param name="PrintableArea">The printable area.</param>
        /// <param name="headerHeightInPixels">
        /// When the fieldset contains special headers, the margin must be increased.
        /// This parameter choose how much must to be increased in pixels.</param>
        /// <param name="e">The PrintPageEventArgs object.</param>
        /// <param name="lineCount">The number of lines to be printed.</param>
        protected void PrintFrame(ref Rectangle PrintableArea, int headerHeightInPixels, PrintPageEventArgs e,
            int lineCount)
        {
            // Calcule the fieldset's area: Number of lines * LineHeight + the title line height.
            Rectangle FieldsetArea = new Rectangle(PrintableArea.Location.X, PrintableArea.Location.Y,
                PrintableArea.Size.Width, ((lineCount + 1) * PrintParameters.LINE_HEIGHT) + headerHeightInPixels);
            // Draw the surrounding rectangle.
            e.Graphics.DrawRectangle(PrintParameters.PEN, FieldsetArea);
            // Draw a line that splits the title from the fieldset lines.
            e.Graphics.DrawLine(PrintParameters.PEN,
                PrintableArea.Location.X,
                PrintableArea.Location.Y + PrintParameters.LINE_HEIGHT,
                PrintableArea.Location.X + FieldsetArea.Width,
                PrintableArea.Location.Y + PrintParameters.LINE_HEIGHT);
            // Draw the fieldset title
            e.Graphics.DrawString(this.Title, PrintParameters.FONT_BOLD, PrintParameters.BRUSH,
                new Point(PrintableArea.Location.X + 5, PrintableArea.Location.Y + 2));
            // Decrease the printable area (In order to write the fieldset's lines)
            Fieldset.DecreasePrintArea(ref PrintableArea);
        }
    }
}
