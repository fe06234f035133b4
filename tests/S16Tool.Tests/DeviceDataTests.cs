/*
 * Checks device information, clock setting, system settings, printing, on-line values and counters
 * against device 1 reached through Gui.ConnectToStandIn. It also covers the parsing of settings
 * blocks and on-line answers, plus layout and painting cases that need no device. Some tests
 * change the device's state directly: StandInDevice takes the first entry of the private devices
 * list of Gui.Device.Value, and StandInDeviceField reads its fields by reflection. The helpers
 * read shown values from pages, turn clock and counter text into numbers, and build byte blocks in
 * the layouts SystemSettings and Online expect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using S16Tool;
using Xunit;

namespace S16Tool.Tests
{
    /// <summary>
    /// Device information, clock, system settings, on-line values and counters.
    /// </summary>
    [Collection("gui")]
    public class DeviceDataTests
    {
        const BindingFlags PRIVATE = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void DeviceInformationShowsTheLiveStatusOfTheDevice()
        {
            MainForm form = Gui.ConnectToStandIn();
            Gui.Run(() => form.menu.OpenMenuItem(form.itsDeviceInformationPage));
            // The uptime must first appear, then grow past the first reading, which shows the page
            // keeps refreshing.
            Gui.WaitFor(() => Gui.Shown(form.itsDeviceInformationPage, "uptime") != "");
            string uptime = Gui.Run(() => Gui.Shown(form.itsDeviceInformationPage, "uptime"));
            Gui.WaitFor(() => TimeSpan.Parse(Gui.Shown(form.itsDeviceInformationPage, "uptime")) > TimeSpan.Parse(uptime));
            Gui.Run(() =>
            {
                Assert.Equal("No Alarm", Gui.Shown(form.itsDeviceInformationPage, "faultRelay"));
                Assert.EndsWith(" °C", Gui.Shown(form.itsDeviceInformationPage, "currentTemperature"));
                Assert.Equal("S16-SAMPLE-ORDER", Gui.Shown(form.itsDeviceInformationPage, "orderCode"));
                Assert.Equal(statusValue.OK, form.menu.DeviceState.value);
            });
        }

        [Fact]
        public void SetDeviceTimeMovesTheDeviceClockToThePcTime()
        {
            MainForm form = Gui.ConnectToStandIn();
            // A clock offset of -400 days puts the device far from the PC's time, so more than a
            // day's difference shows before button 1 sets the time.
            StandInDeviceField("clockOffset").SetValue(StandInDevice(), TimeSpan.FromDays(-400));
            Gui.Run(() => form.menu.OpenMenuItem(form.itsDeviceInformationPage));
            Gui.WaitFor(() => DeviceClockError(form) > TimeSpan.FromDays(1));
            Gui.Run(() => form.itsDeviceInformationPage.PerformButtonFunction(1));
            Gui.WaitFor(() => DeviceClockError(form) < TimeSpan.FromSeconds(5));
            Assert.Contains("Information: The device time has been set", Gui.Dialogs);
        }

        [Fact]
        public void ChangedStationNameIsWrittenAndShownAfterTheRestart()
        {
            MainForm form = Gui.ConnectToStandIn();
            Gui.Run(() => form.menu.OpenMenuItem(form.itsSettingsPage));
            // Waits until both pages show the same name, so the original is read only after both
            // have loaded.
            Gui.WaitFor(() => StationName(form) == Gui.Shown(form.itsDeviceInformationPage, "stationName"));
            string original = Gui.Run(() => StationName(form));
            // The second write puts the original back, leaving the device as found; each write is
            // awaited on both pages.
            foreach (string name in new[] { "Tested station", original })
            {
                Gui.Run(() =>
                {
                    form.itsSettingsPage.FindFirstLineByName("station_name").ValueString = name;
                    form.itsSettingsPage.PerformMenuButtonFunction();
                });
                Gui.WaitFor(() => Gui.Shown(form.itsDeviceInformationPage, "stationName") == name && StationName(form) == name);
            }
            Assert.DoesNotContain(Gui.Dialogs, x => x.StartsWith("Error"));
        }

        [Fact]
        public void PrintSettingsShowsThePageInAPrintPreview()
        {
            MainForm form = Gui.ConnectToStandIn();
            var documents = new List<string>();
            int pages = 0;
            // ModalSink receives the print preview dialog in place of showing it.
            MainForm.ModalSink = dialog =>
            {
                // No printer is installed here, so the pages are drawn as the preview would draw them.
                documents.Add(((PrintPreviewDialog)dialog).Document.DocumentName);
                using (var bitmap = new Bitmap(850, 1100))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    bool more;
                    // Pages are drawn until the document reports none left, stopping at 10 so that
                    // a document that never ends fails the range check below.
                    do
                    {
                        more = Gui.DrawPreviewPage(dialog, graphics);
                        pages++;
                    }
                    while (more && pages < 10);
                }
                return DialogResult.OK;
            };
            try
            {
                Gui.Run(() =>
                {
                    form.menu.OpenMenuItem(form.itsSettingsPage);
                    form.itsSettingsPage.PerformButtonFunction(1);
                });
            }
            finally
            {
                MainForm.ModalSink = null;
            }
            Assert.Equal(new[] { "System settings" }, documents);
            Assert.InRange(pages, 1, 9);
        }

        [Fact]
        public void OnlineValuesRefreshWhileShownAndGoGreyWhenStale()
        {
            MainForm form = Gui.ConnectToStandIn();
            Gui.Run(() => form.menu.OpenMenuItem(form.itsOnlinePage));
            // The value must first be shown and enabled, then change.
            Gui.WaitFor(() => OnlineBox(form, "onlF").Enabled && OnlineBox(form, "onlF").Text != "");
            string current = Gui.Run(() => OnlineBox(form, "onlF").Text);
            Gui.WaitFor(() => OnlineBox(form, "onlF").Text != current);

            // Without answers the values go grey once the invalidation interval has passed.
            var controller = (UserRequests.RequestController)typeof(MainForm).GetField("itsRequestController", PRIVATE).GetValue(form);
            // Without the periodic 'online' request no answers come, and the box has to turn
            // disabled within 5.
            controller.RemovePeriodicRequest("online");
            Gui.WaitFor(() => !OnlineBox(form, "onlF").Enabled, 5);
        }

        [Fact]
        public void CounterResetShowsTheCounterFromZero()
        {
            MainForm form = Gui.ConnectToStandIn();
            ((uint[])StandInDeviceField("counters").GetValue(StandInDevice()))[0] = 7;
            Gui.Run(() => form.menu.OpenMenuItem(form.itsOnlinePage));
            // The simulation counts a trip now and then, so the counter may have grown meanwhile.
            Gui.WaitFor(() => TripCounter(form) >= 7);
            Gui.Run(() => Gui.ClickButton(form.online_container, "Reset"));
            // 1 is allowed as well, for a trip counted just after the reset.
            Gui.WaitFor(() => TripCounter(form) == 0 || TripCounter(form) == 1);
            Assert.Contains(Gui.Dialogs, x => x.StartsWith("Information: The counter has been reset"));
        }

        [Fact]
        public void SettingsBlockWithAWrongSizeChecksumOrVersionIsRefused()
        {
            byte[] block = SettingsBlock(1);
            // A valid block comes back unchanged from Serialize.
            Assert.Equal(block, new SystemSettings(block).Serialize());

            Assert.Contains("size", Assert.Throws<SystemSettingsException>(() => new SystemSettings(block.Take(255).ToArray())).Message);
            // Flips bit 0 of byte 100 without fixing the checksum, so only the checksum is wrong.
            block[100] ^= 1;
            Assert.Contains("checksum", Assert.Throws<SystemSettingsException>(() => new SystemSettings(block)).Message);
            Assert.Contains("version", Assert.Throws<SystemSettingsException>(() => new SystemSettings(SettingsBlock(2))).Message);
        }

        [Fact]
        public void OnlineAnswerIsSplitIntoItsTypesAndValues()
        {
            var data = new List<byte>();
            // Each chunk is a two-byte type, a two-byte payload length and the payload, in the
            // machine's byte order; the bytes 0xCD, 0xAB separate chunks.
            data.AddRange(Chunk(305, BitConverter.GetBytes(12.5f).Concat(BitConverter.GetBytes(-3.25f))));
            data.AddRange(new byte[] { 0xCD, 0xAB });
            data.AddRange(Chunk(8, BitConverter.GetBytes(70000u)));
            data.AddRange(new byte[] { 0xCD, 0xAB });
            data.AddRange(Chunk(3002, new byte[] { 1, 0, 0 }));

            // Type 305 carries two floats, 8 a uint and 3002 three bytes, each value turned into
            // text.
            var split = Online.SeparateTypes(data).Select(chunk =>
            {
                int type;
                string[] values;
                Assert.True(Online.GetTypeAndFillValueList(chunk.ToArray(), out type, out values));
                return type + ":" + string.Join(",", values);
            });
            Assert.Equal(new[] { "305:12.5,-3.25", "8:70000", "3002:1,0,0" }, split);

            // A marker at the end adds no chunk, and a one-byte last chunk is kept whole.
            data.AddRange(new byte[] { 0xCD, 0xAB });
            Assert.Equal(3, Online.SeparateTypes(data).Count);
            data.Add(7);
            Assert.Equal(new byte[] { 7 }, Online.SeparateTypes(data).Last());

            // A length that does not fit the chunk is refused.
            int badType;
            string[] badValues;
            // Type 8 declares length 8 but carries 4 payload bytes.
            Assert.False(Online.GetTypeAndFillValueList(new byte[] { 8, 0, 8, 0, 1, 2, 3, 4 }, out badType, out badValues));
        }

        [Fact]
        public void FieldsetAddedAfterAMiddleOneIsRemovedIsPlacedBelowTheOthers()
        {
            Gui.Run(() =>
            {
                var page = new DeviceInformationPage(new Panel { Width = 600 });
                foreach (string name in new[] { "a", "b", "c" })
                {
                    page.AddFunction(CheckBoxFieldset(name));
                }
                page.CreateUI();
                // Removing b and adding d must lay the boxes out top to bottom as a, c, d, with
                // FIELDGAP between each pair.
                page.RemoveFunctionByName("b");
                page.AddFunction(CheckBoxFieldset("d"));
                page.RefreshUI();
                GroupBox[] boxes = page.functionList.Select(x => x.BoxUI).ToArray();
                Assert.Equal(new[] { "a", "c", "d" }, page.functionList.Select(x => x.Name));
                Assert.Equal(boxes[0].Bottom + UIParameters.FIELDGAP, boxes[1].Top);
                Assert.Equal(boxes[1].Bottom + UIParameters.FIELDGAP, boxes[2].Top);
            });
        }

        [Fact]
        public void RangeBarSizedToZeroPaintsAgainOnceSized()
        {
            Gui.Run(() =>
            {
                using (var bar = new S16Tool.Resources.RangeBar { Maximum = 100, Value = 40 })
                using (var bitmap = new Bitmap(200, 30))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    MethodInfo paint = typeof(S16Tool.Resources.RangeBar).GetMethod("OnPaint", PRIVATE);
                    // OnPaint is called directly at zero width, then after a zero-height resize
                    // and a resize back to 169×20; the test passes if neither call throws.
                    bar.Size = new Size(0, 20);
                    paint.Invoke(bar, new object[] { new PaintEventArgs(graphics, Rectangle.Empty) });
                    bar.Size = new Size(169, 0);
                    bar.Size = new Size(169, 20);
                    paint.Invoke(bar, new object[] { new PaintEventArgs(graphics, new Rectangle(0, 0, 169, 20)) });
                }
            });
        }

        static Fieldset CheckBoxFieldset(string name)
        {
            var fieldset = new AdvancedFieldset(name, name);
            fieldset.AddLine(new S16Tool.Lines.CheckBoxLine(name, name, false));
            return fieldset;
        }

        static string StationName(MainForm form)
        {
            // The test compares this with the ValueString it wrote; a match shows that the page
            // holds the written name.
            return form.itsSettingsPage.FindFirstLineByName("station_name").DeviceValueString;
        }

        static int TripCounter(MainForm form)
        {
            string shown = Gui.Shown(form.itsOnlinePage, "onlC");
            // -1 while nothing is shown, so the waits keep waiting instead of failing to parse.
            return shown == "" ? -1 : int.Parse(shown);
        }

        static TextBox OnlineBox(MainForm form, string lineName)
        {
            Line line = form.itsOnlinePage.FindFirstLineByName(lineName);
            // A missing line gives a new enabled box with empty text, so every wait on it keeps
            // waiting.
            return line == null ? new TextBox() : (TextBox)line.GetType().GetField("ValueUI", PRIVATE).GetValue(line);
        }

        /// <summary>
        /// How far the device time on the information page is from the PC's.
        /// </summary>
        static TimeSpan? DeviceClockError(MainForm form)
        {
            DateTime time;
            string shown = Gui.Shown(form.itsDeviceInformationPage, "deviceTime");
            // Null when the text isn't in this format; compared with a TimeSpan, null gives false,
            // so waits continue.
            if (!DateTime.TryParseExact(shown, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return null;
            }
            // The absolute difference to the PC's local time.
            return (time - DateTime.Now).Duration();
        }

        /// <summary>
        /// Stand-in device 1, whose state some tests set up directly.
        /// </summary>
        static object StandInDevice()
        {
            // devices is a non-public field of StandIn; entry 0 is device 1.
            return ((IList)typeof(DeviceStandIn.StandIn).GetField("devices", PRIVATE).GetValue(Gui.Device.Value))[0];
        }

        static FieldInfo StandInDeviceField(string name)
        {
            return StandInDevice().GetType().GetField(name, PRIVATE);
        }

        static byte[] SettingsBlock(uint version)
        {
            var block = new byte[256];
            BitConverter.GetBytes(version).CopyTo(block, 4);
            BitConverter.GetBytes(3u).CopyTo(block, 12);
            System.Text.Encoding.UTF8.GetBytes("Station").CopyTo(block, 64);
            // The uint at offset 0 is minus the sum of bytes 4 to 255; for a sum of 700 it is 2^32
            // − 700.
            BitConverter.GetBytes((uint)-block.Skip(4).Sum(x => x)).CopyTo(block, 0);
            return block;
        }

        static byte[] Chunk(ushort type, IEnumerable<byte> payload)
        {
            byte[] bytes = payload.ToArray();
            // Type, then the payload length as a ushort, then the payload.
            return BitConverter.GetBytes(type).Concat(BitConverter.GetBytes((ushort)bytes.Length)).Concat(bytes).ToArray();
        }
    }
}
