/*
 * Reads an XML linker map file line by line and collects, per input file, the symbols that can be
 * read back from the device. The constructor splits the text into lines, walks each MEMORY element
 * that is not blacklisted, groups its INPUT_SECTION elements into MapSection objects by file name,
 * and sorts them. The UI then fills the section combo box and calls SectionSelected to fill the
 * symbol combo box. SymbolSelected depends on the section chosen last and passes the chosen
 * symbol's address and size on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace S16Tool
{
    internal class MemoryMap
    {
        /// <summary>
        /// Stays null when the file does not exist. After parsing it is sorted by file name, so
        /// combo box indexes match it.
        /// </summary>
        private List<MapSection> sectionList;
        /// <summary>
        /// Index of the section last passed to SectionSelected; SymbolSelected reads its symbols
        /// from this section.
        /// </summary>
        private int lastIndex;
        // the blacklist of memory names for symbols which cannot be read out with 'get symbol' command
        private readonly string[] memoryBlackList = { "MEM_L1_CODE_CACHE", "MEM_L1_CODE" };

        public MemoryMap(string filepath)
        {
            if (!File.Exists(filepath))
            {
                MainForm.Error(Strings.T("Map file does not exist"));
                return;
            }

            // Blank lines are dropped, and a CRLF pair produces no empty entry either, so indexes
            // count only non-empty lines.
            string[] lines = ReadFile(filepath).Split(new char[] { '\r', '\n' },
                                                      StringSplitOptions.RemoveEmptyEntries);

            sectionList = new List<MapSection>();

            ParseMemorySections(lines);

            sectionList.Sort();
        }

        public void UpdateSections(ComboBox sectionsUI)
        {
            sectionsUI.Items.Clear();

            foreach (MapSection section in sectionList)
            {
                sectionsUI.Items.Add(section.FileName);
            }
        }

        public void SectionSelected(int index, ComboBox mapSymbolsUI)
        {
            sectionList[index].UpdateSymbols(mapSymbolsUI);
            lastIndex = index;
        }

        public void SymbolSelected(int index, DirectMemoryAccessField containerUI)
        {
            sectionList[lastIndex].SymbolSelected(index, containerUI);
        }

        private static string ReadFile(string path)
        {
            try
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // An unreadable file is reported and yields no lines, and so no sections.
                MainForm.Error(e.Message);
                return "";
            }
        }

        private static string[] GetLevel(string name, string[] source, ref int currentIndex)
        {
            // The start is the first line at or after currentIndex that contains the opening tag.
            // The end is the first line after currentIndex that equals the closing tag exactly, so
            // an indented closing tag is not found.
            int startIndex = Array.FindIndex(source, currentIndex, x => (x.Contains("<" + name + " ")));
            int endIndex = Array.IndexOf(source, "</" + name + ">", currentIndex+1);
            if ((startIndex == -1) || (endIndex == -1))
            {
                // invalid section (will not happen for a valid xml file)
                currentIndex = -1;
                return null;
            }

            // The returned lines run from the opening line up to, but not including, the closing
            // line. Example: the lines '<MEMORY name=...>', 'x', '</MEMORY>' read from index 0
            // give two lines and move currentIndex to 3.
            int length = endIndex - startIndex;
            string[] subSection = new string[length];
            for (int i = 0; i < length; ++i)
            {
                subSection[i] = source[startIndex + i];
            }

            currentIndex = endIndex + 1;
            return subSection;
        }

        public static string GetValueByName(string name, string source)
        {
            // Uses the first occurrence of name=' and takes the text up to the next apostrophe, so
            // name='MEM_X' gives MEM_X.
            int namePos = source.IndexOf(name + "='") + name.Length + 2;
            return source.Substring(namePos, source.IndexOf("'", namePos) - namePos);
        }

        private void ParseMemorySections(string[] lines)
        {
            int index = 0;
            // Each pass consumes one MEMORY element. GetLevel returns null once none is left,
            // which ends the loop.
            while (index >= 0)
            {
                string[] section = GetLevel("MEMORY", lines, ref index);
                if (section == null)
                {
                    break;
                }

                string memoryName = GetValueByName("name", section[0]);
                if (Array.TrueForAll(memoryBlackList, x => { return (x != memoryName); }))
                {
                    ParseSections(section);
                }
            }
        }

        private void ParseSections(string[] lines)
        {
            int index = 0;
            while (index >= 0)
            {
                string[] section = GetLevel("INPUT_SECTION", lines, ref index);
                if (section == null)
                {
                    break;
                }

                // Only sections whose second line holds an input file name starting with '.' are
                // used. The name is cut from the fixed offset 29 up to '.doj]', and each '['
                // becomes a space.
                if (section[1].Contains("<INPUT_FILE><![CDATA[."))
                {
                    string fileName = section[1].Substring(29, section[1].IndexOf(".doj]", 29) - 29);
                    fileName = fileName.Replace('[', ' ');
                    // A file already seen in an earlier section gets the new symbols merged in. A
                    // new file is kept only if it yielded symbols.
                    MapSection map = sectionList.Find(x => x.FileName == fileName);
                    if (map == null)
                    {
                        map = new MapSection(fileName, section);
                        if (!map.IsEmpty)
                        {
                            sectionList.Add(map);
                        }
                    }
                    else
                    {
                        map.AddSymbols(section);
                    }
                }
            }
        }
    }
}
