/*
 * Turns a deserialized modules list into one comma-separated line per CardInfo by pairing the
 * configured and detected card found in its Items. A slot with only a configured card is reported
 * as missing, and one with only a detected card as new. One with both is reported as mismatched,
 * matched, internal or the raw module status text. A non-numeric titleMask or an empty
 * moduleStatus raises DescriptorException.
 */
using System;
using System.Collections.Generic;

namespace S16Tool
{
    public class ModulesInfo
    {
        private string[] itsCards;

        /// <summary>
        /// Lines follow input order, one per CardInfo; Array.Find returns the first item of each
        /// kind, so further configured or detected items in the same slot are ignored.
        /// </summary>
        public ModulesInfo(modules modules)
        {
            itsCards = new string[modules.cardInfo.Length];

            List<string> cards = new List<string>();
            foreach (CardInfo cardInfo in modules.cardInfo)
            {
                ConfiguredCard configured = (ConfiguredCard)Array.Find(cardInfo.Items, x => x is ConfiguredCard);
                DetectedCard detected = (DetectedCard)Array.Find(cardInfo.Items, x => x is DetectedCard);
                cards.Add(CreateCardString(configured, detected));
            }
            itsCards = cards.ToArray();
        }

        public String[] Cards { get { return itsCards; } }

        /// <summary>
        /// Compares only the first titleMask characters of the two titles, with the mask clamped to
        /// the shorter title. For example, mask 4 with titles ABCD-1 and ABCD-2 compares ABCD to
        /// ABCD and falls through to the module status, while mask 6 gives mismatched.
        /// </summary>
        private String ParseStatus(ConfiguredCard configured, DetectedCard detected)
        {
            int mask;
            if (!int.TryParse(detected.titleMask, out mask))
            {
                throw new DescriptorException($"\"titleMask\" must be a number: {detected.titleMask}");
            }

            if (mask > configured.title.Length)
            {
                mask = configured.title.Length;
            }
            if (mask > detected.title.Length)
            {
                mask = detected.title.Length;
            }

            if (configured.title.Substring(0, mask) != detected.title.Substring(0, mask))
            {
                return "mismatched";
            }

            return ParseStatusFromModuleStatus(detected.moduleStatus);
        }

        /// <summary>
        /// Only the first character is inspected. For example, "2 running" maps to "matched"
        /// and "3..." maps to "internal".
        /// </summary>
        private string ParseStatusFromModuleStatus(string moduleStatus)
        {
            if (moduleStatus == "")
            {
                throw new DescriptorException("\"moduleStatus\" cannot be empty");
            }

            int statusDigit;
            if (!int.TryParse(moduleStatus.Substring(0, 1), out statusDigit))
            {
                return moduleStatus;//return actual text status
            }

            if (statusDigit == 2)
            {
                return "matched";
            }

            if (statusDigit == 3)
            {
                return "internal";
            }

            return moduleStatus;
        }

        /// <summary>
        /// Fields are configured title, detected title, serial number and status; an absent side
        /// leaves its fields empty.
        /// </summary>
        private String CreateCardString(ConfiguredCard configured, DetectedCard detected)
        {
            if (detected == null)
            {
                return configured.title + ",,,missing";
            }
            else if (configured == null)
            {
                return "," + detected.title + "," + detected.serialNumber + ",new";
            }

            return configured.title + "," + detected.title + "," + detected.serialNumber + "," + ParseStatus(configured, detected);
        }
    }
}
