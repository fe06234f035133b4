/*
 * A borderless console window. Keys pressed in the text box drive it: Return takes the last line
 * without its "$ " prompt, records it in history, runs it from the built-in table (exit, clear) or
 * else passes it to the VFS engine and shows the engine's response when the engine returns false.
 * Up and Down swap the current input for history entries. AddMessage lets outside code insert text
 * above a fresh prompt.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using System.Resources;

using System.ComponentModel;

using S16Tool.SystemFunctions;

namespace S16Tool
{
    /// <summary>
    /// A borderless form that acts as a console. Input is whatever follows the last "$ " prompt in
    /// the text box.
    /// </summary>
    public class Terminal : Form
    {
        // Private fields ----------------------------------------------------------------------------
        private readonly CommandHistory itsCommandHistory = new CommandHistory();
        /// <summary>
        /// Built-in commands are matched before the VFS engine is asked. Matching uses the default
        /// comparer, so it is exact and case-sensitive.
        /// </summary>
        private readonly Dictionary<string, Action> itsCommandTable = new Dictionary<string, Action>();
        /// <summary>
        /// Stays null until Engine is set. While it is null, every command that is not built in
        /// prints an error instead of running.
        /// </summary>
        private VFSEngine itsVfsEngine = null;

        // Private constants command names -----------------------------------------------------------
        private const string EXIT = "exit";
        private const string CLEAR = "clear";

        // Public properties ------------------------------------------------------------------------
        public string Title 
        {
            // Reads and writes the header label, so it works any time after the constructor has
            // run.
            get
            {
                return this.itsTitle.Text;
            }
            set
            {
                this.itsTitle.Text = value;
            }
        }

        /// <summary>
        /// Write-only. It can be set after the form is shown; commands typed before that fall into
        /// the not-initialized branch.
        /// </summary>
        public VFSEngine Engine
        {
            set
            {
                this.itsVfsEngine = value;
            }
        }

        // Methods ---------------------------------------------------------------------------------
        public Terminal()
        {
            // The order matters: InitializeComponent creates the text box, InitCommands binds
            // clear to it, and NewLine writes the first prompt. The text box then holds NewLine +
            // "$ ", which is exactly what the Back/Left check looks for.
            this.InitializeComponent();
            this.InitCommands();
            this.NewLine();
        }

        public void AddMessage(string message)
        {
            // A message sent after the form has closed is dropped instead of touching disposed
            // controls.
            if (this.IsDisposed)
            {
                return;
            }
            // Everything from the last prompt onward, including a half-typed command, is replaced
            // by the message and a fresh prompt. Without any "$ ", left when the user deleted the
            // prompt, the whole text is replaced.
            int index = this.itsTextBox.Text.LastIndexOf("$ ");
            // For example, text "\r\n$ ls\r\n$ ab" with message "done" becomes "\r\n$ ls\r\n",
            // then "\r\n$ ls\r\ndone", then gets a new prompt.
            this.itsTextBox.Text = this.itsTextBox.Text.Substring(0, Math.Max(index, 0));
            this.itsTextBox.AppendText(message);
            this.NewLine();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                const int CS_DROPSHADOW = 0x00020000;
                CreateParams cp = base.CreateParams;
                // Adds a window shadow, since the form has no border.
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        // Private methods ---------------------------------------------------------------------------
        private void InitCommands() 
        {
            // Close runs inside the Return handler, which is why that handler checks IsDisposed
            // before writing a prompt.
            this.itsCommandTable.Add(EXIT, Close);
            // Clear empties everything, including the prompt. The Return handler then adds a new
            // prompt.
            this.itsCommandTable.Add(CLEAR, itsTextBox.Clear);
        }

        private void exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void exit_MouseLeave(object sender, EventArgs e)
        {
            itsExitButton.ForeColor = Color.White;
        }

        private void exit_MouseEnter(object sender, EventArgs e)
        {
            itsExitButton.ForeColor = Color.Black;
        }

        private void header_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // Releasing capture and sending a caption click lets Windows drag the borderless form
            // by its header.
            WinFunctions.ReleaseCapture();
            WinFunctions.SendMessage(this.Handle, WM.NCLBUTTONDOWN, WM.HT_CAPTION, 0);
        }

        private void itsTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Back:
                case Keys.Left:
                    // Backspace and Left are swallowed only when nothing has been typed after the
                    // prompt. This checks the end of the text, not where the caret is.
                    if (!this.itsTextBox.Text.EndsWith(Environment.NewLine + "$ "))
                    {
                        return;
                    }
                    break;
                case Keys.Up:
                    // Up and Down are suppressed below, so the caret does not move between lines.
                    // Only the input after the last prompt changes.
                    this.OverrideCommand(this.itsCommandHistory.Previous);
                    break;
                case Keys.Down:
                    this.OverrideCommand(this.itsCommandHistory.Next);
                    break;
                case Keys.Return:
                    {
                        // The command is always read from the last line, wherever the caret is.
                        // For example, text "\r\n$ ls" gives the last line "$ ls", and the command
                        // becomes "ls".
                        string lastLine = this.itsTextBox.Lines.Length > 0 ? this.itsTextBox.Lines[this.itsTextBox.Lines.Length - 1] : string.Empty;
                        // Substring(2) drops the "$ " prompt; a last line shorter than the prompt,
                        // left when the user deleted part of it, is empty input.
                        this.ExecuteCommand(lastLine.Substring(Math.Min(2, lastLine.Length)));
                        // The exit command has closed and disposed the form.
                        if (!this.IsDisposed)
                        {
                            this.NewLine();
                        }
                        break;
                    }
                // Right and all unlisted keys return without suppression, so the text box handles
                // them normally.
                case Keys.Right:
                    return;
                default:
                    return;
            }
            // Only handled keys reach this point. Suppressing stops the text box from also
            // inserting a newline or moving the caret.
            e.SuppressKeyPress = true;
        }

        private void ExecuteCommand(string command) 
        {
            // Empty input is neither stored in history nor executed.
            if (command == string.Empty) 
            {
                return;
            }
            // Every non-empty command is recorded before dispatch, including unknown or failing
            // ones.
            this.itsCommandHistory.Add(command);
            Action commandAction;
            // Built-in names are looked up first, so "exit" or "clear" never reach the VFS engine.
            if (this.itsCommandTable.TryGetValue(command, out commandAction))
            {
                commandAction();
                return;
            }
            if (this.itsVfsEngine == null)
            {
                this.itsTextBox.AppendText(Environment.NewLine);
                this.itsTextBox.AppendText("Error: VFS engine is not initialized");
                return;
            }
            string response;
            // The response is shown only when the engine returns false. On true, nothing is
            // printed.
            if (!this.itsVfsEngine.ExecuteCommand(command, out response))
            {
                this.itsTextBox.AppendText(Environment.NewLine);
                this.itsTextBox.AppendText(response);
            }
        }

        /// <summary>
        /// Each prompt starts on its own line, so the first line of the text box stays empty.
        /// </summary>
        private void NewLine() 
        {
            this.itsTextBox.AppendText(Environment.NewLine);
            this.itsTextBox.AppendText("$ ");
        }

        /// <summary>
        /// For example, "\r\n$ ab" with history entry "ls" becomes "\r\n" and then "\r\n$ ls". Any
        /// half-typed input is lost.
        /// </summary>
        private void OverrideCommand(string newCommand) 
        {
            int index = this.itsTextBox.Text.LastIndexOf("$ ");
            // Replaces everything from the last prompt, or the whole text when the user deleted
            // every prompt, with the chosen history entry.
            this.itsTextBox.Text = this.itsTextBox.Text.Substring(0, Math.Max(index, 0));
            this.itsTextBox.AppendText("$ " + newCommand);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout stacks three bands in a 550 by 350 client area: the header (0 to 61), the
        /// text box (61 to 288) and the bottom strip (288 to 349). The Suspend/Resume and
        /// BeginInit/EndInit pairs hold layout until every property is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.itsTextBox = new System.Windows.Forms.TextBox();
            this.mainContainer = new System.Windows.Forms.Panel();
            this.coverPanel = new System.Windows.Forms.Panel();
            this.itsBottom = new System.Windows.Forms.PictureBox();
            this.itsHeader = new System.Windows.Forms.PictureBox();
            this.itsExitButton = new System.Windows.Forms.Label();
            this.itsTitle = new System.Windows.Forms.Label();
            this.itsLogo = new System.Windows.Forms.PictureBox();
            this.mainContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itsBottom)).BeginInit();
            this.itsBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itsLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itsHeader)).BeginInit();
            this.itsHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // itsTextBox
            // 
            this.itsTextBox.BackColor = System.Drawing.Color.Black;
            this.itsTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.itsTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.itsTextBox.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.itsTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.itsTextBox.Location = new System.Drawing.Point(20, 61);
            this.itsTextBox.Multiline = true;
            this.itsTextBox.Name = "itsTextBox";
            this.itsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.itsTextBox.Size = new System.Drawing.Size(528, 227);
            this.itsTextBox.TabIndex = 1;
            this.itsTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.itsTextBox_KeyDown);
            // 
            // mainContainer
            // 
            this.mainContainer.BackColor = System.Drawing.Color.Black;
            this.mainContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mainContainer.Controls.Add(this.coverPanel);
            this.mainContainer.Controls.Add(this.itsBottom);
            this.mainContainer.Controls.Add(this.itsHeader);
            this.mainContainer.Controls.Add(this.itsTextBox);
            this.mainContainer.Location = new System.Drawing.Point(0, 0);
            this.mainContainer.Name = "mainContainer";
            this.mainContainer.Size = new System.Drawing.Size(550, 350);
            this.mainContainer.TabIndex = 3;
            // 
            // coverPanel
            // 
            this.coverPanel.Location = new System.Drawing.Point(20, 61);
            this.coverPanel.Name = "coverPanel";
            this.coverPanel.Size = new System.Drawing.Size(510, 14);
            this.coverPanel.TabIndex = 4;
            // 
            // itsBottom
            // 
            this.itsBottom.BackColor = System.Drawing.Color.White;
            this.itsBottom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.itsBottom.Controls.Add(this.itsLogo);
            this.itsBottom.Location = new System.Drawing.Point(-1, 288);
            this.itsBottom.Name = "itsBottom";
            this.itsBottom.Size = new System.Drawing.Size(550, 61);
            this.itsBottom.TabIndex = 3;
            this.itsBottom.TabStop = false;
            // 
            // itsHeader
            // 
            this.itsHeader.Controls.Add(this.itsExitButton);
            this.itsHeader.Controls.Add(this.itsTitle);
            this.itsHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.itsHeader.Location = new System.Drawing.Point(-1, 0);
            this.itsHeader.Name = "itsHeader";
            this.itsHeader.Size = new System.Drawing.Size(550, 61);
            this.itsHeader.TabIndex = 0;
            this.itsHeader.TabStop = false;
            this.itsHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.header_MouseDown);
            this.itsHeader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.itsHeader.Image = global::S16Tool.Properties.Resources.header;
            // 
            // itsExitButton
            // 
            this.itsExitButton.AutoSize = true;
            this.itsExitButton.BackColor = System.Drawing.Color.Transparent;
            this.itsExitButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.itsExitButton.Font = new System.Drawing.Font("Verdana", 11F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.itsExitButton.ForeColor = System.Drawing.Color.White;
            this.itsExitButton.Location = new System.Drawing.Point(527, 1);
            this.itsExitButton.Name = "itsExitButton";
            this.itsExitButton.Size = new System.Drawing.Size(18, 18);
            this.itsExitButton.TabIndex = 4;
            this.itsExitButton.Text = "x";
            this.itsExitButton.Click += new System.EventHandler(this.exit_Click);
            this.itsExitButton.MouseEnter += new System.EventHandler(this.exit_MouseEnter);
            this.itsExitButton.MouseLeave += new System.EventHandler(this.exit_MouseLeave);
            // 
            // itsTitle
            // 
            this.itsTitle.AutoSize = true;
            this.itsTitle.BackColor = System.Drawing.Color.Transparent;
            this.itsTitle.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.itsTitle.ForeColor = System.Drawing.Color.White;
            this.itsTitle.Location = new System.Drawing.Point(35, 20);
            this.itsTitle.Name = "itsTitle";
            this.itsTitle.Size = new System.Drawing.Size(85, 18);
            this.itsTitle.TabIndex = 5;
            this.itsTitle.Text = "Terminal";
            this.itsTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.header_MouseDown);
            // 
            // itsLogo
            // 
            this.itsLogo.BackColor = System.Drawing.Color.Transparent;
            this.itsLogo.Image = global::S16Tool.Properties.Resources.logo;
            this.itsLogo.Location = new System.Drawing.Point(394, 0);
            this.itsLogo.Name = "itsLogo";
            this.itsLogo.Size = new System.Drawing.Size(140, 61);
            this.itsLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.itsLogo.TabIndex = 4;
            this.itsLogo.TabStop = false;
            // 
            // Terminal
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(550, 350);
            this.ControlBox = false;
            this.Controls.Add(this.mainContainer);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Terminal";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "LogForm";
            this.mainContainer.ResumeLayout(false);
            this.mainContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itsBottom)).EndInit();
            this.itsBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.itsLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itsHeader)).EndInit();
            this.itsHeader.ResumeLayout(false);
            this.itsHeader.PerformLayout();
            this.ResumeLayout(false);
        }

        // UI components --------------------------------------------------------------------------
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Fills the whole client area and holds the header, text box, bottom strip and cover
        /// panel.
        /// </summary>
        private Panel mainContainer;
        private PictureBox itsBottom;
        private PictureBox itsHeader;
        private Label itsExitButton;
        private PictureBox itsLogo;
        /// <summary>
        /// Added first to mainContainer, so it lies in front of the text box and covers its top 14
        /// pixels.
        /// </summary>
        private Panel coverPanel;
        /// <summary>
        /// Public, so outside code can change the header text directly as well as through Title.
        /// </summary>
        public Label itsTitle;
        private TextBox itsTextBox;
    }
}
