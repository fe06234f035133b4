/*
 * Builds and fills the device information page. Create adds one OnlineTextLine for each infoNames
 * entry and one ModuleLine for each moduleNames entry, sets their translated titles and then
 * builds the UI. Each Update overload writes one source's fields into those lines by name, and
 * ClearValues blanks them. Every name lookup except "adCtrl" is used without a null check, so
 * Create must have run on the same page first.
 */
using System;
using System.Globalization;
using S16Tool.Lines;

namespace S16Tool
{
	static class DeviceInformationGui
	{
		/// <summary>
		/// These names are the keys used by Update, ClearValues and SetLanguage. A name added here
		/// gets an empty value from ClearValues, but it also needs a title in SetLanguage and a
		/// value from some Update overload.
		/// </summary>
		private static readonly string[] infoNames =
		{
			"systemName", "systemVersion",
			"stationName", "bayName",
			"deviceName", "configName", "configVersion",
			"configDate", "fwVersion", "pldVersion",
			"serialNumber", "flashName",
			"orderCode",
			"uptime", "deviceTime",
			"currentTemperature", "maxTemperature",
			"faultRelay",
		};
		/// <summary>
		/// A fixed number of module slots: Update shows at most this many cards and logs a message
		/// when the device reports more.
		/// </summary>
		private static readonly string[] moduleNames =
		{
			"module1",
			"module2",
			"module3",
			"module4",
		};

		public static void Create(DeviceInformationPage page)
		{
			var infoFieldset = new OnlineFieldset("deviceInformation", true);
			foreach (var name in infoNames)
				infoFieldset.AddLine(new OnlineTextLine(name));

			var moduleFieldset = new ModulesFieldset("modules");
			foreach (var name in moduleNames)
				moduleFieldset.AddLine(new ModuleLine(name));

			page.AddFunction(infoFieldset);
			page.AddFunction(moduleFieldset);
			// Titles are set before CreateUI, so they are in place when the controls are built.
			SetLanguage(page);
			page.CreateUI();
		}

		public static void Update(DeviceInformationPage page, DeviceId deviceId)
		{
			page.FindFirstLineByName("systemName").ValueString = deviceId.SystemName;
			page.FindFirstLineByName("systemVersion").ValueString = deviceId.SystemVersion;
			page.FindFirstLineByName("stationName").ValueString = deviceId.StationName;
			page.FindFirstLineByName("bayName").ValueString = deviceId.BayName;
			page.FindFirstLineByName("deviceName").ValueString = deviceId.DeviceName;
			page.FindFirstLineByName("configName").ValueString = deviceId.ConfigName;
			// Formatted with the invariant culture, so the date text does not change with the
			// user's locale settings.
			page.FindFirstLineByName("configDate").ValueString = deviceId.ConfigDate.ToString(@"yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			page.FindFirstLineByName("configVersion").ValueString = deviceId.ConfigVersion;
			page.FindFirstLineByName("fwVersion").ValueString = deviceId.FirmwareVersion;
			page.FindFirstLineByName("pldVersion").ValueString = deviceId.CPLDVersion;
			page.FindFirstLineByName("serialNumber").ValueString = deviceId.SerialNumber;
			page.FindFirstLineByName("flashName").ValueString = deviceId.FlashName;
		}

		public static void Update(DeviceInformationPage page, deviceStatus status)
		{
			// Seconds become a TimeSpan string. For example, 90061 seconds shows as "1.01:01:01",
			// meaning one day, one hour, one minute and one second.
			page.FindFirstLineByName("uptime").ValueString = TimeSpan.FromSeconds(status.uptime).ToString();
			page.FindFirstLineByName("deviceTime").ValueString = status.time;
			page.FindFirstLineByName("currentTemperature").ValueString = $@"{status.temperatures.current} °C";
			page.FindFirstLineByName("maxTemperature").ValueString = $@"{status.temperatures.maximum.value} °C - {status.temperatures.maximum.stamp}";

			// The "adCtrl" line exists only when DeveloperMode added it, hence the null check. Its
			// value is a comma-separated triple of value, low and high, the same form as the
			// "50,0,100" that ClearValues sets.
			var line = page.FindFirstLineByName("adCtrl");
			if (line != null) {
				line.ValueString = $@"{status.adctrl.Value},{status.adctrl.low},{status.adctrl.high}";
			}

			page.FindFirstLineByName("faultRelay").ValueString = FaultRelayToString(status.faultRelay);
		}

		public static void Update(DeviceInformationPage page, nameplate nameplate)
		{
			page.FindFirstLineByName("orderCode").ValueString = nameplate.orderCode;
		}

		public static void Update(DeviceInformationPage page, ModulesInfo modules)
		{
			// The loop stops at the shorter of the two lengths. With 2 cards, slots 3 and 4 keep
			// whatever they showed before. With 6 cards, the first 4 are shown and the message
			// below reports 4 and 6.
			for (int i = 0; i < moduleNames.Length && i < modules.Cards.Length; i++)
			{
				page.FindFirstLineByName(moduleNames[i]).ValueString = modules.Cards[i];
			}

			if (modules.Cards.Length > moduleNames.Length)
			{
				Log.General(Strings.T("Module list cannot show more than {0} elements, but {1} was detected", moduleNames.Length, modules.Cards.Length));
			}
		}

		public static void ClearValues(DeviceInformationPage page)
		{
			foreach (var name in infoNames)
				page.FindFirstLineByName(name).ValueString = "";
			foreach (var name in moduleNames)
				page.FindFirstLineByName(name).ValueString = "";

			// Unlike the other lines, A/D control is reset to the triple 50,0,100 rather than to
			// an empty string.
			var line = page.FindFirstLineByName("adCtrl");
			if (line != null)
				line.ValueString = "50,0,100";
		}

		public static void SetLanguage(DeviceInformationPage page)
		{
			page.FindFunctionByName("deviceInformation").Title = Strings.T("Device information");
			page.FindFirstLineByName("systemName").Title = Strings.T("System name");
			page.FindFirstLineByName("systemVersion").Title = Strings.T("System version");
			page.FindFirstLineByName("stationName").Title = Strings.T("Station name");
			page.FindFirstLineByName("bayName").Title = Strings.T("Bay name");
			page.FindFirstLineByName("deviceName").Title = Strings.T("Device name");
			page.FindFirstLineByName("configName").Title = Strings.T("Configuration name");
			page.FindFirstLineByName("configDate").Title = Strings.T("Config. generation date");
			page.FindFirstLineByName("configVersion").Title = Strings.T("Config. version");
			page.FindFirstLineByName("fwVersion").Title = Strings.T("Firmware version");
			page.FindFirstLineByName("pldVersion").Title = Strings.T("CPLD version");
			page.FindFirstLineByName("serialNumber").Title = Strings.T("Serial number");
			page.FindFirstLineByName("flashName").Title = Strings.T("Flash name");
			page.FindFirstLineByName("orderCode").Title = Strings.T("Order code");
			page.FindFirstLineByName("uptime").Title = Strings.T("Device uptime");
			page.FindFirstLineByName("deviceTime").Title = Strings.T("Device time");
			page.FindFirstLineByName("currentTemperature").Title = Strings.T("Current temperature");
			page.FindFirstLineByName("maxTemperature").Title = Strings.T("Maximum temperature");
			page.FindFirstLineByName("faultRelay").Title = Strings.T("Fault relay");
			page.FindFunctionByName("modules").Title = Strings.T("Modules");
		}

		private static string FaultRelayToString(faultRelay faultRelay)
		{
			// NoAlarm gives "No Alarm". Any other value gives "Alarm", followed by a comma and the
			// reason when the reason is not null.
			if (faultRelay.value == faultRelayValue.NoAlarm)
				return Strings.T("No Alarm");

			string alarm = Strings.T("Alarm");
			if (faultRelay.reason == null)
				return alarm;
			return $@"{alarm}, {faultRelay.reason}";
		}
	}
}
