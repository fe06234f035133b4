/*
 * Holds the symbols of one input file from a linker map and feeds them to the symbol combo box.
 * MemoryMap builds one object per file name and adds later sections of the same file with
 * AddSymbols. The list is kept sorted by name, so a combo index picked after UpdateSymbols matches
 * the symbol that SymbolSelected reads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace S16Tool
{
    internal class MapSection : IComparable
    {
        private string fileName = "invalid";
        private bool empty = true;
        private List<MapSymbol> symbolList;

        public MapSection(string name, string[] section)
        {
            if (section.Length < 3)
            {
                // empty or invalid section
                return;
            }
            // A constdata section leaves the object empty, so MemoryMap does not keep it.
            if (MemoryMap.GetValueByName("name", section[0]) == "constdata")
            {
                // ignore
                return;
            }

            fileName = name;
            symbolList = new List<MapSymbol>();
            AddSymbols(section);
        }

        /// <summary>
        /// Needs the list created by the constructor, so it is only called on a section that passed
        /// the constructor's checks.
        /// </summary>
        public void AddSymbols(string[] section)
        {
            for (int i = 2; i < section.Length; i++)
            {
                MapSymbol newSymbol = new MapSymbol(section[i]);
                if (newSymbol.IsValid)
                {
                    symbolList.Add(newSymbol);
                }
            }

            symbolList.Sort();
            // Stays empty when no line gave a valid symbol.
            empty = symbolList.Count <= 0;
        }

        public void UpdateSymbols(ComboBox symbolsUI)
        {
            symbolsUI.Items.Clear();
            foreach (MapSymbol symbol in symbolList)
            {
                symbolsUI.Items.Add(symbol.Name);
            }

            symbolsUI.Enabled = true;
        }

        public void SymbolSelected(int index, DirectMemoryAccessField containerUI)
        {
            symbolList[index].Select(containerUI);
        }

        public bool IsEmpty
        {
            get
            {
                return empty;
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
        }

        /// <summary>
        /// Orders sections by file name, so the section combo box lists them alphabetically.
        /// </summary>
        public int CompareTo(object other)
        {
            MapSection cother = (MapSection)other;
            return string.Compare(this.FileName, cother.FileName);
        }
    }
}
