/*
 * Drives Developer and Factory mode of MainForm against devices behind the loopback gateway
 * through the Gui helpers, which run actions on the UI thread, wait for conditions and collect
 * dialog texts in Gui.Dialogs. Most tests start from OpenDeveloper, which builds the mode,
 * discovers and selects a device and optionally connects. They then press numbered BigButtons on
 * the advanced page and wait until programState is Running again and the expected text has
 * appeared. Non-public controls and handlers are reached by reflection with the PRIVATE flags.
 * Download answers a file dialog, wraps MainForm.DialogSink to sample the progress bar and
 * restores both sinks, while ConfigFolder and LoaderFile build input files in the temp folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using S16Tool;
using S16Tool.Lines;
using S16Tool.Resources;
using Xunit;

namespace S16Tool.Tests
{
    /// <summary>
    /// The developer and factory tools. Developer and Factory mode are built as their tiles build
    /// them after the licence check. Downloads go to stand-in device 2, which gets the shipped
    /// configuration back.
    /// </summary>
    [Collection("gui")]
    public class DeveloperTests : IDisposable
    {
        /// <summary>
        /// Flags for the reflection lookups of non-public instance fields and methods, such as
        /// controls and event handlers, that the tests drive directly.
        /// </summary>
        const BindingFlags PRIVATE = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Developer and Factory mode search USB too; a later search must report the missing
        /// bridge library again, as the first one of a run does.
        /// </summary>
        public void Dispose()
        {
            // xUnit disposes the class instance after each of its tests, and the flag is static,
            // so without this reset its value would carry over from one test into the next.
            typeof(MainForm).Assembly.GetType("S16Tool.UsbDevice").GetField("cp210xDllFound", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        [Fact]
        public void RestartLogsOnTheDeviceAndTheToolIdentifiesItAgain()
        {
            MainForm form = OpenDeveloper(1);
            Gui.Run(() => Press(form, form.itsAdvancedPage, 1));
            // Both conditions must hold in the same check: the new identification, seen as iPar
            // back on the parameter page, and the restart line in the device log, in whichever
            // order they arrive.
            Gui.WaitFor(() => form.itsParamPage.FindFirstLineByName("iPar") != null && LogText(form, "ui_S16Log").Contains("Device restarted"));
        }

        [Fact]
        public void MemoryViewReadsPagesFillsAndErasesTheExternalFlash()
        {
            MainForm form = OpenDeveloper(1);
            Gui.Run(() => Press(form, form.itsAdvancedPage, 2));
            // Button 2 opens the memory view, whose dump starts at address 0; selecting index 1 of
            // the first combo box switches to the other memory, which shows FF bytes there.
            ExpectDump(form, "0x00000000 : ");
            var field = Gui.Run(() => (DirectMemoryAccessField)form.itsAdvancedPage.FindFunctionByName("fs_flashRead"));
            Gui.Run(() => Gui.All<ComboBox>(field.BoxUI).First().SelectedIndex = 1);
            ExpectDump(form, "0x00000000 : FF FF");
            Gui.Run(() =>
            {
                // Type sets each text and calls the matching Leave handler, so the field takes
                // 0x5A as the data and 16 as the length before Fill writes them from the current
                // address 0.
                Type(field, "dataUI", "0x5A", "data_Leave");
                Type(field, "lengthUI", "16", "size_Leave");
                Gui.ClickButton(field.BoxUI, "Fill");
                Gui.ClickButton(field.BoxUI, ">");
            });
            // '>' pages forward by 256 bytes, so the dump now starts at 0x100.
            ExpectDump(form, "0x00000100 : ");
            Gui.Run(() => Gui.ClickButton(field.BoxUI, "<"));
            // Paging back shows the 16 filled bytes at the start, each written as '5A '.
            ExpectDump(form, "0x00000000 : " + string.Concat(Enumerable.Repeat("5A ", 16)));
            Gui.Run(() => Gui.ClickButton(field.BoxUI, "Erase"));
            ExpectDump(form, "0x00000000 : FF FF");
            // 0x2000000 is past the range of this memory and is refused by a dialog; no wait
            // follows, so the dialog must already be recorded when Gui.Run returns.
            Gui.Run(() => Type(field, "addressUI", "0x2000000", "addressUI_Leave"));
            Assert.Contains(Gui.Dialogs, x => x.Contains("out of the current memory's address range"));
        }

        [Fact]
        public void MemoryViewLeavesAMapSymbolsRangeWhenAnotherMemoryIsChosen()
        {
            MainForm form = OpenDeveloper(1);
            Gui.Run(() => Press(form, form.itsAdvancedPage, 2));
            ExpectDump(form, "0x00000000 : ");
            var field = Gui.Run(() => (DirectMemoryAccessField)form.itsAdvancedPage.FindFunctionByName("fs_flashRead"));
            // As a loaded map file and a chosen symbol do.
            Gui.Run(() =>
            {
                // ActivateMapUI is non-public and is invoked by reflection before ReadMapParameter
                // shows 16 bytes from 0x1230.
                typeof(DirectMemoryAccessField).GetMethod("ActivateMapUI", PRIVATE).Invoke(field, null);
                field.ReadMapParameter(0x1230, 16);
            });
            ExpectDump(form, "0x00001230 : ");
            // Choosing another memory must drop the symbol's range: the dump goes back to address
            // 0 and the length from 16 back to 256.
            Gui.Run(() => Gui.All<ComboBox>(field.BoxUI).First().SelectedIndex = 1);
            ExpectDump(form, "0x00000000 : FF FF");
            Assert.Equal(256, Gui.Run(() => field.Length));
        }

        [Fact]
        public void PerformanceDataShowsResetsAndExportsToTheChosenFile()
        {
            MainForm form = OpenDeveloper(1);
            string file = Path.GetTempFileName();
            Gui.Run(() => Press(form, form.itsAdvancedPage, 3));
            Gui.WaitFor(() => Idle(form) && form.itsAdvancedPage.FindFunctionByName("fsPerformance") != null);
            // Takes the text after the last tab of the totalwhile line and before its first space,
            // so a value string ending in '\t12.5 x' gives 12.5; double.Parse uses the current
            // culture.
            Func<double> total = () => double.Parse(Gui.Run(() => form.itsAdvancedPage.FindFirstLineByName("totalwhile").ValueString).Split('\t').Last().Split(' ')[0]);
            double before = total();
            Control box = Gui.Run(() => form.itsAdvancedPage.FindFunctionByName("fsPerformance").BoxUI);
            Gui.Run(() => Gui.ClickButton(box, "Reset"));
            // The check is less than the earlier reading rather than zero, so values collected
            // after the reset don't fail the wait.
            Gui.WaitFor(() => Idle(form) && total() < before);
            // Export's save dialog is answered with the temp file; ModalSink is reset in finally
            // so that answer can't reach a dialog of a later test.
            Gui.AnswerDialogs(file);
            try
            {
                Gui.Run(() => Gui.ClickButton(box, "Export"));
            }
            finally
            {
                MainForm.ModalSink = null;
            }
            string[] lines = File.ReadAllLines(file);
            // A header with Min, Current and Max columns separated by double tabs, then 18 further
            // lines, the first of them TotalWhile's.
            Assert.Equal(19, lines.Length);
            Assert.Equal("\t\tMin\t\tCurrent\t\tMax", lines[0]);
            Assert.StartsWith("TotalWhile\t\t", lines[1]);
        }

        [Fact]
        public void ManualRequestShowsTheAnswerTextAndRefusesCodesOutsideAByte()
        {
            MainForm form = OpenDeveloper(1);
            Gui.Run(() => Press(form, form.itsAdvancedPage, 4));
            Control box = Gui.Run(() => form.itsAdvancedPage.FindFunctionByName("manualRequest").BoxUI);
            // The multi-line text box shows the answer; the single-line one takes the request
            // code.
            TextBox output = Gui.Run(() => Gui.All<TextBox>(box).First(x => x.Multiline));
            Action<string> execute = code => Gui.Run(() =>
            {
                Gui.All<TextBox>(box).First(x => !x.Multiline).Text = code;
                Gui.ClickButton(box, "Execute request");
            });
            // The marker lets the wait tell the answer to code 3 apart from text left from before.
            Gui.Run(() => output.Text = "marker");
            execute("3");
            Gui.WaitFor(() => Idle(form) && output.Text != "marker");
            execute("48");
            // 48 is 0x30, which comes back as an unimplemented subfunction in a dialog.
            Gui.WaitFor(() => Gui.Dialogs.Any(x => x.Contains("Unimplemented subfunction 0x30")));
            execute("300");
            // 300 does not fit a byte and is refused before any request, so the dialog is checked
            // without waiting.
            Assert.Contains(Gui.Dialogs, x => x.Contains("between 0 and 255"));
        }

        [Fact]
        public void TerminalListsReadsGetsAndWritesDeviceFiles()
        {
            MainForm form = OpenDeveloper(1);
            Gui.Run(() => Press(form, form.itsAdvancedPage, 5));
            // Button 5 opens the Terminal as a separate form; Single fails if none or more than
            // one is open.
            Terminal terminal = Gui.Run(() => Application.OpenForms.OfType<Terminal>().Single());
            TextBox text = Gui.Run(() => Gui.Find<TextBox>(terminal));
            Func<string, bool> shows = part => Gui.Run(() => text.Text.Contains(part));
            Command(terminal, text, "help");
            // help is answered without a wait, so its text must be there once Command returns.
            Assert.True(shows("Available commands"));
            Command(terminal, text, "*");
            // '*' lists the routers; a line starting with device shows the listing has arrived.
            Gui.WaitFor(() => text.Text.Contains(Environment.NewLine + "device"));
            Command(terminal, text, "read device://nameplate");
            Gui.WaitFor(() => text.Text.Contains("S16-SAMPLE-ORDER"));
            Command(terminal, text, "get device://modules");
            // get copies the device file under VFS/device in the base directory and prints that
            // local path, which the wait looks for before the file is read.
            string local = Path.Combine(FilePaths.BASE_DIRECTORY, "VFS", "device", "modules");
            Gui.WaitFor(() => text.Text.Contains(local));
            Assert.Contains("<modules>", File.ReadAllText(local));
            // echo writes the quoted text into a user file, and read shows it back.
            Command(terminal, text, "echo \"hello there\" user://greeting");
            Command(terminal, text, "read user://greeting");
            Gui.WaitFor(() => text.Text.Contains("hello there"));
            Command(terminal, text, "read device://nothing");
            // A missing device file is reported once the device has answered, while a path without
            // a router is refused at once, hence no wait.
            Gui.WaitFor(() => text.Text.Contains("File not found: device://nothing"));
            Command(terminal, text, "read nothing");
            Assert.True(shows("Invalid VFS router or target"));
        }

        [Fact]
        public void TerminalTakesADamagedOrDeletedPromptAsNoInput()
        {
            // No connection is needed, as these checks stay inside the terminal.
            MainForm form = OpenDeveloper(1, false);
            Gui.Run(() => Press(form, form.itsAdvancedPage, 5));
            Terminal terminal = Gui.Run(() => Application.OpenForms.OfType<Terminal>().Single());
            TextBox text = Gui.Run(() => Gui.Find<TextBox>(terminal));
            // Trimming the trailing space damages the prompt to '$'; Enter with no command then
            // starts a new line holding a fresh '$ ' prompt.
            Gui.Run(() => text.Text = text.Text.TrimEnd(' '));
            Command(terminal, text, "");
            Assert.EndsWith("$" + Environment.NewLine + "$ ", Gui.Run(() => text.Text));
            // With the prompt deleted, Enter writes only the prompt back.
            Gui.Run(() => text.Clear());
            Command(terminal, text, "");
            Assert.EndsWith("$ ", Gui.Run(() => text.Text));
            Gui.Run(() =>
            {
                text.Clear();
                // Up arrow on an empty box restores the prompt and nothing else.
                typeof(Terminal).GetMethod("itsTextBox_KeyDown", PRIVATE).Invoke(terminal, new object[] { text, new KeyEventArgs(Keys.Up) });
                Assert.Equal("$ ", text.Text);
            });
        }

        [Fact]
        public void CorrectionsPageShowsTheChannelTables()
        {
            MainForm form = OpenDeveloper(1);
            // The corrections page opens through the menu, and its tables load from the device,
            // hence the wait for the Corrections function.
            Gui.Run(() => form.menu.OpenMenuItem(form.itsAdCorrectionsPage));
            Gui.WaitFor(() => form.itsAdCorrectionsPage.FindFunctionByName("Corrections") != null);
            Gui.Run(() =>
            {
                ComboBox channels = Gui.All<ComboBox>(form.corrections_container).First();
                // Four CT, three VT and one CTRL channel, numbered 1 to 8 in that order.
                Assert.Equal("CT(1),CT(2),CT(3),CT(4),VT(5),VT(6),VT(7),CTRL(8)", string.Join(",", channels.Items.Cast<object>()));
                Assert.Contains(Gui.All<TextBox>(form.corrections_container), x => x.Text == "0x0F");
            });
        }

        [Fact]
        public void LogViewCheckboxShowsAndHidesThePanelThatShowsTheLinkFrames()
        {
            MainForm form = OpenDeveloper(1);
            Gui.Run(() =>
            {
                form.menu.OpenMenuItem(form.itsAdvancedPage);
                // Exactly one check box is expected on the advanced page.
                CheckBox logView = Gui.All<CheckBox>(form.advanced_container).Single();
                int height = form.main_container.Height;
                // Hiding the log lets main_container grow into the freed space; checking the box
                // again must give back exactly the earlier height.
                logView.Checked = false;
                Assert.False(form.itsLogBox.Visible);
                Assert.True(form.main_container.Height > height);
                logView.Checked = true;
                Assert.True(form.itsLogBox.Visible);
                Assert.Equal(height, form.main_container.Height);
                // With Link checked, link frames reach ui_Log; the wait needs '>> ', '<< ' and
                // '--- 08 00' all in the text.
                Gui.All<CheckBox>(form.itsLogBox).Single(x => x.Text == "Link").Checked = true;
            });
            Gui.WaitFor(() => LogText(form, "ui_Log").Contains(">> ") && LogText(form, "ui_Log").Contains("<< ")
                && LogText(form, "ui_Log").Contains("--- 08 00"));
        }

        [Fact]
        public void LogSearchForNothingFindsNothingAndAnExportToAClosedFolderIsReported()
        {
            MainForm form = OpenDeveloper(1, false);
            Gui.Run(() =>
            {
                var log = (TextBox)typeof(LogBox).GetField("ui_S16Log", PRIVATE).GetValue(form.itsLogBox);
                form.itsLogBox.AddS16Message(new LogEntry("Device started"));
                // The caret is put at the end of the log, and the search from there reports '(no
                // matches)'.
                log.Select(log.Text.Length, 0);
                Gui.ClickButton(form.itsLogBox, "Search");
                Assert.Equal("(no matches)", ((Label)typeof(LogBox).GetField("ui_NumOfFound", PRIVATE).GetValue(form.itsLogBox)).Text);
                // Even root may not create files in /sys.
                form.itsLogBox.CurrentDirectory = "/sys";
                // The failed export is reported in a dialog naming the file under /sys, and no
                // creation line reaches ui_Log.
                Gui.ClickButton(form.itsLogBox, "Export");
            });
            Assert.Contains(Gui.Dialogs, x => x.Contains("/sys/~s16log_"));
            Assert.DoesNotContain("Log file created", LogText(form, "ui_Log"));
        }

        [Fact]
        public void ConfigDownloadIsIdentifiedAfterwardsAndAFolderMissingAFileIsRefused()
        {
            // Three separate folders: device.xml naming SAMPLE_CF2, one naming SAMPLE_CFG, and a
            // copy of the latter that then loses Font.pcf.
            string changed = ConfigFolder("SAMPLE_CF2"), shipped = ConfigFolder("SAMPLE_CFG"), broken = ConfigFolder("SAMPLE_CFG");
            File.Delete(Path.Combine(broken, "Font.pcf"));
            // Descriptors from an earlier run are deleted so that none of them can satisfy the
            // wait below.
            foreach (string copy in Directory.GetFiles(FilePaths.BASE_DIRECTORY, "SAMPLE_CF2_*.xml"))
            {
                File.Delete(copy);
            }
            MainForm form = OpenDeveloper(2);
            try
            {
                // Download returns the bar's percent at the moment the success dialog appears,
                // which must be 100.
                Assert.Equal(100, Download(form, "configpath", changed, "Config. download successfully finished"));
                Gui.Run(() => form.RestartDeviceToIdentificate());
                // After the restart the device is identified again and the current descriptor file
                // carries the new configuration name.
                Gui.WaitFor(() => Path.GetFileName(FilePaths.CurrentDeviceDescriptorFile ?? "").StartsWith("SAMPLE_CF2_")
                    && form.itsParamPage.FindFirstLineByName("iPar") != null);
                // With no success text, Download returns after any new dialog; the log must then
                // name the missing file's path.
                Download(form, "configpath", broken, null);
                Gui.WaitFor(() => LogText(form, "ui_Log").Contains(Path.Combine(broken, "Font.pcf")));
                Assert.Contains("Error: The operation has failed", Gui.Dialogs);
            }
            finally
            {
                // Runs even when an assertion above failed: the shipped configuration goes back
                // and the device is restarted until it is identified as SAMPLE_CFG, so later tests
                // on device 2 find it as before.
                Assert.Equal(100, Download(form, "configpath", shipped, "Config. download successfully finished"));
                Gui.Run(() => Press(form, form.itsAdvancedPage, 1));
                Gui.WaitFor(() => Path.GetFileName(FilePaths.CurrentDeviceDescriptorFile ?? "").StartsWith("SAMPLE_CFG_") && Idle(form));
            }
        }

        [Fact]
        public void FirmwareDownloadRunsToTheEndAndABadLoaderFileIsRefused()
        {
            MainForm form = OpenDeveloper(2);
            // Headers signed 0xAD download to 100 percent; 0xAC headers are refused, and the log
            // names the failing block.
            Assert.Equal(100, Download(form, "fwfile", LoaderFile(0xAD), "Firmware download successfully finished"));
            Download(form, "fwfile", LoaderFile(0xAC), null);
            Gui.WaitFor(() => LogText(form, "ui_Log").Contains("Wrong signature on header of block 1"));
            // The restart ends the download mode; the identification follows it.
            Gui.Run(() => Press(form, form.itsAdvancedPage, 1));
            Gui.WaitFor(() => form.itsParamPage.FindFirstLineByName("iPar") != null);
        }

        [Fact]
        public void UartBootOverTheEuroGatewayIsRefused()
        {
            MainForm form = OpenDeveloper(1, false);
            // OpenDeveloper ran without connecting; the UART line is refused because the device is
            // reached over the gateway set to the loopback address.
            Download(form, "uartfwfile", LoaderFile(0xAD), null);
            Gui.WaitFor(() => Gui.Dialogs.Any(x => x.Contains("The UART boot needs a serial port")));
        }

        [Fact]
        public void ManufacturingConnectsByItselfDownloadsRestartsAndDisconnects()
        {
            // Evaluating Gui.Device.Value before Gui.Start has the device up when the form starts;
            // the GetType call only consumes the value.
            Gui.Device.Value.GetType();
            MainForm form = Gui.Start();
            Gui.Run(() =>
            {
                // Factory mode is set up as its tile sets it up: assigned to itsAppMode, then
                // validated.
                var mode = new FactoryMode(form);
                form.itsAppMode = mode;
                mode.Validate();
            });
            // Two answers in order: the config folder for the first '...' dialog, the loader file
            // for the second.
            Gui.AnswerDialogs(ConfigFolder("SAMPLE_CFG"), LoaderFile(0xAD));
            try
            {
                Gui.Run(() =>
                {
                    Click(form.itsConnectionPage.FindFirstLineByName("configpath"), "selectButton");
                    Click(form.itsConnectionPage.FindFirstLineByName("fwfile"), "selectButton");
                    Gui.ClickButton(form.connection_container, "Start manufacturing");
                });
            }
            finally
            {
                MainForm.ModalSink = null;
            }
            // Under Mono the USB list of Factory mode stays empty; a list of the stand-in's device 2
            // stands in for the USB one.
            Assert.Contains(Gui.Dialogs, x => x.Contains("There is no device to connect to"));
            Discover(() =>
            {
                // A device list for device 2 at the loopback address replaces the form's, then it
                // is refreshed until a device is available.
                form.itsDeviceList = new DeviceListController(form.itsDescriptorfactory, IPAddress.Loopback, 2);
                form.RefreshDevices();
            }, () => form.itsDeviceList.IsDeviceAvailable);
            Gui.Run(() => Gui.ClickButton(form.connection_container, "Start manufacturing"));
            // Manufacturing downloads, restarts and disconnects, so the state ends as Stopped; the
            // longer timeout of 60 covers the whole run.
            Gui.WaitFor(() => Gui.Dialogs.Any(x => x.Contains("Device manufacturing successfully finished")) && form.programState == Status.Stopped, 60);
        }

        [Fact]
        public void VfsCommandsWithAWrongFormAreRefusedWithTheirReason()
        {
            // The engine gets null; each command below is refused by its parsing, and the error
            // text starts with the reason paired to it.
            var engine = new VFSEngine(null);
            string error;
            foreach (var bad in new[]
            {
                Tuple.Create("", "Invalid command"),
                Tuple.Create("list device://x", "Command not found: \"list\""),
                Tuple.Create("read device://a device://b", "Invalid argument \"device://a device://b\""),
                Tuple.Create("get device:/x", "Invalid VFS router or target"),
                Tuple.Create("echo hello user://x", "Missing text in quotations"),
                Tuple.Create("echo user://x", "Invalid argument format \"user://x\""),
            })
            {
                Assert.False(engine.ExecuteCommand(bad.Item1, out error));
                Assert.StartsWith(bad.Item2, error);
            }
            // An empty target name throws VfsException instead of giving an error text.
            Assert.Throws<VfsException>(() => VFSEngine.CheckAndCreateVfsPath("device", ""));
        }

        [Fact]
        public void PerformanceAndCorrectionDataOfAWrongLengthOrVersionAreRefused()
        {
            Gui.Run(() =>
            {
                // Cleared under the list's lock so that the checks below see only this test's
                // dialogs.
                lock (Gui.Dialogs) Gui.Dialogs.Clear();
                var page = new AdvancedPage(new Panel());
                // 227 bytes is one short of 228 and is reported with both sizes; 228 zero bytes
                // have the right length but are refused for their version, and neither adds a
                // function to the page.
                new DevicePerformance(new byte[227]).UpdateUI(page, null, null);
                new DevicePerformance(new byte[228]).UpdateUI(page, null, null);
                Assert.Empty(page.functionList);
                Assert.Contains(Gui.Dialogs, x => x.Contains("required = 228 bytes\ncurrent = 227 bytes"));
                Assert.Contains(Gui.Dialogs, x => x.Contains("The latest supported version is 1"));
            });
            // A correction table must be 1056 bytes; one byte fewer throws, with both numbers in
            // the message.
            Assert.Equal("Invalid length of correction table. Expected: 1056 bytes, but was: 1055 bytes",
                Assert.Throws<CorrectionException>(() => new CorrectionTable(new byte[1055])).Message);
        }

        [Fact]
        public void LoaderFileCheckWantsTheSizeAndTheSignatureOfEveryBlock()
        {
            // 0xAD headers pass; 0xAC headers, a file cut to 499 bytes and a path that doesn't
            // exist all give false rather than throwing.
            Assert.True(FileManager.FileOperations.CheckLoaderFile(LoaderFile(0xAD)));
            Assert.False(FileManager.FileOperations.CheckLoaderFile(LoaderFile(0xAC)));
            string small = Path.GetTempFileName();
            File.WriteAllBytes(small, File.ReadAllBytes(LoaderFile(0xAD)).Take(499).ToArray());
            Assert.False(FileManager.FileOperations.CheckLoaderFile(small));
            Assert.False(FileManager.FileOperations.CheckLoaderFile(small + ".missing"));
        }

        [Fact]
        public void ConfigFolderFilesArePlacedOneAfterTheOtherOnPageBoundaries()
        {
            string folder = ConfigFolder("SAMPLE_CFG");
            // DownloadConfig and CreateFileTable are non-public and reached by reflection; the
            // table is built from the folder without a device.
            var download = Activator.CreateInstance(typeof(MainForm).Assembly.GetType("UserRequests.DownloadConfig"), PRIVATE | BindingFlags.Public, null, new object[] { folder }, null);
            var table = (FileManager.FileTable)download.GetType().GetMethod("CreateFileTable", PRIVATE).Invoke(download, null);
            int address = 0x1B0400;
            for (int i = 0; i < FileManager.FileParameters.FileList.Length; i++)
            {
                FileManager.FileRecord record = table.records[i];
                byte[] data = File.ReadAllBytes(Path.Combine(folder, FileManager.FileParameters.FileList[i]));
                Assert.Equal(FileManager.FileParameters.FileList[i], record.name);
                Assert.Equal(address, record.startAddress);
                Assert.Equal(data.Length, record.length);
                // The checksum is the sum of all bytes, added up as long and then cast to int.
                Assert.Equal((int)data.Sum(x => (long)x), record.checksum);
                Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, record.recordBytes.Take(4));
                // The next start is the end rounded up to a multiple of 256: 0x1B0400 + 300 =
                // 0x1B052C becomes 0x1B0600.
                address = (address + data.Length + 255) / 256 * 256;
            }
            // Records past the file list stay null.
            Assert.All(table.records.Skip(FileManager.FileParameters.FileList.Length), Assert.Null);
        }

        [Fact]
        public void FileTableAddsAfterTheFilesOfAnUploadedTableAndFindsNoMissingName()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[300]);
            var added = new FileManager.FileTable("");
            // Adding a 300-byte file to an empty table succeeds, and a name that isn't in the
            // table gives null.
            Assert.Equal("OK", added.AddFile(file, S16Tool.Memory.FileSystemMemory));
            Assert.Null(added.GetFile("device.xml"));
            // An uploaded table image: 1024 bytes of 0xFF with the first record's bytes at the
            // start.
            byte[] uploaded = Enumerable.Repeat((byte)0xFF, 1024).ToArray();
            added.records[0].recordBytes.CopyTo(uploaded, 0);
            var parsed = new FileManager.FileTable("");
            Assert.True(parsed.ParseFileTable(uploaded));
            // A file added after parsing goes after the parsed one: that record keeps 0x1B0400,
            // and the new one starts at 0x1B0600, the rounded end of 300 bytes.
            Assert.Equal("OK", parsed.AddFile(file, S16Tool.Memory.FileSystemMemory));
            Assert.Equal(0x1B0400, parsed.records[0].startAddress);
            Assert.Equal((0x1B0400 + 300 + 255) / 256 * 256, parsed.records[1].startAddress);
        }

        #region helpers

        /// <summary>
        /// Developer mode, made as its tile makes it after the licence check, with the stand-in
        /// discovered and the given device selected and, if asked, connected.
        /// </summary>
        static MainForm OpenDeveloper(int device, bool connect = true)
        {
            Gui.Device.Value.GetType();
            MainForm form = Gui.Start();
            Gui.Run(() =>
            {
                var mode = new DeveloperMode(form);
                form.itsAppMode = mode;
                mode.Validate();
                ((IpAddressLine)form.itsConnectionPage.FindFirstLineByName("euroGatewayIp")).IpAddress = IPAddress.Loopback;
            });
            string name = "(" + device + ")(127.0.0.1)";
            // A search counts only when the entry is listed and Connect is enabled.
            Discover(() => Gui.ClickButton(form.connection_container, "Discover"),
                () => form.itsDeviceList.DeviceList(true).Contains(name) && Gui.FindButton(form.connection_container, "Connect").Enabled);
            Gui.Run(() =>
            {
                ComboBox list = Gui.All<ComboBox>(form.connection_container).First(x => x.Items.Cast<object>().Any(i => i.ToString().EndsWith(name)));
                // Selects the first item ending with the name, in the combo box that holds it.
                list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(i => i.ToString().EndsWith(name));
                if (connect)
                {
                    Gui.ClickButton(form.connection_container, "Connect");
                }
            });
            // Without connect the wait passes at once.
            Gui.WaitFor(() => !connect || form.programState == Status.Running);
            return form;
        }

        /// <summary>
        /// The search reads the gateway's device list for 500 ms only, which a busy machine may
        /// miss; then it is searched again.
        /// </summary>
        static void Discover(Action search, Func<bool> found)
        {
            // Up to three searches; the filter lets the third timeout through, so the test then
            // fails with it.
            for (int attempt = 1; ; attempt++)
            {
                Gui.Run(search);
                try
                {
                    Gui.WaitFor(found, 10);
                    return;
                }
                catch (TimeoutException) when (attempt < 3)
                {
                }
            }
        }

        /// <summary>
        /// Chooses the path of a line through its "..." dialog and runs the line's operation; with
        /// a success text, waits for it and returns the progress shown at that moment.
        /// </summary>
        static float Download(MainForm form, string lineName, string path, string success)
        {
            // The form must have exactly one progress bar.
            CustomProgressBar bar = Gui.Run(() => form.Controls.OfType<CustomProgressBar>().Single());
            // The current sink is kept and wrapped: the wrapper records bar.Percent when the
            // success text appears and passes every dialog on to it.
            Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> sink = MainForm.DialogSink;
            // Stays -1 when no success text comes, as always with a null success.
            float percent = -1;
            // Counted before the click, so the wait needs a new dialog.
            int dialogs = Gui.Dialogs.Count;
            Gui.AnswerDialogs(path);
            MainForm.DialogSink = (text, caption, buttons, icon) =>
            {
                if (text == success)
                {
                    percent = bar.Percent;
                }
                return sink(text, caption, buttons, icon);
            };
            try
            {
                Gui.Run(() =>
                {
                    form.menu.OpenMenuItem(form.itsAdvancedPage);
                    Line line = form.itsAdvancedPage.FindFirstLineByName(lineName);
                    // selectButton opens the '...' dialog that is answered with path; actionButton
                    // starts the operation.
                    Click(line, "selectButton");
                    Click(line, "actionButton");
                });
                // With a success text given, it also waits for a dialog ending with that text.
                Gui.WaitFor(() => Gui.Dialogs.Count > dialogs && (success == null || Gui.Dialogs.Any(x => x.EndsWith(success))), 60);
            }
            finally
            {
                // Both sinks are put back even when the wait timed out.
                MainForm.ModalSink = null;
                MainForm.DialogSink = sink;
            }
            return percent;
        }

        /// <summary>
        /// The stand-in's device.xml under the given configuration name, and the other files of
        /// the list with some bytes each.
        /// </summary>
        static string ConfigFolder(string configName)
        {
            // A new folder name for each call, so calls in one test don't share files.
            string folder = Path.Combine(Path.GetTempPath(), "s16config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string xml = File.ReadAllText(Path.Combine(DeviceStandIn.StandIn.DataDirectory(), "device.xml"));
            // Only the quoted configuration name is replaced; the rest of the XML stays.
            File.WriteAllText(Path.Combine(folder, "device.xml"), xml.Replace("\"SAMPLE_CFG\"", "\"" + configName + "\""));
            // Skip(1) leaves out the first list entry, for which device.xml was written above.
            foreach (string name in FileManager.FileParameters.FileList.Skip(1))
            {
                // Each file gets 300 + 7 × name length bytes, each the index times 31 cut to a
                // byte; Font.pcf, 8 characters, gets 356 bytes.
                File.WriteAllBytes(Path.Combine(folder, name), Enumerable.Range(0, 300 + name.Length * 7).Select(x => (byte)(x * 31)).ToArray());
            }
            return folder;
        }

        /// <summary>
        /// A loader file of two blocks with the given header signature.
        /// </summary>
        static string LoaderFile(byte signature)
        {
            // 632 bytes make two blocks of 316, starting at 0 and 316.
            string file = Path.GetTempFileName() + ".bi2";
            byte[] data = Enumerable.Range(0, 632).Select(x => (byte)x).ToArray();
            foreach (int header in new[] { 0, 316 })
            {
                // Each header's 16 bytes are cleared, then byte 3 holds the signature and bytes 8
                // to 11 the int 300 in the machine's byte order, which with the 16 header bytes
                // makes up the block.
                Array.Clear(data, header, 16);
                data[header + 3] = signature;
                BitConverter.GetBytes(300).CopyTo(data, header + 8);
            }
            File.WriteAllBytes(file, data);
            return file;
        }

        static void Press(MainForm form, Page page, int button)
        {
            // The page's menu item is opened first, so exactly one button with that index is in
            // the button box; its click handler is raised by reflection.
            form.menu.OpenMenuItem(page);
            BigButton big = Gui.All<BigButton>(form.itsButtonBox).Single(x => x.ButtonIndex == button);
            typeof(BigButton).GetMethod("OnButtonClickEvent", PRIVATE).Invoke(big, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Gets the line's non-public Button field by name and clicks it.
        /// </summary>
        static void Click(Line line, string button)
        {
            ((Button)line.GetType().GetField(button, PRIVATE).GetValue(line)).PerformClick();
        }

        /// <summary>
        /// Types into a text box of the memory view and leaves it.
        /// </summary>
        static void Type(DirectMemoryAccessField field, string box, string text, string leave)
        {
            ((TextBox)typeof(DirectMemoryAccessField).GetField(box, PRIVATE).GetValue(field)).Text = text;
            // Calls the named Leave handler with a null sender, as leaving the box would, so the
            // field reads the text.
            typeof(DirectMemoryAccessField).GetMethod(leave, PRIVATE).Invoke(field, new object[] { null, EventArgs.Empty });
        }

        static void Command(Terminal terminal, TextBox text, string command)
        {
            Gui.Run(() =>
            {
                text.AppendText(command);
                // Return goes to the non-public key handler, as a key press in the box would.
                typeof(Terminal).GetMethod("itsTextBox_KeyDown", PRIVATE).Invoke(terminal, new object[] { text, new KeyEventArgs(Keys.Return) });
            });
        }

        /// <summary>
        /// The tests take Running as the end of a pending operation.
        /// </summary>
        static bool Idle(MainForm form) => form.programState == Status.Running;

        static void ExpectDump(MainForm form, string start)
        {
            // The dump is the single multi-line box of the fs_flashRead function.
            Gui.WaitFor(() => Idle(form) && Gui.All<TextBox>(form.itsAdvancedPage.FindFunctionByName("fs_flashRead").BoxUI).Single(x => x.Multiline).Text.StartsWith(start));
        }

        static string LogText(MainForm form, string box)
        {
            // Reads the text of a non-public log box by its field name.
            return ((TextBox)typeof(LogBox).GetField(box, PRIVATE).GetValue(form.itsLogBox)).Text;
        }

        #endregion
    }
}
