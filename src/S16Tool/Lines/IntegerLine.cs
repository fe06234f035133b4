/*
 * Edits an integer parameter with the float line's layout: a read-only device value, an editable
 * value, a unit and a "(min - max / step)" range label. Entries are validated when the text box
 * loses focus. They must parse and lie within min to max; values between grid points min + k*step
 * are snapped with a message. Changed compares the text of the two boxes. The fields and
 * ValueUI_Leave are protected, and ValueUI_Leave is virtual, so a subclass can replace the
 * validation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines {
	class IntegerLine : ParamLine {

		protected readonly int min;
		protected readonly int max;
		protected readonly int step;
		private readonly int def;
		protected int val;
		protected int deviceValue;
		
		protected TextBox ValueUI;        // User Interface element for value
		protected TextBox DeviceValueUI;  // User Interface element for device side value

		protected string prev_value;  // for event
		private string unit = "";
		
		
		public IntegerLine(string _name, int _min, int _max, int _step, int _def, int _typeId, int _order, int _index) :
		base(_name, ItemType.integer, _order, _index, _typeId) {
			
			min  = _min;
			// An inverted range collapses to min.
			max  = (_max < _min) ? _min : _max;
			step = _step;
			def  = _def;
			val  = _def;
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
			ValueUI.Font            = Fonts.f1;
			ValueUI.ForeColor       = System.Drawing.Color.Black;
			ValueUI.BackColor       = Colors.controlBackground;
			ValueUI.Location        = new System.Drawing.Point(DeviceValueUI.Location.X + DeviceValueUI.Width + GAP_DEVICE_NEW_VALUES, ypos - 4);
			ValueUI.Width           = WIDTH_VALUE;
			ValueUI.ReadOnly        = false;
			ValueUI.GotFocus       += new EventHandler(ValueUI_GotFocus);
			ValueUI.Leave     += new EventHandler(ValueUI_Leave);
			ValueUI.KeyDown   += new KeyEventHandler(ValueUI_KeyDown);
			ValueUI.Text            = val.ToString();
			
			// unit
			UnitUI = new Label();
			UnitUI.Text      = unit;
			UnitUI.Font      = Fonts.f1;
			UnitUI.ForeColor = System.Drawing.Color.Black;
			UnitUI.Location  = new System.Drawing.Point(ValueUI.Location.X + ValueUI.Width + GAP_VALUE_UNIT, ypos - 2);
			UnitUI.Width     = WIDTH_UNIT;
			
			// range
			RangeUI = new Label();
			RangeUI.Text     = string.Format("({0} - {1} / {2})", min, max, step);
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
		protected virtual void ValueUI_Leave(object sender, EventArgs e) {
			// If the text is unchanged, validation is skipped, and val and Changed stay as they
			// are.
			if(prev_value == ValueUI.Text) {return;}  // no changes
			
			int n;
			try {
				n = int.Parse(ValueUI.Text);
			}
			catch(FormatException) {
				MainForm.FormatError(Strings.T("The given value is not an integer"));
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
			
			// Checked on the offset from min, so the grid is min, min+step, min+2*step and so on.
			// The message is shown, but the value is still accepted after snapping.
			if((n - min) % step != 0) {
				MainForm.FormatError(Strings.T("The given number has been rounded"));
				// Snaps to the nearest grid point, with halves rounding up. With min 3 and step
				// 10, 17 gives 17 - (19 % 10) + 5 = 13, and 8 gives 8 - (10 % 10) + 5 = 13.
				n = n - (n - min + step/2) % step + step/2;
				// Snapping up can pass max, so one step back brings it into range. With min 0,
				// step 10 and max 15, an entry of 15 becomes 20 and then 10.
				if(n > max) {n -= step;}
			}
			
			val = n;
			ValueUI.Text = val.ToString();
			// Compares texts, so an entry equal to the device value clears Changed.
			Changed = (ValueUI.Text != DeviceValueUI.Text);
			Log.Detailed(Name + " parameter's value changed to " + val.ToString());
		}
		
		
		// event: got focus at textbox, save previous value
		void ValueUI_GotFocus(object sender, EventArgs e) {
			prev_value = ValueUI.Text;
		}
		
		
		public override void SetDefault() {
			ValueString = def.ToString();
		}
		
		
		// val properties
		public override string ValueString {
			get {return val.ToString();}
			set {
				if(Order == 0 || !parent.Active) {return;}
				val = int.Parse(value);
				// Before CreateUI only val is stored, and CreateUI copies it into the text box.
				if(ValueUI == null) {return;}
				ValueUI.Text = val.ToString();
				Changed = (ValueUI.Text != DeviceValueUI.Text);
			}
		}


		// device value
		public override string DeviceValueString {
			get {return deviceValue.ToString();}
			set {
				deviceValue = int.Parse(value);
				if(Order == 0 || !parent.Active) {return;}
				if(!Changed) {
					val = deviceValue;
					DeviceValueUI.Text = ValueUI.Text = val.ToString();
				}
				else {
					DeviceValueUI.Text = deviceValue.ToString();
					Changed = (ValueUI.Text != DeviceValueUI.Text);
				}
			}
		}
		

		// for editing items
		public override string Unit {
			get {return unit;}
			set {unit=value;}
		}

		
		public override void SetDeviceValueUI() {
			if(DeviceValueUI == null) {return;}
			deviceValue = val;
			// Copies the edited text into the device box. Changed is left as it is.
			DeviceValueUI.Text = ValueUI.Text;
		}
		
		
		public override void RestoreDeviceValue() {
			if(DeviceValueUI == null) {return;}
			// Goes through ValueString, so the guards apply. Both boxes then hold the same text,
			// which clears Changed.
			ValueString = DeviceValueUI.Text;
		}
		
		
		// for multi-language support
		public override void SetLanguage(System.Xml.XmlTextReader reader) {
			base.SetLanguage(reader);
			string langunit = reader.GetAttribute("unit");
			if(langunit == null) {return;}
			unit = langunit;
		}

	}
}
