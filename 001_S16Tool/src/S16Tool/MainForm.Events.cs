using System;
using S16Tool.Lines;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// Events: read, clear and export the device's event log.
    /// </summary>
    public partial class MainForm
    {
        private void ReadEventsByUser()
        {
        }

        private void ClearEvents()
        {
        }

        private void ExportEvents()
        {
        }

        public void Accept(ReadEvents request)
        {
        }

        public void Accept(EventsClear request)
        {
        }
    }
}
