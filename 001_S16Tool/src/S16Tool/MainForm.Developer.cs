using System;
using S16Tool.Lines;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// Developer and factory tools: restart, memory, performance, manual request, VFS terminal, corrections, log panel, downloads, UART boot and the USB bridge.
    /// </summary>
    public partial class MainForm
    {
        private void RestartDeviceByUser()
        {
        }

        private void ShowMemoryAccess()
        {
        }

        private void GetPerformance()
        {
        }

        private void ShowManualRequest()
        {
        }

        private void OpenTerminal()
        {
        }

        private void ReadCorrections()
        {
        }

        public void LogBoxChanged(bool isChecked)
        {
        }

        public void CP210xDownload()
        {
        }

        public void GetNewPath(object sender, EventArgs e)
        {
        }

        public void GetNewFile(object sender, EventArgs e)
        {
        }

        public void GetNewUartFile(object sender, EventArgs e)
        {
        }

        public void ConfigPathChanged(string path, FilePathLine line)
        {
        }

        public void FwPathChanged(string path, FilePathLine line)
        {
        }

        public void UartFwPathChanged(string path, FilePathLine line)
        {
        }

        public void DownloadConfigByUser()
        {
        }

        public void DownloadFirmwareByUser()
        {
        }

        public void StartUARTBootByUser()
        {
        }

        public void StartDeviceManufacturing()
        {
        }

        public void Accept(CorrectionsGet request)
        {
        }

        public void Accept(PerformanceGet request)
        {
        }

        public void Accept(ReadAnyMemory request)
        {
        }

        public void Accept(ManualStringRequest request)
        {
        }

        public void Accept(ManualReadVfs request)
        {
        }

        public void Accept(ManualGetVfsFile request)
        {
        }

        public void Accept(ManualReadVfsTextFile request)
        {
        }
    }
}
