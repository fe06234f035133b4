/*
 * Builds a fieldset of ordinary parameter lines and records at construction whether it is active.
 * CreateUI adds two column headings, the device value at x=200 and the new value at x=365, above
 * the lines, then lays out the lines below them.
 */
using System.Windows.Forms;
using System.Drawing;
using Print;
using System.Drawing.Printing;

namespace S16Tool
{
    public class ParFieldset : Fieldset
    {
        public ParFieldset(string name, bool _active)
            : base(name)
        {
            active = _active;
        }

        public override void CreateUI(int y)
        {
            // When PrepareLines reports false, no frame, headings or lines are built.
            if (!PrepareLines())
                return;

            CreateFrame(y);

            Label deviceValue = new Label();
            deviceValue.Text = Strings.T("Device value");
            deviceValue.Font = Fonts.f1b;
            deviceValue.ForeColor = Colors.seltelorRed;
            deviceValue.Location = new Point(200, UIParameters.MARGIN_TOP);
            deviceValue.Width = 150;

            Label design = new Label();
            design.Text = Strings.T("New value");
            design.Font = Fonts.f1b;
            design.ForeColor = Colors.seltelorRed;
            design.Location = new Point(365, UIParameters.MARGIN_TOP);
            design.Width = 150;

            BoxUI.Controls.Add(deviceValue);
            BoxUI.Controls.Add(design);

            // The frame grows 10 px more than the layout cursor, leaving extra room at the bottom.
            BoxUI.Height += UIParameters.LINEGAP + 10;
            Ypos += UIParameters.LINEGAP;

            CreateLinesUI();
        }


    }
}
