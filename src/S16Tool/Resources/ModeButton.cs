/*
 * Draws a fixed-size selectable tile with a picture and a title of at most 20 characters. Hovering
 * over the tile or its title turns the title red, draws three nested frames and raises
 * MouseEntered with DetailedInfo. Leaving the tile restores it and raises MouseLeft. A click on
 * the tile or any of its child controls raises ButtonClicked with the tile itself and then clears
 * the hover state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Resources
{
  public class ModeButton : UserControl
  {
    private Color borderColor;
    private IContainer components;
    /// <summary>
    /// Set by MouseEnter and cleared by MouseLeave and by clicks; OnPaint draws frames only while
    /// it is true.
    /// </summary>
    private bool cursorIsOnControl;
    private string itsDetailedInfo = string.Empty;
    private PictureBox modePicture;
    private Label modeTitle;

    public ModeButton()
    {
      InitializeComponent();
      borderColor = Color.Transparent;
      WireAllControls(this);
    }

    public Action<ModeButton> ButtonClicked;
    public Action<string> MouseEntered;
    public Action MouseLeft;

    public Image Picture
    {
      get { return modePicture.Image; }
      set { modePicture.Image = value; }
    }

    public string Title
    {
      get { return modeTitle.Text; }
      set
      {
        if (value.Length > 20)
        {
          value = value.Substring(0, 20);
        }
        modeTitle.Text = value;
      }
    }

    public string DetailedInfo
    {
      get { return itsDetailedInfo; }
      set { itsDetailedInfo = value; }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Rectangle clipRectangle = ClientRectangle;
      // The frame is drawn only while hovered, always around the whole tile; a partial repaint
      // draws only the part of it inside its clip.
      if (!cursorIsOnControl)
      {
        return;
      }
      // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the outer frame
      // inside the tile.
      clipRectangle.Width--;
      clipRectangle.Height--;
      using (var pen = new Pen(borderColor, 1f))
      {
        e.Graphics.DrawRectangle(pen, clipRectangle);
        // Frames step inward one pixel per side: on a 279 by 78 tile they are 278x77 at (0,0),
        // 276x75 at (1,1) and 274x73 at (2,2).
        ReduceRectangle(ref clipRectangle);
        pen.Color = Color.Gainsboro;
        e.Graphics.DrawRectangle(pen, clipRectangle);
        ReduceRectangle(ref clipRectangle);
        pen.Color = Color.White;
        e.Graphics.DrawRectangle(pen, clipRectangle);
      }
    }

    private static void ReduceRectangle(ref Rectangle rectangle)
    {
      rectangle.X++;
      rectangle.Y++;
      rectangle.Width -= 2;
      rectangle.Height -= 2;
    }

    private void OnRaiseMouseEnterEvent()
    {
      Action<string> mouseEntered = MouseEntered;
      if (mouseEntered != null)
      {
        mouseEntered(itsDetailedInfo);
      }
    }

    private void OnRaiseMouseLeaveEvent()
    {
      Action mouseLeft = MouseLeft;
      if (mouseLeft != null)
      {
        mouseLeft();
      }
    }

    private void ModeButton_MouseEnter(object sender, EventArgs e)
    {
      // Enter also arrives from the title label, so a repeat while already hovered is ignored
      // rather than raising MouseEntered twice.
      if (cursorIsOnControl)
      {
        return;
      }
      cursorIsOnControl = true;
      borderColor = Color.Silver;
      modeTitle.ForeColor = Color.FromArgb(161, 44, 44);
      Invalidate();
      OnRaiseMouseEnterEvent();
    }

    private void ModeButton_MouseLeave(object sender, EventArgs e)
    
    {
      // Moving from the tile onto its title raises Leave although the pointer is still inside; in
      // that case the hover state is kept.
      if (ClientRectangle.Contains(PointToClient(MousePosition)))
      {
        return;
      }
      cursorIsOnControl = false;
      borderColor = Color.Transparent;
      modeTitle.ForeColor = Color.Gray;
      Invalidate();
      OnRaiseMouseLeaveEvent();
    }

    private void WireAllControls(Control cont)
    {
      foreach (Control control in cont.Controls)
      {
        control.Click += OnRaiseButtonClicked;
        if (control.HasChildren)
        {
          WireAllControls(control);
        }
      }
      // Placed after the loop so that the tile's own surface also raises the click.
      Click += OnRaiseButtonClicked;
    }

    private void OnRaiseButtonClicked(object sender, EventArgs e)
    {
      Action<ModeButton> buttonClicked = ButtonClicked;
      if (buttonClicked != null)
      {
        buttonClicked(this);
      }

      // Clearing the flag lets the next MouseEnter pass its guard and raise MouseEntered again.
      cursorIsOnControl = false;
      borderColor = Color.Transparent;
      modeTitle.ForeColor = Color.Gray;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The title label gets the same enter and leave handlers as the tile, because the pointer over
    /// the label does not count as being over the tile.
    /// </summary>
    private void InitializeComponent()
    {
      modeTitle = new Label();
      modePicture = new PictureBox();
      ((ISupportInitialize)modePicture).BeginInit();
      SuspendLayout();

      modeTitle.Font = new Font("Verdana", 10f, FontStyle.Bold, GraphicsUnit.Point, 238);
      modeTitle.ForeColor = Color.Gray;
      modeTitle.Location = new Point(98, 30);
      modeTitle.Name = "modeTitle";
      modeTitle.Size = new Size(178, 17);
      modeTitle.TabIndex = 1;
      modeTitle.Text = "title";
      modeTitle.MouseEnter += ModeButton_MouseEnter;
      modeTitle.MouseLeave += ModeButton_MouseLeave;

      modePicture.Enabled = false;
      modePicture.Location = new Point(14, 4);
      modePicture.Name = "modePicture";
      modePicture.Size = new Size(74, 70);
      modePicture.SizeMode = PictureBoxSizeMode.Zoom;
      modePicture.TabIndex = 0;
      modePicture.TabStop = false;

      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = Color.Transparent;
      Controls.Add(modeTitle);
      Controls.Add(modePicture);
      DoubleBuffered = true;
      MaximumSize = new Size(279, 78);
      MinimumSize = new Size(279, 78);
      Name = "ModeButton";
      Size = new Size(279, 78);
      MouseEnter += ModeButton_MouseEnter;
      MouseLeave += ModeButton_MouseLeave;
      ((ISupportInitialize)modePicture).EndInit();
      ResumeLayout(false);
    }
  }
}
