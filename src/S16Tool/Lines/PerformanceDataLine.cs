/*
 * Shows three timing figures, minimum, current and maximum, in borderless read-only boxes after
 * the title, or column headings when built as a header row. Raw numbers are divided by 1000,
 * rounded to two decimals and suffixed with " μs". ValueString takes the numbers as a
 * semicolon-separated triple, and its getter joins the three box texts with double tabs. The
 * constructor values are used only by CreateUI, so later updates must go through ValueString.
 */
using S16Tool.Properties;

using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines
{
    internal class PerformanceDataLine : AdvancedLine
    {
        /// <summary>
        /// Initial raw values for a non-header row; the ValueString setter uses locals of the same
        /// names and never changes these fields.
        /// </summary>
        private readonly double min;
        private readonly double curr;
        private readonly double max;
        private TextBox value1;
        private TextBox value2;
        private TextBox value3;
        private readonly bool header;

        public PerformanceDataLine(string name, string title, double minValue, double currValue, double maxValue, bool headerNeeded) : base(name, title)
        {
            min = minValue;
            curr = currValue;
            max = maxValue;
            header = headerNeeded;
        }

        public override string ValueString
        {
            // Returns the displayed text, not raw numbers, e.g. "1.23 μs\t\t2 μs\t\t3 μs".
            get => value1.Text + "\t\t" + value2.Text + "\t\t" + value3.Text;
            set
            {
                // A wrong field count shows "invalid format" in all three boxes.
                var parameters = value.Split(new char[] { ';' });

                if (parameters.Length != 3)
                {
                    value1.Text = value2.Text = value3.Text = Strings.T("invalid format");
                    return;
                }

                var min = Convert.ToDouble(parameters[0]);
                var curr = Convert.ToDouble(parameters[1]);
                var max = Convert.ToDouble(parameters[2]);

                // The minimum counts as invalid at zero or above 1,000,000. For example, 1234
                // becomes "1.23 μs" and 2000000 becomes "invalid".
                if (min > 1000000 || min == 0)
                {
                    value1.Text = Strings.T("invalid");
                }
                else
                {
                    value1.Text = Convert.ToString(Math.Round(min / 1000, 2)) + " μs";
                }

                // Current and maximum are rejected only at zero; no upper bound applies to them.
                if (curr == 0)
                {
                    value2.Text = Strings.T("invalid");
                }
                else
                {
                    value2.Text = Convert.ToString(Math.Round(curr / 1000, 2)) + " μs";
                }

                if (max == 0)
                {
                    value3.Text = Strings.T("invalid");
                }
                else
                {
                    value3.Text = Convert.ToString(Math.Round(max / 1000, 2)) + " μs";
                }
            }
        }

        public override bool Enabled
        {
            // Needs CreateUI to have run, because the three boxes are null before that.
            set => value1.Enabled = value2.Enabled = value3.Enabled = value;
        }

        public override void CreateUI(int ypos)
        {
            base.CreateUI(ypos);
            value1 = new TextBox();
            {
                value1.Font = Fonts.f1;
                value1.ForeColor = Color.Black;
                value1.BackColor = Color.FromArgb(239, 239, 239);
                value1.Location = new Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_DEVICE_VALUE, ypos - 4);
                value1.Width = WIDTH_PERFORMANCE;
                value1.ReadOnly = true;
                value1.BorderStyle = BorderStyle.None;
            }

            value2 = new TextBox();
            {
                value2.Font = Fonts.f1;
                value2.ForeColor = Color.Black;
                value2.BackColor = Color.FromArgb(239, 239, 239);
                // The boxes sit edge to edge, each WIDTH_PERFORMANCE wide, with no gap between
                // them.
                value2.Location = new Point(value1.Location.X + value1.Width, ypos - 4);
                value2.Width = WIDTH_PERFORMANCE;
                value2.ReadOnly = true;
                value2.BorderStyle = BorderStyle.None;
            }

            value3 = new TextBox();
            {
                value3.Font = Fonts.f1;
                value3.ForeColor = Color.Black;
                value3.BackColor = Color.FromArgb(239, 239, 239);
                value3.Location = new Point(value2.Location.X + value2.Width, ypos - 4);
                value3.Width = WIDTH_PERFORMANCE;
                value3.ReadOnly = true;
                value3.BorderStyle = BorderStyle.None;
            }

            // A header row shows headings in the accent color instead of numbers; "Current" is
            // translated while "Min" and "Max" are not.
            if (header)
            {
                value1.Font = value2.Font = value3.Font = Fonts.f1;
                value1.ForeColor = value2.ForeColor = value3.ForeColor = Colors.seltelorRed;
                value1.Text = "Min";
                value2.Text = Strings.T("Current");
                value3.Text = "Max";
            }
            else
            {
                // Applies the same validity and formatting rules as the ValueString setter to the
                // constructor values.
                if (min > 1000000 || min == 0)
                {
                    value1.Text = Strings.T("invalid");
                }
                else
                {
                    value1.Text = Convert.ToString(Math.Round(min / 1000, 2)) + " μs";
                }

                if (curr == 0)
                {
                    value2.Text = Strings.T("invalid");
                }
                else
                {
                    value2.Text = Convert.ToString(Math.Round(curr / 1000, 2)) + " μs";
                }

                if (max == 0)
                {
                    value3.Text = Strings.T("invalid");
                }
                else
                {
                    value3.Text = Convert.ToString(Math.Round(max / 1000, 2)) + " μs";
                }
            }

            parent.BoxUI.Controls.Add(value1);
            parent.BoxUI.Controls.Add(value2);
            parent.BoxUI.Controls.Add(value3);
        }
    }
}
