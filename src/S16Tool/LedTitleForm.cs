using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using Print;

namespace S16Tool
{
    /// <summary>
    /// A modeless form where the user types one title per LED of the relay's front panel and
    /// prints them as label boxes, one under the other, through a print preview.
    /// </summary>
    public class LedTitleForm : Form
    {
        // Private constants -------------------------------------------------------------------------
        private const int LED_COUNT = 8;
        /// <summary>Size of one printed label box, in hundredths of an inch.</summary>
        private const int BOX_WIDTH = 200;
        private const int BOX_HEIGHT = 50;

        // Private fields ----------------------------------------------------------------------------
        /// <summary>The one reused form; closing a modeless form disposes it.</summary>
        private static LedTitleForm theInstance = null;

        // Properties --------------------------------------------------------------------------------
        /// <summary>
        /// The titles in LED order. Setting copies at most LED_COUNT entries; the rest are kept.
        /// </summary>
        internal string[] Titles
        {
            get
            {
                string[] titles = new string[LED_COUNT];
                for (int i = 0; i < LED_COUNT; i++)
                {
                    titles[i] = this.itsTextBoxes[i].Text;
                }
                return titles;
            }
            set
            {
                for (int i = 0; i < LED_COUNT && i < value.Length; i++)
                {
                    this.itsTextBoxes[i].Text = value[i] ?? string.Empty;
                }
            }
        }

        // Methods -----------------------------------------------------------------------------------
        public LedTitleForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns the open form, or a new one if there is none or it was closed.
        /// </summary>
        public static LedTitleForm CreateInstance()
        {
            if (theInstance == null || theInstance.IsDisposed)
            {
                theInstance = new LedTitleForm();
            }
            return theInstance;
        }

        /// <summary>
        /// Draws one page: a box per LED, stacked down from the top left of the margin bounds,
        /// with its title centred in it.
        /// </summary>
        internal void PrintTitles(object sender, PrintPageEventArgs e)
        {
            string[] titles = this.Titles;
            for (int i = 0; i < LED_COUNT; i++)
            {
                Rectangle box = new Rectangle(e.MarginBounds.Left, e.MarginBounds.Top + i * BOX_HEIGHT,
                    BOX_WIDTH, BOX_HEIGHT);
                e.Graphics.DrawRectangle(PrintParameters.PEN, box);
                Point location = PrintUtility.GetStringLocationByBox(box, titles[i], PrintParameters.FONT);
                e.Graphics.DrawString(titles[i], PrintParameters.FONT, PrintParameters.BRUSH, location);
            }
            e.HasMorePages = false;
        }

        // Private methods ---------------------------------------------------------------------------
        private void itsPrintButton_Click(object sender, EventArgs e)
        {
            using (PrintDocument document = new PrintDocument())
            using (PrintPreviewDialog preview = new PrintPreviewDialog())
            {
                document.PrintPage += this.PrintTitles;
                preview.Document = document;
                preview.ShowDialog(this);
            }
        }

        private void InitializeComponent()
        {
            this.itsLabels = new Label[LED_COUNT];
            this.itsTextBoxes = new TextBox[LED_COUNT];
            this.itsPrintButton = new Button();
            this.SuspendLayout();
            for (int i = 0; i < LED_COUNT; i++)
            {
                this.itsLabels[i] = new Label();
                this.itsLabels[i].Location = new Point(12, 15 + i * 28);
                this.itsLabels[i].Size = new Size(80, 20);
                this.itsLabels[i].Text = Strings.T("LED") + " " + (i + 1);
                this.itsTextBoxes[i] = new TextBox();
                this.itsTextBoxes[i].Location = new Point(100, 12 + i * 28);
                this.itsTextBoxes[i].Size = new Size(220, 20);
                this.itsTextBoxes[i].TabIndex = i;
                this.Controls.Add(this.itsLabels[i]);
                this.Controls.Add(this.itsTextBoxes[i]);
            }
            // 
            // itsPrintButton
            // 
            this.itsPrintButton.Location = new Point(245, 12 + LED_COUNT * 28);
            this.itsPrintButton.Size = new Size(75, 25);
            this.itsPrintButton.TabIndex = LED_COUNT;
            this.itsPrintButton.Text = Strings.T("Print");
            this.itsPrintButton.Click += new EventHandler(this.itsPrintButton_Click);
            this.Controls.Add(this.itsPrintButton);
            // 
            // LedTitleForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(334, 50 + LED_COUNT * 28);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LedTitleForm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Strings.T("Print LED titles");
            this.ResumeLayout(false);
        }

        // UI components --------------------------------------------------------------------------
        private Label[] itsLabels;
        private TextBox[] itsTextBoxes;
        private Button itsPrintButton;
    }
}
