/*
 * Shows a live enumeration reading as text by mapping the number to a label from a comma-separated
 * list. Until Enums or SetLanguage supplies labels, indices 0 and 1 show "n/a". ValueString and
 * GetEventText fall back to the plain number when the index is negative, past the list, or has an
 * empty label.
 */
using System;
using System.Xml;

namespace S16Tool.Lines {
	// for displaying online enum value
	internal class OnlEnumLine : OnlineTextLine {
		
		private string[] enums  = {"n/a", "n/a"};
		
		
		public OnlEnumLine(string name, ItemType type, int typeId, int order, int index) :
		base(name, type, typeId, order, index) {}
		
		
		public string Enums {
			set {
				enums = value.Split(',');
			}
		}
		
		
		public override string GetEventText(byte[] rawValue) {
			int val = BitConverter.ToInt32(rawValue, 0);
			// With labels "Idle,,Run", the value 1 shows "1" and 2 shows "Run".
			if(val >= enums.Length || val < 0 || enums[val] == "") {
				return val.ToString(); 
			}
			return enums[val];
		}
		
		
		public override string ValueString {
			set {
				int val = int.Parse(value);
				if(val >= 0 && val < enums.Length && enums[val] != "") {
					TextBoxText = enums[val];
				}
				else {
					TextBoxText = val.ToString();
				}
			}
		}

		// multi-ligual
		public override void SetLanguage(XmlTextReader reader) {
			base.SetLanguage(reader);
			string langenums = reader.GetAttribute("enum");
			// An empty attribute is accepted and yields a single empty label, so every value then
			// shows as its number.
			if(langenums == null) {return;}
			Enums = langenums;
		}

	}
	
}
