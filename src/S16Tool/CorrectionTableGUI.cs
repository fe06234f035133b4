using System;
using S16Tool.Lines;

namespace S16Tool
{
    /// <summary>
    /// A fixed fieldset with a channel selector and three channel values. A separate "Corrections"
    /// fieldset is rebuilt every time the selected channel changes.
    /// </summary>
    class CorrectionTableGUI
    {
        #region fields

        OnlineFieldset baseFieldset = new OnlineFieldset("CorrectionTable", true);
        OnlineFieldset rangeFieldset;

        AdSelectLine channelSelector;
        OnlIntegerLine hwMask;
        OnlIntegerLine regPld;
        OnlIntegerLine range;

        FunctionPage itsParent;
        CorrectionTable itsTable;

        #endregion fields

        public CorrectionTableGUI(CorrectionTable table, FunctionPage parent)
        {
            this.itsParent = parent;
            this.itsTable = table;

            channelSelector = new AdSelectLine("Channels", "Channels", this.GetChannelNames());
            channelSelector.SelectionChanged += new Action(SetValues);

            hwMask = new OnlIntegerLine("HwMask", ItemType.integer, 0, 1, 0);
            regPld = new OnlIntegerLine("RegPLD", ItemType.integer, 0, 1, 0);
            range = new OnlIntegerLine("Range", ItemType.integer, 0, 1, 0);

            baseFieldset.Title = "Correction table";
            baseFieldset.AddLine(channelSelector);
            baseFieldset.AddLine(hwMask);
            baseFieldset.AddLine(regPld);
            baseFieldset.AddLine(range);

            // Each title is set to the line's name, for all lines, once every line has been added.
            foreach (Line line in baseFieldset.lines)
            {
                line.Title = line.Name;
            }

            itsParent.AddFunction(baseFieldset);

            // Fills the view for the initially selected channel before any selection event fires.
            SetValues();
        }

        /// <summary>
        /// Set the selected values
        /// </summary>
        private void SetValues()
        {
            //First delete the previous added fieldset
            itsParent.RemoveFunctionByName("Corrections");
            //Filter the correction for the selected channels
            ChannelCorrection corrections = itsTable.Channels[channelSelector.Selected];
            //Create the Corrections fieldset dinamically becouse it depends on the selected channel type
            rangeFieldset = new OnlineFieldset("Corrections", true);
            // The old "Corrections" fieldset is removed by name first, so only one exists at a
            // time. A new one is built because its contents depend on the channel type.
            rangeFieldset.Title = "Corrections";
            itsParent.AddFunction(rangeFieldset);
            //Create all the elements inside this fieldset
            RangeCorrectionGUI rangeCorr = new RangeCorrectionGUI(corrections, rangeFieldset);
            //Refresh the tab control
            itsParent.RefreshUI();

            //Set the values
            hwMask.HexValue = corrections.HwMask;
            // Values are set only after RefreshUI, at the end of the rebuild.
            regPld.HexValue = corrections.RegPld;
            range.IntValue = corrections.Range;
            rangeCorr.SetValues();
        }

        /// <summary>
        /// Get the channel types as string array, where each element alse contains the number of channel in these type. 
        /// (for example. CT(1), CT(2), VT(3), ...
        /// </summary>
        private String[] GetChannelNames()
        {
            // The number is the position in the table across all channel types, not a count within
            // each type. Three channels give "CT(1)", "CT(2)", "VT(3)". A type's text comes from
            // its enum name.
            String[] channelNames = Array.ConvertAll<ChannelCorrection, String>(itsTable.Channels, x => x.InputType.ToString());
            for (int i = 0; i < channelNames.Length; i++)
            {
                channelNames[i] += String.Format("({0})", i + 1);
            }
            return channelNames;
        }
    }
}
