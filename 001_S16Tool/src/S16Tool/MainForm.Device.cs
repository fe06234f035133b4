using System;
using S16Tool.Lines;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// Device information, clock, system settings, on-line values and counters.
    /// </summary>
    public partial class MainForm
    {
        private void SetDeviceTime()
        {
        }

        private void ReadSettings()
        {
        }

        private void PrintSettings()
        {
        }

        private void WriteSettings()
        {
        }

        private void StartOnlineRefresh()
        {
        }

        private void StopOnlineRefresh()
        {
        }

        public void ResetCounterByIndex(byte index)
        {
        }

        private void itsOnlineTimer_Tick(object sender, EventArgs e)
        {
        }

        public void Accept(SettingsRead request)
        {
        }

        public void Accept(WriteSettingsAndRestart request)
        {
        }

        public void Accept(TimeSet request)
        {
        }

        public void Accept(OnlineRequest request)
        {
        }

        public void Accept(CounterReset request)
        {
        }
    }
}
