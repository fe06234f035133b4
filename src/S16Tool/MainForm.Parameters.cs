using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using S16Tool.Lines;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// Parameters: read, edit, write and verify, files, print and defaults, and the stored descriptors of the off-line mode.
    /// </summary>
    public partial class MainForm
    {
        #region members

        /// <summary>
        /// No firmware version from which parameter sets are supported is known
        /// (Utility.MinimumVersionCheck has no minimum to compare with), so the device is always
        /// asked; its answer gives the number of sets.
        /// </summary>
        private const bool PARAMETER_SETS_SUPPORTED = true;

        /// <summary>
        /// The descriptor copies that identification stores: "&lt;config name&gt;_&lt;18-digit ticks&gt;.xml",
        /// the shape Utility.GetConfigNameListFromFileArray reads back.
        /// </summary>
        private static readonly Regex DEVICE_XML_NAME = new Regex(@"^.+_\d{18}\.xml$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Set while the code fills the parameter set list, whose selection events are no choice
        /// of the user.
        /// </summary>
        bool itsParsetListFilling;

        #endregion

        #region page handlers

        /// <summary>
        /// Reads the active parameter set when the parameters page is shown.
        /// </summary>
        public void ReadParameters()
        {
            ScheduleRequest(new ActiveParametersRead(PARAMETER_SETS_SUPPORTED));
        }

        /// <summary>
        /// Takes the values of a parameter file as new values; on-line the device values stay as
        /// the device sent them.
        /// </summary>
        private void LoadParameters()
        {
            byte[] data;
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = ParameterFileFilter();
                if (ShowModal(dialog) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    data = File.ReadAllBytes(dialog.FileName);
                }
                catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
                {
                    Error(exc.Message);
                    return;
                }
            }

            List<Line> lines = itsParamPage.GetAllParameters();
            Dictionary<Line, string> deviceValues = lines.ToDictionary(x => x, x => x.DeviceValueString);
            // Deserialize puts the values into the device value of each line; the reason of a
            // refusal goes to the log.
            if (!Parameters.Deserialize(data, deviceInfo, lines))
            {
                Error(Strings.T("The file is not a parameter file of this configuration"));
                return;
            }
            foreach (Line line in lines)
            {
                string loaded = line.DeviceValueString;
                if (itsAppMode.IsConnectionNeeded)
                {
                    line.DeviceValueString = deviceValues[line];
                }
                line.ValueString = loaded;
            }
        }

        /// <summary>
        /// Saves the new values in the layout the device reads.
        /// </summary>
        private void SaveParameters()
        {
            // Taking the focus commits a value still being typed.
            itsParamPage.Parent.Focus();
            byte[] data = Parameters.Serialize(deviceInfo, itsParamPage.GetAllParameters());
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = ParameterFileFilter();
                if (ShowModal(dialog) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    File.WriteAllBytes(dialog.FileName, data);
                }
                catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
                {
                    Error(exc.Message);
                }
            }
        }

        private void PrintParameters()
        {
            itsParamPage.Parent.Focus();
            PrintPage(itsParamPage);
        }

        /// <summary>
        /// The defaults of the descriptor become the new values; the device is untouched until
        /// they are set.
        /// </summary>
        private void SetDefaultParameters()
        {
            itsParamPage.SetDefault();
        }

        /// <summary>
        /// Sends the new values to the parameter set shown; the answer starts the verification.
        /// </summary>
        private void WriteParameters()
        {
            itsParamPage.Parent.Focus();
            byte[] data = Parameters.Serialize(deviceInfo, itsParamPage.GetAllParameters());
            ScheduleRequest(new ParametersWrite(itsParamPage.ParameterSetIndex, data));
        }

        /// <summary>
        /// The user chose another parameter set: it is read and shown. No selection arrives as 255.
        /// </summary>
        private void ParameterSetChanged(byte index)
        {
            if (itsParsetListFilling || index >= menu.parsetComboBox.Items.Count)
            {
                return;
            }
            itsParamPage.ParameterSetIndex = index;
            ScheduleRequest(new ParametersRead(index));
        }

        private static string ParameterFileFilter()
        {
            return Strings.T("Parameter files") + " (*.bin)|*.bin|" + Strings.T("All files") + " (*.*)|*.*";
        }

        #endregion

        #region stored device descriptors

        /// <summary>
        /// Lists the descriptors identification stored in the base directory. When the remembered
        /// one is not among them the first is chosen, as the list shows it selected.
        /// </summary>
        public void GetAvailableDeviceXmls()
        {
            files = new string[0];
            if (Directory.Exists(FilePaths.BASE_DIRECTORY))
            {
                files = Directory.GetFiles(FilePaths.BASE_DIRECTORY, "*.xml")
                    .Where(x => DEVICE_XML_NAME.IsMatch(Path.GetFileName(x))).OrderBy(x => x).ToArray();
            }
            if (files.Length > 0 && Array.IndexOf(files, itsPaths.DeviceXml) < 0)
            {
                itsPaths.DeviceXml = files[0];
            }
        }

        public void SetSelectedDeviceXml(int index)
        {
            if (0 <= index && index < files.Length)
            {
                itsPaths.DeviceXml = files[index];
            }
        }

        #endregion

        #region requests

        public void Accept(ActiveParametersRead request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            itsParamPage.ParameterSetIndex = request.ActiveParset;
            ShowDeviceParameters(request.Data);
            if (request.ParsetCount > 1 && itsCurrentPage == itsParamPage)
            {
                itsParsetListFilling = true;
                menu.parsetComboBox.Items.Clear();
                for (int i = 1; i <= request.ParsetCount; i++)
                {
                    menu.parsetComboBox.Items.Add(Strings.T("Parameter set {0}", i));
                }
                menu.parsetComboBox.SelectedIndex = request.ActiveParset;
                itsParsetListFilling = false;
                menu.ShowParsetComboBox();
            }
        }

        public void Accept(ParametersRead request)
        {
            if (CheckResult(request))
            {
                ShowDeviceParameters(request.GetData());
            }
        }

        /// <summary>
        /// The device took the new values, which are now its values; reading them back verifies
        /// them. A refusal shows the request's own text, e.g. the lock by the HMI.
        /// </summary>
        public void Accept(ParametersWrite request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            itsParamPage.SetDeviceValueUI();
            ScheduleRequest(new VerifyParameters(itsParamPage.ParameterSetIndex));
        }

        public void Accept(VerifyParameters request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            if (Parameters.CheckValues(request.GetData(), deviceInfo, itsParamPage.GetAllParameters()))
            {
                Information(Strings.T("The parameters have been set"));
            }
            else
            {
                Error(Strings.T("The parameters read back differ from the ones sent"));
            }
            itsParamPage.ChangedReset();
        }

        /// <summary>
        /// Reports whether the values on the device differ from the device values on the page.
        /// Nothing schedules this request: no code names a place for it.
        /// </summary>
        public void Accept(CheckParamChanges request)
        {
            if (!CheckResult(request))
            {
                return;
            }
            if (Parameters.CheckValues(request.GetData(), deviceInfo, itsParamPage.GetAllParameters()))
            {
                Information(Strings.T("The parameters of the device have not been changed"));
            }
            else
            {
                Information(Strings.T("The parameters of the device have been changed on the HMI"));
            }
        }

        /// <summary>
        /// Puts a parameter file read from the device into the device values of the lines.
        /// </summary>
        private void ShowDeviceParameters(byte[] data)
        {
            if (!Parameters.Deserialize(data, deviceInfo, itsParamPage.GetAllParameters()))
            {
                Error(Strings.T("The parameters of the device do not match its configuration"));
            }
        }

        #endregion
    }
}
