/*
 * Turns a parsed device id descriptor into an immutable identity record and compares two such
 * records field by field. The constructor first checks that the seven required text values are
 * present, then fills the optional hardware version with a placeholder. It accepts the three
 * config values only as a group: either all are present, with the date read in the invariant
 * culture, or all are absent and replaced by placeholders. Every failed check throws
 * DescriptorException, so a DeviceId that finishes construction has all its required values set.
 */
namespace S16Tool {
    using System;

    public class DeviceId {
        private readonly string itsSystemName;
        private readonly string itsSystemVersion;
        private readonly string itsStationName;
        private readonly string itsBayName;
        private readonly string itsDeviceName;
        private readonly string itsFirmwareVersion;
        private readonly string itsCPLDVersion;
        private readonly string itsSerialNumber;
        private readonly string itsFlashName;
        private readonly string itsConfigName;
        private readonly string itsConfigVersion;
        private readonly DateTime itsConfigDate;
        
        /// <summary>
        /// If a required element is null, this throws DescriptorException before any field is
        /// assigned. The message names the first missing element in checking order, so with both
        /// bayName and serialNumber absent it names bayName.
        /// </summary>
        public DeviceId(DeviceIdDescriptor descriptor) {
            CheckValueAndThrowException(descriptor.SystemName, "systemName");
            CheckValueAndThrowException(descriptor.SystemVersion, "systemVersion");
            CheckValueAndThrowException(descriptor.StationName, "stationName");
            CheckValueAndThrowException(descriptor.BayName, "bayName");
            CheckValueAndThrowException(descriptor.DeviceName, "deviceName");
            CheckValueAndThrowException(descriptor.FirmwareVersion, "firmwareVersion");
            CheckValueAndThrowException(descriptor.SerialNumber, "serialNumber");

            itsSystemName = descriptor.SystemName;
            itsSystemVersion = descriptor.SystemVersion;
            itsStationName = descriptor.StationName;
            itsBayName = descriptor.BayName;
            itsDeviceName = descriptor.DeviceName;
            itsFirmwareVersion = descriptor.FirmwareVersion;
            // The hardware version is optional: a missing element becomes the text unknown rather
            // than null.
            itsCPLDVersion = GetValueOrDefault(descriptor.CPLDVersion);
            itsSerialNumber = descriptor.SerialNumber;
            // The flash name is optional too but stays null when absent, and IsTheSame then treats
            // two absent flash names as equal.
            itsFlashName = descriptor.FlashName;

            // The outer test catches any case where at least one of the three config values is
            // missing.
            if (descriptor.ConfigName == null || descriptor.ConfigDate == null || descriptor.ConfigVersion == null) {
                // The inner test rejects a partial group. Example: name and version given but no
                // date passes the outer test and then throws here.
                if (descriptor.ConfigDate != null || descriptor.ConfigName != null || descriptor.ConfigVersion != null) {
                    throw new DescriptorException("configName, configVersion and configDate must be both valid or invalid at the same time");
                }
                // With all three absent, the config is recorded as unknown, with DateTime.MinValue
                // as its date.
                itsConfigName = "unknown";
                itsConfigVersion = "unknown";
                itsConfigDate = DateTime.MinValue;
                return;
            }
            itsConfigName = descriptor.ConfigName;

            // The invariant culture reads the same date text alike on every machine.
            if (!DateTime.TryParse(descriptor.ConfigDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out itsConfigDate)) {
                // The name is already stored, but throwing here aborts construction, so no partly
                // built object is ever returned.
                throw new DescriptorException("Config date cannot be recognized as a valid date and time");
            } else {
                itsConfigVersion = descriptor.ConfigVersion;    
            }
        }

        public string SystemName {
            get { return itsSystemName; }
        }

        public string SystemVersion {
            get { return itsSystemVersion; }
        }

        public string StationName {
            get { return itsStationName; }
        }

        public string BayName {
            get { return itsBayName; }
        }

        public string DeviceName {
            get { return itsDeviceName; }
        }

        public string ConfigName {
            get { return itsConfigName; }
        }

        public string ConfigVersion {
            get { return itsConfigVersion; }
        }

        public DateTime ConfigDate {
            get { return itsConfigDate; }
        }

        public string FirmwareVersion {
            get { return itsFirmwareVersion; }
        }

        public string CPLDVersion {
            get { return itsCPLDVersion; }
        }

        public string SerialNumber {
            get { return itsSerialNumber; }
        }

        public string FlashName {
            get { return itsFlashName; }
        }

        /// <summary>
        /// Compares all twelve fields, using ordinal string equality, where null equals only null.
        /// A null argument yields false, and the same instance returns true at once. Because an
        /// absent config becomes unknown and MinValue, two devices without config compare equal
        /// when everything else matches.
        /// </summary>
        public bool IsTheSame(DeviceId other) {
            if (other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            return itsSystemName == other.itsSystemName
                && itsSystemVersion == other.itsSystemVersion
                && itsStationName == other.itsStationName
                && itsBayName == other.itsBayName
                && itsDeviceName == other.itsDeviceName
                && itsFirmwareVersion == other.itsFirmwareVersion
                && itsCPLDVersion == other.itsCPLDVersion
                && itsSerialNumber == other.itsSerialNumber
                && itsConfigName == other.itsConfigName
                && itsConfigVersion == other.itsConfigVersion
                && itsConfigDate == other.itsConfigDate
                && itsFlashName == other.itsFlashName;
        }

        /// <summary>
        /// Rejects only null; an empty string passes this check.
        /// </summary>
        private static void CheckValueAndThrowException(string prop, string name) {
            if (prop == null) {
                throw new DescriptorException("Element is missing from the device id descriptor: " + name);
            }
        }

        private static string GetValueOrDefault(string input) {
            return input ?? "unknown";
        }
    }
}
