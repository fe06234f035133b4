using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

namespace S16Tool
{
    /// <summary>
    /// Base of all titled lines in a fieldset; the constants below are pixel gaps and widths shared
    /// by derived layouts.
    /// </summary>
    public abstract class Line
    {
        protected const int GAP_TITLE_DEVICE_VALUE = 5;
		protected const int GAP_DEVICE_NEW_VALUES = 15;
		protected const int GAP_VALUE_UNIT = 15;
		protected const int GAP_UNIT_RANGE = 5;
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

		readonly string name;
		readonly int order;
        readonly int index;
		protected readonly ItemType itemtype;

		protected string title;
		protected Fieldset parent;
		bool changed;
        /// <summary>
        /// Number formatting is fixed to Hungarian culture regardless of the user's system
        /// settings.
        /// </summary>
        protected static NumberFormatInfo nfi = new CultureInfo("hu-HU", false).NumberFormat;

		protected Label titleUI;

		protected Line(string _name, ItemType _itemtype, int _order, int _index)
		{
			order = _order;
			itemtype = _itemtype;
			name = _name;
            index = _index;
			// The name serves as title until a language file supplies one.
			title = _name;
		}

		public virtual void CreateUI(int ypos)
		{
			titleUI = new Label();
			titleUI.Text = title;
			titleUI.AutoEllipsis = true;
			titleUI.Font = Fonts.f1;
			titleUI.ForeColor = Colors.seltelorRed;
			titleUI.Location = new Point(Resources.UIParameters.TITLE_X_POS, ypos);
			titleUI.Width = WIDTH_TITLE;
			parent.BoxUI.Controls.Add(titleUI);
		}

		public string Name { get { return name; } }
        public string Title{
            get { return title; }
            set
            {
                title = value;
                if (titleUI != null)
                    titleUI.Text = title;
            }
        }
		public ItemType Type { get { return itemtype; } }
		public virtual int TypeId { get { return 0; } }
		public int Order { get { return order; } }
        public int Index { get { return index; } }
		public bool Changed
		{
			get	{ return changed; }
			set
			{
				// Before the UI exists the change flag is not stored at all, so marking changes
				// only works on built lines.
				if(titleUI == null)
					return;
				changed = value;
				titleUI.ForeColor = changed ? Colors.changedBlue : Colors.seltelorRed;
				// Marking a line as changed also marks its fieldset; clearing passes false up as
				// well.
				parent.Changed = changed;
			}
		}
		public virtual string ValueString { get { return Strings.T("Error"); } set{}}
		public virtual string DeviceValueString { get { return Strings.T("Error"); } set {} }

		/// <summary>
		/// Derived lines that carry values must override these three; the base throws.
		/// </summary>
		public virtual byte[] SerializeValue() { throw new NotImplementedException();	}
		public virtual void DeserializeValue(byte[] value) { throw new NotImplementedException();	}
		public virtual bool IsTheSameValue(byte[] value) { throw new NotImplementedException();	}
		public Fieldset Parent { set { parent = value; } }
		
		public virtual void SetDeviceValueUI() {}
		public virtual void SetDefault() {}
		public virtual void RestoreDeviceValue() {}
		public virtual void SetLanguage(XmlTextReader reader)
        {
            string val = reader.GetAttribute("title");
            // A missing title attribute keeps the current title; an empty one falls back to the
            // name.
            if (val == null) return;
            if (val == string.Empty) val = name;
            title = val;
        }
    }
}
