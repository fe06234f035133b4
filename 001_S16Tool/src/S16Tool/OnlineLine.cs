using System.Windows.Forms;

namespace S16Tool
{
	/// <summary>
	/// Line showing a live device value, tied to a type id from the device description.
	/// </summary>
	public abstract class OnlineLine : Line
	{
		public OnlineLine(string name, ItemType itype, int typeid, int order, int index) : base(name, itype, order, index)
		{
			epctype = typeid;
		}
		readonly int epctype;
		public int EPCType { get { return epctype; } }
		/// <summary>
		/// Throws if the line was never given a parent.
		/// </summary>
		public string ParentFunctionTitle { get { return parent.Title; } }
		
		public abstract void Invalidate();
		
		public virtual string GetEventText(byte[] value) { return ""; }
	}
}
