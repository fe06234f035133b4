/*
 * Parses one symbol line of a linker map into a name, a hex address and a size, and on selection
 * passes the address and size to the memory access field. A line is marked invalid, and MapSection
 * drops it, if its name does not start with a single underscore, its address does not parse, or
 * its size is 0 or above 2048.
 */
using System;
using System.Globalization;

namespace S16Tool
{
    internal class MapSymbol : IComparable
    {
        private string name = "invalid";
        private int address;
        private int length;
        private bool valid;

        private const int SIZE_MAXIMUM = 2048;

        public MapSymbol(string symbolLine)
        {
            // Character index at which the symbol name starts in a map line.
            const int SYMBOL = 14;

            if (symbolLine[SYMBOL] != '_')
            {
                // no instruction entry
                return;
            }

            if (symbolLine[SYMBOL+1] == '_')
            {
                // if name starts with a '__' it is ignored
                return;
            }

            name = MemoryMap.GetValueByName("name", symbolLine);
            address = FindValidValue("address", symbolLine);
            length = FindValidValue("size", symbolLine);
            // Example: address='0x1A0' and size='0x10' give address 416 and length 16, which is a
            // valid symbol. A size of 0x900 (2304) exceeds SIZE_MAXIMUM and is rejected.
            valid = (address != -1) && (length > 0 && length <= SIZE_MAXIMUM);
        }

        public bool IsValid
        {
            get
            {
                return valid;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public int CompareTo(object other)
        {
            MapSymbol cother = (MapSymbol)other;
            return string.Compare(this.Name, cother.Name);
        }

        public void Select(DirectMemoryAccessField containerUI)
        {
            containerUI.ReadMapParameter(address, length);
        }

        private static int FindValidValue(string name, string line)
        {
            // Builds the key with its hex prefix, for example size='0x, then parses the hex digits
            // up to the next apostrophe, so size='0x20' yields 32. A parse failure returns -1.
            name += "='0x";
            int addressPos = line.IndexOf(name);
            int result;
            bool success = Int32.TryParse(line.Substring(addressPos + name.Length,
                                          line.IndexOf("'", addressPos + name.Length) - addressPos - name.Length),
                                          NumberStyles.HexNumber,
                                          NumberFormatInfo.InvariantInfo,
                                          out result);
            if (!success)
            {
                return -1;
            }

            return result;
        }
    }
}
