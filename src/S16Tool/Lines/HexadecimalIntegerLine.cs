/*
 * Shows an integer row in hexadecimal, with a 0x prefix and at least two digits, on top of
 * IntegerLine. The value box and the device box are compared as shown text to set Changed. While
 * Changed is false, values read from the device overwrite the edited value; otherwise only the
 * device box is updated. Edits are parsed as hexadecimal on leaving the box, checked against the
 * range, and rounded to the nearest step from min.
 */
using S16Tool.Properties;
using System;
using System.Windows.Forms;
using System.Globalization;

namespace S16Tool.Lines
{
  sealed class HexadecimalIntegerLine : IntegerLine
  {
    public HexadecimalIntegerLine(string name, int min, int max, int step, int def)
      : base(name, min, max, step, def, 0xff, 1, 0x0)
    {
    }

    public override void CreateUI(int ypos)
    {
      base.CreateUI(ypos);
      // X2 pads to two digits: 5 shows as 0x05, 255 as 0xFF and 256 as 0x100.
      ValueUI.Text = "0x" + this.val.ToString("X2");
      // Only max carries the 0x prefix; min and step are printed as bare hex digits.
      RangeUI.Text = String.Format("({0} - 0x{1} / {2})", min.ToString("X1"), max.ToString("X2"), step.ToString("X1"));
    }

    public override string ValueString
    {
      // The getter returns decimal text. The setter takes decimal text, or hexadecimal digits
      // after a 0x prefix as the device box shows them.
      get { return val.ToString(); }
      set
      {
        if (Order != 0 && parent.Active)
        {
          if (value.StartsWith("0x"))
            this.val = Int32.Parse(value.Substring(2), NumberStyles.HexNumber);
          else
            this.val = Int32.Parse(value);
          if (ValueUI != null)
          {
            ValueUI.Text = "0x" + val.ToString("X2");
            Changed = (ValueUI.Text != DeviceValueUI.Text);
          }
        }
      }
    }

    public override string DeviceValueString
    {
      set
      {
        // Device text is always parsed as decimal, unlike the value setter above.
        this.deviceValue = Int32.Parse(value);
        if (Order != 0 && parent.Active)
        {
          if (!Changed)
          {
            this.val = deviceValue;
            DeviceValueUI.Text = ValueUI.Text = "0x" + val.ToString("X2");
          }
          else 
          {
            DeviceValueUI.Text = "0x" + deviceValue.ToString("X2");
            // Recomputed because the new device value may now equal the edited value, which clears
            // Changed.
            Changed = (ValueUI.Text != DeviceValueUI.Text);
          }
        }
      }
    }

    protected override void ValueUI_Leave(object sender, EventArgs e)
    {
      // Nothing to do if the text has not changed since the box got focus.
      if (prev_value == ValueUI.Text)
        return;
      int i;

      try
      {
        // Text without a prefix is still read as hexadecimal, so typing 10 gives 16.
        if (ValueUI.Text.StartsWith("0x"))
          i = Int32.Parse(ValueUI.Text.Substring(ValueUI.Text.IndexOf('x') + 1), NumberStyles.HexNumber);
        else
          i = Int32.Parse(ValueUI.Text, System.Globalization.NumberStyles.HexNumber);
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
          i = i - (i - min + step / 2) % step + step / 2;
          if (i > max) i -= step;
        }
        this.val = i;
        ValueUI.Text = "0x" + val.ToString("X2");
        // No event is raised here; the edit is only recorded through Changed.
        Changed = (ValueUI.Text != DeviceValueUI.Text);
      }
    }
  }
}
