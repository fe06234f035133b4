/*
 * Shows a hex-and-text dump of a window in one of several memories and lets the user move that
 * window, fill a range with one byte, erase, or pick an address range from a map file. The
 * constructor keys the memory descriptors by eFlashType values and stores three callbacks; the
 * read and erase callbacks get this field and can take Address, Length and FlashType from it,
 * while the write callback gets address, memory and bytes directly. CreateUI must run before
 * Update, Enabled or any handler, since they all use the controls it builds, and it ends with the
 * first read. Update renders the bytes it is handed and re-enables the controls. Choosing a map
 * file swaps the fill/erase row for section and symbol lists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using S16ToolConfiguration;

namespace S16Tool
{
	/// <summary>
	/// Class handles the memory content output and the direct write access options
	/// </summary>
	internal class DirectMemoryAccessField : Fieldset
	{
		/// <summary>
		/// Number of bytes Write fills; starts at 256 and is normally kept at or below
		/// MaxReadLength by size_Leave and selection changes.
		/// </summary>
		private int length = MAX_READ_LENGTH;
		/// <summary>
		/// Start of the displayed window and of fill writes; shown in addressUI and exposed through
		/// Address.
		/// </summary>
		private int address;
		/// <summary>
		/// Fill byte for Write; starts at 0, so dataUI first reads "0x00".
		/// </summary>
		private byte data;
		private string mapPath;
        /// <summary>
        /// selectionUI_SelectedIndexChanged uses the combo box index as the key, so the eFlashType
        /// values and the order of Values filled into the combo box must line up.
        /// </summary>
        private Dictionary<int, Memory> availableMemories;

		/// <summary>
		/// True while the map lists replace the fill/erase row; the Enabled setter then keeps the
		/// address box and arrow buttons disabled.
		/// </summary>
		private bool mapMode;

		/// <summary>
		/// Stays null until a map file is chosen; the map handlers can only fire after
		/// ActivateMapUI has shown their controls.
		/// </summary>
		private MemoryMap itsMemoryMap;

		/// <summary>
		/// Max read buffer size in bytes
		/// </summary>
		private const int MAX_READ_LENGTH = 256;
		/// <summary>
		/// Height of the memory output area
		/// </summary>
		private const int MEMORY_READ_GAP = 260;

		#region "Private variables"
		private Button btn_left;
		private Button btn_right;
		private Button eraseButton;
		private Button writeButton;
		private Button mapButton;
		private Button updateButton;

		private Label titleUI;
		private Label dataLabel;
		private Label lengthLabel;
		private Label mapTitleUI;
		private TextBox addressUI;
		private TextBox readUI;
		private TextBox dataUI;
		private TextBox lengthUI;
		private ComboBox selectionUI;
		private ComboBox mapSectionsUI;
		private ComboBox mapSymbolsUI;

		/// <summary>
		/// Called with this field, so it can read Address, Length and FlashType when it runs.
		/// </summary>
		private Action<DirectMemoryAccessField> readMethod;
		private Action<DirectMemoryAccessField> eraseMethod;
		private Action<int, Memory, List<byte>> writeMethod;

		/// <summary>
		/// Y position of the first row inside the box; the second row sits one LINEGAP lower.
		/// </summary>
		private int pos = UIParameters.LINEGAP;

		/// <summary>
		/// Drives MaxReadLength, erase availability, the address digit count and the wrap limits of
		/// the arrow buttons.
		/// </summary>
		private Memory selectedMemory;

		#endregion

		#region "Constructor"
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="_name">Logical name of the function (debug name)</param>
		/// <param name="_title">Title for the MemoryOutput function group </param>
		/// <param name="_readMethod">Reference to a function that performs the DMA Read</param>
		/// <param name="_eraseMethod">Refernce to a function that performs a DMA direct erase</param>
		/// <param name="_writeMethod">Refernce to a function that performs a DMA direct write</param>
		public DirectMemoryAccessField(string _name, string _title, Action<DirectMemoryAccessField> _readMethod, Action<DirectMemoryAccessField> _eraseMethod, Action<int, Memory, List<byte>> _writeMethod) : base(_name)
		{
			this.Title = _title;
            availableMemories = new Dictionary<int, Memory>(4);
            availableMemories.Add((int)eFlashType.INTERNAL_FLASH, new InternalFlash());
            availableMemories.Add((int)eFlashType.EXTERNAL_FLASH, new ExternalFlash());
            availableMemories.Add((int)eFlashType.CPU_MEMORY, new CpuMemory());
            availableMemories.Add((int)eFlashType.CPU_FRAM, new CpuFram());
            availableMemories.Add((int)eFlashType.PS_AD_EEPROM, new PsAdEeprom());
            availableMemories.Add((int)eFlashType.HMI_EEPROM, new HmiEeprom());
            availableMemories.Add((int)eFlashType.ASIF_EEPROM, new AsifEeprom());
			// Key 0 must exist among the eFlashType values added above, or this lookup throws; it
			// matches the combo box's initial index 0.
			this.selectedMemory = availableMemories[0];
			this.readMethod = _readMethod;
			this.eraseMethod = _eraseMethod;
			this.writeMethod = _writeMethod;
		}
		#endregion

		#region "Public Functions / Properties"
		/// <summary>
		/// create the UI components
		/// </summary>
		/// <param name="y">the y-position where the components are placed</param>
		public override void CreateUI(int y)
		{

			base.CreateFrame(y);

			this.titleUI = new Label();
			this.titleUI.Text = Strings.T("Start address");
			this.titleUI.Font = Fonts.f1;
			this.titleUI.ForeColor = Colors.seltelorRed;
			this.titleUI.Location = new System.Drawing.Point(30, pos);
			this.titleUI.AutoSize = true;

			this.addressUI = new TextBox();
			this.addressUI.Text = "0x000000";
			this.addressUI.Font = new Font("Consolas", 10);
			this.addressUI.ForeColor = System.Drawing.Color.Black;
			this.addressUI.BackColor = Colors.controlBackground;
			this.addressUI.Location = new System.Drawing.Point(200, pos - 6);
			this.addressUI.Size = new Size(135, 20);
			this.addressUI.ReadOnly = false;
			this.addressUI.Leave += new System.EventHandler(this.addressUI_Leave);
			this.addressUI.KeyDown += new System.Windows.Forms.KeyEventHandler(this.addressUI_KeyDown);

			this.btn_left = new Button();
			this.btn_left.Font = Fonts.f1;
			this.btn_left.Text = "<";
			this.btn_left.ForeColor = System.Drawing.Color.Black;
			this.btn_left.Cursor = Cursors.Hand;
			// Each button is placed from the right edge of the one before, so resizing one shifts
			// the rest of the row.
			this.btn_left.Location = new System.Drawing.Point(this.addressUI.Location.X + this.addressUI.Width, pos - 6);
			this.btn_left.Size = new Size(25, 23);
			this.btn_left.Click += new System.EventHandler(this.btnLeft_Click);

			this.btn_right = new Button();
			this.btn_right.Font = Fonts.f1;
			this.btn_right.Text = ">";
			this.btn_right.ForeColor = System.Drawing.Color.Black;
			this.btn_right.Cursor = Cursors.Hand;
			this.btn_right.Location = new System.Drawing.Point(this.btn_left.Location.X + this.btn_left.Width, pos - 6);
			this.btn_right.Size = new Size(25, 23);
			this.btn_right.Click += new System.EventHandler(this.btnRight_Click);

			this.updateButton = new Button();
			this.updateButton.Image = Properties.Resources.refresh;
			this.updateButton.BackgroundImageLayout = ImageLayout.Center;
			this.updateButton.Cursor = Cursors.Hand;
			this.updateButton.Location = new System.Drawing.Point(this.btn_right.Location.X + this.btn_right.Width, pos - 6);
			this.updateButton.Size = new Size(25, 23);
			this.updateButton.Click += new System.EventHandler(this.UpdateButton_Click);

			this.selectionUI = new ComboBox();
			this.selectionUI.Font = Fonts.f1;
			this.selectionUI.ForeColor = System.Drawing.Color.Black;
			this.selectionUI.BackColor = Colors.controlBackground;
			this.selectionUI.Location = new System.Drawing.Point(421, pos - 5);
			this.selectionUI.Width = 122;
			this.selectionUI.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach(Memory memory in this.availableMemories.Values)
            {
                this.selectionUI.Items.Add(memory.Name);
            }
            // The index is set before the handler is attached, so this does not trigger a read;
            // the read happens at the end of CreateUI.
            this.selectionUI.SelectedIndex = 0;
			this.selectionUI.SelectedIndexChanged += new System.EventHandler(this.selectionUI_SelectedIndexChanged);

			this.mapButton = new Button();
			this.mapButton.Font = Fonts.f1;
			this.mapButton.Text = Strings.T("Map file");
			this.mapButton.ForeColor = System.Drawing.Color.Black;
			this.mapButton.Cursor = Cursors.Hand;
			this.mapButton.Location = new System.Drawing.Point(this.selectionUI.Location.X + this.selectionUI.Width + 4, pos - 6);
			this.mapButton.Size = new Size(65, 23);
			this.mapButton.Click += new System.EventHandler(this.mapButton_Click);

			#region "Direct DataAccess UI's"
			this.dataLabel = new Label();
			this.dataLabel.Text = Strings.T("Data (byte)");
			this.dataLabel.Font = Fonts.f1;
			this.dataLabel.ForeColor = Colors.seltelorRed;
			this.dataLabel.Location = new System.Drawing.Point(200, UIParameters.LINEGAP + pos);
			this.dataLabel.AutoSize = true;

			this.dataUI = new TextBox();
			this.dataUI.Text = "0x"+this.data.ToString("X2");
			this.dataUI.Font = new Font("Consolas", 10);
			this.dataUI.ForeColor = System.Drawing.Color.Black;
			this.dataUI.BackColor = Colors.controlBackground;
			this.dataUI.Location = new System.Drawing.Point(this.dataLabel.Location.X + 80, UIParameters.LINEGAP + pos - 6);
			this.dataUI.Size = new Size(35, 20);
			this.dataUI.ReadOnly = false;
			this.dataUI.Leave += new System.EventHandler(this.data_Leave);

			this.lengthLabel = new Label();
			this.lengthLabel.Text = Strings.T("Length");
			this.lengthLabel.Font = Fonts.f1;
			this.lengthLabel.ForeColor = Colors.seltelorRed;
			this.lengthLabel.Location = new System.Drawing.Point(this.dataUI.Location.X + this.dataUI.Width+13, UIParameters.LINEGAP + pos);
			this.lengthLabel.AutoSize = true;

			this.lengthUI = new TextBox();
			this.lengthUI.Text = this.length.ToString();
			this.lengthUI.Font = new Font("Consolas", 10);
			this.lengthUI.ForeColor = System.Drawing.Color.Black;
			this.lengthUI.BackColor = Colors.controlBackground;
			this.lengthUI.Location = new System.Drawing.Point(this.lengthLabel.Location.X + 47, UIParameters.LINEGAP + pos - 6);
			this.lengthUI.Size = new Size(35, 20);
			this.lengthUI.ReadOnly = false;
			this.lengthUI.Leave += new System.EventHandler(this.size_Leave);

			this.writeButton = new Button();
			this.writeButton.Font = Fonts.f1;
			this.writeButton.Text = Strings.T("Fill");
			this.writeButton.ForeColor = System.Drawing.Color.Black;
			this.writeButton.Cursor = Cursors.Hand;
			this.writeButton.Location = new System.Drawing.Point(420, UIParameters.LINEGAP + pos - 6);
			this.writeButton.Size = new Size(57, 23);
			this.writeButton.Click += new System.EventHandler(this.writeButton_Click);

			this.eraseButton = new Button();
			this.eraseButton.Font = Fonts.f1;
			this.eraseButton.Text = Strings.T("Erase");
			this.eraseButton.ForeColor = System.Drawing.Color.Black;
			this.eraseButton.Cursor = Cursors.Hand;
			this.eraseButton.Location = new System.Drawing.Point(this.writeButton.Location.X + this.writeButton.Width + 10, UIParameters.LINEGAP + pos - 6);
			this.eraseButton.Size = new Size(57, 23);
			this.eraseButton.Click += new System.EventHandler(this.eraseButton_Click);
			#endregion

			// The dump box starts at the third row and is MEMORY_READ_GAP minus one LINEGAP high,
			// room for the 16 lines Update writes.
			this.readUI = new TextBox();
			this.readUI.Font = new Font("Consolas", 9);
			this.readUI.Location = new System.Drawing.Point(32, 3 * UIParameters.LINEGAP);
			this.readUI.Multiline = true;
			this.readUI.ReadOnly = true;
			this.readUI.Size = new Size(580, MEMORY_READ_GAP - UIParameters.LINEGAP);
			this.readUI.BackColor = Color.White;

			#region "Map UI's"
			// The map controls are built here but not added to BoxUI; ActivateMapUI adds them when
			// a map file is chosen.
			this.mapTitleUI = new Label();
			this.mapTitleUI.Text = Strings.T("Map sections / symbols");
			this.mapTitleUI.Font = Fonts.f1;
			this.mapTitleUI.ForeColor = Colors.seltelorRed;
			this.mapTitleUI.Location = new System.Drawing.Point(30, UIParameters.LINEGAP+pos);
			this.mapTitleUI.AutoSize = true;

			this.mapSectionsUI = new ComboBox();
			this.mapSectionsUI.Font = Fonts.f1;
			this.mapSectionsUI.ForeColor = System.Drawing.Color.Black;
			this.mapSectionsUI.BackColor = Colors.controlBackground;
			this.mapSectionsUI.Location = new System.Drawing.Point(200, UIParameters.LINEGAP + pos - 5);
			this.mapSectionsUI.Width = 210;
			this.mapSectionsUI.DropDownStyle = ComboBoxStyle.DropDownList;
			this.mapSectionsUI.SelectedIndexChanged += new System.EventHandler(this.mapSectionsUI_SelectedIndexChanged);

			this.mapSymbolsUI = new ComboBox();
			this.mapSymbolsUI.Font = Fonts.f1;
			this.mapSymbolsUI.ForeColor = System.Drawing.Color.Black;
			this.mapSymbolsUI.BackColor = Colors.controlBackground;
			this.mapSymbolsUI.Location = new System.Drawing.Point(420, UIParameters.LINEGAP + pos - 5);
			this.mapSymbolsUI.Width = 192;
			this.mapSymbolsUI.DropDownStyle = ComboBoxStyle.DropDownList;
			// Starts disabled until a section fills it, but the Enabled setter later enables it
			// together with the other controls.
			this.mapSymbolsUI.Enabled = false;
			this.mapSymbolsUI.SelectedIndexChanged += new System.EventHandler(this.mapSymbolsUI_SelectedIndexChanged);
			this.mapSymbolsUI.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mapSymbolsUI_KeyDown);
			#endregion

			#region "Update UI"
			// Only the address row, the fill/erase row and the dump box are shown at first.
			this.BoxUI.Controls.Add(this.titleUI);
			this.BoxUI.Controls.Add(this.addressUI);
			this.BoxUI.Controls.Add(this.eraseButton);
			this.BoxUI.Controls.Add(this.btn_left);
			this.BoxUI.Controls.Add(this.btn_right);
			this.BoxUI.Controls.Add(this.writeButton);
			this.BoxUI.Controls.Add(this.updateButton);
			this.BoxUI.Controls.Add(this.readUI);
			this.BoxUI.Controls.Add(this.selectionUI);
			this.BoxUI.Controls.Add(this.mapButton);

			this.BoxUI.Controls.Add(this.dataLabel);
			this.BoxUI.Controls.Add(this.dataUI);
			this.BoxUI.Controls.Add(this.lengthLabel);
			this.BoxUI.Controls.Add(this.lengthUI);
			#endregion

            // Two control rows, the dump area and a 20 pixel margin.
            this.BoxUI.Height = 2 * UIParameters.LINEGAP + MEMORY_READ_GAP+20;

			// First read uses address 0, length 256 and the memory at index 0.
			this.Read();
		}

		/// <summary>
		/// Update the output window with togiven Epm data content
		/// </summary>
		/// <param name="payData">Array that holds the read data that is displayed in the output window - Address range (Epm) must match its length</param>
		public void Update(byte[] payData)
		{
            
            // At most 16 lines of 16 bytes are drawn, so only the first 256 bytes of a longer
            // array appear.
            this.readUI.Clear();

            for (int readPos = 0, lineNumber = 0; lineNumber < 16 && readPos < payData.Length; lineNumber++)
			    {
                    // Line label is address plus 16 per line, padded to 8 hex digits; for address
                    // 0x100 the third line reads "0x00000120".
                    string line = "0x" + ((address + (lineNumber * 16)).ToString("X2").PadLeft(8,'0')) + " : ";
				    string binValue = "";
				    string charValue = "";

                    for (int singlePos = 0; singlePos < 16 && readPos < payData.Length; readPos++, singlePos++)
                    {
					    // This index always equals readPos, since both advance together one byte
					    // at a time.
					    byte singleValue = payData[(lineNumber * 16) + singlePos];

					    binValue += singleValue.ToString("X2") + " ";
					    // Bytes below 32 show as '.', others become the character with that code
					    // point, so 0x41 shows "A".
					    charValue += (singleValue >= 32 ? Char.ConvertFromUtf32(singleValue) : ".");
                    }
				    // 48 is 16 bytes times three characters, which keeps the text column aligned
				    // on a short last line.
				    line += binValue.PadRight(48) + ": " + charValue;

				    this.readUI.AppendText(line);

				    // No newline after the 16th line; a shorter array still ends with a newline
				    // after its last line.
				    if (lineNumber < 15) 
				    {
					    readUI.AppendText(Environment.NewLine);
				    }
			    }
			
			// Rendering finishes by re-enabling the controls through the Enabled setter.
			this.Enabled = true;
		}

        /// <summary>
        /// Update UI for memory map
        /// </summary>
        /// <param name="address">Start address of the selected map entry</param>
        /// <param name="length">Length of the selected map entry</param>
		public void ReadMapParameter(int address, int length)
        {
            // Values are taken as given, not checked against MaxReadLength or the memory size.
            this.address = address;
            this.length = length;
            UpdateAddressUI();
            // Changing the index runs selectionUI_SelectedIndexChanged, which reads once itself,
            // and the read below runs again. The map values survive only because mapMode is true;
            // outside map mode the handler resets address to 0 and length to MaxReadLength first.
            if (this.selectionUI.SelectedIndex != (int)eFlashType.CPU_MEMORY)
            {
                this.selectionUI.SelectedIndex = (int)eFlashType.CPU_MEMORY;
            }
            this.Read();
        }
		#endregion

		#region "Enable state"
		/// <summary>
		/// Enable/Disable control
		/// </summary>
		public bool Enabled
		{
			set
			{
				// All of these get the same value in one chained assignment.
				this.writeButton.Enabled = this.selectionUI.Enabled = this.mapSectionsUI.Enabled = this.updateButton.Enabled = this.mapButton.Enabled = this.mapSymbolsUI.Enabled = value;

				// In map mode the map supplies the address, so manual address entry and stepping
				// stay off.
				this.addressUI.Enabled = this.btn_left.Enabled = this.btn_right.Enabled = !this.mapMode && value;
				// Erase is offered only for memories whose ClearNeeded is true.
				this.eraseButton.Enabled = value && this.selectedMemory.ClearNeeded;
			}
		}
		#endregion

		#region "Private functions"
		private void mapSymbolsUI_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				// Return re-applies the current symbol even when the index did not change.
				this.itsMemoryMap.SymbolSelected(this.mapSymbolsUI.SelectedIndex, this);
			}
		}

		private void mapButton_Click(object sender, System.EventArgs e)
		{
			// Cancelling returns with any earlier map and the current mode left as they were.
			using (var fileDialog = new OpenFileDialog())
			{
				fileDialog.Filter = "MAP files|*.map.xml";
				if (fileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				this.mapPath = fileDialog.FileName;
			}

			// Each pick loads a new MemoryMap, replacing the previous one.
			this.itsMemoryMap = new MemoryMap(this.mapPath);
			this.ActivateMapUI();
			this.UpdateMapSectionsUI();
			// Opens the section list so the user can pick a section next.
			this.mapSectionsUI.DroppedDown = true;
			this.mapSectionsUI.Focus();
		}
		
		private void ActivateMapUI()
		{
			// Guard keeps the map controls from being added twice.
			if (this.mapMode) return;

			this.mapMode = true;
			this.BoxUI.Controls.Remove(this.dataLabel);
			this.BoxUI.Controls.Remove(this.dataUI);
			this.BoxUI.Controls.Remove(this.lengthLabel);
			this.BoxUI.Controls.Remove(this.lengthUI);
			this.BoxUI.Controls.Remove(this.writeButton);
			this.BoxUI.Controls.Remove(this.eraseButton);

			this.BoxUI.Controls.Add(this.mapSectionsUI);
			this.BoxUI.Controls.Add(this.mapSymbolsUI);
			this.BoxUI.Controls.Add(this.mapTitleUI);
		}

		private void ActivateFlashWriteUI()
		{
			// No guard; this runs on every non-CPU selection, also when map mode was already off.
			this.mapMode = false;

			this.BoxUI.Controls.Remove(this.mapSectionsUI);
			this.BoxUI.Controls.Remove(this.mapSymbolsUI);
			this.BoxUI.Controls.Remove(this.mapTitleUI);

			this.BoxUI.Controls.Add(this.dataLabel);
			this.BoxUI.Controls.Add(this.dataUI);
			this.BoxUI.Controls.Add(this.lengthLabel);
			this.BoxUI.Controls.Add(this.lengthUI);
			this.BoxUI.Controls.Add(this.writeButton);
			this.BoxUI.Controls.Add(this.eraseButton);
		}

		private void mapSymbolsUI_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index is -1 when the list is cleared or has no selection.
			if (this.mapSymbolsUI.SelectedIndex < 0) return;
			this.itsMemoryMap.SymbolSelected(this.mapSymbolsUI.SelectedIndex, this);
		}

		private void mapSectionsUI_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.mapSectionsUI.SelectedIndex < 0) return;

			// SectionSelected is given the symbol list, then that list is opened for the next
			// choice.
			this.itsMemoryMap.SectionSelected(this.mapSectionsUI.SelectedIndex, this.mapSymbolsUI);
			this.mapSymbolsUI.DroppedDown = true;
			this.mapSymbolsUI.Focus();
		}
		/// <summary>
		/// Update value after flash selection
		/// </summary>
		private void selectionUI_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Combo box index is used directly as the dictionary key.
			this.selectedMemory = this.availableMemories[this.selectionUI.SelectedIndex];

			// In map mode the address and length come from the map entry, so they are not reset
			// here while CPU memory is chosen. Any other memory leaves map mode below, so its
			// window starts at 0 as well.
			if (!this.mapMode || this.selectionUI.SelectedIndex != (int)eFlashType.CPU_MEMORY)
			{
				// MaxReadLength now reflects the new memory; a page size of 64 gives a length of
				// 64.
				this.length = this.MaxReadLength;
				this.lengthUI.Text = this.length.ToString();
				this.address = 0;
				this.UpdateAddressUI();
			}

			this.Read();
            // Only leaving CPU memory switches back to the fill/erase row; selecting CPU memory
            // never enters map mode, only the map button does.
            if(this.selectionUI.SelectedIndex != (int)eFlashType.CPU_MEMORY)
            {
                this.ActivateFlashWriteUI();
            }
		}

		/// <summary>
		/// local helper:read buffer/flash size in digits
		/// </summary>
		private void size_Leave(object sender, EventArgs e)
		{
			try
			{
				// Negative text fails with OverflowException and empty or non-digit text with
				// FormatException; 0 is accepted.
				uint value = uint.Parse(this.lengthUI.Text);
				// With a page size of 64, entering 100 reports an error and keeps the old length.
				if (value > this.MaxReadLength)
				{
					throw new OverflowException(Strings.T("The maximal length for the selected memory is {0}", this.MaxReadLength));
				}

				this.length = (int)value;
			}
			catch (FormatException fe)
			{
				MainForm.FormatError(fe.Message);
			}
			catch (OverflowException oe)
			{
				MainForm.FormatError(oe.Message);
			}
			// Rewriting the text restores the stored length after invalid input.
			this.lengthUI.Text = this.length.ToString();
		}

		/// <summary>
		/// local helper:write input in hex digits
		/// </summary>
		private void data_Leave(object sender, EventArgs e)
		{
			try
			{
				// Only a lowercase "0x" prefix selects hex, so "0XFF" falls to the decimal parse
				// and fails; "0x1FF" or 256 overflow a byte.
				byte value = this.dataUI.Text.StartsWith(("0x")) ? byte.Parse(this.dataUI.Text.Substring(2), System.Globalization.NumberStyles.HexNumber) : byte.Parse(this.dataUI.Text);
				this.data = value;
			}
			catch (FormatException fe)
			{
				MainForm.FormatError(fe.Message);
			}
			catch (OverflowException oe)
			{
				MainForm.FormatError(oe.Message);
			}
			// Shows the stored byte as "0xNN", reverting invalid input and normalising decimal
			// input such as 10 to "0x0A".
			this.UpdateDataUI();
		}

		/// <summary>
		/// local helper: fill the selected range with the data byte
		/// </summary>
		private void writeButton_Click(object sender, EventArgs e)
		{
			this.Write();
		}

		private void UpdateButton_Click(object sender, EventArgs e)
		{
			this.Read();
		}

		/// <summary>
		/// local helper: clears selected memory
		/// </summary>
		private void eraseButton_Click(object sender, EventArgs e)
		{
			// Reads after erasing so the dump shows the result.
			this.Erase();
			this.Read();
		}

		private void addressUI_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// Moving focus raises addressUI's Leave, which parses the typed address before
				// Read uses it.
				this.btn_right.Focus();
				this.Read();
			}
		}

		/// <summary>
		/// local helper: read raw data before the given address
		/// </summary>
		private void btnLeft_Click(object sender, EventArgs e)
		{
			int size = this.MaxReadLength;
			// Stepping below 0 wraps to the last full window; with size 0x10000, step 256 and
			// address 0x80 the new address is 0xFF00.
			if (this.address - size < 0)
			{
				this.address = selectedMemory.Size - size;
			}
			else
			{
				this.address -= this.MaxReadLength;
			}
			this.UpdateAddressUI();
			this.Read();
		}

		/// <summary>
		/// local helper: read raw data at the next address
		/// </summary>
		private void btnRight_Click(object sender, EventArgs e)
		{
			int size = this.MaxReadLength;
			// pos is the end of the next window; it wraps to 0 once that passes the memory size,
			// e.g. 0xFF00 + 512 > 0x10000, while 0xFE00 steps on to 0xFF00. The pos < 0 test
			// catches int overflow.
			int pos = this.address + 2 * size;
			
			if (pos > this.selectedMemory.Size || pos < 0)
			{
				this.address = 0;
			}
			else
			{
				this.address += size;
			}

			this.UpdateAddressUI();
			this.Read();
		}

		/// <summary>
		/// local helper: read raw data from the given address
		/// </summary>
		private void addressUI_Leave(object sender, EventArgs e)
		{
			try
			{
				// Text with a "0x" prefix is parsed as hex, anything else as decimal.
				int value = this.addressUI.Text.StartsWith(("0x")) ? int.Parse(this.addressUI.Text.Substring(2), System.Globalization.NumberStyles.HexNumber) : int.Parse(this.addressUI.Text);
				// The uint cast turns negative values into huge ones so they fail too; the limit
				// keeps a full window inside memory, 0xFF00 for a size of 0x10000 and 256-byte
				// reads.
				if ((uint)value > this.selectedMemory.Size - this.MaxReadLength)
				{
					throw new FormatException(Strings.T("The given address is out of the current memory's address range"));
				}

				this.address = value;
			}
			catch (FormatException fe )
			{
				MainForm.FormatError(fe.Message);
			}
			catch (OverflowException oe )
			{
				MainForm.FormatError(oe.Message);
			}
			// Rewriting the text restores the stored address after invalid input and normalises
			// its format.
			this.UpdateAddressUI();
		}

		private void Read()
		{
			this.readMethod(this);
		}

		private void Write()
		{
			List<byte> payData = new List<byte>();
			// length 0 builds an empty list, which is still passed to writeMethod.
			for (int i = 0; i < this.length; i++)
			{
				payData.Add(this.data);
			}

			// Address and memory go to the callback as arguments, not through this field.
			this.writeMethod(this.address, this.FlashType, payData);
		}

		private void Erase()
		{
			this.eraseMethod(this);
		}

		private void UpdateMapSectionsUI()
		{
			this.itsMemoryMap.UpdateSections(this.mapSectionsUI);
		}

		private void UpdateAddressUI()
		{
			// Digits = ceil(log2(size) / 4): size 0x10000 gives 4 digits, 0x20000 gives 5. PadLeft
			// never truncates longer values.
			int numDigits = Convert.ToInt32(Math.Ceiling(Math.Log(selectedMemory.Size, 2) / 4));
			this.addressUI.Text = "0x" + this.address.ToString("X2").PadLeft(numDigits,'0');
		}

		private void UpdateDataUI()
		{
			this.dataUI.Text = "0x" + this.data.ToString("X2");
		}

		# endregion

		#region "Public Properties"
		/// <summary>
		/// Memory address which is used for massive write/read operations
		/// </summary>
		public int Address
		{
			get { return this.address; }
		}

		/// <summary>
		/// Selected memory configuration
		/// </summary>
		public Memory FlashType
		{
			get { return this.selectedMemory; }
		}

		/// <summary>
		/// The length of the memory range that will be used in massive write/read operations
		/// </summary>
		public int Length
		{
			// May exceed MaxReadLength after ReadMapParameter, which sets it without a check.
			get
			{
				return this.length;
			}
		}
        private int MaxReadLength
        {
            get
            {
                // Smaller of page size and 256: a page size of 64 gives 64, 512 gives 256.
                if(this.selectedMemory.PageSize < MAX_READ_LENGTH)
                {
                    return this.selectedMemory.PageSize;
                }
                return MAX_READ_LENGTH;
            }
        }
		#endregion
	}
}
