/*
 * Provides an editable integer row: a text box for the value, a unit label, and a label showing
 * the allowed range and step, all placed to the right of the title made by the base class. The
 * controls exist only after CreateUI has run, and until then the setters only store values. Typed
 * text is checked when focus leaves the box. Bad or out-of-range input restores the text saved on
 * focus. Off-step values are rounded. Each accepted value is stored and announced through
 * ValueChanged.
 */
using S16Tool.Properties;
using System;
using System.Windows.Forms;

namespace S16Tool.Lines
{
  class AdvancedIntegerLine : AdvancedLine
  {
    /// <summary>
    /// Bounds are inclusive, and step is the spacing of the allowed values counted from min.
    /// </summary>
    private readonly int min, max, step;
    private int val;
    private String unit = "";
    private TextBox ValueUI = null;
    private Label RangeUI = null;
    private Label UnitUI = null;
    private string prev_value;
    public event Action<int> ValueChanged;

    public AdvancedIntegerLine(String name, String title, int min, int max, int step, int initValue) : base(name, title)
    {
      this.min = min;
      // A max below min collapses the range to the single value min.
      this.max = (max < min ? min : max);
      this.step = step;
      // initValue is not checked against the range or the step.
      this.val = initValue;
    }

    public override void CreateUI(int ypos)
    {
      // The base call creates titleUI, which the value box position below depends on, so it must
      // come first.
      base.CreateUI(ypos);

      ValueUI = new TextBox();
      ValueUI.Font = Fonts.f1;
      ValueUI.ForeColor = System.Drawing.Color.Black;
      ValueUI.BackColor = Colors.controlBackground;
      ValueUI.Location = new System.Drawing.Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_DEVICE_VALUE, ypos - 4);
      ValueUI.Width = WIDTH_VALUE;
      ValueUI.ReadOnly = false;
      ValueUI.GotFocus += ValueUI_GotFocus;
      ValueUI.Leave += ValueUI_Leave;
      ValueUI.Text = val.ToString();
      this.UnitUI = new Label();
      UnitUI.Text = this.unit;
      UnitUI.Font = Fonts.f1;
      UnitUI.ForeColor = System.Drawing.Color.Black;
      UnitUI.Width = WIDTH_UNIT;
      UnitUI.Location = new System.Drawing.Point(ValueUI.Location.X + ValueUI.Width + GAP_VALUE_UNIT, ypos - 2);
      RangeUI = new Label();
      RangeUI.Text = String.Format("({0} - {1} / {2})", min, max, step);
      RangeUI.Font = Fonts.f1;
      RangeUI.ForeColor = System.Drawing.Color.Black;
      RangeUI.Location = new System.Drawing.Point(UnitUI.Location.X + UnitUI.Width + GAP_UNIT_RANGE, ypos - 2);
      RangeUI.AutoSize = true;
      parent.BoxUI.Controls.Add(ValueUI);
      parent.BoxUI.Controls.Add(UnitUI);
      parent.BoxUI.Controls.Add(RangeUI);
    }

    public override string ValueString
    {
      get { return val.ToString(); }
      set
      {
        // Programmatic sets are ignored while Order is 0 or the parent is inactive; when applied,
        // they update the box but do not raise ValueChanged.
        if (Order != 0 && parent.Active)
        {
          val = Int32.Parse(value);
          if (ValueUI != null)
            ValueUI.Text = val.ToString();
        }
      }
    }

    public override Boolean Enabled
    {
      set
      {
        if (ValueUI != null)
          ValueUI.Enabled = value;
      }
    }

    public String Unit
    {
      set
      {
        this.unit = value;
        if (UnitUI != null)
          UnitUI.Text = unit;
      }
    }

    private void ValueUI_Leave(object sender, EventArgs e)
    {
      int i;

      try
      {
        i = Int32.Parse(ValueUI.Text);
      }
      catch (FormatException)
      {
        MainForm.FormatError(Strings.T("The given value is not an integer"));
        ValueUI.Text = prev_value;
        return;
      }
      catch (OverflowException)
      {
        MainForm.FormatError(Strings.T("The given value is out of range"));
        ValueUI.Text = prev_value;
        return;
      }
      if (i < min || i > max)
      {
        MainForm.FormatError(Strings.T("The given value is out of range"));
        ValueUI.Text = prev_value;
      }
      else
      {
        if ((i - min) % step != 0)
        {
          MainForm.FormatError(Strings.T("The given number has been rounded"));
          // Rounds to the nearest step from min, with halves going up: for min 0 and step 10, 17
          // gives (17+5)%10=2, so 17-2+5=20; 13 gives (13+5)%10=8, so 13-8+5=10.
          i = i - (i - min + step / 2) % step + step / 2;
          // For min 0, max 98 and step 10, 97 rounds to 100, which exceeds max, so it becomes 90.
          if (i > max) i -= step;
        }
        val = i;
        ValueUI.Text = val.ToString();

        // Raised on every accepted Leave, even when the value is the same as before.
        OnRaiseValueChanged(val);
      }
    }

    private void OnRaiseValueChanged(int val)
    {
      Action<int> evt = ValueChanged;
      if (ValueChanged != null)
        evt(val);
    }

    private void ValueUI_GotFocus(object sender, EventArgs e)
    {
      // Saved each time the box gains focus; the Leave handler puts it back when input is
      // rejected.
      prev_value = ValueUI.Text;
    }
  }
}
