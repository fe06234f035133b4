using System;
using System.Collections.Generic;
using S16Tool.Lines;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// Device information, clock, system settings, on-line values and counters.
    /// </summary>
    public partial class MainForm
    {
        #region members

        private const string ONLINE_REQUEST_NAME = "online";
        private const int ONLINE_PERIOD_MILLISECONDS = 1000;

        /// <summary>
        /// The settings block last read from the device; the page edits it and "Set settings"
        /// writes it back.
        /// </summary>
        SystemSettings itsSystemSettings;

        #endregion

        #region device information

        /// <summary>
        /// Sets the device clock to the PC's local time.
        /// </summary>
        private void SetDeviceTime()
        {
            ScheduleRequest(new TimeSet());
        }

        public void Accept(TimeSet request)
        {
            if (CheckResult(request))
            {
                Information(Strings.T("The device time has been set"));
            }
        }

        #endregion

        #region system settings

        /// <summary>
        /// Showing the settings page reads the settings from the device.
        /// </summary>
        private void ReadSettings()
        {
            ScheduleRequest(new SettingsRead());
        }

        private void PrintSettings()
        {
            PrintPage(itsSettingsPage);
        }

        /// <summary>
        /// Writes the edited settings; the device applies them at the restart that follows.
        /// </summary>
        private void WriteSettings()
        {
            if (itsSystemSettings == null)
            {
                Error(Strings.T("The system settings have not been read from the device"));
                return;
            }
            itsSystemSettings.GetFromUI(this);
            ScheduleRequest(new WriteSettingsAndRestart(itsSystemSettings.Serialize()));
        }

        public void Accept(SettingsRead request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            try
            {
                itsSystemSettings = new SystemSettings(request.GetData());
                itsSystemSettings.UpdateUI(itsSettingsPage);
            }
            catch (SystemSettingsException exc)
            {
                Error(exc.Message);
            }
        }

        /// <summary>
        /// The restarted device carries the new names: it is identified again, which also reads
        /// the settings page again.
        /// </summary>
        public void Accept(WriteSettingsAndRestart request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            Information(Strings.T("The new settings have been written. The device restarts to apply them."));
            RestartDeviceToIdentificate();
        }

        #endregion

        #region on-line values and counters

        /// <summary>
        /// Showing the on-line page starts its periodic request and the timer that greys values
        /// no answer has refreshed.
        /// </summary>
        private void StartOnlineRefresh()
        {
            if (itsRequestController == null)
            {
                return;
            }
            itsRequestController.AddPeriodicRequest(ONLINE_REQUEST_NAME, new OnlineRequest(), TimeSpan.FromMilliseconds(ONLINE_PERIOD_MILLISECONDS));
            itsOnlineTimer.Start();
        }

        private void StopOnlineRefresh()
        {
            itsRequestController?.RemovePeriodicRequest(ONLINE_REQUEST_NAME);
            itsOnlineTimer.Stop();
        }

        /// <summary>
        /// Called by the Reset button of a counter line with the line's index.
        /// </summary>
        public void ResetCounterByIndex(byte index)
        {
            if (Question(Strings.T("Are you sure you want to reset the counter ({0})?", index)))
            {
                ScheduleRequest(new CounterReset(index));
            }
        }

        /// <summary>
        /// Runs only when no answer has restarted the timer for an interval: the values are stale.
        /// </summary>
        private void itsOnlineTimer_Tick(object sender, EventArgs e)
        {
            itsOnlinePage.Invalidate();
        }

        /// <summary>
        /// Value i of a type's chunk goes to the line of that type whose index is i.
        /// </summary>
        public void Accept(OnlineRequest request)
        {
            if (!request.Successful)
            {
                return;
            }
            foreach (List<byte> chunk in Online.SeparateTypes(request.GetData()))
            {
                int type;
                string[] values;
                if (!Online.GetTypeAndFillValueList(chunk.ToArray(), out type, out values))
                {
                    continue;
                }
                foreach (Fieldset fieldset in itsOnlinePage.functionList)
                {
                    foreach (OnlineLine line in fieldset.lines)
                    {
                        if (line.EPCType == type && line.Index < values.Length)
                        {
                            line.ValueString = values[line.Index];
                        }
                    }
                }
            }
            if (itsOnlineTimer.Enabled)
            {
                itsOnlineTimer.Stop();
                itsOnlineTimer.Start();
            }
        }

        public void Accept(CounterReset request)
        {
            if (CheckResult(request))
            {
                Information(Strings.T("The counter has been reset"));
            }
        }

        #endregion
    }
}
