/*
 * Serves as the base for parameter lines whose value is a signed 32-bit number. It supplies the
 * type id, the print layout of title then value and unit, four-byte serialization, and an
 * Enter-acts-as-Tab key handler for subclasses to attach.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Print;
using System.Drawing.Printing;

namespace S16Tool
{
    public abstract class ParamLine : Line
    {
        readonly int typeId;
        protected Label UnitUI;
        protected Label RangeUI;

        public ParamLine(string name, ItemType type, int order, int index, int typeId)
            : base(name, type, order, index)
        {
            this.typeId = typeId;
        }

        /// <summary>
        /// No unit by default. The setter ignores values unless a subclass overrides it.
        /// </summary>
        public virtual string Unit
        {
            get
            {
                return "";
            }
            set
            {

            }
        }

        /// <summary>
        /// Value string shown next to the name of item in print documents.
        /// </summary>
        public virtual string ValueItemString
        {
            get
            {
                return ValueString;
            }
        }

        public override int TypeId { get { return typeId; } }

        public override byte[] SerializeValue()
        {
            // ValueString must parse as a signed 32-bit number, as DeserializeValue reads it back.
            // The byte order is that of the machine running the tool.
            return BitConverter.GetBytes(Convert.ToInt32(ValueString));
        }

        public override void DeserializeValue(byte[] value)
        {

            // Reads the first four bytes and passes the value through DeviceValueString, so the
            // subclass's device-value handling runs.
            DeviceValueString = BitConverter.ToInt32(value, 0).ToString();
        }

        public override bool IsTheSameValue(byte[] value)
        {
            // A string comparison, so it matches only when DeviceValueString formats exactly like
            // Int32.ToString.
            return BitConverter.ToInt32(value, 0).ToString() == DeviceValueString;
        }
        

        /// <summary>
        /// Prints the title at 15 px and the value with its unit at 8 × GEN_SPACE, then moves the
        /// area down by one line.
        /// </summary>
        public void Print(ref Rectangle PrintableArea, PrintPageEventArgs e)
        {
            e.Graphics.DrawString(Title, PrintParameters.FONT, PrintParameters.BRUSH, new Point(PrintableArea.Location.X + 15, PrintableArea.Location.Y + 2));
            e.Graphics.DrawString(ValueItemString + " " + this.Unit, PrintParameters.FONT, PrintParameters.BRUSH, new Point(PrintableArea.Location.X + 8 * PrintParameters.GEN_SPACE, PrintableArea.Location.Y + 2));
            
            Fieldset.DecreasePrintArea(ref PrintableArea);
        }

        /// <summary>
        /// Turns Enter into Tab, so the next control gets focus.
        /// </summary>
        protected void ValueUI_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                SendKeys.Send("{TAB}");
            }
        }
    }
}
