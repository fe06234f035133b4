using System;
using Microsoft.Win32;

namespace S16Tool
{
	/// <summary>
	/// Summary description for FilePaths.
	/// </summary>
	public class FilePaths
	{
		
		/// <summary>
		/// A shared folder for all users; the device descriptor copies and the temporary descriptor
		/// live here.
		/// </summary>
		public static String BASE_DIRECTORY = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Protecta", "S16_Tool");
        /// <summary>
        /// Depends on the working directory at the time the class is first used, not on the folder
        /// of the executable.
        /// </summary>
        public static String SCHEMAS_DIRECTORY = System.IO.Path.Combine(Environment.CurrentDirectory, "Descriptors", "Schemas");

		String config;						// path for current config file
		String fw;							// path for current S16 firmware file (*.bi2)
        String uartFw;						// path for current UART firmware file (*.s16)       
        String deviceXml;                   // path for current device descriptor file (xml)

		static String itsDeviceDescriptorFile;
		public static String CurrentDeviceDescriptorFile { get { return itsDeviceDescriptorFile; } }
		public static String TemporaryDeviceDescriptorFile { get { return System.IO.Path.Combine(BASE_DIRECTORY, "~device.xml"); } }		

		public static void SetDeviceDescriptorFile(DeviceId id)
		{
            // The ticks of the config date make the file name differ for each generation of the
            // same config name.
            itsDeviceDescriptorFile = System.IO.Path.Combine(BASE_DIRECTORY, id.ConfigName + "_" + id.ConfigDate.Ticks.ToString() + ".xml");
		}              
     
		/// <summary>
		/// Initializes a new instance of the FilePaths class
		/// </summary>
		/// <param name="regKey">the registry key</param>
		public FilePaths(RegistryKey regKey)
		{			
			// A value missing from the registry gives an empty path.
			config = regKey.GetValue("LastConfigPath", "").ToString();
			fw = regKey.GetValue("LastFWFile", "").ToString();
            uartFw = regKey.GetValue("LastUartFWFile", "").ToString();            
			deviceXml = regKey.GetValue("LastDeviceXml", "").ToString();
		}

		public String Config
		{
			get { return config; }
			set { config = value; }
		}

		/// <summary>
		/// Path for S16 firmware file (*.bi2)
		/// </summary>
		public String Firmware
		{
			get { return fw; }
			set { fw = value; }
		}

		/// <summary>
		/// Path to Uart firmware (*.s16)
		/// </summary>
		public String UartFirmware
		{
			get { return uartFw; }
			set { uartFw = value; }
		}

		/// <summary>
		/// Path to device descriptor file (xml)
		/// </summary>
		public String DeviceXml
		{
			get { return deviceXml; }
			set { deviceXml = value; }
		}
	}
}
