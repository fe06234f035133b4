/*
 * Shows one group of bitmask parameters as a grid of checkboxes, with one row per MatrixLine and
 * one column per bit index. The order of calls matters. Columns are registered with AddColumn and
 * given titles with SetColumnLanguage. Rows are added with AddRow only after all columns exist.
 * CreateUI then builds a header of rotated column titles and each row's checkboxes. Rows report
 * hover over a checkbox through events that highlight the matching column title. Print either fits
 * the whole grid on the current page, with rotated titles and an x or - per cell, or asks for
 * another page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Print;
using System.Drawing.Printing;

namespace S16Tool
{
    public class MatrixFieldset : ParFieldset
    {
        /// <summary>
        /// Pixel width of each column, set by CreateHeader. MatrixLine.CreateUI reads it to place
        /// its checkboxes, so the header must be created before any row.
        /// </summary>
        public int[] aColWidth;
        /// <summary>
        /// Header labels in column order. Print reads their texts, so printing relies on
        /// CreateHeader having run.
        /// </summary>
        Label[] acolnames;


        /// <summary>
        /// Bit index in the row's value for each column. It runs parallel to ColNames and
        /// ColTitles, and rows tag each checkbox with the matching entry.
        /// </summary>
        public int[] colIndexes = new int[] { };
        string[] ColNames = new string[] { };
        /// <summary>
        /// Displayed column titles. An entry stays null until SetColumnLanguage assigns it.
        /// </summary>
        string[] ColTitles = new string[] { };

        public MatrixFieldset(string name, bool _active)
            : base(name, _active)
        {

        }

        /// <summary>
        /// Grows the three parallel arrays together by one slot each, so the same position
        /// describes one column in all of them. The title slot is left empty.
        /// </summary>
        public void AddColumn(string name, int index)
        {
            Array.Resize(ref ColNames, ColNames.Length + 1);
            Array.Resize(ref ColTitles, ColTitles.Length + 1);
            Array.Resize(ref colIndexes, colIndexes.Length + 1);

            ColNames[ColNames.Length - 1] = name;
            colIndexes[colIndexes.Length - 1] = index;
        }

        public void AddRow(string name, int def, int Id, int index)
        {
            // The column count is fixed from ColTitles.Length at this moment, so a row added
            // before a column would have too few checkboxes. lines.Count + 1 gives the row's
            // one-based position, which the row keeps as its label id.
            MatrixLine line = new MatrixLine(name, ColTitles.Length, (uint)def, Id, lines.Count + 1, index);
            line.Parent = this;
            lines.Add(line);
        }


        public override void CreateUI(int y)
        {
            // An inactive fieldset, or one without rows, builds no UI at all.
            if (lines.Count < 1 || !active)
                return;

            CreateFrame(y);
            CreateHeader();
            foreach (MatrixLine line in lines)
            {
                line.CreateUI(Ypos);
                // The row raises these with the hovered checkbox's bit index, and the handlers map
                // it back to a header label.
                line.RaiseCheckboxMoveEvent += HighlightColNameOn;
                line.RaiseCheckboxLeaveEvent += HighlightColNameOff;
                BoxUI.Height += UIParameters.LINEGAP;
                Ypos += UIParameters.LINEGAP;
            }

        }

        public void CreateHeader()
        {
            // Sizes both arrays to the current column count. After this, acolnames.Length equals
            // ColTitles.Length and the loop below can index both.
            Array.Resize(ref aColWidth, ColTitles.Length);
            Array.Resize(ref acolnames, ColTitles.Length);

            // Header labels start 15 px right of where MatrixLine starts its checkboxes (200). For
            // a title 13 px high, the column is 33 px wide. The first label then sits at x=215 and
            // the second at x=248, while the row's checkboxes sit at 200+16=216 and 233+16=249.
            int xpos = 215;

            int mw;

            int maxheight = 0;
            // The labels are vertical, so the longest title's horizontal text width becomes the
            // common label height.
            foreach (string title in ColTitles)
            {
                mw = TextRenderer.MeasureText(title, Fonts.f1).Width;
                if (maxheight < mw)
                    maxheight = mw;
            }
                

            for(int i =0; i<acolnames.Length; i++)
            {
                // Column width is the text height, now the label's thickness, plus 20 px of
                // spacing.
                aColWidth[i] = TextRenderer.MeasureText(ColTitles[i], Fonts.f1).Height + 20;
                acolnames[i] = new VerticalLabel();
                acolnames[i].Size = new Size(20, maxheight);
                acolnames[i].Text = ColTitles[i];
                acolnames[i].Font = Fonts.f1;
                acolnames[i].ForeColor = Colors.seltelorRed;
                acolnames[i].Location = new Point(xpos, 30);

                xpos += aColWidth[i];

                BoxUI.Controls.Add(acolnames[i]);
            }

            // The frame and the layout cursor both move down past the header before the rows are
            // placed.
            BoxUI.Height += UIParameters.LINEGAP + maxheight;
            Ypos += UIParameters.LINEGAP + maxheight;
        }

        private void HighlightColNameOn(int value)
        {
            // value comes from a checkbox Tag taken from colIndexes, so it is found. If two
            // columns share a bit index, the first one is highlighted.
            int index = Array.IndexOf(colIndexes, value);
            acolnames[index].BackColor = Colors.seltelorRed;
            acolnames[index].ForeColor = Color.White;
        }

        /// <summary>
        /// Restores the header label to its unhighlighted colours.
        /// </summary>
        private void HighlightColNameOff(int value)
        {
            int index = Array.IndexOf(colIndexes, value);
            acolnames[index].BackColor = Colors.defaultBackground;
            acolnames[index].ForeColor = Colors.seltelorRed;
        }

        
        public override void Print(ref Rectangle PrintableArea, PrintPageEventArgs e)
        {
            if (lines.Count == 0)
                return;

            int maxheight = CalculateHeaderHeight(e);

            // The whole grid must fit: one line per row, plus one more line, plus half a line,
            // plus the header. For example, 4 rows with a line height of 20 and a 60 px header
            // need 100+10+60=170 px. If that does not fit, the method sets HasMorePages and
            // returns without drawing or shrinking PrintableArea.
            if(PrintParameters.LINE_HEIGHT * (lines.Count + 1) + PrintParameters.LINE_HEIGHT/2 + maxheight > PrintableArea.Size.Height )
            {
                e.HasMorePages = true;
                return;
            }

            PrintFrame(ref PrintableArea, maxheight + PrintParameters.LINE_HEIGHT / 2, e, lines.Count);
            PrintHeader(ref PrintableArea, e, maxheight);

            // Moves the area below the header. Each row then moves it down by one line as it
            // prints, and the final call adds one more default step after the grid.
            DecreasePrintArea(ref PrintableArea,PrintParameters.LINE_HEIGHT / 2 + maxheight);

            foreach (MatrixLine line in lines)
                line.Print(ref PrintableArea, e);


            DecreasePrintArea(ref PrintableArea);
        }

        /// <summary>
        /// Measures the printed header height as the widest title's text width, because the titles
        /// are printed rotated. Convert.ToInt32 rounds to the nearest integer.
        /// </summary>
        private int CalculateHeaderHeight(PrintPageEventArgs e)
        {
            float maxHeight = 0;

            foreach (Label ul in acolnames)
            {
                float stringHeight = e.Graphics.MeasureString(ul.Text, PrintParameters.FONT).Width;
                if (maxHeight < stringHeight)
                    maxHeight = stringHeight;
            }

            return Convert.ToInt32(maxHeight);
        }

        private void PrintHeader(ref Rectangle PrintableArea, PrintPageEventArgs e, int maxHeight)
        {
            // After a -90° rotation, a world point (a, b) lands at device (b, -a). The first
            // coordinate below is therefore the negated device y of the text start (area top +
            // maxHeight), and the second is the device x. The text then runs upward to the area's
            // top edge.
            e.Graphics.RotateTransform(-90);
           
            for (int i = 0; i < acolnames.Length; i++)
            {
                // Column x matches MatrixLine.Print's cell x minus 3, so each title sits above its
                // x/- marks.
                e.Graphics.DrawString(acolnames[i].Text, PrintParameters.FONT, PrintParameters.BRUSH, new Point(-PrintableArea.Location.Y - maxHeight, PrintableArea.Location.X + (i + 9) * (2 * PrintParameters.GEN_SPACE / 3)));
            }
            // Turns the rotation back so that later drawing on the page is upright again.
            e.Graphics.RotateTransform(90);
             
        }
        /// <summary>
        /// Sets the title of the first column with this name, and does nothing if no column
        /// matches. Labels copy the title in CreateHeader, so this must run before the UI is built.
        /// </summary>
        public void SetColumnLanguage(string name, string title)
        {
            for(int i = 0; i<ColNames.Length;i++)
            {
                if(ColNames[i] == name)
                {
                    ColTitles[i] = title;
                    break;
                }
            }
        }
    }
}
