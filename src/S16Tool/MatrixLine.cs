/*
 * Holds one row of a matrix parameter as a uint bitmask. Each column of the parent MatrixFieldset
 * maps a checkbox to one bit index. Three states are kept side by side: val, the value being
 * edited and shown by the checkboxes; deviceValue, the last value read from the device; and
 * matrixDevice, the device's bits per column. Changed is true while any checkbox differs from
 * matrixDevice. The parent must be a MatrixFieldset whose header already exists when CreateUI
 * runs. Values travel to and from the device as four-byte unsigned integers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Print;
using System.Drawing.Printing;

namespace S16Tool
{
    public class MatrixLine : Line
    {
        /// <summary>
        /// Default bitmask, restored by SetDefault.
        /// </summary>
        readonly uint def;
        readonly int colsNum;
        readonly int typeId;

        uint val;    //design value (new)
        uint deviceValue;   //Device value
        /// <summary>
        /// Stays null until CreateUI runs, and several members return early in that case.
        /// </summary>
        CheckBox[] amatrixrow;
        /// <summary>
        /// Device state of each column, the baseline that any_Changed compares the checkboxes
        /// against.
        /// </summary>
        bool[] matrixDevice;
        /// <summary>
        /// Row position given by the parent, stored on the title label's Tag.
        /// </summary>
        int labelID;

        /// <summary>
        /// Both events carry the bit index of the checkbox under the mouse.
        /// </summary>
        public event Action<int> RaiseCheckboxMoveEvent;
        public event Action<int> RaiseCheckboxLeaveEvent;

        public MatrixLine(string _name, int _numberofcol, uint _mxdef, int _typeId, int mxLabelIx, int _index)
            : base(_name, ItemType.matrix_row, 1, _index)
        {
            typeId = _typeId;
            colsNum = _numberofcol;
            def = _mxdef;
            // Before any device read or user edit, the edited value starts as the default.
            val = def;
            labelID = mxLabelIx;
        }

        public override void CreateUI(int ypos)
        {
            base.CreateUI(ypos);

            // colsNum was fixed when the row was added, so it matches the parent's column count at
            // that time.
            Array.Resize(ref amatrixrow, colsNum);
            matrixDevice = new bool[colsNum];

            titleUI.Tag = labelID;

            int xpos = 200;
            for (int i = 0; i < colsNum; i++)
            {
                amatrixrow[i] = new CheckBox();
                amatrixrow[i].Tag = ((MatrixFieldset)parent).colIndexes[i];                
                amatrixrow[i].Location = new Point(xpos + ((MatrixFieldset)parent).aColWidth[i] / 2, ypos - 1);
                amatrixrow[i].Size = new Size(13, 13);
                amatrixrow[i].MouseMove += HighLightLabelOn;
                amatrixrow[i].MouseLeave += HighLightLabelOff;
                xpos += ((MatrixFieldset)parent).aColWidth[i];

                // For example, with colIndexes {0, 3}, val 9 (binary 1001) checks both boxes, and
                // val 8 checks only the second. Bit indexes are expected in 0..31, because C#
                // masks int shift counts to five bits.
                if ((val & (uint)(1 << ((MatrixFieldset)parent).colIndexes[i])) > 0)
                    amatrixrow[i].Checked = true;

                // The initial state becomes the baseline, so a freshly built row is not marked
                // Changed.
                matrixDevice[i] = amatrixrow[i].Checked;

                // Handlers are attached only after the initial Checked value is set, so building
                // the row fires no change logic.
                amatrixrow[i].CheckedChanged += CheckChanged;
                amatrixrow[i].CheckedChanged += any_Changed;
                parent.BoxUI.Controls.Add(amatrixrow[i]);

            }

        }

        protected virtual void OnRaiseCheckboxMoveEvent(int value)
        {
            // Copying the handler list to a local keeps it from turning null between the check and
            // the call.
            var handle = RaiseCheckboxMoveEvent;

            if (handle != null)
                handle(value);
        }

        protected virtual void OnRaiseCheckboxLeaveEvent(int value)
        {
            var handle = RaiseCheckboxLeaveEvent;

            if (handle != null)
                handle(value);
        }

        /// <summary>
        /// Highlights this row's title and asks the fieldset to highlight the column under the
        /// mouse.
        /// </summary>
        private void HighLightLabelOn(object sender, EventArgs e)
        {
            this.titleUI.BackColor = Colors.seltelorRed;
            this.titleUI.ForeColor = Color.White;

            OnRaiseCheckboxMoveEvent((int)(sender as CheckBox).Tag);
        }

        private void HighLightLabelOff(object sender, EventArgs e)
        {
            this.titleUI.BackColor = Colors.defaultBackground;
            this.titleUI.ForeColor = Colors.seltelorRed;
            // The title goes back to red, or to blue when the row differs from the device.
            if (Changed)
                this.titleUI.ForeColor = Colors.changedBlue;

            OnRaiseCheckboxLeaveEvent((int)(sender as CheckBox).Tag);
        }

        /// <summary>
        /// Sets or clears the checkbox's bit in val. For example, with val 5, unchecking bit 2
        /// gives 5 &amp; ~4 = 1.
        /// </summary>
        void CheckChanged(object sender, EventArgs e)
        {
            var mtr = sender as CheckBox;
            int mtrbit = (int)mtr.Tag;

            if (mtr.Checked)
            {
                val |= (uint)(1 << mtrbit);
            }
            else
            {
                val &= (uint)~(1 << mtrbit);
            }

            Log.Detailed(Name + " parameter's value changed to " + val.ToString());
        }

        public override int TypeId
        {
            get { return typeId; }
        }

        public void Print(ref Rectangle PrintableArea, PrintPageEventArgs e)
        {
            string print = "";
           
            // Each cell prints the edited value val, not the device value. The cell x matches
            // PrintHeader's column x plus 3.
            for (int i = 0; i < colsNum; i++)
            {
                if ((val & (uint)(1 << ((MatrixFieldset)parent).colIndexes[i])) > 0)
                {
                    print = "x";
                }
                else
                {
                    print = "-";
                }
                e.Graphics.DrawString(Title, PrintParameters.FONT, PrintParameters.BRUSH, new Point(PrintableArea.Location.X + 15, PrintableArea.Location.Y + 2));
                e.Graphics.DrawString(print, PrintParameters.FONT, PrintParameters.BRUSH, new Point(PrintableArea.Location.X + (i + 9) * (2 * PrintParameters.GEN_SPACE / 3) + 3, PrintableArea.Location.Y));              
            }

            Fieldset.DecreasePrintArea(ref PrintableArea);
        }

        /// <summary>
        /// Marks the row Changed as soon as one column differs from the device baseline. It ignores
        /// its arguments, because DeviceValueString calls it with nulls.
        /// </summary>
        private void any_Changed(object sender, EventArgs e)
        {
            for (int i = 0; i < amatrixrow.Length; i++)
                if (amatrixrow[i].Checked != matrixDevice[i])
                {
                    this.Changed = true;
                    return;
                }

            this.Changed = false;
        }

        #region Serialization

        public override string ValueString
        {
            get { return val.ToString(); }
            // Setting the value is ignored while the parent is inactive. uint.Parse throws on text
            // that is not a non-negative 32-bit number. Each Checked assignment fires
            // CheckChanged, which writes back the same bit, and any_Changed, which recomputes
            // Changed. Bits outside the columns keep their parsed value.
            set
            {
                if (!parent.Active)
                    return;

                val = uint.Parse(value);

                if (amatrixrow == null)
                    return;

                for (int i = 0; i < colsNum; i++)
                {
                    int index = ((MatrixFieldset)parent).colIndexes[i];
                    if(amatrixrow != null)
                        amatrixrow[i].Checked = (val & (uint)(1 << index)) == (uint)(1 << index);
                }
            }
        }


        public override string DeviceValueString
        {
            get
            {
                return deviceValue.ToString();
            }
            // deviceValue is stored even while the parent is inactive, and only the UI update is
            // skipped.
            set
            {
                deviceValue = uint.Parse(value);

                if (!parent.Active)
                    return;

                // With no pending edit, the editor follows the device. matrixDevice[i] is set
                // before Checked, so the any_Changed fired by each assignment finds no difference,
                // and the row ends up not Changed.
                if (Changed == false)
                {
                    val = deviceValue;

                    for (int i = 0; i < colsNum; i++)
                    {
                        int index = ((MatrixFieldset)parent).colIndexes[i];
                        bool trueOrFalse = ((val & (uint)(1 << index)) == (uint)(1 << index));
                        matrixDevice[i] = trueOrFalse;
                        amatrixrow[i].Checked = trueOrFalse;
                    }
                }
                else
                {
                    // With a pending edit, the user's checkboxes are kept and only the baseline
                    // moves. For example, if the user checked bit 1 and the device now reports bit
                    // 1 set, any_Changed finds no difference and clears Changed.
                    for (int i = 0; i < colsNum; i++)
                    {
                        int index = ((MatrixFieldset)parent).colIndexes[i];
                        bool trueOrFalse = ((deviceValue & (uint)(1 << index)) == (uint)(1 << index));
                        matrixDevice[i] = trueOrFalse;
                    }

                    any_Changed(null, null);
                }

            }
        }

        /// <summary>
        /// Four bytes of the edited value, in the byte order of the machine running the tool.
        /// </summary>
        public override byte[] SerializeValue()
        {            
            return BitConverter.GetBytes(Convert.ToUInt32(ValueString));
        }

        public override void DeserializeValue(byte[] value)
        {
            // Reads the first four bytes and routes them through DeviceValueString, so the
            // baseline and checkboxes update as described there.
            DeviceValueString = BitConverter.ToUInt32(value, 0).ToString();
        }

        public override bool IsTheSameValue(byte[] value)
        {
            // Compares against the device value, not the edited one.
            return BitConverter.ToUInt32(value, 0).ToString() == DeviceValueString;
        }

        /// <summary>
        /// Makes the edited value the new device value and the current checkboxes the new baseline.
        /// Changed is not recomputed here.
        /// </summary>
        public override void SetDeviceValueUI()
        {
            if (amatrixrow == null)
                return;

            deviceValue = val;
 
            for (int i = 0; i < amatrixrow.Length; i++)
            {
                matrixDevice[i] = amatrixrow[i].Checked;
            }
        }

        /// <summary>
        /// Puts each checkbox back to its device state. Each change fires CheckChanged and
        /// any_Changed, so val's column bits follow and Changed clears.
        /// </summary>
        public override void RestoreDeviceValue()
        {
            if (amatrixrow == null)
                return;
            for (int i = 0; i < amatrixrow.Length; i++)
            {
                amatrixrow[i].Checked = matrixDevice[i];
            }
        }
        #endregion

        #region SetDefault
        public override void SetDefault()
        {
            // Goes through ValueString, so an inactive parent ignores it and built checkboxes
            // update.
            ValueString = def.ToString();
        }
        #endregion
    }
}
