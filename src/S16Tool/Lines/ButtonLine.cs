/*
 * Turns a parameter line into a clickable button that runs a delegate supplied at construction.
 * CreateUI places a 150-pixel button in the device-value column, then removes the title label the
 * base class added, so the button's text carries the title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines {
	
	internal class ButtonLine : ParamLine {
		
		private Action Method;  // delegate action
		private Button button;
		private string btntitle;
		
		
		public ButtonLine(string _name, string _title, bool _order, Action _method) :
		base(_name, ItemType.none, 1, 0, 0) {
			
			// Method may be null, in which case a click does nothing.
			Method = _method;
			Title  = _title;
			btntitle = _title;
		}
		
		
		public override void CreateUI(int ypos) {
			base.CreateUI(ypos);
			
			button = new Button();
			button.Font     = Fonts.f1;
			button.Text     = btntitle;
			button.ForeColor= Color.Black;
			button.Cursor   = Cursors.Hand;
			button.Location = new Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_DEVICE_VALUE, ypos);
			button.Width    = 150;
			button.Click   += new EventHandler(button_Click);
			
			parent.BoxUI.Controls.Add(button);
			parent.BoxUI.Controls.Remove(titleUI);
		}


		void button_Click(object sender, EventArgs e) {
			if(Method != null) {
				Method();
			}
		}
		
		
		/// <summary>
		/// There is no device-side value to restore.
		/// </summary>
		public override void RestoreDeviceValue() {}
		
		
		public bool UIEnabled {
			// Valid only after CreateUI has created the button.
			set {button.Enabled = value;}
		}

	}
	
}
