/*
 * Base for titled lines that have no item type and whose Enabled state callers can set.
 */
namespace S16Tool.Lines
{
	public abstract class AdvancedLine : Line
	{
		public AdvancedLine(string _name, string _title) : base(_name, ItemType.none, 1, 0)
		{
			Title = _title;
		}

		public abstract bool Enabled { set; }
	}
}
