/*
 * Adds a translated Reset button, placed 15 pixels to the right of the online value box. A click
 * raises CounterResetClicked with the line's Index cast to a byte, and subscribers carry out the
 * reset itself. With no subscriber the click does nothing.
 */
using System;
using System.Windows.Forms;

namespace S16Tool.Lines {

	// for counter, has reset function
	class OnlCounterLine : OnlineTextLine {
		
		private Button button;
		
		
		public OnlCounterLine(string _name, int _typeid, int _order, int _index) :
		base(_name, ItemType.counter, _typeid, _order, _index) {}
		
		
		public override void CreateUI(int ypos) {
			base.CreateUI(ypos);
			
			button = new Button();
			button.Text     = Strings.T("Reset");
			button.Font     = Fonts.f1;
			button.ForeColor= System.Drawing.Color.Black;
			button.Location = new System.Drawing.Point(ValueUI.Location.X + ValueUI.Width + 15, ypos - 6);
			button.Click   += new EventHandler(button_Clicked);
			
			parent.BoxUI.Controls.Add(button);
		}
		
		
		private void button_Clicked(object sender, EventArgs e) {
			if(CounterResetClicked != null) {
				CounterResetClicked((byte)Index);
			}
		}

	

		public event Action<byte> CounterResetClicked;
		
	}
	
}
