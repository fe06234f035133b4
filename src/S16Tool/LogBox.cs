/*
 * A Windows Forms control that shows two read-only text logs side by side in a fixed split
 * container. The left log gets entries from AddS16Message, and the right one gets them from
 * AddMessage and AddLinkMessage. Left-log entries are queued while the Hold toggle is checked and
 * replayed in arrival order when it is unchecked. When Tdiff is on, each timed entry can be
 * prefixed with the time since the previous one. A search bar under the left log counts matches
 * without regard to case and steps through them with wraparound, selecting each hit. LogBox_Resize
 * places every control by hand and is re-run when the search bar appears; Export writes the left
 * log to a timestamped file in CurrentDirectory.
 */
namespace S16Tool
{
	using System.Collections.Generic;
	using System.IO;
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Globalization;
	
	public class LogBox : UserControl
	{
		private System.ComponentModel.IContainer components;
		private SplitContainer LogSplitPanel;
		private CheckBox ui_FreezeLog;
		private CheckBox ui_S16LogTdiff;
		private Button ui_ExportS16Log;
		private Button ui_ExitSearch;
		private Button ui_SearchRight;
		private Button ui_SearchLeft;
		private TextBox ui_SearchText;
		private Label ui_NumOfFound;
		private Button ui_SearchInS16Log;
		private Button ui_ClearS16Log;
		private TextBox ui_S16Log;
		private CheckBox ui_ShowLinkLog;
		private Button ui_HideLog;
		private Button ui_ClearLog;
		private TextBox ui_Log;
		
		/// <summary>
		/// Folder used by export; while it is empty, Path.Combine returns the bare file name, so
		/// the file lands relative to the process working directory.
		/// </summary>
		private string currentDir = "";
		/// <summary>
		/// Time of the previous left-log entry, used for the Tdiff prefix; MinValue means there is
		/// no previous timed entry, and clearing the log resets it to that.
		/// </summary>
		private DateTime last = DateTime.MinValue;
        /// <summary>
        /// Entries received while Hold is checked; AddAllHoldedS16Message drains this list.
        /// </summary>
        private List<LogEntry> messagesOnHold = new List<LogEntry>();

        public LogBox()
        {
            this.InitializeComponent();
			this.SetLanguage();
        }
		
        public string CurrentDirectory
        {
			set 
			{
				this.currentDir = value;
			}
        }
        
        /// <summary>
        /// While held, the entry is only queued; otherwise it is formatted and followed by two
        /// newlines, so entries are separated by a blank line.
        /// </summary>
        public void AddS16Message(LogEntry entry)
        {
			if(this.ui_FreezeLog.Checked)
			{
				this.messagesOnHold.Add(entry);
				return;
			}
			
            string message = CreateMessageString(entry);
			
            this.ui_S16Log.AppendText(message);
            this.ui_S16Log.AppendText(Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// Entries arriving while the Link toggle is off are dropped rather than queued, so they
        /// never appear later.
        /// </summary>
        public void AddLinkMessage(LinkLogEntry entry)
        {
            if (this.ui_ShowLinkLog.Checked == false) 
            {
                return;
            }

            string message = entry.Prefix +      
                             entry.Time.ToString("HH:mm:ss.fff --- ", CultureInfo.InvariantCulture) + 
                             entry.Message + entry.Postfix;

            this.ui_Log.AppendText(message);
            this.ui_Log.AppendText(Environment.NewLine);
        }
		
        public void AddMessage(LogEntry entry)
        {
            string message = entry.Message;

			// NOTE: Starting with "..." is a way to indicate that you want to 
			// overwrite the previous log entry. This is useful for writing
			// progress information.
			if(message.StartsWith("..."))
			{
				// A progress message is discarded unless the log currently ends with "..." and a
				// newline. Otherwise the text from the last "..." onward is cut off and the new
				// message continues the line. For example, "Loading...\r\n" followed by
				// "...50%..." gives "Loading...50%...\r\n", which the next progress message can
				// replace again. Progress messages get no timestamp.
				if(this.ui_Log.Text.EndsWith("..." + Environment.NewLine) == false)
					return;
				this.ui_Log.Text = this.ui_Log.Text.Remove(this.ui_Log.Text.LastIndexOf("..."));
			}
			else
			{
				message = entry.Time.ToString("yyyy-MM-dd HH:mm:ss.fff --- ", CultureInfo.InvariantCulture) + message;
			}
			
			this.ui_Log.AppendText(message);
            this.ui_Log.AppendText(Environment.NewLine);
        }
		
		/// <summary>
		/// Labels the Hold toggle by its state: "Run" while checked, "Hold" otherwise.
		/// </summary>
		public void SetLanguage()
		{
			this.ui_ClearLog.Text       = Strings.T("Clear");
			this.ui_ClearS16Log.Text    = Strings.T("Clear");
			this.ui_ExportS16Log.Text   = Strings.T("Export");
			this.ui_SearchInS16Log.Text = Strings.T("Search");
			this.ui_NumOfFound.Text     = Strings.T("(no matches)");
			this.ui_ShowLinkLog.Text    = Strings.T("Link");
			this.ui_HideLog.Text		= Strings.T("Hide");
			
			if(this.ui_FreezeLog.Checked)
				this.ui_FreezeLog.Text  = Strings.T("Run");
			else
				this.ui_FreezeLog.Text  = Strings.T("Hold");
		}
        
		#region Gui event handlers
		
		/// <summary>
		/// Splits the width in half and makes each log its panel width minus 45, leaving room for
		/// the 40-px button column. For example, width 741 gives a splitter at 370 and a left log
		/// 325 wide. The right log's buttons sit just past its right edge. The left log fills its
		/// panel only while the search bar is hidden.
		/// </summary>
		void LogBox_Resize(object sender, System.EventArgs e)
        {
			this.LogSplitPanel.Location = new Point(0, 0);
			this.LogSplitPanel.Width = this.Width;
			this.LogSplitPanel.SplitterDistance = this.Width / 2;
			
			this.ui_S16Log.Width = this.LogSplitPanel.Panel1.Width - 45;
			
			this.ui_Log.Width = this.LogSplitPanel.Panel2.Width - 45;
			
			this.LogSplitPanel.Height = this.Height;
			this.ui_Log.Height = this.LogSplitPanel.Panel2.Height;
			
			this.ui_ClearLog.Left = this.ui_HideLog.Left = this.ui_ShowLinkLog.Left = this.ui_Log.Width + 5;
			
			this.ui_SearchInS16Log.Location = new Point(0, this.ui_Log.Height - ui_SearchInS16Log.Size.Height);
			
			if (this.ui_SearchText.Visible == false)
            {
				this.ui_S16Log.Height = this.LogSplitPanel.Panel1.Height;
                return;
            }
			
			this.ui_S16Log.Height = this.LogSplitPanel.Panel1.Height - ui_SearchInS16Log.Size.Height;
			
			// Only for ui_SearchText.Visible == true
			this.ui_SearchText.Size = new Size(this.ui_S16Log.Width - 69, 20);
			this.ui_SearchText.Location = new Point(this.ui_S16Log.Location.X, this.ui_S16Log.Location.Y + this.ui_S16Log.Size.Height + 2);			
			
			this.ui_SearchLeft.Location = new Point(ui_SearchText.Location.X + ui_SearchText.Width, this.LogSplitPanel.Panel1.Height - ui_SearchLeft.Size.Height);
			this.ui_SearchRight.Location = new Point(ui_SearchLeft.Location.X + ui_SearchLeft.Size.Width , this.LogSplitPanel.Panel1.Height - ui_SearchLeft.Size.Height);
			this.ui_ExitSearch.Location = new Point(ui_SearchRight.Location.X + ui_SearchRight.Size.Width, this.LogSplitPanel.Panel1.Height - ui_SearchLeft.Size.Height);
			// The count label is a child of the search box, so this right-aligns it inside the box
			// with a 5-px margin.
			this.ui_NumOfFound.Location = new Point(this.ui_SearchText.Size.Width - this.ui_NumOfFound.Size.Width - 5, 1);
        }
		
		/// <summary>
		/// Resetting last keeps the next entry from getting a Tdiff measured against cleared text;
		/// the search bar is closed along with the text.
		/// </summary>
		void ui_ClearS16Log_Click(object sender, EventArgs e)
        {
			this.ui_S16Log.Clear();
			this.last = DateTime.MinValue;
			
			if(this.ui_SearchText.Visible == true)
				this.ExitLogSearch();   
        }
		
		void ui_ClearLog_Click(object sender, EventArgs e)
        {
			this.ui_Log.Clear();
        }
		
		/// <summary>
		/// The search term comes from the selection or from the word at the caret, and the first
		/// search runs forward from the caret.
		/// </summary>
		void ui_SearchInS16Log_Click(object sender, EventArgs e)
        {
            if (this.ui_S16Log.Text == "")
            {
                MainForm.Information(Strings.T("The are no log entries at the moment"));
                return;
            }

            if (this.ui_SearchText.Visible == false)
            {
                this.ShowLogSearchBar();
            }

            this.ui_SearchText.Text = this.GetTextToSearchInLog();
            this.SearchInLog(true);
        }
		
		void ui_SearchLeft_Click(object sender, EventArgs e)
        {
            this.SearchInLog(false);
        }
		
		void ui_SearchRight_Click(object sender, EventArgs e)
        {
            this.SearchInLog(true);
        }
		
		void ui_ExitSearch_Click(object sender, EventArgs e)
        {
            this.ExitLogSearch();
        }
		
		/// <summary>
		/// Only Enter triggers a forward search; marking it handled stops the text box from
		/// processing the key further.
		/// </summary>
		void ui_SearchText_KeyPress(object sender, KeyPressEventArgs e)
        {
            if(e.KeyChar != '\r')
                return;
            
            this.SearchInLog(true);
            e.Handled = true;
        }

        /// <summary>
        /// The held entries are replayed after Checked has become false; otherwise AddS16Message
        /// would put them back in the queue.
        /// </summary>
        void ui_FreezeLog_CheckedChanged(object sender, System.EventArgs e)
        {
			if(this.ui_FreezeLog.Checked)
				this.ui_FreezeLog.Text = Strings.T("Run");
			else
			{	
				this.AddAllHoldedS16Message();
				this.ui_FreezeLog.Text = Strings.T("Hold");
			}
			
			this.SetFont(sender, e);
		}
		
		/// <summary>
		/// Shared by all three toggles: bold while checked, regular otherwise. The sender must be a
		/// CheckBox.
		/// </summary>
		void SetFont(object sender, EventArgs e)
		{
			CheckBox b = sender as CheckBox;
			
			FontStyle s = (b.Checked) ? FontStyle.Bold : FontStyle.Regular;
			b.Font = new Font("Microsoft Sans Serif", b.Font.Size, s);
		}

        /// <summary>
        /// Ctrl+F acts like the Search button; Enter repeats a forward search while the bar is
        /// shown.
        /// </summary>
        void ui_S16Log_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control == true && e.KeyCode == Keys.F)
                this.ui_SearchInS16Log_Click(this.ui_SearchInS16Log, null);

            if (e.KeyCode == Keys.Enter && this.ui_SearchText.Visible == true)
                this.SearchInLog(true);
        }

        void ui_HideLog_Click(object sender, EventArgs e)
        {
			this.Visible = false;
        }

        /// <summary>
        /// The file is named "~s16log_" plus the local time to the second. IO and access errors are
        /// shown in a dialog and add no log line; on success the path is written to the right log.
        /// </summary>
        void ui_ExportS16Log_Click(object sender, EventArgs e)
        {
            if(this.ui_S16Log.Text == "")
            {
                MainForm.Information(Strings.T("The are no log entries at the moment"));
                return;
            }
			
			string path = Path.Combine(this.currentDir, "~s16log_" 
				+ DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture) + ".log");
			
			try
			{
				using (StreamWriter sw = File.CreateText(path)) 
				{
					sw.Write(this.ui_S16Log.Text);
				}
			} 
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
                MainForm.Error(ex.Message);
				return;
			}
			
			this.AddMessage(new LogEntry(Strings.T("Log file created: ") + path));
		}
		
		#endregion
		
		#region Private methods
			
		private void ExitLogSearch()
        {
            // Gives the left log back its full height, taken from the right log, which fills its
            // panel after a resize. The count label is hidden along with the search box because it
            // is the box's child.
            this.ui_S16Log.Height = this.ui_Log.Height;

            this.ui_SearchText.Visible = false;
            this.ui_SearchLeft.Visible = false;
            this.ui_SearchRight.Visible = false;
            this.ui_ExitSearch.Visible = false;
        }

        private void ShowLogSearchBar()
        {
            this.ui_SearchText.Visible = true;
            this.ui_SearchLeft.Visible = true;
            this.ui_SearchRight.Visible = true;
            this.ui_ExitSearch.Visible = true;
			
			// Resize is re-run because it places the search controls only while they are visible.
			this.LogBox_Resize(this, null);
        }
		
		/// <summary>
		/// Returns the selection if there is one. Otherwise it expands from the caret to the
		/// surrounding word, selects that word and returns it. For "ab cd" with the caret at 4, the
		/// left scan stops on the space at 2, the start becomes 3, and the right scan ends at the
		/// text end, giving "cd". With the caret at the end, the result is empty.
		/// </summary>
		private string GetTextToSearchInLog()
		{
			// Check, if there are any selected text - return it if exists:
			string text = this.ui_S16Log.SelectedText;
			if(text != string.Empty)
			{
				return text;
			}
			
			// Here, we start when the text is NOT selected...
			
			// Find start index of the selected word:
			int index = this.ui_S16Log.SelectionStart;
			
			if(index >= this.ui_S16Log.Text.Length)
				return text;
			
			// Scans left to a space or '\n'; running past the start leaves -1, which the increment
			// turns into 0.
			while(this.ui_S16Log.Text[index] != ' ' && this.ui_S16Log.Text[index] != '\n')
			{
				index--;
				if(index < 0)
					break;
			}
			index++;
			
			// Find end index of the selected word:
			int length = 0;
			// Scans right to a space or '\r', so a CRLF line ending is excluded from the word.
			while(this.ui_S16Log.Text[index + length] != ' ' && this.ui_S16Log.Text[index + length] != '\r')
			{
				length++;
				if(index + length >= this.ui_S16Log.Text.Length)
					break;
			}
			
			// Select the word
			this.ui_S16Log.SelectionStart = index;
			this.ui_S16Log.SelectionLength = length;
			this.ui_S16Log.Focus();
			
			// Return the selected word
			text = this.ui_S16Log.Text.Substring(index, length);
			return text;
		}

        /// <summary>
        /// Counts first, then moves to the next or previous hit relative to the caret, selects it
        /// and scrolls to it. The label is repositioned because its auto-sized width changes with
        /// its text.
        /// </summary>
        private void SearchInLog(bool forward)
        {
            int foundCount = this.GetNumOfFoundElements();

            if (foundCount == 0)
            {
                this.ui_NumOfFound.Text = Strings.T("(no matches)");
            }
            else
            {
                int index = this.GetFoundIndex(forward);
                if (index == -1)
                {
                    MainForm.Error(Strings.T("Search failed"));
                    this.ui_NumOfFound.Text = Strings.T("(error)");
                }
                else
                {
                    this.ui_NumOfFound.Text = Strings.T("{0} results", foundCount);
                    this.ui_S16Log.SelectionStart = index;
                    this.ui_S16Log.SelectionLength = this.ui_SearchText.Text.Length;
                    this.ui_S16Log.Focus();
                    this.ui_S16Log.ScrollToCaret();
                }
            }
            this.ui_NumOfFound.Location = new Point(this.ui_SearchText.Size.Width - this.ui_NumOfFound.Size.Width - 5, 1);
        }

		/// <summary>
		/// Lowercases both strings and removes each hit before searching again from the same index,
		/// which counts non-overlapping matches. For example, "aaaa" with "aa" gives 2. The count
		/// stops at 1000, and an empty term counts 0.
		/// </summary>
		private int GetNumOfFoundElements()
		{
            // standard .NET functions is case-sensitive
            string text = this.ui_S16Log.Text.ToLower();
            string string_to_find = this.ui_SearchText.Text.ToLower();
			
            int index = 0;
            int i = 0;

            // some word must be found no more than 1000 times; an empty text is found nowhere
            for (; string_to_find.Length > 0 && i != 1000; i++)
			{
				// search next word 
				index = text.IndexOf(string_to_find, index);
				
                if (index == -1)
                    break;

                text = text.Remove(index, string_to_find.Length);
			}
            return i; // i... number of found substrings
		}
		
        // return start index when the word is included
        // if word is not include, return -1
		private int GetFoundIndex(bool forward)
		{
            // standard .NET functions are case-sensitive
            string text = this.ui_S16Log.Text.ToLower();
            string string_to_find = this.ui_SearchText.Text.ToLower();

            int index;
			index = this.ui_S16Log.SelectionStart;
			 
			if(forward)
            {
                // if searching is forward
                if (index == text.Length)
                    index = 0;

                index = text.IndexOf(string_to_find, ++index);

                if (index == -1)
                    index = text.IndexOf(string_to_find, 0);			
			}
			else
			{
                // if searching is backward
                if (index == text.Length)
                    index--;

                index = (index > 0) ? text.LastIndexOf(string_to_find, --index) : -1;
				
                if (index == -1)
                    index = text.LastIndexOf(string_to_find, text.Length - 1);
			}
			
			return index; 
		}
		
		/// <summary>
		/// An untimed entry is returned bare and sets last to MinValue, so the next timed entry
		/// gets no difference. A timed entry is prefixed with its timestamp. With Tdiff on, it also
		/// gets a "(+N ms)" line; for example, 12:00:00.100 followed by 12:00:00.350 gives "(+250
		/// ms)". last is updated even when Tdiff is off.
		/// </summary>
		private string CreateMessageString(LogEntry entry)
        {
			// If the time is not specified
			if(entry.Time == DateTime.MinValue)
            {
				this.last = entry.Time;
				return entry.Message;
            }
			
			string result = entry.Time.ToString("yyyy-MM-dd HH:mm:ss.fff  ", CultureInfo.InvariantCulture) + entry.Message;
					
			if(this.ui_S16LogTdiff.Checked)
			{		
				if(this.last != DateTime.MinValue)
				{        
					TimeSpan span = entry.Time - this.last;
					string pre = string.Format("(+{0} ms)" + Environment.NewLine, span.TotalMilliseconds.ToString());
					
	                result = result.Insert(0, pre);
				}
			}

            this.last = entry.Time;
            return result;
        }
		
		/// <summary>
		/// Entries are replayed before the list is cleared. During replay, Tdiff reflects the
		/// entries' own times, not the time they were shown.
		/// </summary>
		private void AddAllHoldedS16Message()
		{
			foreach(LogEntry entry in this.messagesOnHold)
			{
				this.AddS16Message(entry);
			}
			
			this.messagesOnHold.Clear();
		}
		
		#endregion
		
		#region Designer
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Designer layout; LogBox_Resize later overrides most sizes and positions. The count label
		/// is added to the search box's own controls, and all event handlers are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			this.LogSplitPanel = new SplitContainer();
			this.ui_FreezeLog = new CheckBox();
			this.ui_S16LogTdiff = new CheckBox();
			this.ui_ExportS16Log = new Button();
			this.ui_ExitSearch = new Button();
			this.ui_SearchRight = new Button();
			this.ui_SearchLeft = new Button();
			this.ui_SearchText = new TextBox();
			this.ui_NumOfFound = new Label();
			this.ui_SearchInS16Log = new Button();
			this.ui_ClearS16Log = new Button();
			this.ui_S16Log = new TextBox();
			this.ui_ShowLinkLog = new CheckBox();
			this.ui_HideLog = new Button();
			this.ui_ClearLog = new Button();
			this.ui_Log = new TextBox();
			((System.ComponentModel.ISupportInitialize)(this.LogSplitPanel)).BeginInit();
			this.LogSplitPanel.Panel1.SuspendLayout();
			this.LogSplitPanel.Panel2.SuspendLayout();
			this.LogSplitPanel.SuspendLayout();
			this.ui_SearchText.SuspendLayout();
			this.SuspendLayout();
			// 
			// LogSplitPanel
			// 
			this.LogSplitPanel.Anchor = AnchorStyles.None;
			this.LogSplitPanel.IsSplitterFixed = true;
			this.LogSplitPanel.Location = new Point(0, 0);
			this.LogSplitPanel.Name = "LogSplitPanel";
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_FreezeLog);
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_S16LogTdiff);
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_ExportS16Log);
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_ExitSearch);
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_SearchRight);
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_SearchLeft);
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_SearchText);
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_SearchInS16Log);
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_ClearS16Log);
			this.LogSplitPanel.Panel1.Controls.Add(this.ui_S16Log);
			this.LogSplitPanel.Panel2.Controls.Add(this.ui_ShowLinkLog);
			this.LogSplitPanel.Panel2.Controls.Add(this.ui_HideLog);
			this.LogSplitPanel.Panel2.Controls.Add(this.ui_ClearLog);
			this.LogSplitPanel.Panel2.Controls.Add(this.ui_Log);
			this.LogSplitPanel.Size = new Size(741, 150);
			this.LogSplitPanel.SplitterDistance = 343;
			this.LogSplitPanel.TabIndex = 28;
			// 
			// ui_FreezeLog
			// 
			this.ui_FreezeLog.Appearance = Appearance.Button;
			this.ui_FreezeLog.Font = new Font("Microsoft Sans Serif", 8.25F);
			this.ui_FreezeLog.Location = new Point(0, 29);
			this.ui_FreezeLog.Name = "ui_FreezeLog";
			this.ui_FreezeLog.Size = new Size(40, 23);
			this.ui_FreezeLog.TabIndex = 38;
			this.ui_FreezeLog.Text = "Hold";
			this.ui_FreezeLog.TextAlign = ContentAlignment.MiddleCenter;
			this.ui_FreezeLog.UseVisualStyleBackColor = true;
			this.ui_FreezeLog.CheckedChanged += new EventHandler(this.ui_FreezeLog_CheckedChanged);
			// 
			// ui_S16LogTdiff
			// 
			this.ui_S16LogTdiff.Appearance = Appearance.Button;
			this.ui_S16LogTdiff.Font = new Font("Microsoft Sans Serif", 6.5F);
			this.ui_S16LogTdiff.Location = new Point(0, 87);
			this.ui_S16LogTdiff.Name = "ui_S16LogTdiff";
			this.ui_S16LogTdiff.Size = new Size(40, 23);
			this.ui_S16LogTdiff.TabIndex = 37;
			this.ui_S16LogTdiff.Text = "Tdiff";
			this.ui_S16LogTdiff.TextAlign = ContentAlignment.MiddleCenter;
			this.ui_S16LogTdiff.UseVisualStyleBackColor = true;
			this.ui_S16LogTdiff.CheckedChanged += new EventHandler(this.SetFont);
			// 
			// ui_ExportS16Log
			// 
			this.ui_ExportS16Log.Cursor = Cursors.Hand;
			this.ui_ExportS16Log.Font = new Font("Microsoft Sans Serif", 6.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			this.ui_ExportS16Log.Location = new Point(0, 58);
			this.ui_ExportS16Log.Name = "ui_ExportS16Log";
			this.ui_ExportS16Log.Size = new Size(40, 23);
			this.ui_ExportS16Log.TabIndex = 36;
			this.ui_ExportS16Log.Text = "Export";
			this.ui_ExportS16Log.UseVisualStyleBackColor = true;
			this.ui_ExportS16Log.Click += new EventHandler(this.ui_ExportS16Log_Click);
			// 
			// ui_ExitSearch
			// 
			this.ui_ExitSearch.Cursor = Cursors.Hand;
			this.ui_ExitSearch.Location = new Point(309, 125);
			this.ui_ExitSearch.Name = "ui_ExitSearch";
			this.ui_ExitSearch.Size = new Size(23, 23);
			this.ui_ExitSearch.TabIndex = 35;
			this.ui_ExitSearch.Text = "x";
			this.ui_ExitSearch.UseVisualStyleBackColor = false;
			this.ui_ExitSearch.Visible = false;
			this.ui_ExitSearch.Click += new EventHandler(this.ui_ExitSearch_Click);
			// 
			// ui_SearchRight
			// 
			this.ui_SearchRight.Cursor = Cursors.Hand;
			this.ui_SearchRight.Location = new Point(280, 125);
			this.ui_SearchRight.Name = "ui_SearchRight";
			this.ui_SearchRight.Size = new Size(23, 23);
			this.ui_SearchRight.TabIndex = 34;
			this.ui_SearchRight.Text = ">";
			this.ui_SearchRight.UseVisualStyleBackColor = false;
			this.ui_SearchRight.Visible = false;
			this.ui_SearchRight.Click += new EventHandler(this.ui_SearchRight_Click);
			// 
			// ui_SearchLeft
			// 
			this.ui_SearchLeft.Cursor = Cursors.Hand;
			this.ui_SearchLeft.Location = new Point(251, 125);
			this.ui_SearchLeft.Name = "ui_SearchLeft";
			this.ui_SearchLeft.Size = new Size(23, 23);
			this.ui_SearchLeft.TabIndex = 33;
			this.ui_SearchLeft.Text = "<";
			this.ui_SearchLeft.UseVisualStyleBackColor = false;
			this.ui_SearchLeft.Visible = false;
			this.ui_SearchLeft.Click += new EventHandler(this.ui_SearchLeft_Click);
			// 
			// ui_SearchText
			// 
			this.ui_SearchText.Controls.Add(this.ui_NumOfFound);
			this.ui_SearchText.Location = new Point(45, 127);
			this.ui_SearchText.Name = "ui_SearchText";
			this.ui_SearchText.Size = new Size(200, 20);
			this.ui_SearchText.TabIndex = 32;
			this.ui_SearchText.Visible = false;
			this.ui_SearchText.KeyPress += new KeyPressEventHandler(this.ui_SearchText_KeyPress);
			// 
			// ui_NumOfFound
			// 
			this.ui_NumOfFound.AutoSize = true;
			this.ui_NumOfFound.BackColor = Color.Transparent;
			this.ui_NumOfFound.Location = new Point(100, 1);
			this.ui_NumOfFound.Name = "ui_NumOfFound";
			this.ui_NumOfFound.Size = new Size(74, 13);
			this.ui_NumOfFound.TabIndex = 37;
			this.ui_NumOfFound.Text = "( no matches )";
			this.ui_NumOfFound.TextAlign = ContentAlignment.TopRight;
			// 
			// ui_SearchInS16Log
			// 
			this.ui_SearchInS16Log.Cursor = Cursors.Hand;
			this.ui_SearchInS16Log.Font = new Font("Microsoft Sans Serif", 6F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			this.ui_SearchInS16Log.Location = new Point(0, 127);
			this.ui_SearchInS16Log.Name = "ui_SearchInS16Log";
			this.ui_SearchInS16Log.Size = new Size(40, 23);
			this.ui_SearchInS16Log.TabIndex = 31;
			this.ui_SearchInS16Log.Text = "Search";
			this.ui_SearchInS16Log.UseVisualStyleBackColor = true;
			this.ui_SearchInS16Log.Click += new EventHandler(this.ui_SearchInS16Log_Click);
			// 
			// ui_ClearS16Log
			// 
			this.ui_ClearS16Log.Cursor = Cursors.Hand;
			this.ui_ClearS16Log.Location = new Point(0, 0);
			this.ui_ClearS16Log.Name = "ui_ClearS16Log";
			this.ui_ClearS16Log.Size = new Size(40, 23);
			this.ui_ClearS16Log.TabIndex = 29;
			this.ui_ClearS16Log.Text = "Clear";
			this.ui_ClearS16Log.UseVisualStyleBackColor = true;
			this.ui_ClearS16Log.Click += new EventHandler(this.ui_ClearS16Log_Click);
			// 
			// ui_S16Log
			// 
			this.ui_S16Log.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.ui_S16Log.BackColor = Color.White;
			this.ui_S16Log.Font = new Font("Consolas", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.ui_S16Log.Location = new Point(45, 0);
			this.ui_S16Log.Multiline = true;
			this.ui_S16Log.Name = "ui_S16Log";
			this.ui_S16Log.ReadOnly = true;
			this.ui_S16Log.ScrollBars = ScrollBars.Vertical;
			this.ui_S16Log.Size = new Size(296, 127);
			this.ui_S16Log.TabIndex = 26;
			this.ui_S16Log.KeyDown += new KeyEventHandler(this.ui_S16Log_KeyDown);
			// 
			// ui_ShowLinkLog
			// 
			this.ui_ShowLinkLog.Appearance = Appearance.Button;
			this.ui_ShowLinkLog.Font = new Font("Microsoft Sans Serif", 8.25F);
			this.ui_ShowLinkLog.Location = new Point(351, 29);
			this.ui_ShowLinkLog.Name = "ui_ShowLinkLog";
			this.ui_ShowLinkLog.Size = new Size(40, 23);
			this.ui_ShowLinkLog.TabIndex = 39;
			this.ui_ShowLinkLog.Text = "Link";
			this.ui_ShowLinkLog.TextAlign = ContentAlignment.MiddleCenter;
			this.ui_ShowLinkLog.UseVisualStyleBackColor = true;
			this.ui_ShowLinkLog.CheckedChanged += new EventHandler(this.SetFont);
			// 
			// ui_HideLog
			// 
			this.ui_HideLog.Cursor = Cursors.Hand;
			this.ui_HideLog.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.ui_HideLog.Location = new Point(351, 57);
			this.ui_HideLog.Name = "ui_HideLog";
			this.ui_HideLog.Size = new Size(40, 23);
			this.ui_HideLog.TabIndex = 30;
			this.ui_HideLog.Text = "Hide";
			this.ui_HideLog.UseVisualStyleBackColor = true;
			this.ui_HideLog.Click += new EventHandler(this.ui_HideLog_Click);
			// 
			// ui_ClearLog
			// 
			this.ui_ClearLog.Cursor = Cursors.Hand;
			this.ui_ClearLog.Location = new Point(351, 0);
			this.ui_ClearLog.Name = "ui_ClearLog";
			this.ui_ClearLog.Size = new Size(40, 23);
			this.ui_ClearLog.TabIndex = 28;
			this.ui_ClearLog.Text = "Clear";
			this.ui_ClearLog.UseVisualStyleBackColor = true;
			this.ui_ClearLog.Click += new EventHandler(this.ui_ClearLog_Click);
			// 
			// ui_Log
			// 
			this.ui_Log.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.ui_Log.BackColor = Color.White;
			this.ui_Log.Font = new Font("Consolas", 8.25F);
			this.ui_Log.Location = new Point(0, 0);
			this.ui_Log.Multiline = true;
			this.ui_Log.Name = "ui_Log";
			this.ui_Log.ReadOnly = true;
			this.ui_Log.ScrollBars = ScrollBars.Vertical;
			this.ui_Log.Size = new Size(345, 150);
			this.ui_Log.TabIndex = 27;
			// 
			// LogBox
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.LogSplitPanel);
			this.MinimumSize = new Size(500, 139);
			this.Name = "LogBox";
			this.Size = new Size(741, 150);
			this.Resize += new EventHandler(this.LogBox_Resize);
			this.LogSplitPanel.Panel1.ResumeLayout(false);
			this.LogSplitPanel.Panel1.PerformLayout();
			this.LogSplitPanel.Panel2.ResumeLayout(false);
			this.LogSplitPanel.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.LogSplitPanel)).EndInit();
			this.LogSplitPanel.ResumeLayout(false);
			this.ui_SearchText.ResumeLayout(false);
			this.ui_SearchText.PerformLayout();
			this.ResumeLayout(false);
		}
		
		#endregion
    }
}
