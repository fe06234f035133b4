using System;
using System.Windows.Forms;


using S16Tool.Lines;

namespace S16Tool
{
    /// <summary>
    /// Group of live value lines; it forwards counter reset requests from its counter lines to one
    /// event.
    /// </summary>
    public class OnlineFieldset : Fieldset
    {
        public event Action<byte> CounterResetClicked;

        public OnlineFieldset(string name, bool _active) : base(name)
        {
			active = _active;
        }

        public override void CreateUI(int y)
        {
            // A fieldset whose lines fail to prepare gets no frame or controls.
            if(!PrepareLines())
				return;
			CreateFrame(y);
			CreateLinesUI();
        }

        public void AddLine(string name, ItemType it, int _typeid, int digits, int order, int index)
        {
			Line newLine;
			switch(it)
			{
				case ItemType.boolean:
					newLine = new OnlBoolLine(name, it, _typeid, order, index);
					break;
				case ItemType.integer:
					newLine = new OnlIntegerLine(name, it, _typeid, order, index);
					break;
				case ItemType.floating:
					newLine = new OnlFloatLine(name, it, _typeid, digits, order, index);
					break;
				case ItemType.enumeration:
					newLine = new OnlEnumLine(name, it, _typeid, order, index);
					break;
				case ItemType.counter:
					OnlCounterLine l = new OnlCounterLine(name, _typeid, order, index);
					l.CounterResetClicked += OnCounterResetClicked;
					newLine = l;
					break;
				// Item types without an online line are silently dropped.
				default:
					return;
			}
			// The parent must be set before the line is built, since CreateUI and Changed use it.
			newLine.Parent = this;
			lines.Add(newLine);
        }

		public void OnCounterResetClicked(byte index)
		{
			if(CounterResetClicked != null)
				CounterResetClicked(index);
		}

		public void Invalidate()
		{
			// Every entry in lines must be an OnlineLine, or this cast throws.
			foreach(OnlineLine l in lines)
				l.Invalidate();
		}
    }
}
