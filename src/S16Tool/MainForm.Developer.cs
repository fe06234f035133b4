using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FileManager;
using S16Tool.Lines;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// Developer and factory tools: restart, memory, performance, manual request, VFS terminal, corrections, log panel, downloads, UART boot and the USB bridge.
    /// </summary>
    public partial class MainForm
    {
        #region members

        private const string MEMORY_FIELD = "fs_flashRead";
        private const string PERFORMANCE_FIELD = "fsPerformance";
        private const string MANUAL_REQUEST_FIELD = "manualRequest";

        /// <summary>
        /// The UART boot whose end is awaited; it may report its end twice.
        /// </summary>
        UserRequest itsUartBoot;

        #endregion

        #region advanced page

        /// <summary>
        /// The device is identified again after the restart, as its configuration may have changed.
        /// </summary>
        private void RestartDeviceByUser()
        {
            ScheduleRequest(new RestartDevice());
            RestartDeviceToIdentificate();
        }

        /// <summary>
        /// Adds the memory view, which reads at once; a second click keeps the one shown.
        /// </summary>
        private void ShowMemoryAccess()
        {
            if (itsAdvancedPage.FindFunctionByName(MEMORY_FIELD) != null)
            {
                return;
            }
            itsAdvancedPage.AddFunction(new DirectMemoryAccessField(MEMORY_FIELD, Strings.T("Flash/Memory"), ReadMemory, EraseMemory, WriteMemory));
            itsAdvancedPage.RefreshUI();
        }

        private void ReadMemory(DirectMemoryAccessField field)
        {
            ScheduleRequest(new ReadAnyMemory(field.Address, (short)field.Length, field.FlashType));
        }

        private void EraseMemory(DirectMemoryAccessField field)
        {
            ScheduleRequest(new ClearMemory(field.Address, field.Length, field.FlashType));
        }

        private void WriteMemory(int address, Memory memory, List<byte> data)
        {
            ScheduleRequest(new MemoryClearAndWrite(address, memory, data));
        }

        private void GetPerformance()
        {
            ScheduleRequest(new PerformanceGet());
        }

        /// <summary>
        /// The values are read again, so the view shows them after the reset.
        /// </summary>
        private void ResetPerformance()
        {
            ScheduleRequest(new PerformanceReset());
            ScheduleRequest(new PerformanceGet());
        }

        /// <summary>
        /// Writes the shown performance lines, one per counter, into a file the user chooses.
        /// </summary>
        private void ExportPerformance()
        {
            var fieldset = itsAdvancedPage.FindFunctionByName(PERFORMANCE_FIELD);
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = Strings.T("CSV files") + "|*.csv";
                dialog.FileName = "performance.csv";
                if (ShowModal(dialog) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    File.WriteAllLines(dialog.FileName, fieldset.lines.OfType<PerformanceDataLine>().Select(x => x.Title + "\t\t" + x.ValueString));
                }
                catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
                {
                    Error(exc.Message);
                }
            }
        }

        /// <summary>
        /// Adds the manual request field; a second click keeps the one shown.
        /// </summary>
        private void ShowManualRequest()
        {
            if (itsAdvancedPage.FindFunctionByName(MANUAL_REQUEST_FIELD) != null)
            {
                return;
            }
            var field = new ManualRequestField(MANUAL_REQUEST_FIELD, Strings.T("Manual request"));
            field.ButtonClicked += SendManualRequest;
            itsAdvancedPage.AddFunction(field);
            itsAdvancedPage.RefreshUI();
        }

        private void SendManualRequest(byte subfunction)
        {
            ScheduleRequest(new ManualStringRequest(subfunction));
        }

        /// <summary>
        /// Opens the VFS console on the current connection, or brings the open one to the front.
        /// </summary>
        private void OpenTerminal()
        {
            if (itsTerminal == null || itsTerminal.IsDisposed)
            {
                itsTerminal = new Terminal { Engine = new VFSEngine(itsRequestController) };
            }
            itsTerminal.Show();
            itsTerminal.BringToFront();
        }

        /// <summary>
        /// A failed request prints its error text in the console instead of its answer.
        /// </summary>
        private void PrintToTerminal(UserRequest request, string response)
        {
            if (itsTerminal == null)
            {
                return;
            }
            if (!request.Successful)
            {
                response = FailureText(request);
            }
            itsTerminal.AddMessage(response);
        }

        #endregion

        #region corrections and log panel

        private void ReadCorrections()
        {
            ScheduleRequest(new CorrectionsGet());
        }

        public void LogBoxChanged(bool isChecked)
        {
            itsLogBox.Visible = isChecked;
            PerformResize();
        }

        #endregion

        #region USB bridge

        /// <summary>
        /// Writes the hardware properties shown on the connection page into the USB bridge, which
        /// then restarts, so the device list is searched again.
        /// </summary>
        public void CP210xDownload()
        {
            string error;
            itsDeviceList.GetDetailsFromUI(itsConnectionPage);
            if (!itsDeviceList.SendDetailsToHardware(out error))
            {
                Error(error);
                return;
            }
            RefreshDevices();
        }

        #endregion

        #region paths

        public void GetNewPath(object sender, EventArgs e)
        {
            var line = (FilePathLine)sender;
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = line.ValueString;
                if (ShowModal(dialog) != DialogResult.OK)
                {
                    return;
                }
                line.ValueString = dialog.SelectedPath;
            }
            ConfigPathChanged(line.ValueString, line);
        }

        public void GetNewFile(object sender, EventArgs e)
        {
            var line = (FilePathLine)sender;
            if (ChooseFile(line, Strings.T("Firmware files") + " (*.bi2)|*.bi2"))
            {
                FwPathChanged(line.ValueString, line);
            }
        }

        public void GetNewUartFile(object sender, EventArgs e)
        {
            var line = (FilePathLine)sender;
            if (ChooseFile(line, Strings.T("UART loader files") + " (*.s16)|*.s16"))
            {
                UartFwPathChanged(line.ValueString, line);
            }
        }

        /// <summary>
        /// Puts the chosen file into the line; false if the user cancelled.
        /// </summary>
        private bool ChooseFile(FilePathLine line, string filter)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = filter;
                if (ShowModal(dialog) != DialogResult.OK)
                {
                    return false;
                }
                line.ValueString = dialog.FileName;
                return true;
            }
        }

        public void ConfigPathChanged(string path, FilePathLine line)
        {
            itsPaths.Config = path;
            SetRegistry();
        }

        public void FwPathChanged(string path, FilePathLine line)
        {
            itsPaths.Firmware = path;
            SetRegistry();
        }

        public void UartFwPathChanged(string path, FilePathLine line)
        {
            itsPaths.UartFirmware = path;
            SetRegistry();
        }

        #endregion

        #region downloads and UART boot

        public void DownloadConfigByUser()
        {
            var ready = new ManualResetEvent(false);
            StartDownload(new DownloadConfigInDownloadMode(ready, itsPaths.Config), ready,
                Strings.T("Config. download successfully finished"), null);
        }

        public void DownloadFirmwareByUser()
        {
            FileRecord firmware = CreateFirmwareRecord(itsPaths.Firmware);
            if (firmware == null)
            {
                return;
            }
            var ready = new ManualResetEvent(false);
            StartDownload(new DownloadFirmwareInDownloadMode(ready, firmware), ready,
                Strings.T("Firmware download successfully finished"), null);
        }

        /// <summary>
        /// Boots the processor of the selected serial device from the loader file; the link must
        /// not run meanwhile.
        /// </summary>
        public void StartUARTBootByUser()
        {
            CommunicationPort port = itsDeviceList.GetCommunicationPort();
            if (port == null)
            {
                Information(Strings.T("There is no device to connect to"));
                return;
            }
            var ready = new ManualResetEvent(false);
            UartBoot boot;
            try
            {
                boot = new UartBoot(port, itsPaths.UartFirmware, ready);
            }
            catch (InvalidCastException)
            {
                Error(Strings.T("The UART boot needs a serial port: a USB or a rear connection"));
                return;
            }
            boot.StepEvent += ShowProgress;
            boot.OperationFinished += UartBoot_OperationFinished;
            itsUartBoot = boot;
            ShowProgressBar();
            boot.ExecuteAsync(SynchronizationContext.Current);
            ready.Set();
        }

        private void UartBoot_OperationFinished(object state)
        {
            if (state != itsUartBoot)
            {
                return;
            }
            itsUartBoot = null;
            if (((UserRequest)state).Successful)
            {
                Information(Strings.T("UART boot successfully completed"));
            }
            else
            {
                itsProgressBar.Error();
                Error(Strings.T("The UART boot has failed; the log tells why"));
            }
            itsProgressBar.Visible = false;
        }

        /// <summary>
        /// Factory mode has no Connect button: the device is connected here, manufactured once the
        /// link runs, and disconnected at the end.
        /// </summary>
        public void StartDeviceManufacturing()
        {
            if (programState != Status.Stopped)
            {
                return;
            }
            StartThreads();
            RequestController controller = itsRequestController;
            if (controller == null)
            {
                return;
            }
            SendOrPostCallback running = null;
            running = state =>
            {
                controller.StatusRunning -= running;
                if (controller == itsRequestController)
                {
                    Manufacture();
                }
            };
            controller.StatusRunning += running;
        }

        private void Manufacture()
        {
            FileRecord firmware = CreateFirmwareRecord(itsPaths.Firmware);
            if (firmware == null)
            {
                itsAppMode.StopCommunication();
                return;
            }
            var ready = new ManualResetEvent(false);
            StartDownload(new ManufactureDevice(ready, firmware, itsPaths.Config), ready,
                Strings.T("Device manufacturing successfully finished"), itsAppMode.StopCommunication);
        }

        /// <summary>
        /// The firmware file as a record from the start of the internal flash; null, after telling
        /// the user, if it cannot be read.
        /// </summary>
        private FileRecord CreateFirmwareRecord(string path)
        {
            try
            {
                byte[] data = File.ReadAllBytes(path);
                return new FileRecord(Path.GetFileName(path), Path.GetDirectoryName(path), 0, S16MemoryMap.FIRMWARE_START_ADDRESS,
                    data.Length, (int)new CheckSumArray(data).Value, new InternalFlash());
            }
            catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException || exc is ArgumentException)
            {
                Error(exc.Message);
                return null;
            }
        }

        /// <summary>
        /// Shows the progress of a download and reports its end; a failure has been shown by
        /// Accept already. The worker waits for the ready signal until everything is subscribed.
        /// </summary>
        private void StartDownload(DownloadRequest request, ManualResetEvent ready, string successText, Action afterwards)
        {
            RequestController controller = itsRequestController;
            SendOrPostCallback finished = null;
            finished = state =>
            {
                if (state != request)
                {
                    return;
                }
                controller.ExecutionFinished -= finished;
                if (request.Successful)
                {
                    Information(successText);
                }
                itsProgressBar.Visible = false;
                afterwards?.Invoke();
            };
            controller.ExecutionFinished += finished;
            request.ProgressStepEvent += ShowProgress;
            ShowProgressBar();
            ScheduleRequest(request);
            ready.Set();
        }

        /// <summary>
        /// The full-screen layout places the bar above the page buttons; the small window has
        /// none, so the bar goes into its bottom band.
        /// </summary>
        private void ShowProgressBar()
        {
            if (!itsAppMode.IsResizeAllowed)
            {
                itsProgressBar.Location = new Point((ClientSize.Width - itsProgressBar.Width) / 2,
                    content_startBottom.Top + (content_startBottom.Height - itsProgressBar.Height) / 2);
            }
            itsProgressBar.Visible = true;
            itsProgressBar.BringToFront();
        }

        /// <summary>
        /// Raised on the worker thread.
        /// </summary>
        private void ShowProgress(float percent)
        {
            BeginInvoke(new Action(() => itsProgressBar.Percent = percent));
        }

        #endregion

        #region results

        public void Accept(CorrectionsGet request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            itsAdCorrectionsPage.Remove();
            try
            {
                new CorrectionTableGUI(new CorrectionTable(request.GetData()), itsAdCorrectionsPage);
            }
            catch (CorrectionException exc)
            {
                Error(exc.Message);
            }
        }

        public void Accept(PerformanceGet request)
        {
            if (CheckResult(request))
            {
                new DevicePerformance(request.GetData()).UpdateUI(itsAdvancedPage, ResetPerformance, ExportPerformance);
            }
        }

        public void Accept(ReadAnyMemory request)
        {
            var field = (DirectMemoryAccessField)itsAdvancedPage.FindFunctionByName(MEMORY_FIELD);
            if (CheckResult(request) && field != null)
            {
                field.Update(request.GetData());
            }
        }

        public void Accept(ManualStringRequest request)
        {
            var field = (ManualRequestField)itsAdvancedPage.FindFunctionByName(MANUAL_REQUEST_FIELD);
            if (CheckResult(request) && field != null)
            {
                field.SetText(request.GetResponse());
            }
        }

        public void Accept(ManualReadVfs request)
        {
            PrintToTerminal(request, request.Successful ? request.TextResponse : null);
        }

        public void Accept(ManualGetVfsFile request)
        {
            PrintToTerminal(request, request.OutputPath);
        }

        public void Accept(ManualReadVfsTextFile request)
        {
            PrintToTerminal(request, request.TextResponse);
        }

        #endregion
    }
}
