using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace S16Tool.Lines
{
    /// <summary>
    /// Represents a text line in the parameter page of the application
    ///  </summary>
    class TextLine : ParamLine
    {
        /// <summary>
        /// The default value of the parameter
        /// </summary>
        private readonly string def;

        /// <summary>
        /// The minimum length of the value
        /// </summary>
        private readonly int min;

        /// <summary>
        /// The maximum length of the value
        /// </summary>
        private readonly int max;

        /// <summary>
        /// The actual value of the parameter
        /// </summary>
        private string val;

        /// <summary>
        /// The actual value of the parameter in the device
        /// </summary>
        private string deviceValue;

        /// <summary>
        /// The window (TextBox) that is used to show the value of the parameter
        /// </summary>
        private TextBox ValueUI;

        /// <summary>
        /// The window (TextBox) that is used to show the value of the parameter in the device
        /// </summary>
        private TextBox DeviceValueUI;

        /// <summary>
        /// The value of the parameter before pressing enter on it
        /// </summary>
        private string prev_value;

        /// <summary>
        /// Initializes a new instance of the TextLine class.
        /// </summary>
        public TextLine(string _name, string _def, int _min, int _max, int _typeId, int _order, int _index)
            : base(_name, ItemType.text, _order, _index, _typeId)
        {
            def = _def;
            min = _min;
            max = _max;
            val = _def;         // default value = actual value
            // A maximum below the minimum is raised to it, so the accepted length range is never
            // empty; for example min 4, max 2 gives 4 to 4.
            if (max < min) max = min;
        }

        /// <summary>
        /// Create the UI controls of the TextLine
        /// </summary>
        public override void CreateUI(int ypos)
        {
            // The base call must come first, because the positions below are computed from
            // titleUI, which it sets up.
            base.CreateUI(ypos);

            // Shows the last value read from the device; it is read-only and disabled, so it
            // changes only through DeviceValueString or SetDeviceValueUI.
            DeviceValueUI = new TextBox()
            {
                Font = Fonts.f1,
                ForeColor = System.Drawing.Color.Black,
                BackColor = Colors.controlBackground,
                Location = new System.Drawing.Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_DEVICE_VALUE, ypos - 4),
                Width = WIDTH_DEVICE_VALUE,
                ReadOnly = true,
                Enabled = false,
            };

            ValueUI = new TextBox()
            {
                Text = val,
                Font = Fonts.f1,
                ForeColor = System.Drawing.Color.Black,
                BackColor = Colors.controlBackground,
                Location = new System.Drawing.Point(DeviceValueUI.Location.X + DeviceValueUI.Width + GAP_DEVICE_NEW_VALUES, ypos - 4),
                Width = WIDTH_VALUE
            };

            // GotFocus records prev_value and Leave checks the edit against it, so an invalid
            // entry falls back to the text shown on entry.
            ValueUI.GotFocus += ValueUI_GotFocus;
            ValueUI.Leave += ValueUI_Leave;
            ValueUI.KeyDown += ValueUI_KeyDown;

            // The range label is placed 80 + 5 pixels beyond the usual 15-pixel gap after the
            // value box, leaving a free column between them.
            RangeUI = new Label()
            {
                Text = Strings.T("({0} - {1} chars)", min, max),
                Font = Fonts.f1,
                ForeColor = System.Drawing.Color.Black,
                Location = new System.Drawing.Point(ValueUI.Location.X + ValueUI.Width + GAP_VALUE_UNIT + WIDTH_UNIT + GAP_UNIT_RANGE, ypos - 2),
                AutoSize = true
            };

            parent.BoxUI.Controls.Add(RangeUI);
            parent.BoxUI.Controls.Add(ValueUI);
            parent.BoxUI.Controls.Add(DeviceValueUI);
        }

        /// <summary>
        /// Event handler for TextBox change
        /// </summary>
        private void ValueUI_Leave(object sender, EventArgs e)
        {
            // on leaving the box check the modified value and set it accordingly
            if (prev_value == ValueUI.Text) return;           // no change

            // The checks run in order and only the first failing one is reported; each failure
            // puts prev_value back into the box without touching val.
            string newVal = ValueUI.Text;

            // Length counts UTF-16 chars, not bytes, so a text inside min..max can still fail the
            // byte check further down.
            if (newVal.Length < min)
            {
                MainForm.FormatError(Strings.T("The given text is too short"));
                ValueUI.Text = prev_value;
                return;
            }
            else if (newVal.Length > max)
            {
                MainForm.FormatError(Strings.T("The given text is too long"));
                ValueUI.Text = prev_value;
                return;
            }
            else if (newVal.Contains("<") || newVal.Contains(">") || newVal.Contains("&"))
            {
                MainForm.FormatError(Strings.T("The following chars are not allowed: ") + " '<', '>', '&'");
                ValueUI.Text = prev_value;
                return;
            }
            else if (Encoding.UTF8.GetByteCount(newVal) > 63)
            {
                MainForm.FormatError(Strings.T("The given text with UFT-8 encoding is bigger than 63 byte"));
                ValueUI.Text = prev_value;
                return;
            }
            else
            {
                val = newVal;
                ValueUI.Text = val;
                // Changed compares against the device box text, so typing the device value back in
                // clears the flag again.
                Changed = ValueUI.Text != DeviceValueUI.Text;
                Log.Detailed(Name + " parameter's value changed to " + val);
            }
        }

        /// <summary>
        /// Event handler for TextBox enter
        /// </summary>
        private void ValueUI_GotFocus(object sender, EventArgs e)
        {
            // Captures the text on entry, which Leave treats as the value to restore and as the
            // no-change reference.
            prev_value = ValueUI.Text;
        }

        /// <summary>
        /// Set the default value of the TextLine
        /// </summary>
        public override void SetDefault()
        {
            // Goes through the ValueString setter, so the default is ignored for Order 0 or an
            // inactive parent, just as other writes are.
            this.ValueString = this.def;
        }

        /// <summary>
        /// Gets or sets the parameter value from/to str
        /// </summary>
        public override string ValueString
        {
            // getter
            get { return val; }

            // setter
            set
            {
                // Writes are dropped for Order 0 lines and for an inactive parent, so val stays
                // unchanged in both cases.
                if (Order == 0 || !parent.Active) return;
                val = value;
                // Before CreateUI runs, only val is stored; the boxes and Changed are updated once
                // they exist.
                if (ValueUI != null)
                {
                    ValueUI.Text = val;
                    Changed = ValueUI.Text != DeviceValueUI.Text;
                }
            }
        }

        /// <summary>
        /// Gets or sets the parameter's value read from the device from/to str
        /// </summary>
        public override string DeviceValueString
        {
            // getter
            get { return deviceValue; }

            // setter
            set
            {
                // deviceValue is stored before the guard, so the getter returns the read value
                // even for lines whose UI is not updated.
                deviceValue = value;
                if (Order == 0 || !parent.Active) return;

                // With no pending edit, the displayed value follows the device; with a pending
                // edit, only the device box moves and the user's text is kept.
                if (!Changed) // If the displayed value was saved to the device
                {
                    val = value;
                    // Needs DeviceValueUI and ValueUI to exist, so CreateUI must already have run
                    // for active lines with nonzero Order.
                    DeviceValueUI.Text = ValueUI.Text = val.ToString();
                }
                else
                {
                    DeviceValueUI.Text = deviceValue;
                    Changed = ValueUI.Text != DeviceValueUI.Text;
                }
            }
        }

        /// <summary>
        /// Sets the DeviceValueUI value of the TextLine
        /// </summary>
        public override void SetDeviceValueUI()
        {
            if (DeviceValueUI == null) return;
            // Treats the current value as written to the device, so the two boxes match
            // afterwards.
            deviceValue = val;
            DeviceValueUI.Text = ValueUI.Text;
        }

        /// <summary>
        /// Restores the values of the ValueUI and Changed according to the last DeviceValueString
        /// </summary>
        public override void RestoreDeviceValue()
        {
            if (DeviceValueUI == null) return;
            // Routed through ValueString, so the Order and Active guards apply and Changed is
            // recomputed.
            ValueString = DeviceValueUI.Text;
        }
    }
}
