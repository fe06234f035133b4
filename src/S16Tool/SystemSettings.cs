/*
 * Builds the system settings page and converts those settings between a fixed 256-byte binary
 * block and that page. CreateGui adds six parameter fieldsets, and their line names are the keys
 * that GetFromUI and UpdateUI use. The constructor checks the block's length, checksum and
 * version, then reads the setting words and three 64-byte UTF-8 names. Serialize writes the same
 * fields back in the same order and puts a freshly computed checksum in front. The usual path is:
 * bytes from the device, then the constructor, then UpdateUI; on the way back, GetFromUI and then
 * Serialize.
 */
using S16Tool.Lines;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;

namespace S16Tool
{
	class SystemSettings
	{
		public static void CreateGui(FunctionPage page)
		{
			var identSettingsFieldset = new ParFieldset("identSettings", true);
			identSettingsFieldset.Title = Strings.T("Device identification");
			// The three identification names share a default text. The binary form gives each name
			// 64 bytes, so Serialize cuts any name whose UTF-8 form is longer.
			var stationLine = new TextLine(@"station_name", @"not assigned", 3, 63, 0, 1, 0);
			stationLine.Title = Strings.T("Station name");
			var bayLine = new TextLine(@"bay_name", @"not assigned", 3, 63, 0, 1, 0);
			bayLine.Title = Strings.T("Bay name");
			var deviceLine = new TextLine(@"device_name", @"not assigned", 3, 63, 0, 1, 0);
			deviceLine.Title = Strings.T("Device name");
			identSettingsFieldset.AddLine(stationLine);
			identSettingsFieldset.AddLine(bayLine);
			identSettingsFieldset.AddLine(deviceLine);

			var commSettingsFieldset = new ParFieldset("commSettings", true);
			commSettingsFieldset.Title = Strings.T("Serial communication");
			var baudLine = new EnumLine(@"baud", 3, 0, 1, 0);
			baudLine.Title = Strings.T("Baud rate");
			// Choices are given as one comma-separated string. The baud and protocol lists are not
			// passed through Strings.T, while the language and time-related lists below are.
			baudLine.Enums = @"1200,2400,4800,9600,19200,38400,57600";
			var protocolTypeLine = new EnumLine(@"protocoltype", 0, 0, 1, 0);
			protocolTypeLine.Title = Strings.T("Protocol type");
			protocolTypeLine.Enums = @"Disabled,IEC60870-5-101,IEC60870-5-103";
			commSettingsFieldset.AddLine(baudLine);
			commSettingsFieldset.AddLine(protocolTypeLine);

			var iecSettingsFieldset = new ParFieldset("iecOptions", true);
			iecSettingsFieldset.Title = Strings.T("IEC-101/103 options");
			var linkAddressLine = new IntegerLine(@"link", 0, 254, 1, 1, 0, 1, 0);
			linkAddressLine.Title = Strings.T("Link address");
			var commonLine = new IntegerLine(@"commonaddress", 1, 65534, 1, 0, 0, 1, 0);
			commonLine.Title = Strings.T("IEC-101 Common address");
			iecSettingsFieldset.AddLine(linkAddressLine);
			iecSettingsFieldset.AddLine(commonLine);

			var localizationFieldset = new ParFieldset("localization", true);
			localizationFieldset.Title = Strings.T("Localization");
			var languageLine = new EnumLine(@"langId", 0, 0, 1, 0);
			languageLine.Title = Strings.T("Language");
			languageLine.Enums = Strings.T("English (en),Hungarian (hu)");
			localizationFieldset.AddLine(languageLine);

			var timeSyncFieldset = new ParFieldset("timeSync", true);
			timeSyncFieldset.Title = Strings.T("Time synchronization");
			var coarseTimeSource = new EnumLine("roughTimeSrc", 0, 0, 1, 0);
			coarseTimeSource.Title = Strings.T("Rough time source");
			coarseTimeSource.Enums = Strings.T("None,Communication prot.");
			var fineTimeSource = new EnumLine("fineTimeSrc", 0, 0, 1, 0);
			fineTimeSource.Title = Strings.T("Fine time source");
			fineTimeSource.Enums = Strings.T("None,PPS,PPM,Seltelor legacy");
			var ppsImpulseLength = new IntegerLine("ppsImpulseLength", 20, 500, 1, 200, 0, 1, 0);
			ppsImpulseLength.Title = Strings.T("PPS impulse length");
			ppsImpulseLength.Unit = Strings.T("msec");
			var ppmImpulseLength = new IntegerLine("ppmImpulseLength", 20, 5000, 1, 200, 0, 1, 0);
			ppmImpulseLength.Title = Strings.T("PPM impulse length");
			ppmImpulseLength.Unit = Strings.T("msec");
			var activeEdge = new EnumLine("impulseActiveEdge", 0, 0, 1, 0);
			activeEdge.Title = Strings.T("Active edge");
			activeEdge.Enums = Strings.T("Rising,Falling");
			var warning = new EnumLine("outOfSyncWarning", 0, 0, 1, 0);
			warning.Title = Strings.T("Out of sync. warning");
			warning.Enums = Strings.T("None,Warning LED,Warning LED + FR");
			var daylightSaving = new EnumLine("daylightSaving", 0, 0, 1, 0);
			daylightSaving.Title = Strings.T("Daylight saving");
			daylightSaving.Enums = Strings.T("None,Within EU");
			timeSyncFieldset.AddLine(coarseTimeSource);
			timeSyncFieldset.AddLine(fineTimeSource);
			timeSyncFieldset.AddLine(ppsImpulseLength);
			timeSyncFieldset.AddLine(ppmImpulseLength);
			timeSyncFieldset.AddLine(activeEdge);
			timeSyncFieldset.AddLine(warning);
			timeSyncFieldset.AddLine(daylightSaving);

			var lcdFieldset = new ParFieldset("backLight", true);
			lcdFieldset.Title = Strings.T("LCD backlight");
			var timeoutLine = new IntegerLine("backlightTimeout", 20, 7200, 1, 300, 0, 1, 0);
			timeoutLine.Title = Strings.T("Timeout");
			timeoutLine.Unit = Strings.T("sec");
			var dimmeModeLine = new EnumLine("backlightDimMode", 1, 0, 1, 0);
			dimmeModeLine.Title = Strings.T("Dimmed intensity");
			dimmeModeLine.Enums = Strings.T("Off,Low,High");
			lcdFieldset.AddLine(timeoutLine);
			lcdFieldset.AddLine(dimmeModeLine);

			// The order of AddFunction calls sets the order of the fieldsets on the page. CreateUI
			// runs only after all six have been added.
			page.AddFunction(identSettingsFieldset);
			page.AddFunction(commSettingsFieldset);
			page.AddFunction(iecSettingsFieldset);
			page.AddFunction(localizationFieldset);
			page.AddFunction(timeSyncFieldset);
			page.AddFunction(lcdFieldset);

			page.CreateUI();
		}

		/// <summary>
		/// The only version the constructor accepts. Because any other version is rejected,
		/// Serialize always writes this value back.
		/// </summary>
		private const int CURRENT_VERSION = 1;
		/// <summary>
		/// Sixteen 4-byte words (checksum, version and fourteen settings, 64 bytes) plus three
		/// 64-byte names (192 bytes) make 256.
		/// </summary>
		private const int SETTINGS_BINARY_LENGTH = 256;

		/// <summary>
		/// Stored in the first word of the block; it covers bytes 4 to 255 and is recomputed by
		/// Serialize.
		/// </summary>
		private uint checksum;
		private uint version;
		private uint protocolType;
		private uint baudrate;
		private uint iecLinkAddress;
		private uint iecCommonAddress;
		private uint languageId;
		private uint roughTimeSource;
		private uint fineTimeSource;
		private uint ppsImpulseLength;
		private uint ppmImpulseLength;
		private uint impulseActiveEdge;
		private uint outOfSyncWarning;
		private uint daylightSaving;
		private uint backLightTimeout;
		private uint backLightDimMode;

		/// <summary>
		/// Held without the NUL padding they carry in the binary block.
		/// </summary>
		private string stationName;
		private string bayName;
		private string deviceName;
		
		public SystemSettings(byte[] structure)
		{
			// The length is checked first, so the fixed offsets read below cannot run past the end
			// of the array.
			if (structure.Length != SETTINGS_BINARY_LENGTH)
			{
				throw new SystemSettingsException(Strings.T("Invalid size of system settings data. Version {0} expects {1} bytes, but {2} bytes arrived.", CURRENT_VERSION, SETTINGS_BINARY_LENGTH, structure.Length));
			}

			checksum = BitConverter.ToUInt32(structure, 0);
			// The stored word must equal the negated byte sum of everything after it. Because this
			// check comes before the version check, a corrupted block is reported as a checksum
			// error even when its version is also wrong.
			if (checksum != CheckSum(structure, 4))
			{
				throw new SystemSettingsException(Strings.T("Device settings checksum error. Calculated: 0x{0}, read: 0x{1}", CheckSum(structure, 4).ToString(@"X2"), checksum.ToString(@"X2")));
			}
			version = BitConverter.ToUInt32(structure, 4);

			if (version != CURRENT_VERSION)
			{
				throw new SystemSettingsException(Strings.T("The current version of device settings ({0}) is not supported! Supported version: {1}", version, CURRENT_VERSION));
			}

			// The fourteen setting words fill offsets 8 to 63. The station name starts at 64, the
			// bay name at 128 and the device name at 192, running to byte 255.
			int offset = 8;
			protocolType = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			baudrate = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			iecLinkAddress = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			iecCommonAddress = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			languageId = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			roughTimeSource = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			fineTimeSource = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			ppsImpulseLength = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			ppmImpulseLength = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			impulseActiveEdge = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			outOfSyncWarning = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			daylightSaving = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			backLightTimeout = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			backLightDimMode = BitConverter.ToUInt32(structure, offset);
			offset += 4;
			// Trim('\0') strips NUL padding from both ends, so a name shorter than 64 bytes comes
			// back without its zero fill.
			stationName = Encoding.UTF8.GetString(structure, offset, 64).Trim('\0');
			offset += 64;
			bayName = Encoding.UTF8.GetString(structure, offset, 64).Trim('\0');
			offset += 64;
			deviceName = Encoding.UTF8.GetString(structure, offset, 64).Trim('\0');
		}

		public byte[] Serialize()
		{
			// The body is built without the checksum because the checksum covers the body: 15
			// words (60 bytes) plus 192 name bytes come to 252 bytes. Inserting the 4-byte
			// checksum at the front brings the total to 256.
			var retval = new List<byte>(SETTINGS_BINARY_LENGTH);
			byte[] stationBytes = Encoding.UTF8.GetBytes(stationName);
			byte[] bayBytes = Encoding.UTF8.GetBytes(bayName);
			byte[] deviceBytes = Encoding.UTF8.GetBytes(deviceName);
			// Array.Resize pads a shorter name with zero bytes and cuts a longer one at byte 64,
			// so each name field is always exactly 64 bytes.
			Array.Resize<byte>(ref stationBytes, 64);
			Array.Resize<byte>(ref bayBytes, 64);
			Array.Resize<byte>(ref deviceBytes, 64);

			retval.AddRange(BitConverter.GetBytes(version));
			retval.AddRange(BitConverter.GetBytes(protocolType));
			retval.AddRange(BitConverter.GetBytes(baudrate));
			retval.AddRange(BitConverter.GetBytes(iecLinkAddress));
			retval.AddRange(BitConverter.GetBytes(iecCommonAddress));
			retval.AddRange(BitConverter.GetBytes(languageId));
			retval.AddRange(BitConverter.GetBytes(roughTimeSource));
			retval.AddRange(BitConverter.GetBytes(fineTimeSource));
			retval.AddRange(BitConverter.GetBytes(ppsImpulseLength));
			retval.AddRange(BitConverter.GetBytes(ppmImpulseLength));
			retval.AddRange(BitConverter.GetBytes(impulseActiveEdge));
			retval.AddRange(BitConverter.GetBytes(outOfSyncWarning));
			retval.AddRange(BitConverter.GetBytes(daylightSaving));
			retval.AddRange(BitConverter.GetBytes(backLightTimeout));
			retval.AddRange(BitConverter.GetBytes(backLightDimMode));
			retval.AddRange(stationBytes);
			retval.AddRange(bayBytes);
			retval.AddRange(deviceBytes);
			// The body here is exactly what the constructor later sees as bytes 4 to 255, so
			// CheckSum(body, 0) gives the same value that CheckSum(structure, 4) checks.
			checksum = CheckSum(retval.ToArray(), 0);
			retval.InsertRange(0, BitConverter.GetBytes(checksum));

			return retval.ToArray();
		}

		/// <summary>
		/// Does nothing when the form is disposed, or when the identification fieldset was never
		/// created on the settings page. In both cases every field keeps its previous value.
		/// </summary>
		public void GetFromUI(MainForm form)
		{
			if (form.IsDisposed)
				return;

			form.settings_container.Focus();

			if (form.itsSettingsPage.FindFunctionByName("identSettings") == null)
				return;

			stationName = form.itsSettingsPage.FindFirstLineByName("station_name").ValueString;
			bayName = form.itsSettingsPage.FindFirstLineByName("bay_name").ValueString;
			deviceName = form.itsSettingsPage.FindFirstLineByName("device_name").ValueString;
			

			// UInt32.TryParse sets its out value to 0 when parsing fails, so an empty, negative or
			// non-numeric line stores 0 instead of keeping the old value.
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("baud").ValueString, out baudrate);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("protocoltype").ValueString, out protocolType);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("link").ValueString, out iecLinkAddress);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("commonaddress").ValueString, out iecCommonAddress);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("langId").ValueString, out languageId);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("roughTimeSrc").ValueString, out roughTimeSource);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("fineTimeSrc").ValueString, out fineTimeSource);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("ppsImpulseLength").ValueString, out ppsImpulseLength);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("ppmImpulseLength").ValueString, out ppmImpulseLength);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("impulseActiveEdge").ValueString, out impulseActiveEdge);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("outOfSyncWarning").ValueString, out outOfSyncWarning);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("daylightSaving").ValueString, out daylightSaving);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("backlightTimeout").ValueString, out backLightTimeout);
			UInt32.TryParse(form.itsSettingsPage.FindFirstLineByName("backlightDimMode").ValueString, out backLightDimMode);
		}

		/// <summary>
		/// Every line gets the field's value as its device value: names as they are, numbers as
		/// decimal text.
		/// </summary>
		public void UpdateUI(FunctionPage page)
		{
			page.FindFirstLineByName("station_name").DeviceValueString = stationName;
			page.FindFirstLineByName("bay_name").DeviceValueString = bayName;
			page.FindFirstLineByName("device_name").DeviceValueString = deviceName;
			page.FindFirstLineByName("baud").DeviceValueString = baudrate.ToString();
			page.FindFirstLineByName("protocoltype").DeviceValueString = protocolType.ToString();
			page.FindFirstLineByName("link").DeviceValueString = iecLinkAddress.ToString();
			page.FindFirstLineByName("commonaddress").DeviceValueString = iecCommonAddress.ToString();
			page.FindFirstLineByName("langId").DeviceValueString = languageId.ToString();
			page.FindFirstLineByName("roughTimeSrc").DeviceValueString = roughTimeSource.ToString();
			page.FindFirstLineByName("fineTimeSrc").DeviceValueString = fineTimeSource.ToString();
			page.FindFirstLineByName("ppsImpulseLength").DeviceValueString = ppsImpulseLength.ToString();
			page.FindFirstLineByName("ppmImpulseLength").DeviceValueString = ppmImpulseLength.ToString();
			page.FindFirstLineByName("impulseActiveEdge").DeviceValueString = impulseActiveEdge.ToString();
			page.FindFirstLineByName("outOfSyncWarning").DeviceValueString = outOfSyncWarning.ToString();
			page.FindFirstLineByName("daylightSaving").DeviceValueString = daylightSaving.ToString();
			page.FindFirstLineByName("backlightTimeout").DeviceValueString = backLightTimeout.ToString();
			page.FindFirstLineByName("backlightDimMode").DeviceValueString = backLightDimMode.ToString();

			page.Scroll();
		}

		/// <summary>
		/// Adds the bytes from offset to the end, then negates the sum, so the stored word plus
		/// that byte sum is 0 modulo 2^32. For example, bytes summing to 300 give 0xFFFFFED4. The
		/// largest possible sum, 252 × 255, fits easily in an int.
		/// </summary>
		private static uint CheckSum(byte[] structure, int offset)
		{
			int sum = 0;
			for (int i = offset; i < structure.Length; i++)
			{
				sum += structure[i];
			}

			sum = -sum;
			return (uint)sum;
		}
	}
}
