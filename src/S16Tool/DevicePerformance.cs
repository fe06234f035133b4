/*
 * Decodes a fixed-size performance reply from the device into timing values, three per measured
 * item, converted from timer ticks to nanoseconds. UpdateUI shows them on a function page in a
 * fieldset named fsPerformance. On the first call it builds that fieldset with a header line, one
 * line per item and Reset/Export buttons; later calls only update the values.
 */
using System;
using S16Tool.Lines;

namespace S16Tool
{
    public class DevicePerformance
    {
        const int CURRENT_VERSION = 1;        

        /// <summary>
        /// Set only when the constructor decodes the reply fully; UpdateUI does nothing otherwise.
        /// </summary>
        bool valid;
        Byte config;
        Byte version;        
        Byte dummy1;
        Byte dummy2;        
        UInt32 ticksPerSecond;
        UInt32 startup;        
        /// <summary>
        /// Holds three values per entry of perfDataNames, in name order: 18 names give 54 values.
        /// </summary>
        Double[] perfData;
        readonly String[] perfDataNames =
        {
           "TotalWhile","SamplingSystiming","CoreTmr","TmrSystiming","CalcSystiming","InterpSystiming","AlsoSystiming","SPI0Isr","SPI1Isr","TimerIsr","Uart0Isr","Uart1Isr",
           "Hmi","CommFront","CommRear","TaskletQueue","Spare1","Spare2"
        };
        
        public DevicePerformance(Byte[] RespData)
        {            
            // The reply is 12 header bytes (config, version, two pad bytes, ticks per second,
            // startup) plus 18 items of three UInt32 values each: 12 * 18 + 12 = 228 bytes.
            const Int32 MINIMUM = 12 * 18 + 12;
            if (RespData.Length != MINIMUM)
            {
                String msg = Strings.T("Invalid performance data length:\nrequired = {0} bytes\ncurrent = {1} bytes", MINIMUM, RespData.Length);
                Log.General(msg);
                MainForm.Error(msg);
                // On a wrong length or version, the error is shown and the object stays invalid.
                return;
            }

            Int32 ind = 0;
            config = RespData[ind++];
            version = RespData[ind++];
            if (version != CURRENT_VERSION)
            {
                MainForm.Error(Strings.T("Invalid performance version. The latest supported version is {0}", CURRENT_VERSION));
                return;
            }
            dummy1 = RespData[ind++];
            dummy2 = RespData[ind++];

            ticksPerSecond = BitConverter.ToUInt32(RespData, ind);
            ind += 4;
            startup = BitConverter.ToUInt32(RespData, ind);
            ind += 4;

            // Converts ticks to nanoseconds per tick: at 1,000,000 ticks per second multi is 1000,
            // so a raw count of 5 becomes 5000.
            Double multi = 1000000000 / (Double)ticksPerSecond;
            perfData = new Double[3 * perfDataNames.Length];
            for (int k = 0; k < perfData.Length; k++)
            {
                perfData[k] = multi * BitConverter.ToUInt32(RespData, ind);
                ind += 4;
            }

            valid = true;
        }

        /// <summary>
        /// Refresh all performance data in the AdvancedFieldset component. If the component 
        /// does not exist then it will be add to the parameter page. 
        /// </summary>
        /// <param name="page">the parameter page</param>
        /// <param name="Reset">method for resetting while count</param>
        /// <param name="Export">method for saving while count to csv file</param>
        public void UpdateUI(FunctionPage page, Action Reset, Action Export)
        {
            if (!valid)
                return;

            const String name = "fsPerformance";

            AdvancedFieldset fs = (AdvancedFieldset)page.FindFunctionByName(name);
            if (fs != null)
            {
                UpdateValues(fs);
                fs.PanelClick(null, null);                
                return;
            }

            fs = new AdvancedFieldset(name, Strings.T("Performance data"));            
            
            // The header line goes first. Item lines use the lowercased name as their line name so
            // that UpdateValues can find them.
            PerformanceDataLine perfLine = new PerformanceDataLine("header", "", 0, 0, 0, true);
            fs.AddLine(perfLine);

            // k steps by 3 through perfData: k = 6 gives name index 2, CoreTmr, with perfData[6],
            // [7] and [8].
            for (int k = 0; k + 2 < perfData.Length; k += 3)
            {
                perfLine = new PerformanceDataLine(perfDataNames[k / 3].ToLower(), perfDataNames[k / 3], perfData[k], perfData[k + 1], perfData[k + 2], false);
                fs.AddLine(perfLine);
            }

            DoubleButtonLine btn = new DoubleButtonLine("resetbutton", Strings.T("Reset"), Strings.T("Export"));            
            btn.Button1Clicked += Reset;
            btn.Button2Clicked += Export;
            fs.AddLine(btn);

            page.AddFunction(fs);
            page.RefreshUI();            
            fs.PanelClick(null, null);
        }

        void UpdateValues(AdvancedFieldset fs)
        {
            for (int k = 0; k + 2 < perfData.Length; k += 3)
            {
                Line line = fs.FindLineByName(perfDataNames[k / 3].ToLower());
                if (line == null)
                    break;

                // The three values are joined with semicolons, and the loop stops at the first
                // item that has no line.
                line.ValueString = perfData[k] + ";" + perfData[k + 1] + ";" + perfData[k + 2];                
            }
        }
    }
}
