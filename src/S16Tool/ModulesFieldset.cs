using System.Drawing;
using System.Windows.Forms;

namespace S16Tool
{
	/// <summary>
	/// Контрол - список модулей в окне состояния контроллера.
	/// </summary>
	/// 
	public class ModulesFieldset : Fieldset
	{
		public ModulesFieldset(string name) : base(name)
		{
		}

		public override void CreateUI(int y)
		{
			// When PrepareLines returns false, no frame or controls are created at all.
			if (!PrepareLines())
				return; // Не надо отрисовывать контрол, когда нечего сказать

			CreateFrame(y);
				
			Label labelConf = new Label();
			Label labelDet = new Label();
			Label labelSn = new Label();
			Label labelStatus = new Label();

            labelConf.Text = Strings.T("Configured");
            labelDet.Text = Strings.T("Detected");
            labelSn.Text = Strings.T("Serial number");
            labelStatus.Text = Strings.T("Status");

			labelStatus.Font =
			labelSn.Font =
			labelDet.Font =
			labelConf.Font =
			Fonts.f1b;

            labelStatus.ForeColor =
            labelSn.ForeColor =
			labelDet.ForeColor =
			labelConf.ForeColor =
			Color.Black;

			labelStatus.Width = 
			labelDet.Width = 
			labelSn.Width =
			labelConf.Width = 120;
			
			// Status is widened to 240 after the shared 120. Each header starts 15 px after the
			// previous one ends: x = 32, 167, 302 and 437.
			labelStatus.Width = 240;
			labelConf.Location = new Point(32, UIParameters.MARGIN_TOP);
			labelDet.Location = new Point(labelConf.Location.X + labelConf.Width + 15, UIParameters.MARGIN_TOP);
			labelSn.Location = new Point(labelDet.Location.X + labelDet.Width + 15, UIParameters.MARGIN_TOP);
			labelStatus.Location = new Point(labelSn.Location.X + labelSn.Width + 15, UIParameters.MARGIN_TOP);

			Label horLabel = new Label();
			horLabel.BorderStyle = BorderStyle.FixedSingle;
			// The separator spans from the first header to the end of the status header: 437 + 240
			// − 32 = 645 px wide, and 1 px high, so its border draws as a line.
			horLabel.Size = new Size(labelStatus.Location.X + labelStatus.Width - labelConf.Location.X, 1);
			horLabel.Location = new Point(labelConf.Location.X, labelConf.Location.Y + labelConf.Height - 7);
			horLabel.BringToFront();
				
			BoxUI.Controls.Add(horLabel);
			BoxUI.Controls.Add(labelConf);
			BoxUI.Controls.Add(labelDet);
			BoxUI.Controls.Add(labelSn);
			BoxUI.Controls.Add(labelStatus);
				
			// The box grows 34 px for the header row, but Ypos moves only 24, so the first module
			// line starts 24 px below the previous position.
			BoxUI.Height += 34;
			Ypos += 24;
				
			CreateLinesUI();
		}
		
		protected override void CreateLinesUI()
		{
			foreach (var line in linesToShow)
			{
        		line.CreateUI(Ypos);
        		Ypos += 18;
        		BoxUI.Height += 18;
			}
		}
	}
}
