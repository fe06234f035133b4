/*
 * Shows a live floating-point reading as text, rounded by FloatLine.FloatToString at the line's
 * digits, with a unit label to its right. ValueString expects invariant-culture text. GetEventText
 * formats a raw 4-byte single the same way and appends the unit.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;

namespace S16Tool.Lines {
	
	internal class OnlFloatLine : OnlineTextLine {
		
		private int digits;
		private string unit;
		private Label UnitUI;
		
		
		public OnlFloatLine(string _name, ItemType _itype, int _typeid, int _digits, int _order, int _index) :
		base(_name, _itype, _typeid, _order, _index) {
			
			digits = _digits;
		}
		
		
		public override void CreateUI(int ypos) {
			base.CreateUI(ypos);
			
			UnitUI = new Label();
			// The label takes the unit when it is created. Setting Unit or calling SetLanguage
			// later does not update it.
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
		public float FloatValue {
			// Uses the float's default ToString, with no rounding to digits, unlike ValueString.
			set {TextBoxText = value.ToString();}
		}
		
		
		public override string ValueString {
			set {
				float f = float.Parse(value, CultureInfo.InvariantCulture);
				TextBoxText = FloatLine.FloatToString(f, digits, nfi);
			}
		}
		
		
		// multi-ligual
		public override void SetLanguage(XmlTextReader reader) {
			base.SetLanguage(reader);
			string langunit = reader.GetAttribute("unit");
			if(langunit == null) {return;}
			unit = langunit;
		}


		public override string GetEventText(byte[] rawValue) {
			// Reads the first 4 bytes. If unit is null, the result ends in a trailing space.
			return FloatLine.FloatToString(BitConverter.ToSingle(rawValue, 0), digits, nfi) + " " + unit;
		}
	}
	
}
