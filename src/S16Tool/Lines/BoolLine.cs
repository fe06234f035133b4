/*
 * Shows a boolean parameter as two 13x13 check boxes in the parent's box: a disabled one for the
 * device-side value and an editable one for the new value. The value is kept as an int, 1 for
 * checked and 0 otherwise, and ValueString and DeviceValueString exchange it as number text parsed
 * with int.Parse. Changed is recomputed whenever either side moves, by comparing the two check
 * boxes. CreateUI must run before DeviceValueString is set on a line with nonzero Order under an
 * active parent, because that setter uses both check boxes without a null check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines {
	
	internal class BoolLine : ParamLine {
		
		private readonly int def;
		private int val;
		
		private int deviceValue;
		
		private CheckBox ValueUI;   // User Interface element for value
		private CheckBox DeviceValueUI;  // User Interface element for device side value
		
		
		public BoolLine(string _name, bool _def, int _typeId, int _order, int _index) :
		base(_name, ItemType.boolean, _order, _index, _typeId) {
			
			// The default is stored as 1 or 0 so SetDefault can pass it through the same
			// int-parsing ValueString setter.
			def = Convert.ToInt32(_def);
			val = def;
		}
		
		
		/// <summary>
		/// Create User Interface elements
		/// </summary>
		public override void CreateUI(int ypos) {
			base.CreateUI(ypos);
			
			// device value (always disabled)
			DeviceValueUI = new CheckBox();
			DeviceValueUI.Location = new Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_DEVICE_VALUE, ypos - 1);
			DeviceValueUI.Size     = new Size(13, 13);
			DeviceValueUI.Enabled  = false;
			
			// value
			ValueUI = new CheckBox();
			ValueUI.Checked   = (val==1);
			ValueUI.Location  = new Point(DeviceValueUI.Location.X + WIDTH_DEVICE_VALUE + GAP_DEVICE_NEW_VALUES, ypos - 1);
			ValueUI.Size      = new Size(13, 13);
			ValueUI.CheckedChanged += ValueUI_CheckedChanged;
			ValueUI.KeyDown += new KeyEventHandler(ValueUI_KeyDown);
			
			parent.BoxUI.Controls.Add(DeviceValueUI);
			parent.BoxUI.Controls.Add(ValueUI);
		}
		
		
		// event: clicked check box
		void ValueUI_CheckedChanged(object sender, EventArgs e) {
			// Changed depends only on the two check boxes, so it is set before val and does not
			// read val.
			Changed = (ValueUI.Checked != DeviceValueUI.Checked);
			val = (ValueUI.Checked) ? 1 : 0;
			Log.Detailed(Name + " parameter's value changed to " + val.ToString());
		}
		
		
		public override void SetDefault() {
			ValueString = def.ToString();
		}
		
		
		// val properties
		public override string ValueString {
			get { return val.ToString(); }
			set {
				// Lines with Order 0, or under an inactive parent, ignore writes and keep their
				// current val.
				if(Order == 0 || !parent.Active) {return;}
				val = int.Parse(value);
				// Before CreateUI only val is stored, and CreateUI reads it later. Afterwards,
				// setting Checked to a new state raises CheckedChanged, which also updates val and
				// logs.
				if(ValueUI != null) {
					ValueUI.Checked = Convert.ToBoolean(val);
					Changed = (ValueUI.Checked != DeviceValueUI.Checked);
				}
			}
		}
		
		
		// device value
		public override string DeviceValueString {
			get { return deviceValue.ToString(); }
			set {
				// deviceValue is stored even when the guard below returns, so the getter reflects
				// the last device report.
				deviceValue = int.Parse(value);
				if(Order == 0 || !parent.Active) {return;}
				// With no pending edit the value follows the device. With a pending edit the
				// user's choice is kept, and only the device box and Changed are updated.
				if(!Changed) {
					val = deviceValue;
					DeviceValueUI.Checked = Convert.ToBoolean(val);
					ValueUI.Checked = DeviceValueUI.Checked;
				}
				else {
					DeviceValueUI.Checked = Convert.ToBoolean(deviceValue);
					Changed = (ValueUI.Checked != DeviceValueUI.Checked);
				}
			}
		}
		
		
		// for online
		public override string ValueItemString {
			// True only when val is exactly 1.
			get {return (val==1).ToString();}
		}
		
		
		public override void SetDeviceValueUI() {
			if(DeviceValueUI == null) {return;}
			// Makes the device side match the edited value, so both check boxes show the same
			// state. Changed is not reset here.
			deviceValue = val;
			DeviceValueUI.Checked = ValueUI.Checked;
		}


		public override void RestoreDeviceValue() {
			if(DeviceValueUI == null) {return;}
			// Goes through ValueString, so the Order and parent.Active guards apply and Changed is
			// recomputed.
			ValueString = (DeviceValueUI.Checked) ? Convert.ToString(1) : Convert.ToString(0);
		}


	}
	
}
