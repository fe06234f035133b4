/*
 * Shows an enumeration parameter as a read-only text box with the device-side label, next to a
 * drop-down list of labels for the new value. The value is an index into enums. Labels come from a
 * comma-separated string given to Enums, for example by SetLanguage; until then the array holds
 * "n/a" entries up to the default index. Changed compares the selected label with the device box's
 * text, so comparison is by label, not by index. RestoreDeviceValue maps that text back to an
 * index by searching enums.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Windows.Forms;

namespace S16Tool.Lines {
	
	// for ENUMERATION item
	internal class EnumLine : ParamLine {

		private string[] enums;
		private readonly int def;
		private int val;
		
		private int deviceValue;
		
		private TextBox DeviceValueUI;  // User Interface element for device side value
		private ComboBox ValueUI;   // User Interface element for value
		
		
		public EnumLine(string _name, int _def, int _typeId, int _order, int _index) :
		base(_name, ItemType.enumeration, _order, _index, _typeId) {
			
			def = _def;
			val = _def;
			
			// Sized so the default index is valid: a default of 3 gives four "n/a" entries,
			// indices 0 to 3.
			Array.Resize<string>(ref enums, _def+1);
			for(int i=0; i<enums.Length; i++) {
				enums[i] = "n/a";
			}
		}
		
		
		/// <summary>
		/// Create User Interface elements
		/// </summary>
		public override void CreateUI(int ypos) {
			base.CreateUI(ypos);			
			
			// device side value
			DeviceValueUI = new TextBox();
			DeviceValueUI.Font      = Fonts.f1;
			DeviceValueUI.ForeColor = Color.Black;
			DeviceValueUI.BackColor = Colors.controlBackground;
			DeviceValueUI.Location  = new Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_DEVICE_VALUE, ypos - 4);
			DeviceValueUI.Width     = WIDTH_DEVICE_VALUE;
			DeviceValueUI.ReadOnly  = true;
			DeviceValueUI.Enabled   = false;
			
			// value
			ValueUI = new ComboBox();
			ValueUI.Font            = Fonts.f1;
			ValueUI.ForeColor       = Color.Black;
			ValueUI.BackColor       = Colors.controlBackground;
			ValueUI.Location        = new Point(DeviceValueUI.Location.X + DeviceValueUI.Width + GAP_DEVICE_NEW_VALUES, ypos - 4);
			ValueUI.Width           = WIDTH_VALUE;
			ValueUI.DropDownStyle   = ComboBoxStyle.DropDownList;
			// The items are copied from enums at this moment. Setting Enums afterwards does not
			// change the list that is shown.
			foreach(string str in enums) {
				ValueUI.Items.Add(str);
			}
			// A value past the label list gets no selected index. Instead the combo box text is
			// set to "<Over>" followed by the number, for example "<Over> 7" with five labels.
			if(val < enums.Count()) {
				ValueUI.SelectedIndex = val;
			}
			else {
				ValueUI.Text = "<Over> " + val.ToString();
			}
			ValueUI.SelectedIndexChanged += new EventHandler(ValueUI_SelectedIndexChanged);
			ValueUI.KeyDown       += new KeyEventHandler(ValueUI_KeyDown);
			ValueUI.MouseWheel    += new MouseEventHandler(ValueUI_MouseWheel);
	
			parent.BoxUI.Controls.Add(DeviceValueUI);
			parent.BoxUI.Controls.Add(ValueUI);
		}
		
		
		// for editing enums
		public string Enums {
			set {
				// Replaces all labels at once. An empty entry between two commas becomes an empty
				// label.
				enums = value.Split(new char[]{','});
			}
		}
		
		
		public override void SetDefault() {
			ValueString = def.ToString();
		}
		
		
		// val properties
		public override string ValueString {
			get {return val.ToString();}
			set {
				if(Order == 0 || !parent.Active) {return;}
				int enum_num = int.Parse(value);
				// An index past the last label is ignored and leaves val unchanged.
				if(enum_num >= enums.Count()) {return;}
				
				val = enum_num;
				if(ValueUI != null) {
					// When the index actually changes, setting SelectedIndex raises
					// SelectedIndexChanged. That handler also recomputes Changed, moves focus to
					// the parent box and logs.
					ValueUI.SelectedIndex = val;
					Changed = (ValueUI.Items[val].ToString() != DeviceValueUI.Text);
				}
			}
		}
		
		
		// device value
		public override string DeviceValueString {
			get { return deviceValue.ToString(); }
			set {
				deviceValue = int.Parse(value);
				if(Order == 0 || !parent.Active) {return;}
				// An index with no label keeps the stored deviceValue but leaves both controls
				// untouched.
				if(deviceValue >= enums.Count()) {return;}
				
				// With no pending edit the selection follows the device. Otherwise only the device
				// text and Changed are updated.
				if(!Changed) {
					val = deviceValue;
					DeviceValueUI.Text = ValueUI.Items[deviceValue].ToString();
					ValueUI.SelectedIndex = val;
				}
				else {
					DeviceValueUI.Text = ValueUI.Items[deviceValue].ToString();
					Changed = (ValueUI.Items[val].ToString() != DeviceValueUI.Text);
				}
			}
		}
		
		
		// for online
		public override string ValueItemString {
			get {
				// Returns the label, or "Error" when val is not a valid index.
				if(val < 0 || val >= enums.Count()) {return "Error";}
				return enums[val].ToString();
			}
		}
		
		
		public override void SetDeviceValueUI() {
			if(DeviceValueUI == null) {return;}
			deviceValue = val;
			DeviceValueUI.Text = ValueUI.Items[ValueUI.SelectedIndex].ToString();
		}
		
		
		public override void RestoreDeviceValue() {
			if(DeviceValueUI == null) {return;}
			// Restores by label: the device text is looked up in enums, and if it is found, its
			// index becomes the value.
			SetValueItemString(DeviceValueUI.Text);
		}
		
		
		public bool UIEnabled {
			set {
				if(ValueUI != null) {ValueUI.Enabled = value;}
			}
		}
		
		
		// multi-ligual
		public override void SetLanguage(XmlTextReader reader) {
			base.SetLanguage(reader);
			string langenums = reader.GetAttribute("enum");
			// An absent or empty enum attribute keeps the current labels.
			if(langenums == null || langenums == string.Empty) {return;}
			Enums = langenums;
		}
		
		
		// event: selected index
		private void ValueUI_SelectedIndexChanged(object sender, EventArgs e) {
			val = ValueUI.SelectedIndex;
			Changed = (ValueUI.Items[val].ToString() != DeviceValueUI.Text);
			// Focus leaves the combo box after each selection.
			parent.BoxUI.Focus();
			Log.Detailed(Name + " parameter's value changed to " + enums[val]);
		}


		private void SetValueItemString(string value) {
			if(Order == 0 || !parent.Active) {return;}
			// Linear search for the first label equal to the text. With duplicate labels the
			// lowest index wins, and an unknown label leaves everything unchanged.
			int index = -1;
			for(int i=0; i<enums.Length; i++) {
				if(enums[i] == value) {
					index = i;
					break;
				}
			}
			if(index == -1) {return;}
			
			val = index;
			if(ValueUI != null) {
				ValueUI.SelectedIndex = val;
				Changed = (ValueUI.Items[val].ToString() != DeviceValueUI.Text);
			}
		}
		
		
		/// <summary>
		/// Marks the wheel event as handled so the combo box does not step through its items.
		/// </summary>
		private void ValueUI_MouseWheel(object sender, MouseEventArgs e) {
			((HandledMouseEventArgs)e).Handled = true;
		}
		
	}

}
