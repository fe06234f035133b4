/*
 * Connects the main window to one device at a time: StartThreads builds a link layer from the
 * selected device and a request controller over it, registers the periodic status and, when the
 * mode asks, log requests, and runs the link on a background thread; StopThreads undoes this and
 * resets the window. Link and controller events move programState through Connecting,
 * Disconnected, Running and Operating, and link events are passed to the UI thread with
 * BeginInvoke. Finished requests come back through Visit to the Accept overloads, where
 * identification, the descriptor download and the page build follow one another.
 */
using System;
using System.Drawing;
using System.Threading;
using S16Tool.Lines;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// The device connection of the main window: the device list, the link and request threads,
    /// the connection state, and the identification of the connected device.
    /// </summary>
    public partial class MainForm
    {
        #region members

        /// <summary>
        /// With 1000 ms, the status request is scheduled once a second for as long as a connection
        /// runs.
        /// </summary>
        private const int STATUS_PERIOD_MILLISECONDS = 1000;
        /// <summary>
        /// Upper bound on how long StartThreads blocks the calling thread while waiting for the
        /// previous link thread to end.
        /// </summary>
        private const int LINK_THREAD_JOIN_MILLISECONDS = 2000;

        LinkLayer itsLinkLayer;
        RequestController itsRequestController;
        /// <summary>
        /// Not cleared by StopThreads, so the next StartThreads can still join the previous thread.
        /// </summary>
        Thread itsLinkThread;

        #endregion

        #region device list

        public void RefreshDevices()
        {
            DeviceListController deviceList = itsDeviceList;
            var devices = (ListAndButtonLine)itsConnectionPage.FindFirstLineByName("devices");
            devices?.Loading();
            // The callback runs on the search thread; the list is filled on the UI thread, and only
            // if the mode has not changed the device list in the meantime.
            deviceList.RefreshDevicesAsync(() => BeginInvoke(new Action(() =>
            {
                if (deviceList != itsDeviceList)
                {
                    return;
                }
                var line = (ListAndButtonLine)itsConnectionPage.FindFirstLineByName("devices");
                // The line is looked up again on the UI thread, and the null check skips the
                // update when the page no longer has it.
                line?.UpdateList(itsDeviceList.DeviceList(itsAppMode.ShowCOM), itsDeviceList.CurrentDeviceIndex);
                // Called after each list update so the mode can refresh the controls from the new
                // list.
                itsAppMode.ControlStatus();
            })));
        }

        public void ManuallyRefreshDevices()
        {
            // Marks the refresh as requested by the user before starting the same asynchronous
            // search.
            itsDeviceList.ManuallyPerformedRefresh();
            RefreshDevices();
        }

        /// <summary>
        /// The Connect button connects, or disconnects while a connection runs.
        /// </summary>
        public void MainButtonClicked()
        {
            // Every state other than Stopped, Connecting and Disconnected included, counts as
            // connected here, so the button then stops.
            if (programState == Status.Stopped)
            {
                itsAppMode.StartCommunication();
            }
            else
            {
                itsAppMode.StopCommunication();
            }
        }

        #endregion

        #region threads

        public void StartThreads()
        {
            // With no list or no available device nothing is started and programState stays as it
            // was.
            if (itsDeviceList == null || !itsDeviceList.IsDeviceAvailable)
            {
                Information(Strings.T("There is no device to connect to"));
                actualMessage.Text = string.Empty;
                return;
            }
            // Successive serial links share the device's port, which the old link closes on exit.
            itsLinkThread?.Join(LINK_THREAD_JOIN_MILLISECONDS);

            // Handlers are attached before the thread starts, so the link cannot raise an event
            // before the form is listening.
            itsLinkLayer = itsDeviceList.GetLinkLayer();
            itsLinkLayer.LinkStateChanged += ItsLinkLayer_LinkStateChanged;
            itsLinkLayer.LinkError += ItsLinkLayer_LinkError;
            itsLinkLayer.LinkStopped += ItsLinkLayer_LinkStopped;
            // Passes the calling thread's synchronization context; this method updates controls,
            // so that is the UI thread's.
            itsRequestController = new RequestController(itsLinkLayer, SynchronizationContext.Current);
            itsRequestController.ExecutionStarted += ItsRequestController_ExecutionStarted;
            itsRequestController.ExecutionFinished += ItsRequestController_ExecutionFinished;
            itsRequestController.StatusRunning += ItsRequestController_StatusRunning;
            itsRequestController.StatusSuspended += ItsRequestController_StatusSuspended;
            // The log request depends on the mode; the status request below is added for every
            // connection.
            if (itsAppMode.IsPeriodicLogNeeded)
            {
                itsRequestController.AddPeriodicRequest("log", new LogRequest(), TimeSpan.FromMilliseconds(Log.REQUEST_PERIOD));
            }
            itsRequestController.AddPeriodicRequest("status", new GetVfsDeviceStatus(), TimeSpan.FromMilliseconds(STATUS_PERIOD_MILLISECONDS));

            // As a background thread it does not keep the process alive if the window closes while
            // the link runs.
            itsLinkThread = new Thread(itsLinkLayer.Run) { IsBackground = true };
            itsLinkThread.Start();
            // Connecting lasts until a link or controller event below moves the state on.
            SetProgramState(Status.Connecting);
            SetConnectButtonText(Strings.T("Disconnect"));
        }

        /// <summary>
        /// Safe to call when nothing runs. The last Disconnected of the stopped link releases a
        /// request that still waits for an answer.
        /// </summary>
        public void StopThreads()
        {
            // The handlers are detached before Stop, so whatever the stopping controller still
            // raises no longer reaches the window.
            if (itsRequestController != null)
            {
                itsRequestController.ExecutionStarted -= ItsRequestController_ExecutionStarted;
                itsRequestController.ExecutionFinished -= ItsRequestController_ExecutionFinished;
                itsRequestController.StatusRunning -= ItsRequestController_StatusRunning;
                itsRequestController.StatusSuspended -= ItsRequestController_StatusSuspended;
                itsRequestController.Stop();
                itsRequestController = null;
            }
            if (itsLinkLayer != null)
            {
                // LinkStateChanged stays attached; its handler returns once itsLinkLayer has been
                // cleared or programState is Stopped.
                itsLinkLayer.LinkError -= ItsLinkLayer_LinkError;
                itsLinkLayer.LinkStopped -= ItsLinkLayer_LinkStopped;
                itsLinkLayer.Stop();
                itsLinkLayer = null;
            }
            // From here on the window is put back in its disconnected look, whether or not a
            // connection was running.
            itsTerminal?.Close();
            itsOnlineTimer.Stop();
            programState = Status.Stopped;
            SetConnectButtonText(Strings.T("Connect"));
            menu.DeviceState = new status();
            DeviceInformationGui.ClearValues(itsDeviceInformationPage);
            itsAdvancedPage.RemoveDynamicFunctions();
            itsAppMode?.ControlStatus();
        }

        private void SetConnectButtonText(string text)
        {
            // A connection page without the devices line keeps its button text unchanged.
            var devices = (ListAndButtonLine)itsConnectionPage.FindFirstLineByName("devices");
            if (devices != null)
            {
                devices.TextOnButton = text;
            }
        }

        /// <summary>
        /// State changes during a connection go through here, so ControlStatus follows each one.
        /// </summary>
        private void SetProgramState(Status state)
        {
            programState = state;
            itsAppMode.ControlStatus();
        }

        /// <summary>
        /// Schedules a request on the current connection; without one it is dropped.
        /// </summary>
        private void ScheduleRequest(UserRequest request)
        {
            itsRequestController?.ScheduleRequest(request);
        }

        #endregion

        #region link and scheduler events

        private void ItsLinkLayer_LinkStateChanged(LinkStatus status)
        {
            // Read on the link thread when the event fires; the UI-thread callback drops the event
            // when itsLinkLayer has since been replaced, or cleared by StopThreads.
            LinkLayer link = itsLinkLayer;
            BeginInvoke(new Action(() =>
            {
                if (link != itsLinkLayer || programState == Status.Stopped)
                {
                    return;
                }
                // Only Connecting and Disconnected are mapped here; Running comes from the
                // controller's StatusRunning, and other link states leave programState alone.
                if (status == LinkStatus.Connecting || status == LinkStatus.Disconnected)
                {
                    SetProgramState(status == LinkStatus.Connecting ? Status.Connecting : Status.Disconnected);
                }
            }));
        }

        private void ItsLinkLayer_LinkError(string message)
        {
            LinkLayer link = itsLinkLayer;
            BeginInvoke(new Action(() =>
            {
                if (link != itsLinkLayer)
                {
                    return;
                }
                // Any error of the current link ends the whole connection once the message has
                // been shown.
                Error(message);
                itsAppMode.StopCommunication();
            }));
        }

        private void ItsLinkLayer_LinkStopped()
        {
            LinkLayer link = itsLinkLayer;
            BeginInvoke(new Action(() =>
            {
                // A link that stops on its own ends the connection; once StopThreads has run, the
                // handler is detached or programState is Stopped, so nothing happens.
                if (link == itsLinkLayer && programState != Status.Stopped)
                {
                    itsAppMode.StopCommunication();
                }
            }));
        }

        private void ItsRequestController_StatusRunning(object state)
        {
            // Controller events arriving after a stop are ignored, so they cannot bring the state
            // back from Stopped.
            if (programState == Status.Stopped)
            {
                return;
            }
            SetProgramState(Status.Running);
            actualMessage.Text = string.Empty;
            // When the configuration is needed, identification runs first and DeviceConnected is
            // called at the end of the GetDeviceXmlRequest path instead.
            if (itsAppMode.IsConfigNeeded)
            {
                ScheduleRequest(new IdentifyDevice());
            }
            else
            {
                itsAppMode.DeviceConnected();
            }
        }

        private void ItsRequestController_StatusSuspended(object state)
        {
            // Suspension shows as Disconnected but does not stop the threads.
            if (programState != Status.Stopped)
            {
                SetProgramState(Status.Disconnected);
            }
        }

        private void ItsRequestController_ExecutionStarted(object state)
        {
            var request = (UserRequest)state;
            // Background requests leave the state and the status message alone.
            if (programState == Status.Stopped || request.IsBackgroundRequest)
            {
                return;
            }
            SetProgramState(Status.Operating);
            actualMessage.Text = request.InProgressMessage;
        }

        private void ItsRequestController_ExecutionFinished(object state)
        {
            var request = (UserRequest)state;
            if (programState == Status.Stopped)
            {
                return;
            }
            bool foreground = !request.IsBackgroundRequest;
            // Visit hands the request back to this form, where the matching Accept overload
            // handles the result.
            request.Visit(this);
            // Only a foreground request that left the state at Operating returns it to Running; if
            // Accept changed the state, that state is kept.
            if (foreground && programState == Status.Operating)
            {
                SetProgramState(Status.Running);
                actualMessage.Text = string.Empty;
            }
        }

        /// <summary>
        /// Shows why a request failed; true if it succeeded.
        /// </summary>
        private bool CheckResult(UserRequest request)
        {
            if (!request.Successful)
            {
                Error(FailureText(request));
            }
            return request.Successful;
        }

        /// <summary>
        /// The text the device sent with the error, else what the request was doing.
        /// </summary>
        private static string FailureText(UserRequest request)
        {
            // For example, an empty ErrorMessage with InProgressMessage "Reading" gives the
            // failure text formatted with "Reading"; if both are empty, the plain failure text is
            // used.
            if (request.ErrorMessage != "")
            {
                return request.ErrorMessage;
            }
            return (request.InProgressMessage != "") ? Strings.T("The operation has failed: {0}", request.InProgressMessage)
                                                     : Strings.T("The operation has failed");
        }

        #endregion

        #region identification

        /// <summary>
        /// Identifies the connected device again and rebuilds its pages from its description.
        /// </summary>
        public void RestartDeviceToIdentificate()
        {
            // Sets the same flag the Running path checks, so this request leads through the
            // descriptor download and the page rebuild.
            itsAppMode.IsConfigNeeded = true;
            ScheduleRequest(new IdentifyDevice());
        }

        public void Accept(UserRequest request)
        {
            CheckResult(request);
        }

        public void Accept(IdentifyDevice request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            try
            {
                // A DescriptorException from any of the three files ends the connection; pages
                // already updated from earlier files keep those values.
                var id = new DeviceId(itsDescriptorfactory.DeserializeDeviceId(request.DeviceIdFile));
                DeviceInformationGui.Update(itsDeviceInformationPage, id);
                DeviceInformationGui.Update(itsDeviceInformationPage, itsDescriptorfactory.DeserializeNameplate(request.NameplateFile));
                DeviceInformationGui.Update(itsDeviceInformationPage, new ModulesInfo(itsDescriptorfactory.DeserializeModules(request.ModulesFile)));
                // The descriptor path is set before GetDeviceXmlRequest is scheduled, because its
                // Accept builds from FilePaths.CurrentDeviceDescriptorFile.
                FilePaths.SetDeviceDescriptorFile(id);
                itsDeviceList.CheckAndUpdateCurrentSerialNumber(id);
                SetDisplayTexts(id.DeviceName, Colors.seltelorRed, id.SerialNumber);
                ScheduleRequest(new GetDeviceXmlRequest());
            }
            catch (DescriptorException exc)
            {
                Error(exc.Message);
                itsAppMode.StopCommunication();
            }
        }

        public void Accept(GetDeviceXmlRequest request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            string err = "";
            // The old configuration UI is removed before the build, so a failed build leaves none
            // of the previous device's pages.
            DestroyConfigUI();
            if (!deviceInfo.BuildDevice(FilePaths.CurrentDeviceDescriptorFile, ref err))
            {
                Error(Strings.T("Error in device descriptor file") + err);
                itsAppMode.StopCommunication();
                return;
            }
            itsParamPage.CreateUI();
            itsOnlinePage.CreateUI();
            // Remembered so the page is shown again only when DeviceConnected did not switch to
            // another page.
            Page current = itsCurrentPage;
            itsAppMode.DeviceConnected();
            // A page opened on the identification path was shown without reading its data.
            if (itsCurrentPage == current)
            {
                itsCurrentPage.PerformShown();
            }
        }

        public void Accept(GetVfsDeviceStatus request)
        {
            // A failed periodic poll is dropped silently; CheckResult is not used, so no error box
            // appears each second.
            if (!request.Successful)
            {
                return;
            }
            try
            {
                deviceStatus status = itsDescriptorfactory.DeserializeDeviceStatus(request.TextResponse);
                DeviceInformationGui.Update(itsDeviceInformationPage, status);
                menu.DeviceState = status.status;
            }
            catch (DescriptorException exc)
            {
                // A status that cannot be parsed is only logged, and the next poll tries again.
                Log.General(exc.Message);
            }
        }

        #endregion
    }
}
