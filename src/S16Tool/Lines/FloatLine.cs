/*
 * Edits a floating-point parameter in a text box, beside a read-only device-value box, a unit
 * label and a range label. Typed text is checked against min and max when focus leaves the box,
 * then reformatted by FloatToString at the precision given by digits. Both boxes therefore show
 * rounded text, and Changed compares those texts. Values travel to and from the device as 4-byte
 * BitConverter singles, passing through the invariant-culture string setters. OnlFloatLine reuses
 * the static FloatToString.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;

namespace S16Tool.Lines {
	
	internal class FloatLine : ParamLine {

		private readonly float min;
		private readonly float max;
		private readonly float def;
		private readonly int digits;
		
		private float val;
		private float deviceValue;
		
		private TextBox ValueUI;     // User Interface element for value
		private TextBox DeviceValueUI;  // User Interface element for device side value

		private string prev_value;  // for event
		private string unit = "";
		
		
		public FloatLine(string _name, float _min, float _max, int _digits, float _def, int _typeId, int _order, int _index) :
		base(_name, ItemType.floating, _order, _index, _typeId) {
			
			min = _min;
			max = _max;
			digits = _digits;
			def = _def;
			val = _def;
			// An inverted range collapses to the single value min.
			if(max < min) {max = min;}
		}
		
		
		public override void CreateUI(int ypos) {
			base.CreateUI(ypos);

			// device side value
			DeviceValueUI = new TextBox();
			DeviceValueUI.Font      = Fonts.f1;
			DeviceValueUI.ForeColor = System.Drawing.Color.Black;
			DeviceValueUI.BackColor = Colors.controlBackground;
			DeviceValueUI.Location  = new System.Drawing.Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_DEVICE_VALUE, ypos - 4);
			DeviceValueUI.Width     = WIDTH_DEVICE_VALUE;
			DeviceValueUI.ReadOnly  = true;
			DeviceValueUI.Enabled   = false;
			
			// value
			ValueUI = new TextBox();
			ValueUI.Text            = FloatToString(val, digits, nfi);
			ValueUI.Font            = Fonts.f1;
			ValueUI.ForeColor       = System.Drawing.Color.Black;
			ValueUI.BackColor       = Colors.controlBackground;
			ValueUI.Location        = new System.Drawing.Point(DeviceValueUI.Location.X + DeviceValueUI.Width + GAP_DEVICE_NEW_VALUES, ypos - 4);
			ValueUI.Width           = WIDTH_VALUE;
			ValueUI.GotFocus       += new EventHandler(ValueUI_GotFocus);
			ValueUI.Leave          += new EventHandler(ValueUI_Leave);
			ValueUI.KeyDown        += new KeyEventHandler(ValueUI_KeyDown);
			
			// unit
			UnitUI = new Label();
			UnitUI.Text      = unit;
			UnitUI.Font      = Fonts.f1;
			UnitUI.ForeColor = System.Drawing.Color.Black;
			UnitUI.Width     = WIDTH_UNIT;
			UnitUI.Location  = new Point(ValueUI.Location.X + ValueUI.Width + GAP_VALUE_UNIT, ypos - 2);
			
			// range
			RangeUI = new Label();
			// Shows min, max and the step 10^digits. With digits -2, min 0 and max 5 it reads
			// "(0.00 - 5.00 / 0.01)".
			RangeUI.Text     = string.Format("({0} - {1} / {2})", FloatToString(min, digits, nfi), FloatToString(max, digits, nfi), Math.Pow(10, digits).ToString(nfi));
			RangeUI.Font     = Fonts.f1;
			RangeUI.ForeColor= Color.Black;
			RangeUI.Location = new Point(UnitUI.Location.X + UnitUI.Width + GAP_UNIT_RANGE, ypos - 2);
			RangeUI.AutoSize = true;
			
			parent.BoxUI.Controls.Add(DeviceValueUI);
			parent.BoxUI.Controls.Add(ValueUI);
			parent.BoxUI.Controls.Add(UnitUI);
			parent.BoxUI.Controls.Add(RangeUI);
		}


		// event: leave from textbox
		private void ValueUI_Leave(object sender, EventArgs e) {
			// If the text is unchanged, validation is skipped, and val and Changed stay as they
			// are.
			if(prev_value == ValueUI.Text) {return;}  // no changes
			
			float n;
			try {
				// Parsed with the shared nfi, whose decimal separator FloatToString sets to '.'.
				n = float.Parse(ValueUI.Text, nfi);
			}
			catch(FormatException) {
				MainForm.FormatError(Strings.T("The given value is not a floating point number"));
				// Rejected input brings back the text saved on focus and leaves val unchanged.
				ValueUI.Text = prev_value;
				return;
			}
			catch(OverflowException) {
				MainForm.FormatError(Strings.T("The given value is out of range"));
				ValueUI.Text = prev_value;
				return;
			}
			
			if(n < min || n > max) {
				MainForm.FormatError(Strings.T("The given value is out of range"));
				ValueUI.Text = prev_value;
				return;
			}
			
			// val keeps the full-precision number and only the text is rounded. ValueString and
			// SerializeValue go through FloatToString, so the rounded form is what leaves the
			// line.
			val = n;
			ValueUI.Text = FloatToString(val, digits, nfi);
			// Compares rounded texts. For example, with digits -1, a device value of 2.5 and an
			// entry of 2.53 both show "2.5", so no change is flagged.
			Changed = (ValueUI.Text != DeviceValueUI.Text);
			Log.Detailed(Name + " parameter's value changed to " + val.ToString());
		}


		// event: got focus at textbox, save previous value
		private void ValueUI_GotFocus(object sender, EventArgs e) {
			prev_value = ValueUI.Text;
		}


		// format float to string with significant number of digits
		public static string FloatToString(float n, int dig, System.Globalization.NumberFormatInfo nfi) {
			string ret = "???";
			// This changes the caller's NumberFormatInfo object itself, so every later use of that
			// nfi sees '.' as the decimal separator.
			nfi.NumberDecimalSeparator = ".";
			switch (dig) {
				case -5:
					ret = n.ToString("0.00000", nfi);
					break;
				case -4:
					ret = n.ToString("0.0000", nfi);
					break;
				case -3:
					ret = n.ToString("0.000", nfi);
					break;
				case -2:
					ret = n.ToString("0.00", nfi);
					break;
				case -1:
					ret = n.ToString("0.0", nfi);
					break;
				case 0:
					ret = n.ToString("0");
					break;
				case 1:
					ret = (10 * ((int)n / 10)).ToString();
					break;
				case 2:
					ret = (100 * ((int)n / 100)).ToString();
					break;
				case 3:
					ret = (1000 * ((int)n / 1000)).ToString();
					break;
				case 4:
					ret = (10000 * ((int)n / 10000)).ToString();
					break;
				default:
					break;
			}
			return ret;
		}
		
		
		public override void SetDefault() {
			// The default is rounded to digits before it goes through ValueString.
			ValueString = FloatToString(def, digits, nfi);
		}
		
		
		// val properties
		public override string ValueString {
			get {return FloatToString(val, digits, nfi);}
			set {
				if(Order == 0 || !parent.Active) {return;}
				// Parsed with the invariant culture. val keeps the parsed number, and only the
				// shown text is rounded.
				val = float.Parse(value, CultureInfo.InvariantCulture);
				if(ValueUI != null) {
					ValueUI.Text = FloatToString(val, digits, nfi);
					Changed = (ValueUI.Text != DeviceValueUI.Text);
				}
			}
		}
		
		
		// device value
		public override string DeviceValueString {
			get { return FloatToString(deviceValue, digits, nfi); }
			set {
				// Stored even when the guard below returns, so the getter and IsTheSameValue see
				// the last device report.
				deviceValue = float.Parse(value, CultureInfo.InvariantCulture);
				if(Order == 0 || !parent.Active) {return;}
				if(!Changed) {
					val = deviceValue;
					DeviceValueUI.Text = ValueUI.Text = FloatToString(val, digits, nfi);
				}
				else {
					DeviceValueUI.Text = FloatToString(deviceValue, digits, nfi);
					Changed = (ValueUI.Text != DeviceValueUI.Text);
				}
			}
		}


		public override byte[] SerializeValue() {
			// Sends the rounded value, so a val of 2.53 with digits -1 goes out as 2.5f.
			return BitConverter.GetBytes(float.Parse(ValueString, CultureInfo.InvariantCulture));
		}
		
		
		public override void DeserializeValue(byte[] value) {
			// Reads the first 4 bytes as a float and passes it through DeviceValueString, so the
			// same Changed rules apply.
			float n = BitConverter.ToSingle(value, 0);
			DeviceValueString = Convert.ToString(n, CultureInfo.InvariantCulture);
		}
		
		
		public override bool IsTheSameValue(byte[] value) {
			float n = BitConverter.ToSingle(value, 0);
			// Exact float equality with the last device value, with no tolerance.
			return (n == deviceValue);
		}
		
		// for editing items
		public override string Unit {
			get {return unit;}
			set {unit = value;}
		}


		public int Digits {
			get {return digits;}
		}
		
		
		public override void SetDeviceValueUI() {
			if(DeviceValueUI == null) {return;}
			// The device holds the value as SerializeValue sent it, rounded to digits.
			deviceValue = float.Parse(ValueString, CultureInfo.InvariantCulture);
			DeviceValueUI.Text = ValueUI.Text;
		}
		
		
		public override void RestoreDeviceValue() {
			if(DeviceValueUI == null) {return;}
			// The device box text is already rounded, so restoring sets val to that rounded
			// number.
			ValueString = DeviceValueUI.Text;
		}
		
		
		// for multi-language support
		public override void SetLanguage(XmlTextReader reader) {
			base.SetLanguage(reader);
			string langunit = reader.GetAttribute("unit");
			// A missing unit attribute keeps the current unit, while an empty one clears it.
			if(langunit == null) {return;}
			unit = langunit;
		}
		
 	}
	
}
