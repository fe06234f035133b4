/*
 * Provides the base for one labelled row of a parameter form, plus a variant for live values. A
 * Line gets a fixed identity (name, order, index, item type) at construction. Its display title
 * starts as the name and can be replaced from a language XML, and CreateUI puts a title label
 * inside the parent fieldset's box. Parent must be assigned before CreateUI or Changed is used,
 * because both reach into it. The base versions of value serialization, comparison and the value
 * strings throw NotSupportedException or return a translated error text, so subclasses supply
 * them. OnlineLine adds a numeric type id and an abstract Invalidate.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Xml;

namespace S16Tool
{
    public abstract class Line
    {
        /// <summary>
        /// Pixel gaps and widths that subclasses share when laying out the columns of a row.
        /// </summary>
        protected const int GAP_TITLE_DEVICE_VALUE = 5;         // field name - device value
        protected const int GAP_DEVICE_NEW_VALUES = 15;         // device value - new value
        protected const int GAP_VALUE_UNIT = 15;                // value and unit
        protected const int GAP_UNIT_RANGE = 5;                 // value unit and range
        protected const int GAP_TITLE_ONLINE_VALUE = 70;
        protected const int GAP_BW_BUTTONS = 50;
        protected const int GAP_BEFORE_BUTTONS = 200;

        protected const int WIDTH_TITLE = 165;
        protected const int WIDTH_DEVICE_VALUE = 150;
        protected const int WIDTH_VALUE = 150;
        protected const int WIDTH_UNIT = 80;
        protected const int WIDTH_ADV_TEXT = 230;
        protected const int WIDTH_BUTTON = 100;
        protected const int WIDTH_PERFORMANCE = 100;
        protected const int WIDTH_TIME = 200;
        protected const int WIDTH_ONLINE_VALUE = 169;

        private readonly string name;        
        private readonly int order;        
        private readonly int index;
        protected readonly ItemType itemtype;
        /// <summary>
        /// Shared by all lines, so numbers are formatted with the Hungarian culture's separators,
        /// for example a comma as the decimal separator.
        /// </summary>
        protected static NumberFormatInfo nfi = new CultureInfo("hu-HU", false).NumberFormat;

        protected string title;
        protected Fieldset parent;

        private bool changed = false;

        protected System.Windows.Forms.Label titleUI;

        protected Line(string _name, ItemType _itemtype, int _order, int _index)
        {
            order = _order;
            itemtype = _itemtype;
            name = _name;
            index = _index;
            title = _name;
        }

        #region public interface

        /// <summary>
        /// Adds only the title label; subclasses extend it to place their value controls on the
        /// same ypos row.
        /// </summary>
        public virtual void CreateUI(int ypos)
        {
            titleUI = new System.Windows.Forms.Label();
            titleUI.Text = title;
            titleUI.AutoEllipsis = true;
            titleUI.Font = Fonts.f1;
            titleUI.ForeColor = Colors.seltelorRed;
            titleUI.Location = new System.Drawing.Point(UIParameters.TITLE_X_POS, ypos);
            titleUI.Width = WIDTH_TITLE;
            parent.BoxUI.Controls.Add(titleUI);
        }

        public virtual byte[] SerializeValue()
        {
            throw new NotSupportedException();
        }

        public virtual void DeserializeValue(byte[] value)
        {
            throw new NotSupportedException();
        }

        public virtual bool IsTheSameValue(byte[] value)
        {
            throw new NotSupportedException();
        }

        public string Name
        {
            get { return name; }
        }

        public string Title
        {
            get { return title; }
            set
            { 
                title = value;
                // The label is updated only if CreateUI has already run; otherwise the new title
                // is used when the label is built.
                if (titleUI != null) titleUI.Text = title;
            }
        }

        public ItemType Type
        {
            get { return itemtype; }
        }

        public virtual Int32 TypeId
        {
            get { return 0; }
        }

        public Int32 Order
        {
            get { return order; }
        }

        public Int32 Index
        {
            get { return index; }
        }

        public Fieldset Parent
        {
            set { parent = value; }
        }

        public bool Changed
        {
            get { return changed;}
            set
            {
                // Before CreateUI has run, the flag is not stored at all, so a change reported
                // before the row exists is dropped.
                if (titleUI == null)
                {
                   return; 
                }
                changed = value;
                // The title turns blue while changed and returns to the default title colour when
                // cleared.
                titleUI.ForeColor = (changed) ? Colors.changedBlue : Colors.seltelorRed;
                // Passes the same value to the parent fieldset's Changed property, so clearing one
                // row also sets false there.
                parent.Changed = changed;
            }
        }

        public virtual string ValueString 
        {
            get { return Strings.T("Error"); }
            set { }
        }

        public virtual string DeviceValueString
        {
            get { return Strings.T("Error"); }
            set { }
        }

        public virtual void SetDeviceValueUI() {}

        public virtual void SetDefault() { }

        public virtual void RestoreDeviceValue() { }

        public virtual void SetLanguage(XmlTextReader reader)
        {
            string tmpTitle = reader.GetAttribute("title");
            // A missing title attribute keeps the current title; an empty one resets the title to
            // the internal name.
            if(tmpTitle == null) return;
            if(tmpTitle == "") tmpTitle = name;
            title = tmpTitle;
        }

        #endregion
    }

    public abstract class OnlineLine : Line
    {
        private readonly Int32 epctype;

        public abstract void Invalidate();

        /// <summary>
        /// typeid is kept as EPCType; the inherited TypeId property still returns 0 unless a
        /// subclass overrides it.
        /// </summary>
        public OnlineLine(string name, ItemType itype, Int32 typeid, int order, int index) 
            : base(name, itype, order, index)
        {
            epctype = typeid;
        }

        public Int32 EPCType
        {
            get { return epctype; }
        }

        public string ParentFunctionTitle
        {
            get { return parent.Title; }
        }

        /// <summary>
        /// Returns an empty string for any input unless overridden.
        /// </summary>
        public virtual string GetEventText(byte[] value)
        {
            return "";
        }    
    }
}
