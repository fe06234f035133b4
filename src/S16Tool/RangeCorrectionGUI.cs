/*
 * Fills a given fieldset with a range selector and five correction lines for one channel, then
 * shows the selected range's correction values in those lines. The selector lists one entry per
 * range of the channel, named by nominal value and unit. Picking another entry calls SetValues,
 * which reads the correction at the selected index. The constructor only builds the lines, so
 * SetValues must be called once afterwards to show values before any selection changes.
 */
using System;
using S16Tool.Lines;

namespace S16Tool
{
    class RangeCorrectionGUI
    {

        #region fields

        private ChannelCorrection itsCorrections;
        private Fieldset itsParent;

        private AdSelectLine rangeSelector;
        private OnlFloatLine ampCorr;
        private OnlFloatLine phAngCorr;
        private OnlIntegerLine nomLsb;
        private OnlIntegerLine offsetAd;
        private OnlIntegerLine mtLossCorr;

        #endregion fields

        public RangeCorrectionGUI(ChannelCorrection corrections, OnlineFieldset parent)
        {
            itsCorrections = corrections;
            itsParent = parent;
            rangeSelector = new AdSelectLine("Ranges", "Ranges", this.GetRangeNames());
            rangeSelector.SelectionChanged += new Action(SetValues);

            ampCorr = new OnlFloatLine("AmpCorr", ItemType.floating, 0, 6, 1, 0);
            phAngCorr = new OnlFloatLine("PhAngCorr", ItemType.floating, 0, 6, 1, 0);
            nomLsb = new OnlIntegerLine("NomLSB", ItemType.integer, 0, 1, 0);
            offsetAd = new OnlIntegerLine("OffsetAD", ItemType.integer, 0, 1, 0);
            mtLossCorr = new OnlIntegerLine("MtLossCorr", ItemType.integer, 0, 1, 0);

            phAngCorr.Unit = "°";
            nomLsb.Unit = "LSB";
            offsetAd.Unit = "LSB";

            parent.AddLine(rangeSelector);
            parent.AddLine(ampCorr);
            parent.AddLine(phAngCorr);
            parent.AddLine(nomLsb);
            parent.AddLine(offsetAd);
            parent.AddLine(mtLossCorr);

            // Titles every line in the fieldset with its name, including any lines added before
            // these.
            foreach (Line line in parent.lines)
            {
                line.Title = line.Name;
            }
        }

        /// <summary>
        /// Set the selected value
        /// </summary>
        public void SetValues()
        {
            // Selected is used as an index into RangeCorrections, so it relies on the selector
            // listing ranges in the same order as GetRangeNames.
            RangeCorrection rangeCorrection = itsCorrections.RangeCorrections[rangeSelector.Selected];
            ampCorr.FloatValue = rangeCorrection.AmpCorr;
            phAngCorr.FloatValue = rangeCorrection.PhAngCorr;
            nomLsb.IntValue = rangeCorrection.NomLSB;
            offsetAd.IntValue = rangeCorrection.OffsetAD;
            mtLossCorr.IntValue = rangeCorrection.MtLossCorr;
        }
        /// <summary>
        /// Get the Ranges as string array, where each element alse contains the number of range in these type. 
        /// (for example. 1A (Range1), 5A (Range2), ...
        /// </summary>
        private String[] GetRangeNames()
        {
            String unit;
            // CT and PEAK ranges get the unit A and VT ranges get V; any other input type gets no
            // unit.
            switch (itsCorrections.InputType)
            {
                case AnalogType.CT:
                    unit = "A";
                    break;
                case AnalogType.VT:
                    unit = "V";
                    break;
                case AnalogType.PEAK:
                    unit = "A";
                    break;
                default:
                    unit = "";
                    break;
            }

            String[] rangeNames = Array.ConvertAll<RangeCorrection, String>(itsCorrections.RangeCorrections,
                x => x.NomAnaValue.ToString() + unit);
            for (int i = 0; i < rangeNames.Length; i++)
            {
                // For example, a VT channel with nominal values 100 and 400 gives 100V (Range1)
                // and 400V (Range2).
                rangeNames[i] += String.Format(" (Range{0})", i + 1);
            }
            return rangeNames;
        }
    }
}
