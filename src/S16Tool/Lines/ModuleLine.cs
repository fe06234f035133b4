/*
 * Shows one module's state as four labels in a row: configured, detected, serial and status.
 * ValueString takes a comma-separated four-field string, and the last field selects a translated
 * status text and recolors all four labels green, blue or red. CreateUI does not call the base
 * implementation and lays the labels out from x 32.
 */
using S16Tool.Properties;

using System;
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool.Lines
{
    internal class ModuleLine : Line
    {
        /// <summary>
        /// Width, height and spacing of the first three labels; the status label is 240 wide.
        /// </summary>
        public const int WIDTH = 120;
        public const int HEIGHT = 18;
        public const int GAP = 15;

        private readonly Color RED = Color.FromArgb(250, 20, 20);
        private readonly Color GREEN = Color.FromArgb(20, 200, 20);
        private readonly Color BLUE = Color.FromArgb(20, 20, 250);

        private Label configuredLabel;
        private Label detectedLabel;
        private Label serialLabel;
        private Label statusLabel;

        public ModuleLine(string name) : base(name, ItemType.none, 1, 0)
        {
        }

        public override void CreateUI(int ypos)
        {
            configuredLabel = new Label();
            detectedLabel = new Label();
            serialLabel = new Label();
            statusLabel = new Label();

            configuredLabel.Size = detectedLabel.Size = serialLabel.Size = new Size(WIDTH, HEIGHT);
            statusLabel.Size = new Size(240, HEIGHT);

            configuredLabel.Location = new Point(32, ypos);
            // Each label starts GAP after the previous one ends, giving x 32, 167, 302 and 437.
            detectedLabel.Location = new Point(configuredLabel.Location.X + configuredLabel.Width + GAP, ypos);
            serialLabel.Location = new Point(detectedLabel.Location.X + detectedLabel.Width + GAP, ypos);
            statusLabel.Location = new Point(serialLabel.Location.X + serialLabel.Width + GAP, ypos);

            configuredLabel.Font = detectedLabel.Font = serialLabel.Font = statusLabel.Font = Fonts.f1;
            configuredLabel.ForeColor = detectedLabel.ForeColor = serialLabel.ForeColor = statusLabel.ForeColor = Color.Black;

            parent.BoxUI.Controls.Add(configuredLabel);
            parent.BoxUI.Controls.Add(detectedLabel);
            parent.BoxUI.Controls.Add(serialLabel);
            parent.BoxUI.Controls.Add(statusLabel);
        }

        public override string ValueString
        {
            set
            {
                // Values arriving before CreateUI are dropped. serialLabel is checked for all four
                // labels because CreateUI creates them together.
                if (serialLabel == null)
                {
                    return;
                }

                // An empty string clears all four texts but leaves the previous color.
                if (value == "")
                {
                    configuredLabel.Text = detectedLabel.Text = serialLabel.Text = statusLabel.Text = "";
                    return;
                }

                var parameters = value.Split(new char[] { ',' });

                // Input with any other number of fields, such as "A,B,C", is ignored and the
                // previous display kept.
                if (parameters.Length != 4)
                {
                    return;
                }

                configuredLabel.Text = parameters[0];
                detectedLabel.Text = parameters[1];
                serialLabel.Text = parameters[2];
                SetStatusLabel(parameters[3]);
            }
        }

        private void SetStatusLabel(string status)
        {
            // Known keys are matched exactly and shown translated. "internal" counts as matched
            // but is still colored red, and any unknown status is shown as raw text in red.
            switch (status)
            {
                case "matched":
                    statusLabel.Text = Strings.T("matched");
                    LineColor = GREEN;
                    break;
                case "mismatched":
                    statusLabel.Text = Strings.T("mismatched");
                    LineColor = RED;
                    break;
                case "internal":
                    statusLabel.Text = Strings.T("matched, internal use only!");
                    LineColor = RED;
                    break;
                case "new":
                    statusLabel.Text = Strings.T("new");
                    LineColor = BLUE;
                    break;
                case "missing":
                    statusLabel.Text = Strings.T("missing");
                    LineColor = RED;
                    break;
                default:
                    statusLabel.Text = status;
                    LineColor = RED;
                    break;
            }
        }

        /// <summary>
        /// Colors all four labels at once so the whole row reads as one state.
        /// </summary>
        private Color LineColor
        {
            set => configuredLabel.ForeColor = detectedLabel.ForeColor = serialLabel.ForeColor = statusLabel.ForeColor = value;
        }
    }
}
