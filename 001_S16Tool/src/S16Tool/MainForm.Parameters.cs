using System;
using S16Tool.Lines;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// Parameters: read, edit, write and verify, files, print and defaults, and the stored descriptors of the off-line mode.
    /// </summary>
    public partial class MainForm
    {
        public void ReadParameters()
        {
        }

        private void LoadParameters()
        {
        }

        private void SaveParameters()
        {
        }

        private void PrintParameters()
        {
        }

        private void SetDefaultParameters()
        {
        }

        private void WriteParameters()
        {
        }

        private void ParameterSetChanged(byte index)
        {
        }

        public void GetAvailableDeviceXmls()
        {
        }

        public void SetSelectedDeviceXml(int index)
        {
        }

        public void Accept(ActiveParametersRead request)
        {
        }

        public void Accept(ParametersRead request)
        {
        }

        public void Accept(ParametersWrite request)
        {
        }

        public void Accept(VerifyParameters request)
        {
        }

        public void Accept(CheckParamChanges request)
        {
        }
    }
}
