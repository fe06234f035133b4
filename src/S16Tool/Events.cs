/*
 * Keeps the event rows shown in a scrolling panel, a count of events left out of the list, and a
 * placeholder label shown while there are no rows. Add builds a row object linked to the previous
 * row. CreateUI hides the placeholder, builds each row's controls and scrolls to the bottom. Each
 * row raises bold and unbold requests that carry a function or title text, and the handlers
 * restyle every row whose Function or Title equals that text. Clear removes all rows and brings
 * the placeholder back, and Export appends the rows to a text file.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace S16Tool
{
    public class Events
    {
        readonly Panel parent;
        readonly Label noEventsTitle;
        /// <summary>
        /// Only counted, never shown as a row; Clear resets it to zero and NumberOfHiddenEvents
        /// reads it.
        /// </summary>
        int hiddenEventsCount;
        readonly List<EventRow> eventList = new List<EventRow>();

        /// <summary>
        /// The placeholder label goes onto the panel at once and stays visible until CreateUI hides
        /// it.
        /// </summary>
        public Events(Panel parent)
        {
            this.parent = parent;
            noEventsTitle = new Label();
            noEventsTitle.Text = Strings.T("No events");
            noEventsTitle.Font = new Font("Verdana", 22, (FontStyle.Bold | FontStyle.Italic), GraphicsUnit.Point, 0);
            noEventsTitle.ForeColor = Color.Gray;
            noEventsTitle.Location = new Point(20, 20);
            noEventsTitle.AutoSize = true;
            noEventsTitle.Visible = true;

            parent.Controls.Add(noEventsTitle);
        }

        public void Add(string[] eventText)
        {
            // Each new row is handed the current last row as its predecessor; the first row gets
            // null.
            EventRow eventAbove = eventList.Count > 0 ? eventList[eventList.Count - 1] : null;

            var newEvent = new EventRow(parent, eventAbove, eventText);
            // Subscribing here lets a request from one row restyle all rows that share its
            // function or title.
            newEvent.FunctionBoldOnRequest += newEvent_FunctionBoldOnRequest;
            newEvent.TitleBoldOnRequest += newEvent_TitleBoldOnRequest;
            newEvent.FunctionBoldOffRequest += newEvent_FunctionBoldOffRequest;
            newEvent.TitleBoldOffRequest += newEvent_TitleBoldOffRequest;

            eventList.Add(newEvent);
        }

        public void AddHidden()
        {
            hiddenEventsCount++;
        }

        public void Clear()
        {
            // Layout is suspended while the rows remove themselves and resumed with a forced pass,
            // so the panel is laid out once rather than after each removal.
            parent.SuspendLayout();
            foreach (var evrow in eventList)
            {
                evrow.Remove();
            }

            eventList.Clear();
            hiddenEventsCount = 0;
            noEventsTitle.Visible = true;
            parent.ResumeLayout(true);
        }

        public bool Export(string fileName)
        {
            try
            {
                // File.AppendText adds to an existing file instead of overwriting it, so exporting
                // twice to the same name repeats the content.
                using (StreamWriter sw = File.AppendText(fileName))
                {
                    foreach(var evrow in eventList)
                    {
                        // Columns are padded to widths of 25, 26 and 26 characters; PadRight never
                        // truncates, so a longer value pushes the later columns to the right.
                        string transientStr = evrow.Time.PadRight(25);
                        transientStr += evrow.Function.PadRight(26);
                        transientStr += evrow.Title.PadRight(26);
                        transientStr += evrow.Status;

                        sw.WriteLine(transientStr);
                    }
                }
            }
            catch(System.Exception exc) when (exc is IOException || exc is System.UnauthorizedAccessException)
            {
                Log.General(exc.Message);
                return false;
            }
            return true;
        }

        void BoldEventByFunction(string function, bool on)
        {
            // Matching is exact, case-sensitive equality, and every matching row is changed, not
            // only the row that raised the request.
            List<EventRow> searchResult = eventList.FindAll(x => x.Function == function);
            SetEventsBold(on, searchResult);
        }

        void BoldEventByTitle(string title, bool on)
        {
            List<EventRow> searchResult = eventList.FindAll(x => x.Title == title);
            SetEventsBold(on, searchResult);
        }
        void SetEventsBold(bool on, List<EventRow> rows)
        {
            parent.SuspendLayout();
            if (on == true)
            {
                BoldEvents(rows);
            }
            else
            {
                UnBoldEvents(rows);
            }
            parent.ResumeLayout(true);
        }

        void BoldEvents(List<EventRow> rows)
        {
            foreach (EventRow row in rows)
            {
                row.Bold();
            }
        }

        void UnBoldEvents(List<EventRow> rows)
        {
            foreach (EventRow row in rows)
            {
                row.UnBold();
            }
        }

        /// <summary>
        /// The off handlers unbold and the on handlers bold all rows whose title or function
        /// matches the given text.
        /// </summary>
        void newEvent_TitleBoldOffRequest(string text)
        {
            BoldEventByTitle(text, false);
        }

        void newEvent_FunctionBoldOffRequest(string text)
        {
            BoldEventByFunction(text, false);
        }

        void newEvent_TitleBoldOnRequest(string text)
        {
            BoldEventByTitle(text, true);
        }

        void newEvent_FunctionBoldOnRequest(string text)
        {
            BoldEventByFunction(text, true);
        }

        public int NumberOfEvents
        {
            get
            {
                return eventList.Count;
            }
        }

        public int NumberOfHiddenEvents
        {
            get { return hiddenEventsCount; }
        }

        public void CreateUI()
        {
            parent.SuspendLayout();
            noEventsTitle.Visible = false;
            foreach (var evrow in eventList)
            {
                evrow.CreateUI();
            }
            parent.ResumeLayout(true);
            // Scrolling to the maximum after layout resumes brings the newest rows into view;
            // PerformLayout then refreshes the panel after the scroll change.
            parent.VerticalScroll.Value = parent.VerticalScroll.Maximum;
            parent.PerformLayout();
        }

        public void RemoveUI()
        {
            // Clear makes the placeholder visible again, and it is then taken off the panel, so
            // the panel ends with neither rows nor placeholder.
            Clear();
            parent.Controls.Remove(noEventsTitle);
        }

        public void SetLanguage()
        {
            // Reloads the translated placeholder text after a language change.
            noEventsTitle.Text = Strings.T("No events");
        }
    }
}
