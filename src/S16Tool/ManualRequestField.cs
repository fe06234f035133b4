/*
 * Builds a panel for running a request by function code. A code input box, an Execute button and a
 * read-only multiline output box are placed in BoxUI. A click parses the code and raises
 * ButtonClicked with it, and SetText shows the response.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool
{
	/// <summary>
	/// Контрол - поля ручного выполнения запросов в таблице настроек функциональной клавиатуры.
	/// </summary>
	public class ManualRequestField : Fieldset
	{
		/// <summary>
		/// The last accepted code. It starts at 0 and is what the input box shows at first and
		/// after a rejected entry.
		/// </summary>
		byte currentFunctionCode;
        
        Label inputTitle;
        TextBox inputTextBox;

		Button itsButton;
		TextBox itsTextBox;
		
		public event Action<byte> ButtonClicked;
		
		public ManualRequestField(string name, string title)
			: base(name)
		{
			Title = title;
		}
		
		public override void CreateUI(int y)
		{
			CreateFrame(y);

            inputTitle = new Label();
            inputTitle.AutoSize = true;
            inputTitle.Location = new Point(32, UIParameters.LINEGAP);
            inputTitle.Text = Strings.T("Function code");
            inputTitle.Font = Fonts.f1;
            inputTitle.ForeColor = Colors.seltelorRed;

            inputTextBox = new TextBox();
            inputTextBox.Size = new Size(50, 23);
            inputTextBox.Location = new Point(200, UIParameters.LINEGAP - 4);
            inputTextBox.Text = currentFunctionCode.ToString();
            inputTextBox.Font = new Font("Consolas", 9f);
            inputTextBox.ForeColor = Color.Black;
            inputTextBox.BackColor = Colors.controlBackground;

			itsButton = new Button();
			itsButton.Size = new Size(125, 23);
			itsButton.Location = new Point(420, UIParameters.LINEGAP - 6);
			itsButton.Font = Fonts.f1;
			itsButton.Text = Strings.T("Execute request");
			itsButton.ForeColor = Color.Black;
			itsButton.Cursor = Cursors.Hand;
			itsButton.Click += ItsButton_Click;
			
			itsTextBox = new TextBox();
			itsTextBox.Font = new Font("Consolas", 9f);
			itsTextBox.Location = new Point(32, 2 * UIParameters.LINEGAP);
			itsTextBox.Multiline = true;
			itsTextBox.ReadOnly = true;
			itsTextBox.ScrollBars = ScrollBars.Vertical;
			itsTextBox.Size = new Size(580, 260 - UIParameters.LINEGAP);
			itsTextBox.BackColor = Color.White;

            BoxUI.Controls.Add(inputTitle);
            BoxUI.Controls.Add(inputTextBox);
            BoxUI.Controls.Add(itsTextBox);
            BoxUI.Controls.Add(itsButton);

            // The output box starts at 2·LINEGAP and is 260 − LINEGAP tall, so it ends at LINEGAP
            // + 260. The extra 20 is the bottom margin.
            BoxUI.Height = UIParameters.LINEGAP + 260 + 20;
		}

		public void SetText(string text)
		{
			// SetText is ignored until CreateUI has built the text box.
			if (itsTextBox == null)
				return;
			
			itsTextBox.Text = text;
		}
		
		public bool Enabled
		{
			// Requires CreateUI to have run first, since itsButton is only created there.
			set
			{
				itsButton.Enabled = value;
			}
		}
		
		private void ItsButton_Click(object sender, EventArgs e)
		{
            byte result;
            // byte.TryParse rejects text that isn't a number in 0–255, for example "300", "-1" or
            // "0x10". The box is then reset to the last accepted code and no event is raised.
            if (!byte.TryParse(inputTextBox.Text, out result))
            {
                MainForm.Error(Strings.T("The input value must be between 0 and 255"));
                inputTextBox.Text = currentFunctionCode.ToString();
                return;
            }

            currentFunctionCode = result;

            if (ButtonClicked != null)
            {
                ButtonClicked(currentFunctionCode);
            }
		}
	}
}
