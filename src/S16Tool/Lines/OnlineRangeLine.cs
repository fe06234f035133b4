/*
 * Shows a live reading as a range bar after the title. ValueString expects "value,min,max" as
 * integers and applies them to the bar. It ignores input that arrives before CreateUI or has any
 * other shape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using S16Tool.Resources;

namespace S16Tool.Lines
{
    internal class OnlineRangeLine : OnlineLine
    {
        private RangeBar rangeUI;

        public OnlineRangeLine(string name) : base(name, ItemType.text, 0, 1, 0)
        {
        }

        public override string ValueString
        {
            set
            {
                if (rangeUI == null)
                {
                    return;
                }

                var values = value.Split(new char[] { ',' });

                if (values.Length != 3)
                {
                    return;
                }

                // One non-integer field, as in "5,0,x", drops the whole update.
                if (!int.TryParse(values[0], out int val) || !int.TryParse(values[1], out int min) || !int.TryParse(values[2], out int max))
                {
                    return;
                }

                // Bounds are applied before the value; for example, "50,0,100" sets the range 0 to
                // 100 and then 50.
                rangeUI.Minimum = min;
                rangeUI.Maximum = max;
                rangeUI.Value = val;
            }
        }

        public override void CreateUI(int ypos)
        {
            base.CreateUI(ypos);

            rangeUI = new RangeBar();
            {
                rangeUI.Font = new Font("Consolas", 8f, FontStyle.Regular);
                rangeUI.Location = new Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_ONLINE_VALUE, ypos - 4);
                rangeUI.Size = new Size(WIDTH_ONLINE_VALUE, 20);
            }

            parent.BoxUI.Controls.Add(rangeUI);
        }

        /// <summary>
        /// Overridden to do nothing, so the bar keeps its last reading.
        /// </summary>
        public override void Invalidate()
        {
        }
    }
}
