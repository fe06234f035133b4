/*
 * Shows a live boolean reading as a check box the user cannot toggle. The box starts unchecked and
 * disabled. Each value written through ValueString checks it for any nonzero number and enables
 * it, and Invalidate disables it again. GetEventText turns a raw 4-byte value into a translated
 * Off or On.
 */
using System;
using System.Windows.Forms;

namespace S16Tool.Lines {
	// for displaying online bool value
	internal class OnlBoolLine : OnlineLine {
		
		private CheckBox ValueUI;
		
		
		public OnlBoolLine(string _name, ItemType _itype, int _typeid, int _order, int _index) :
		base(_name, _itype, _typeid, _order, _index) {}
		
		
		public override void CreateUI(int ypos) {
			base.CreateUI(ypos);
			
			ValueUI = new CheckBox();
			ValueUI.Checked  = false;
			ValueUI.Size     = new System.Drawing.Size(13, 13);
			ValueUI.Location = new System.Drawing.Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_ONLINE_VALUE, ypos);
			ValueUI.Enabled  = false;
			ValueUI.AutoCheck = false;
			
			parent.BoxUI.Controls.Add(ValueUI);
		}
		
		
		public override string ValueString {
			set {
				// A value that arrives before CreateUI is dropped, not stored.
				if(ValueUI != null) {
					int n = int.Parse(value);
					ValueUI.Checked = Convert.ToBoolean(n);
					ValueUI.Enabled = true;
				}
			}
		}
		
		
		public override string GetEventText(byte[] rawValue) {
			int n = BitConverter.ToInt32(rawValue, 0);
			// Only 0 and 1 have text. Any other number gives an empty string.
			if(n > 1 || n < 0) {return "";}
			string[] onoff = {Strings.T("Off"), Strings.T("On")};
			return onoff[n];
		}


		public override void Invalidate() {
			if(ValueUI != null) {ValueUI.Enabled = false;}
		}
	}
	
}
