/*
 * Groups rows that show live values. AddLine creates the row class that matches the item type,
 * links the row to this fieldset and stores it. CreateUI draws the frame and the rows only when
 * PrepareLines succeeds. Reset requests from counter rows are forwarded through
 * CounterResetClicked with the counter's byte index, and Invalidate calls Invalidate on every row.
 */
using System;
using System.Windows.Forms;

namespace S16Tool
{
    public class OnlineFieldset : Fieldset
    {
        public event Action<Byte> CounterResetClicked;

        public OnlineFieldset(string name, bool _active) : base (name)
        {
            active = _active;
        }

        public override void CreateUI(int y)
        {
            if (!PrepareLines())
            {
                return;
            }
            CreateFrame(y);
            CreateLinesUI();
        }

        public void AddLine(string name, ItemType it, Int32 _typeid, int digits, int order, int index)
        {
            Line line;
            switch (it)
            {
                case ItemType.boolean:
                    line = new Lines.OnlBoolLine(name, it, _typeid, order, index);
                    break;
                case ItemType.integer:
                    line = new Lines.OnlIntegerLine(name, it, _typeid, order, index);
                    break;
                case ItemType.floating:
                    line = new Lines.OnlFloatLine(name, it, _typeid, digits, order, index);
                    break;
                case ItemType.enumeration:
                    line = new Lines.OnlEnumLine(name, it, _typeid, order, index);
                    break;
                case ItemType.counter:
                    // Counter rows take no item type argument, and their reset event is routed
                    // through this fieldset.
                    Lines.OnlCounterLine ocl = new Lines.OnlCounterLine(name, _typeid, order, index);
                    ocl.CounterResetClicked += OnCounterResetClicked;
                    line = ocl;
                    break;
                // Any other item type returns here, so no row is added for it.
                default:
                    return;
            }
            line.Parent = this;
            lines.Add(line);
        }

        public void OnCounterResetClicked(Byte index)
        {
            var handler = CounterResetClicked;
            if (handler != null)
            {
                handler(index);
            }
        }
        
        public void Invalidate()
        {
            // The loop casts every stored row to OnlineLine, so every row in lines must derive
            // from it, as the rows AddLine creates do.
            foreach (OnlineLine line in lines)
            {
                line.Invalidate();
            }
        }     
    }            
}
