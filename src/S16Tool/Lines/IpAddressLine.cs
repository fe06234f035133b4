using S16Tool.Properties;
using System;
using System.Net;
using System.Windows.Forms;

namespace S16Tool.Lines
{
  class IpAddressLine : AdvancedLine
  {
    private IPAddress value;
    private TextBox valueUI;
    private Button button;
    public event Action ButtonClicked;

    public IpAddressLine(string name, string title, IPAddress value):base(name, title)
    {
      this.value = value;
    }

    public override void CreateUI(int ypos)
    {
      base.CreateUI(ypos);
      valueUI = new TextBox();
      valueUI.Text = value.ToString();
      valueUI.Font = Fonts.f1;
      valueUI.ForeColor = System.Drawing.Color.Black;
      valueUI.BackColor = Colors.controlBackground;
      valueUI.Location = new System.Drawing.Point(titleUI.Location.X + titleUI.Width + GAP_TITLE_DEVICE_VALUE, ypos - 4);
      valueUI.Width = WIDTH_VALUE;
      valueUI.GotFocus += ValueUI_GotFocus;
      valueUI.Leave += ValueUI_Leave;
      valueUI.KeyDown += ValueUI_KeyDown;
      button = new Button();
      button.Font = Fonts.f1;
      button.Text = Strings.T("Discover");
      button.ForeColor = System.Drawing.Color.Black;
      button.Cursor = Cursors.Hand;
      button.Size = new System.Drawing.Size(75,23);
      button.Click += Button_Click;
      // The button sits at a fixed x of 450 rather than being placed after the text box.
      button.Location = new System.Drawing.Point(450, ypos-5);

      parent.BoxUI.Controls.Add(valueUI);
      parent.BoxUI.Controls.Add(button);
    }

    public override Boolean Enabled
    {
      // Like the IpAddress setter, this needs CreateUI to have run, because both controls are
      // created there.
      set { button.Enabled = valueUI.Enabled = value; }
    }

    public IPAddress IpAddress
    {
      get { return value; }
      set 
      { 
        this.value = value;
        valueUI.Text = value.ToString();
      }
    }

    void ValueUI_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        // Enter moves focus off the box and validates at once, as leaving it would.
        button.Focus();
        ValueUI_Leave(sender, e);
      }
    }

    void ValueUI_GotFocus(object sender, EventArgs e)
    {
      button.Text = Strings.T("Get list");
    }

    void ValueUI_Leave(object sender, EventArgs e)
    {
      IPAddress tempvalue;
      if (!IPAddress.TryParse(valueUI.Text, out tempvalue))
      {
        MainForm.FormatError(Strings.T("Invalid IP address"));
        // Invalid text is replaced by the last accepted address, and the box keeps focus with
        // everything selected for retyping.
        valueUI.Text = value.ToString();
        valueUI.Focus();
        valueUI.SelectAll();
      }
      else
      {
        this.value = tempvalue;
        // The box is rewritten in the form IPAddress prints, so the check below compares
        // normalized text.
        valueUI.Text = value.ToString();
        if (valueUI.Text == IPAddress.Any.ToString())
        {
          button.Text = Strings.T("Discover");
        }
      }
    }

    void Button_Click(object sender, EventArgs e)
    {
      Action buttonClicked = ButtonClicked;
      if (buttonClicked != null)
        buttonClicked();
    }
  }
}
