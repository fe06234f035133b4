using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using S16Tool;
using S16Tool.Lines;
using Xunit;

namespace S16Tool.Tests
{
    [Collection("gui")]
    public class ParameterTests
    {
        const string STORED = "SAMPLE_CFG_637504311670890000.xml";

        [Fact]
        public void ShowingThePageReadsTheActiveSetAndLeavingItDiscardsEdits()
        {
            MainForm form = Gui.ConnectToStandIn();
            // The set selector appears once the device's active set has been read.
            Gui.WaitFor(() => form.menu.parsetComboBox.Visible);
            Gui.Run(() =>
            {
                Assert.Equal(2, form.menu.parsetComboBox.Items.Count);
                Assert.Equal(0, form.menu.parsetComboBox.SelectedIndex);
                Line iPar = form.itsParamPage.FindFirstLineByName("iPar");
                string device = iPar.DeviceValueString;
                // After the read every line shows the device's value, so nothing counts as changed
                // yet.
                Assert.All(form.itsParamPage.GetAllParameters(), x => Assert.Equal(x.DeviceValueString, x.ValueString));
                // Always differs from the device: 43 if the device holds 42, otherwise 42.
                iPar.ValueString = device == "42" ? "43" : "42";
                Assert.True(form.itsParamPage.Changed);
                // Leaving the page asks before discarding the edit; Gui.Answer being true accepts.
                form.menu.OpenMenuItem(form.itsDeviceInformationPage);
                Assert.Same(form.itsDeviceInformationPage, form.itsCurrentPage);
                Assert.Contains(Gui.Dialogs, x => x.Contains("The unsaved changes will be lost"));
                // The edit is gone: the line is back at the device value, and the page no longer
                // counts as changed.
                Assert.Equal(device, iPar.ValueString);
                Assert.False(form.itsParamPage.Changed);
                // The set selector belongs to the parameters page and hides when the page is left.
                Assert.False(form.menu.parsetComboBox.Visible);
            });
        }

        [Fact]
        public void SetWritesTheChosenSetAndTheReadBackVerifies()
        {
            MainForm form = Gui.ConnectToStandIn();
            Gui.WaitFor(() => form.menu.parsetComboBox.Visible);
            string[] names = { "iPar", "fPar", "ePar", "row1" };
            string[] written = { "37", "2.25", "0", "2" };
            // Set 0's device values are kept so that the read of set 0 can be recognised below.
            string[] set1 = Gui.Run(() => names.Select(x => form.itsParamPage.FindFirstLineByName(x).DeviceValueString).ToArray());
            Gui.Run(() =>
            {
                // Switching to set 1 before editing makes Set write set 1.
                form.menu.parsetComboBox.SelectedIndex = 1;
                // A float with more digits than the line keeps is sent rounded, and verifies so.
                form.itsParamPage.FindFirstLineByName("fPar").ValueString = "2.254";
                form.itsParamPage.FindFirstLineByName("ePar").ValueString = written[2];
                form.itsParamPage.FindFirstLineByName("row1").ValueString = written[3];
                // The int is typed, and still being edited when Set is pressed.
                Line iPar = form.itsParamPage.FindFirstLineByName("iPar");
                // The value box is private, so it is reached by reflection to type into it as a
                // user would.
                var box = (TextBox)typeof(IntegerLine).GetField("ValueUI", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(iPar);
                // Focus succeeds because the window is shown and this code runs on its thread.
                Assert.True(box.Focus());
                box.Text = written[0];
                Press(form.menu, "Set parameters");
            });
            // Set finishes asynchronously and reports success through this dialog.
            Gui.WaitFor(() => Gui.Dialogs.Contains("Information: The parameters have been set"));
            // A verified write makes the written values the device values, so the page is
            // unchanged.
            Gui.Run(() => Assert.False(form.itsParamPage.Changed));
            // Changing the set reads it from the device; the wait ends when iPar shows set 0's
            // original value.
            Gui.Run(() => form.menu.parsetComboBox.SelectedIndex = 0);
            Gui.WaitFor(() => form.itsParamPage.FindFirstLineByName("iPar").DeviceValueString == set1[0]);
            Gui.Run(() => form.menu.parsetComboBox.SelectedIndex = 1);
            // Back on set 1, the read-back must show the written int.
            Gui.WaitFor(() => form.itsParamPage.FindFirstLineByName("iPar").DeviceValueString == written[0]);
            Gui.Run(() =>
            {
                // All four written values come back from the device, the float as rounded to 2.25.
                Assert.Equal(written, names.Select(x => form.itsParamPage.FindFirstLineByName(x).DeviceValueString));
                Assert.Equal(1, form.itsParamPage.ParameterSetIndex);
                Gui.Dialogs.Clear();
                Press(form.itsButtonBox, "Reset to defaults");
                Press(form.menu, "Set parameters");
            });
            Gui.WaitFor(() => Gui.Dialogs.Contains("Information: The parameters have been set"));
        }

        [Fact]
        public void AWriteRefusedByTheHmiLockShowsTheMessageOfTheRequest()
        {
            MainForm form = Gui.ConnectToStandIn();
            Gui.WaitFor(() => form.menu.parsetComboBox.Visible);
            object device = ((System.Collections.IList)typeof(DeviceStandIn.StandIn).GetField("devices", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Gui.Device.Value))[0];
            FieldInfo locked = device.GetType().GetField("hmiLocked", BindingFlags.NonPublic | BindingFlags.Instance);
            locked.SetValue(device, true);
            try
            {
                Gui.Run(() => Press(form.menu, "Set parameters"));
                // Waits for any error dialog, then checks its exact text, which comes from the
                // refused request.
                Gui.WaitFor(() => Gui.Dialogs.Any(x => x.StartsWith("Error: ")));
                Assert.Contains("Error: Unable to set parameters: the session is locked by the HMI. Please quit the parameters menu!", Gui.Dialogs);
            }
            finally
            {
                // The lock is cleared even when an assertion fails, so later tests can still
                // write.
                locked.SetValue(device, false);
            }
        }

        [Fact]
        public void LoadTakesTheFileAsNewValuesAndRefusesAnotherConfiguration()
        {
            MainForm form = Gui.ConnectToStandIn();
            // One temp file is used as the answer to both the save and the load dialogs.
            string path = Path.GetTempFileName();
            try
            {
                Gui.Run(() =>
                {
                    Line iPar = form.itsParamPage.FindFirstLineByName("iPar");
                    string device = iPar.DeviceValueString;
                    // Differs from the device value in either case: 56 if it holds 55, otherwise
                    // 55.
                    iPar.ValueString = device == "55" ? "56" : "55";
                    string loaded = iPar.ValueString;
                    // Writes the page's current values, edit included, in the device file layout.
                    File.WriteAllBytes(path, Parameters.Serialize(form.deviceInfo, form.itsParamPage.GetAllParameters()));
                    // Puts the lines back to device values, so the load has something to change.
                    form.itsParamPage.RestoreDeviceValue();
                    Gui.AnswerDialogs(path);
                    Press(form.itsButtonBox, "Load from file");
                    // Loaded values become new values; the device value stays, and the page counts
                    // as changed.
                    Assert.Equal(loaded, iPar.ValueString);
                    Assert.Equal(device, iPar.DeviceValueString);
                    Assert.True(form.itsParamPage.Changed);

                    byte[] other = File.ReadAllBytes(path);
                    // Offset 24 starts the configuration name, so SAMPLE_CFG becomes XAMPLE_CFG;
                    // the XOR word check of the file no longer comes to zero either.
                    other[24] = (byte)'X';
                    File.WriteAllBytes(path, other);
                    // Restored again, so that a refused load can be told from an accepted one.
                    form.itsParamPage.RestoreDeviceValue();
                    Press(form.itsButtonBox, "Load from file");
                    Assert.Contains("Error: The file is not a parameter file of this configuration", Gui.Dialogs);
                    // The refused file leaves the line at the device value.
                    Assert.Equal(device, iPar.ValueString);
                });
            }
            finally
            {
                MainForm.ModalSink = null;
                File.Delete(path);
            }
        }

        [Fact]
        public void SaveWritesTheNewValuesInTheFileLayoutOfTheDevice()
        {
            MainForm form = Gui.ConnectToStandIn();
            string path = Path.GetTempFileName();
            try
            {
                Gui.Run(() =>
                {
                    // The new value 61 is saved to the file without being written to the device.
                    form.itsParamPage.FindFirstLineByName("iPar").ValueString = "61";
                    Gui.AnswerDialogs(path);
                    Press(form.itsButtonBox, "Save to file");
                });
                byte[] file = File.ReadAllBytes(path);
                // The first int is 150, the byte length of the default file: 24 header bytes, 104
                // name bytes and 22 value bytes.
                Assert.Equal(150, BitConverter.ToInt32(file, 0));
                // The configuration name fills 104 bytes from offset 24 and is padded with zeros.
                Assert.Equal("SAMPLE_CFG", Encoding.UTF8.GetString(file, 24, 104).TrimEnd('\0'));
                // Values start right after the name, at 24 + 104 = 128, with iPar first as a
                // little-endian int.
                Assert.Equal(61, BitConverter.ToInt32(file, 128));
                // The XOR of all big-endian 16-bit words of the file is zero; two equal words such
                // as 0x1234 and 0x1234 cancel. An odd last byte would be left out by file.Length /
                // 2.
                Assert.Equal(0, Enumerable.Range(0, file.Length / 2).Aggregate(0, (sum, i) => sum ^ (file[2 * i] << 8 | file[2 * i + 1])));
            }
            finally
            {
                MainForm.ModalSink = null;
                File.Delete(path);
            }
        }

        [Fact]
        public void PrintShowsAPreviewOfTheParameters()
        {
            MainForm form = Gui.ConnectToStandIn();
            var page = new Bitmap(850, 1100);
            // Starts true, so the final assertion fails if the sink was never called.
            bool morePages = true;
            // Without a printer the preview cannot lay out pages, so the page is drawn here.
            MainForm.ModalSink = dialog =>
            {
                using (Graphics graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    // Only the first page is drawn; HasMorePages tells whether another would
                    // follow.
                    morePages = Gui.DrawPreviewPage(dialog, graphics);
                }
                return DialogResult.OK;
            };
            try
            {
                Gui.Run(() => Press(form.itsButtonBox, "Print"));
            }
            finally
            {
                MainForm.ModalSink = null;
            }
            // The parameters must fit on one page.
            Assert.False(morePages);
            // Samples every fourth pixel over 800 x 1000 (x up to 796, y up to 996); any dark
            // sample means something was printed.
            Assert.Contains(Enumerable.Range(0, 250), y => Enumerable.Range(0, 200).Any(x => page.GetPixel(4 * x, 4 * y).GetBrightness() < 0.5));
        }

        [Fact]
        public void ResetToDefaultsGivesTheDescriptorDefaultsAsNewValues()
        {
            MainForm form = Gui.ConnectToStandIn();
            Gui.Run(() =>
            {
                // Two lines are changed first, so the reset has to overwrite them.
                form.itsParamPage.FindFirstLineByName("iPar").ValueString = "77";
                form.itsParamPage.FindFirstLineByName("ePar").ValueString = "0";
                Press(form.itsButtonBox, "Reset to defaults");
                // These are the descriptor's defaults as the lines show them, with the float to
                // two decimals.
                Assert.Equal(new[] { "10", "1.50", "1", "2", "1" }, new[] { "iPar", "fPar", "bPar", "ePar", "row1" }
                    .Select(x => form.itsParamPage.FindFirstLineByName(x).ValueString));
                // Changed follows the per-line comparison with device values, so it is true only
                // if the device holds something other than a default.
                Assert.Equal(form.itsParamPage.GetAllParameters().Any(x => x.ValueString != x.DeviceValueString), form.itsParamPage.Changed);
            });
        }

        [Fact]
        public void OfflineOpensTheChosenStoredDescriptorWithItsDefaultsToSaveAndLoad()
        {
            string stored = Path.Combine(FilePaths.BASE_DIRECTORY, STORED);
            string other = Path.Combine(FilePaths.BASE_DIRECTORY, "OTHER_CFG_637504311670890000.xml");
            string temporary = FilePaths.TemporaryDeviceDescriptorFile;
            string path = Path.GetTempFileName();
            Directory.CreateDirectory(FilePaths.BASE_DIRECTORY);
            File.Copy(Path.Combine(DeviceStandIn.StandIn.DataDirectory(), "device.xml"), stored, true);
            File.Copy(stored, other, true);
            File.WriteAllText(temporary, "");
            try
            {
                MainForm form = Gui.Start();
                Gui.ClickTile(form, "Off-line mode");
                Gui.Run(() =>
                {
                    // Both stored descriptors are listed, OTHER_CFG before SAMPLE_CFG.
                    Assert.Equal(new[] { other, stored }, form.files.Where(x => x == other || x == stored));
                    Assert.DoesNotContain(temporary, form.files);
                    ComboBox list = Gui.All<ComboBox>(form.connection_container).First();
                    // Selecting an entry in the list sets the descriptor path that the window will
                    // open.
                    list.SelectedIndex = Array.IndexOf(form.files, other);
                    Assert.Equal(other, form.itsPaths.DeviceXml);
                    list.SelectedIndex = Array.IndexOf(form.files, stored);
                    Assert.Equal(stored, form.itsPaths.DeviceXml);
                    // Opening shows the parameters page with the descriptor's defaults as values.
                    Gui.ClickButton(form.connection_container, "Open");
                    Assert.Same(form.itsParamPage, form.itsCurrentPage);
                    // The status bar text begins with the configuration name followed by a space.
                    Assert.StartsWith("SAMPLE_CFG ", form.StatusStrip.Items[0].Text);
                    // Off-line there is no device to write to, so Set is hidden.
                    Assert.False(Gui.All<BigButton>(form.menu).First(x => x.ButtonText == "Set parameters").Visible);
                    Gui.AnswerDialogs(path);
                    Press(form.itsButtonBox, "Save to file");
                });
                // Saving the untouched defaults gives exactly the default file.
                Assert.Equal(DefaultFile(), File.ReadAllBytes(path));
                byte[] changed = DefaultFile();
                // Byte 128 is the low byte of iPar, so iPar becomes 12 in the file.
                changed[128] = 12;
                File.WriteAllBytes(path, changed);
                Gui.Run(() =>
                {
                    Press(form.itsButtonBox, "Load from file");
                    Assert.Equal("12", form.itsParamPage.FindFirstLineByName("iPar").ValueString);
                });
            }
            finally
            {
                MainForm.ModalSink = null;
                File.Delete(path);
                File.Delete(other);
                File.Delete(temporary);
            }
        }

        [Fact]
        public void ANumberTooLargeForItsTypeIsReportedOutOfRangeWhenTheBoxIsLeft()
        {
            var lines = new Line[]
            {
                new IntegerLine("i", 0, 9, 1, 5, 1, 1, 0),
                new HexadecimalIntegerLine("h", 0, 0xFF, 1, 5),
                new AdvancedIntegerLine("a", "a", 0, 9, 1, 5),
                new FloatLine("f", 0, 9, -1, 5, 305, 1, 0)
            };
            // Each text is out of range for its line's type: 99999999999 exceeds the int range,
            // 0x123456789 needs 33 bits, and 1e39 exceeds the float maximum of about 3.4e38.
            string[] typed = { "99999999999", "123456789", "99999999999", "1e39" };
            Gui.Run(() =>
            {
                // The fieldset needs a parent of known width to lay out its controls in CreateUI.
                var fieldset = new ParFieldset("f", true) { parent = new Panel { Width = 800 } };
                foreach (Line line in lines) fieldset.AddLine(line);
                fieldset.CreateUI(0);
                for (int i = 0; i < lines.Length; i++)
                {
                    string before = lines[i].ValueString;
                    // Cleared for each line, so that every entry is judged alone.
                    lock (Gui.Dialogs) Gui.Dialogs.Clear();
                    TypeAndLeave(lines[i], typed[i]);
                    // Exactly one out-of-range message is reported when the box is left.
                    Assert.Equal(new[] { "Invalid value: The given value is out of range" }, Gui.Dialogs);
                    // The refused text leaves the line's value as it was.
                    Assert.Equal(before, lines[i].ValueString);
                }
            });
        }

        [Fact]
        public void TheHexadecimalLineTakesItsDecimalDefaultAndItsDeviceValueBack()
        {
            var line = new HexadecimalIntegerLine("h", 0, 0xFFFF, 1, 300);
            Gui.Run(() =>
            {
                var fieldset = new ParFieldset("f", true) { parent = new Panel { Width = 800 } };
                fieldset.AddLine(line);
                // The default is set once before the UI exists and again after it.
                line.SetDefault();
                fieldset.CreateUI(0);
                line.DeviceValueString = "26";
                line.SetDefault();
                // The default comes back as decimal 300, which differs from the device's 26, so
                // the line is changed.
                Assert.Equal("300", line.ValueString);
                Assert.True(line.Changed);
                // Restoring through the fieldset gives back the device value and clears Changed.
                fieldset.RestoreDeviceValue();
                Assert.Equal("26", line.ValueString);
                Assert.False(line.Changed);
            });
        }

        /// <summary>
        /// Types the text into the line's value box between getting focus and leaving it.
        /// </summary>
        static void TypeAndLeave(Line line, string text)
        {
            // The value box is reached by reflection because the line keeps it private.
            var box = (TextBox)line.GetType().GetField("ValueUI", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(line);
            // Focus and leave are raised directly because the box is not on a shown window; the
            // text is set between them, as typing would set it.
            typeof(Control).GetMethod("OnGotFocus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
            box.Text = text;
            typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void ComparersOrderTheFileByTypeAndIndexAndThePageByOrderFirst()
        {
            var lines = new List<Line>
            {
                new IntegerLine("e", 0, 9, 1, 0, 3003, 1, 0),
                new MatrixLine("row1", 2, 0, 8, 2, 1),
                new IntegerLine("i", 0, 9, 1, 0, 1, 2, 0),
                new MatrixLine("row0", 2, 0, 8, 1, 0),
                new IntegerLine("f", 0, 9, 1, 0, 305, 1, 0)
            };
            // List.Sort is not stable, so these expected orders rely on no two lines comparing
            // equal.
            lines.Sort(new CompareLinesByTypeAndIndex());
            // By type and index, the matrix rows sort between i and f, and e comes last.
            Assert.Equal(new[] { "i", "row0", "row1", "f", "e" }, lines.Select(x => x.Name));
            lines.Sort(new CompareLinesByOrder());
            // By order, the same lines come out differently, with i last.
            Assert.Equal(new[] { "row0", "row1", "f", "e", "i" }, lines.Select(x => x.Name));
        }

        [Fact]
        public void ATextParameterKeepsTheLengthRangeOfTheDescriptor()
        {
            string text = Path.Combine(FilePaths.BASE_DIRECTORY, "TEXT_CFG_637504311670890000.xml");
            Directory.CreateDirectory(FilePaths.BASE_DIRECTORY);
            File.WriteAllText(text, File.ReadAllText(Path.Combine(DeviceStandIn.StandIn.DataDirectory(), "device.xml")).Replace("<par type=\"bool\"",
                "<par type=\"text\" typeID=\"3005\" index=\"0\" name=\"tPar\" order=\"1\" default=\"abc\" min=\"2\" max=\"8\"/><par type=\"bool\""));
            try
            {
                MainForm form = Gui.Start();
                Gui.ClickTile(form, "Off-line mode");
                Gui.Run(() =>
                {
                    Gui.All<ComboBox>(form.connection_container).First().SelectedIndex = Array.IndexOf(form.files, text);
                    Gui.ClickButton(form.connection_container, "Open");
                    Line tPar = form.itsParamPage.FindFirstLineByName("tPar");
                    // The range label shows the length bounds in characters.
                    Assert.Equal("(2 - 8 chars)", ((Label)typeof(ParamLine).GetField("RangeUI", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tPar)).Text);
                    var box = (TextBox)typeof(TextLine).GetField("ValueUI", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tPar);
                    Assert.True(box.Focus());
                    // Eight characters, the maximum, must be accepted.
                    box.Text = "abcdefgh";
                    // Moving focus away from the box commits the typed text.
                    form.itsParamPage.Parent.Focus();
                    Assert.Equal("abcdefgh", tPar.ValueString);
                });
            }
            finally
            {
                File.Delete(text);
            }
        }

        [Fact]
        public void AMatrixRowTakesAValueWithTheHighestBitSet()
        {
            Gui.Run(() =>
            {
                // The two columns map bit 0 and bit 31 of the row value.
                var matrix = new MatrixFieldset("mx", true) { parent = new Panel() };
                matrix.AddColumn("c0", 0);
                matrix.AddColumn("c31", 31);
                matrix.AddRow("row", 0, 8, 0);
                matrix.CreateUI(0);
                Line row = matrix.lines[0];
                // 2147483648 is 2^31 = 0x80000000, above int.MaxValue, so it fits only as an
                // unsigned 32-bit value.
                row.ValueString = "2147483648";
                // Only the bit-31 column is checked: c0 is false and c31 is true.
                Assert.Equal(new[] { false, true }, Gui.All<CheckBox>(matrix.BoxUI).Select(x => x.Checked));
                // The same value as four bytes in machine order, 00 00 00 80 on little-endian
                // hardware.
                byte[] value = BitConverter.GetBytes(0x80000000u);
                row.DeserializeValue(value);
                // Taking the bytes as the device value makes it equal to the shown value, so the
                // row is not changed.
                Assert.Equal("2147483648", row.DeviceValueString);
                Assert.True(row.IsTheSameValue(value));
                Assert.False(row.Changed);
            });
        }

        /// <summary>
        /// The default parameter file of the stand-in's descriptor (DEVICE.md Appendix C).
        /// </summary>
        static byte[] DefaultFile()
        {
            // 24 header bytes; the first four, 0x96 0 0 0, read as 150, which equals the file's
            // total length.
            var file = new List<byte> { 0x96, 0, 0, 0, 1, 0, 0, 0, 0xE5, 7, 3, 0, 0, 0, 4, 0, 5, 0, 6, 0, 7, 0, 0x59, 0 };
            file.AddRange(Encoding.UTF8.GetBytes("SAMPLE_CFG"));
            // Pads the 10-byte name with 94 zeros to its 104-byte field.
            file.AddRange(new byte[94]);
            // Five four-byte little-endian values, 10 first and 1.5 as 00 00 C0 3F among them,
            // then two closing bytes.
            file.AddRange(new byte[] { 10, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0xC0, 0x3F, 1, 0, 0, 0, 2, 0, 0, 0, 0xAB, 0x68 });
            return file.ToArray();
        }

        /// <summary>
        /// Clicks a page button or the menu's set button as the mouse does.
        /// </summary>
        static void Press(Control parent, string text)
        {
            BigButton button = Gui.All<BigButton>(parent).First(x => x.ButtonText == text);
            // The click handler is private, so it is invoked by reflection as a mouse click would
            // raise it.
            typeof(BigButton).GetMethod("OnButtonClickEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
        }
    }
}
