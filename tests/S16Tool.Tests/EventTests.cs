using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using S16Tool;
using Xunit;

namespace S16Tool.Tests
{
    [Collection("gui")]
    public class EventTests
    {
        [Fact]
        public void RefreshShowsTheTripsTheDeviceRecorded()
        {
            MainForm form = OpenEventPage();
            // The log may still be empty just after connecting, so this refreshes until a trip
            // shows or 90 seconds pass.
            EventRowControl[] rows = RefreshUntilEventsShown(form);
            Assert.NotEmpty(rows);
            for (int i = 0; i < rows.Length; i++)
            {
                // Row times are text with millisecond precision, parsed in the invariant culture
                // so the machine's date settings do not matter.
                DateTime time = DateTime.ParseExact(rows[i].Time, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                Assert.InRange(time, DateTime.Now.AddHours(-1), DateTime.Now.AddMinutes(1));
                Assert.Equal("Protection 1", rows[i].Function);
                Assert.Equal("Trip event", rows[i].Title);
                // Every row is a trip of the same function and differs only in its state.
                Assert.Contains(rows[i].Status, new[] { "On", "Off" });
                // A trip and its reset follow each other.
                if (i > 0)
                {
                    // Consecutive rows must alternate: On, Off, On passes, while On, On fails.
                    Assert.NotEqual(rows[i - 1].Status, rows[i].Status);
                }
            }
        }

        [Fact]
        public void ClearEmptiesTheDeviceLogAndTheList()
        {
            MainForm form = OpenEventPage();
            // Taken before the clear so that the later refresh can tell old entries from new ones.
            DateTime cleared = DateTime.Now;
            // Makes the recorded dialog sink answer Yes to the confirmation that the clear asks
            // for.
            Gui.Answer = true;
            Request(form, "Clear events");
            // The sink records dialogs as caption, colon, text, so the confirmation appears as
            // "Question: ...".
            Assert.Contains(Gui.Dialogs, x => x.StartsWith("Question: "));
            // After the clear the list holds no rows, and the placeholder label is shown instead.
            Assert.Empty(Gui.Run(() => Rows(form)));
            Assert.True(Gui.Run(() => NoEventsLabel(form).Visible));

            // Only a trip recorded after the clear may show.
            Request(form, "Refresh");
            EventRowControl[] rows = Gui.Run(() => Rows(form));
            // An entry stamped up to two seconds before the clear is still accepted: a row at
            // cleared minus 1.5 s passes, one at minus 3 s fails.
            Assert.All(rows, x => Assert.True(DateTime.ParseExact(x.Time, "yyyy-MM-dd HH:mm:ss.fff",
                CultureInfo.InvariantCulture) > cleared.AddSeconds(-2)));
            // The placeholder shows exactly when the list is empty, whether or not a new trip
            // arrived in the meantime.
            Assert.Equal(rows.Length == 0, Gui.Run(() => NoEventsLabel(form).Visible));
        }

        [Fact]
        public void ExportWritesTheRowsShownAndReportsAFolderThatCannotBeWritten()
        {
            MainForm form = OpenEventPage();
            EventRowControl[] rows = RefreshUntilEventsShown(form);
            // A fresh name in the temp folder, so that runs do not collide.
            string file = Path.Combine(Path.GetTempPath(), "events-" + Guid.NewGuid().ToString("N") + ".txt");
            // The folder named by a new GUID does not exist, so writing there fails and the window
            // has to report it.
            string unwritable = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "events.txt");
            try
            {
                Export(form, file);
                string[] lines = File.ReadAllLines(file);
                // Each exported line is split at runs of two or more whitespace characters and
                // must give the row's four columns in the shown order; a field containing a double
                // space would split into extra columns.
                Assert.Equal(rows.Select(x => new[] { x.Time, x.Function, x.Title, x.Status }),
                    lines.Select(x => Regex.Split(x, @"\s{2,}")));

                // Replaces the sink set by the first Export with one that answers the unwritable
                // path.
                Export(form, unwritable);
                Assert.Contains("Error: The events cannot be exported to " + unwritable, Gui.Dialogs);
            }
            finally
            {
                // Clears the dialog sink so that later tests' file dialogs are not answered with
                // this path.
                MainForm.ModalSink = null;
                // File.Delete does not throw for a missing file, so cleanup works even if nothing
                // was written.
                File.Delete(file);
            }
        }

        [Fact]
        public void PrintMenuOpensTheLedTitleFormThatCentresTheTypedTitles()
        {
            MainForm form = Gui.ConnectToStandIn();
            LedTitleForm titles = Gui.Run(() =>
            {
                // Clicking the print menu must open the title form without changing the current
                // page.
                Page current = form.itsCurrentPage;
                Assert.True(form.menu.print_menu.Visible);
                Gui.Click(form.menu.print_menu);
                Assert.Same(current, form.itsCurrentPage);
                // Single fails unless exactly one title form is open.
                return Application.OpenForms.OfType<LedTitleForm>().Single();
            });
            // Titles of different lengths check that centring does not depend on text width.
            string[] typed = { "I>", "Breaker open", "Earth fault protection" };
            // The page is drawn into an 850 x 1100 bitmap, matching the page bounds passed below.
            using (var page = new Bitmap(850, 1100))
            {
                Gui.Run(() =>
                {
                    // Ordering by TabIndex puts typed[i] into the box with the i-th tab stop.
                    TextBox[] boxes = Gui.All<TextBox>(titles).OrderBy(x => x.TabIndex).ToArray();
                    for (int i = 0; i < typed.Length; i++)
                    {
                        boxes[i].Text = typed[i];
                    }
                    using (Graphics graphics = Graphics.FromImage(page))
                    {
                        graphics.Clear(Color.White);
                        // The print handler is called directly with a null sender and margin
                        // bounds starting at (100, 100), the point the boxes are measured from
                        // below.
                        titles.PrintTitles(null, new PrintPageEventArgs(graphics, new Rectangle(100, 100, 650, 900),
                            new Rectangle(0, 0, 850, 1100), new PageSettings()));
                    }
                });
                // The boxes are 200 x 50 and stacked from the margin; the ink of each title, inside
                // the box's border, is centred in it.
                for (int i = 0; i < typed.Length; i++)
                {
                    // Box i spans x 100 to 300 and y 100 + 50i to 150 + 50i; the area is inset by
                    // 3 pixels on each side (194 x 44) so that the border is not counted as ink.
                    Rectangle ink = InkBounds(page, new Rectangle(103, 103 + i * 50, 194, 44));
                    // The horizontal centre of each box is 100 + 200 / 2 = 200, with 2 pixels of
                    // tolerance.
                    Assert.InRange(ink.Left + ink.Width / 2.0, 200 - 2, 200 + 2);
                    // The vertical centre is 100 + 25 + 50i, giving 125, 175 and 225, with 4
                    // pixels of tolerance.
                    Assert.InRange(ink.Top + ink.Height / 2.0, 125 + i * 50 - 4, 125 + i * 50 + 4);
                }
            }
        }

        [Theory]
        [InlineData(2, 31)]
        [InlineData(2, 48)]
        public void EventBlockRefusesBytesNotOfItsLength(int count, int length)
        {
            var block = new EventBlock(0, count, 0);
            // Both wrong lengths are refused outright and leave Events empty rather than partly
            // filled.
            Assert.False(block.SetBytes(new byte[length]));
            Assert.Empty(block.Events);
        }

        [Fact]
        public void S16EventDecodesValueChannelQualityAndTime()
        {
            // The first four bytes are the raw value, the next two a little-endian channel index
            // of 3, and 0xFF 0xFF a signed quality of -1.
            byte[] record = { 1, 0, 0, 0, 3, 0, 0xFF, 0xFF, 26, 12, 13, 16, 46, 24, 0xE7, 0x03 };
            var ev = new S16Event(record);
            Assert.Equal(new byte[] { 1, 0, 0, 0 }, ev.value);
            Assert.Equal(3, ev.channelIndex);
            Assert.Equal(-1, ev.quality);
            // The six time bytes give the year counted from 2000, then month, day, hour, minute
            // and second; 0xE7 0x03 read little-endian is 0x03E7 = 999 milliseconds.
            Assert.Equal(new DateTime(2026, 12, 13, 16, 46, 24, 999), ev.timeStamp);
        }

        /// <summary>
        /// A window connected to device 1 that shows its events page; showing it has read the events.
        /// </summary>
        static MainForm OpenEventPage()
        {
            MainForm form = Gui.ConnectToStandIn();
            // menu_5 opens the events page. Showing the page sends a read, so the click is wrapped
            // to wait for that request to finish.
            WaitForRequest(form, () => Gui.Click(form.menu.menu_5));
            Gui.Run(() => Assert.Same(form.itsEventPage, form.itsCurrentPage));
            return form;
        }

        /// <summary>
        /// The simulation trips within seconds of its start, and again within a minute of a clear.
        /// </summary>
        static EventRowControl[] RefreshUntilEventsShown(MainForm form)
        {
            // Caps the loop at 90 seconds, which leaves room for the minute a trip can take after
            // a clear.
            DateTime end = DateTime.Now.AddSeconds(90);
            EventRowControl[] rows = Gui.Run(() => Rows(form));
            // After the deadline this returns whatever is shown, possibly no rows; callers assert
            // on the result.
            while (rows.Length == 0 && DateTime.Now < end)
            {
                // Pauses a second between refreshes so that the simulation has time to log a trip.
                Thread.Sleep(1000);
                Request(form, "Refresh");
                rows = Gui.Run(() => Rows(form));
            }
            return rows;
        }

        static void Request(MainForm form, string button)
        {
            // Buttons of the button box are labels matched by text; Single throws if no label, or
            // more than one, has that text.
            WaitForRequest(form, () => Gui.Click(Gui.All<Label>(form.itsButtonBox).Single(x => x.Text == button)));
        }

        /// <summary>
        /// Runs the action and waits until the window has shown the result of the request it sent:
        /// the busy message comes and goes.
        /// </summary>
        static void WaitForRequest(MainForm form, Action action)
        {
            var messages = new List<string>();
            // Runs on the window thread whenever the text changes, recording each message,
            // including the empty one that clears it.
            EventHandler record = (sender, e) => messages.Add(form.actualMessage.Text);
            Gui.Run(() =>
            {
                // Subscribes in the same Invoke as the action, so no change made by the click can
                // be missed.
                form.actualMessage.TextChanged += record;
                action();
            });
            // Done once the message has changed at least twice and is now empty: set busy, then
            // cleared. A request that never shows a message times out after 30 seconds.
            Gui.WaitFor(() => messages.Count >= 2 && messages.Last() == "");
            // Unsubscribing keeps the handler from recording the next request's messages.
            Gui.Run(() => form.actualMessage.TextChanged -= record);
        }

        static void Export(MainForm form, string file)
        {
            // Installs the sink that answers the save dialog with the file path before the click
            // opens it.
            Gui.AnswerDialogs(file);
            Gui.Run(() => Gui.Click(Gui.All<Label>(form.itsButtonBox).Single(x => x.Text == "Export to file")));
        }

        static EventRowControl[] Rows(MainForm form)
        {
            return Gui.All<EventRowControl>(form.events_container).ToArray();
        }

        static Label NoEventsLabel(MainForm form)
        {
            return form.events_container.Controls.OfType<Label>().Single(x => x.Text == "No events");
        }

        static Rectangle InkBounds(Bitmap page, Rectangle area)
        {
            // Sentinels: any dark pixel lowers left and top below int.MaxValue and raises right
            // and bottom above -1.
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int x = area.Left; x < area.Right; x++)
            {
                for (int y = area.Top; y < area.Bottom; y++)
                {
                    // A pixel counts as ink when its brightness is under 0.5; white is 1.0 and
                    // black 0.
                    if (page.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        left = Math.Min(left, x);
                        top = Math.Min(top, y);
                        right = Math.Max(right, x);
                        bottom = Math.Max(bottom, y);
                    }
                }
            }
            // right stays -1 only when no pixel in the area was dark.
            Assert.True(right >= 0, "no title drawn in " + area);
            // FromLTRB takes exclusive right and bottom edges, so one is added: ink in columns 190
            // to 209 gives a width of 20.
            return Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }
    }
}
