/*
 * Shows a live integer reading as text, with a unit label beside it. Values arrive as numbers
 * through IntValue or HexValue, or as text through ValueString, which parses the text and prints
 * it again. GetEventText decodes a raw 4-byte int and appends the unit.
 */
using System;
using System.Xml;

namespace S16Tool.Lines {
	// for displaying online integer value
	internal class OnlIntegerLine : OnlineTextLine {
		
		private string unit;
		private System.Windows.Forms.Label UnitUI;
		
		
		public OnlIntegerLine(string _name, ItemType _itype, int _typeid, int _order, int _index) :
		base(_name, _itype, _typeid, _order, _index) {}
		
		
		public override void CreateUI(int ypos) {
			base.CreateUI(ypos);
			
			UnitUI = new System.Windows.Forms.Label();
			UnitUI.Text      = unit;
			UnitUI.Font      = Fonts.f1;
			UnitUI.ForeColor = System.Drawing.Color.Black;
			UnitUI.Width     = WIDTH_UNIT;
			UnitUI.Location  = new System.Drawing.Point(ValueUI.Location.X + ValueUI.Width + GAP_VALUE_UNIT, ypos - 2);

			parent.BoxUI.Controls.Add(UnitUI);
		}
		
		
		public string Unit {
			set {unit = value;}
		}
		
		
		// for device
		public int IntValue {
			set {TextBoxText = value.ToString();}
		}
		
		
		public int HexValue {
			// Uppercase hex with at least two digits, so 10 shows "0x0A" and 300 shows "0x12C". A
			// negative number shows its eight-digit two's-complement form, so -1 gives
			// "0xFFFFFFFF".
			set {TextBoxText = "0x" + value.ToString("X2");}
		}
		
		
		public override string ValueString {
			set {
				// Text that is not an integer throws during int.Parse, before the text box is
				// touched.
				int i = int.Parse(value);
				TextBoxText = i.ToString();
			}
		}
		
		
		// multi-ligual
		public override void SetLanguage(XmlTextReader reader) {
			base.SetLanguage(reader);
			string langunit = reader.GetAttribute("unit");
			// A missing unit attribute keeps the current unit.
			if(langunit == null) {return;}
			unit = langunit;
		}
		
		
		public override string GetEventText(byte[] value) {
			return BitConverter.ToInt32(value, 0).ToString() + " " + unit;
		}

	}
}
