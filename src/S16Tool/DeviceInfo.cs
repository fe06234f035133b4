/*
 * Reads a device description XML file with one forward-only XmlTextReader, checks its content and
 * builds the parameter, online and event parts of the MainForm UI as it goes. BuildDevice looks
 * for the protection element, XmlProtection checks its attributes and hands each child section to
 * a reader method that consumes nodes up to its own end tag, and those methods call per-element
 * readers in turn. All of them share the xml reader, and each reports a failure by setting error
 * and returning false up the chain. Once the structure is read, SetLanguage reopens the file and
 * applies the titles of one language. The config name, date and system version taken from the
 * config element are later packed by SerializeProperties and compared against a parameters.bin
 * header by CheckHeader.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using S16Tool.Lines;

namespace S16Tool
{
	/// <summary>
	/// klass som läser in komponentens configfil och dess struktur.
	/// </summary>
	public class DeviceInfo
	{
		/// <summary>
		/// The "undefined" values only last until the first build, because XmlProtection and
		/// XmlConfig first clear their fields to empty and then fill them from attributes, so after
		/// a failed build they can be empty.
		/// </summary>
		String vendor = "undefined";			// tillverkaruppgifter
        String family = "undefined";
        String version = "undefined";			// device description version
        String config = "undefined";			// konfigurationsfilens namn
        String date = "undefined";				// konfigurationsfilens datum
        String systemVersion = "undefined";		// aktuell systemversion

        /// <summary>
        /// Filled by GetLanguages with one langid per language element; null means no language
        /// element has been seen.
        /// </summary>
        private String[] languages;				// alla språk som stöds av komponentens configfil
        
        readonly MainForm mf;					// referens till alla komponenters interface
		/// <summary>
		/// Shared by every reader method below, and each method leaves it positioned where its
		/// caller continues reading. SetLanguage replaces it with a fresh reader on the same file.
		/// </summary>
		XmlTextReader xml;						// .NET XML-Reader
		
		/// <summary>
		/// Set by whichever method fails; BuildDevice copies it into its errormessage argument.
		/// </summary>
		String error = "";						// ev felmeddelande
        
		/// <summary>
		/// Initializes a new instance of the DeviceInfo class
		/// </summary>
		/// <param name="_mainform">alla komponenters gränssnitt</param>
		public DeviceInfo(MainForm _mainform)
		{
			mf = _mainform;
        }

        /// <summary>
        /// Name of the configuration
        /// </summary>
        public String ConfigName
        {
            get { return config; }
        }

        /// <summary>
        /// Date of the configuration
        /// </summary>
        public String ConfigDate
        {
            get { return date; }
        }

        /// <summary>
        /// Vendor of the device
        /// </summary>
        public String VendorName
        {
            get { return vendor; }
        }

        /// <summary>
        /// Device family
        /// </summary>
        public String DeviceFamily
        {
            get { return family; }
        }

        /// <summary>
        /// Current system version
        /// </summary>
        public String SystemVersion
        {
            get { return systemVersion; }
        }

        #region xml reader and UI generator and validity test
        #region public methods
        /// <summary>
		/// Build the structure of the DeviceTool from XML descriptor file
		/// </summary>
        /// <param name="device_id">path to xml description file</param>
		/// <returns>true if the xml file is OK</returns>
		/// <param name="errormessage">test result</param>
		public bool BuildDevice(String device_id, ref String errormessage)
		{
			// Both are reset so that an error text or a language list from an earlier build cannot
			// carry into this one. Without clearing languages, a file lacking a languages section
			// would pass with the earlier list.
			error = "";
			languages = null;

			xml = new XmlTextReader(device_id);
			// With no resolver, the reader does not fetch external resources such as DTDs
			// referenced by the file.
			xml.XmlResolver = null;
			try
			{		
				while (xml.Read())
				{		
                    // Only the first protection element is processed, because every branch inside
                    // returns.
                    if ((xml.NodeType == XmlNodeType.Element) && (xml.Name == "protection")) 
					{                       
						// SetLanguage runs only if the whole structure parsed, and on success the
						// language pass has already closed the reader.
						if (XmlProtection() && SetLanguage(device_id))
                            return true;                            
						// For a failure inside protection, mf.DestroyConfigUI is called, the
						// recorded error text is returned and the reader is closed.
						mf.DestroyConfigUI();							
						errormessage = error;
						xml.Close();						
						return false;					
					}				
				}			
			}
			catch (XmlException ex)
			{				
				// For malformed XML, the message is built from the exception's line number and
				// text and starts with a comma.
				errormessage = ", in line " + ex.LineNumber.ToString() + ": " + ex.Message;
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException)
			{
				// These exceptions come from int.Parse, float.Parse and Convert.ToInt32 on
				// attribute values in XmlPar, XmlOnl and XmlMxRow. Other exception types are not
				// caught here.
				errormessage = Environment.NewLine + ex.Message;
			}

			// This is reached after an exception, or when the file has no protection element; in
			// the latter case errormessage is left unchanged.
			mf.DestroyConfigUI();
			xml.Close();
			return false; 		
		}

        /// <summary>
        /// Serialize the current validated xml file that we can pass it to the S16
        /// </summary>
        /// <returns>bytearray</returns>
        public Byte[] SerializeProperties()
        {
            // systemVersion must have at least three dot-separated parts. Only the first and third
            // parts are written, and CheckHeader restores the middle one as a fixed 9. For
            // example, "3.9.12" gives the shorts 3 and 12, which are the bytes 03 00 0C 00 on a
            // little-endian machine.
            String[] ver = systemVersion.Split(".".ToCharArray());
            List<byte> data = new List<byte>();

            // device description design version consist of 4 bytes
            data.AddRange(System.BitConverter.GetBytes(short.Parse(ver[0])));
            data.AddRange(System.BitConverter.GetBytes(short.Parse(ver[2])));

            // HDR UTC date consist of 16 bytes
            data.AddRange(System.BitConverter.GetBytes(short.Parse(date.Substring(0, 4))));
            // The date is cut by fixed positions of the form YYYY-MM-DD hh:mm:ss.fff: year from 0,
            // month from 5, day from 8, hour from 11, minute from 14, second from 17 and the
            // fraction from 20 to the end. Each part is stored as a 2-byte short.
            data.AddRange(System.BitConverter.GetBytes(short.Parse(date.Substring(5, 2))));
            // Two zero bytes sit between month and day, and CheckHeader skips this slot (offset 12
            // in the file) when it rebuilds the date.
            data.AddRange(new Byte[] { 0, 0 });
            data.AddRange(System.BitConverter.GetBytes(short.Parse(date.Substring(8, 2))));
            data.AddRange(System.BitConverter.GetBytes(short.Parse(date.Substring(11, 2))));
            data.AddRange(System.BitConverter.GetBytes(short.Parse(date.Substring(14, 2))));
            data.AddRange(System.BitConverter.GetBytes(short.Parse(date.Substring(17, 2))));
            // The fraction takes all remaining characters. CheckHeader formats it back with three
            // digits, so a fraction written as "5" comes back as "005" and no longer matches.
            data.AddRange(System.BitConverter.GetBytes(short.Parse(date.Substring(20, date.Length - 20))));

            // device description name consists of up to 104 bytes
            data.AddRange(System.Text.Encoding.UTF8.GetBytes(config));
            // The name is zero-padded to a fixed 104 bytes, so its UTF-8 form may not exceed 104
            // bytes. CheckHeader trims the trailing zeros again.
            data.AddRange(new Byte[104 - System.Text.Encoding.UTF8.GetByteCount(config)]);

            // The result is 124 bytes in all: 4 version, 16 date and 104 name. CheckHeader expects
            // the same layout at offsets 4 to 127 of parameters.bin, after a 4-byte total length.
            return data.ToArray();
        }

        /// <summary>
        /// Validate the parameters.bin file from the S16
        /// </summary>
        /// <param name="paramFile">the file</param>
        /// <returns>true if config file and parameters.bin are of the same config type</returns>
        public bool CheckHeader(Byte[] paramFile)
        {
            // check the ioSize
            Int32 _size = BitConverter.ToInt32(paramFile, 0);
            // The first Int32 is the file's own total length. The checks below run in order, and
            // the first mismatch is logged and returns false.
            if (_size != paramFile.Length)
            {
                Log.General(Strings.T("Invalid parameters.bin file. Expected length is {0} bytes but was {1} bytes", _size, paramFile.Length));
                return false;
            }

            // check config versions
            String _systemVersion = BitConverter.ToUInt16(paramFile, 4).ToString("D1") + ".9." + BitConverter.ToUInt16(paramFile, 6).ToString("D1");
            if (systemVersion != _systemVersion)
            {
                Log.General(Strings.T("Config. versions do not match. Expected: {0}, but was: {1}", systemVersion, _systemVersion));
                return false;
            }

            // check config generation date
            String _date = BitConverter.ToUInt16(paramFile, 8).ToString("D4") + "-" + BitConverter.ToUInt16(paramFile, 10).ToString("D2") + "-" +
                          BitConverter.ToUInt16(paramFile, 14).ToString("D2") + " " + BitConverter.ToUInt16(paramFile, 16).ToString("D2") + ":" +
                          BitConverter.ToUInt16(paramFile, 18).ToString("D2") + ":" + BitConverter.ToUInt16(paramFile, 20).ToString("D2") + "." +
                          BitConverter.ToUInt16(paramFile, 22).ToString("D3");
            // Offset 12 holds the zero pad from SerializeProperties and is skipped. Because of the
            // padded formats (D4, D2, D3), the XML date must already be written with the same
            // widths to compare equal.
            if (date != _date)
            {
                Log.General(Strings.T("Config. generation dates do not match. Expected: {0}, but was: {1}", date, _date));
                return false;
            }

            // check the config description name
            String _config = System.Text.Encoding.UTF8.GetString(paramFile, 24, 104).TrimEnd(new Char[] { '\0' });
            // The name is the 104 bytes from offset 24, decoded as UTF-8, with the zero padding
            // removed before comparing.
            if (_config != config)
            {
                Log.General(Strings.T("Config, names do not match. Expected: {0}, but was: {1}", config, _config));
                return false;
            }

            return true;
        }
		#endregion		


		/// <summary>
		/// Läser in pro-elementet i configfilen
		/// </summary>
		/// <returns>true om filen har ok konfiguration</returns>
		bool XmlProtection()
		{
			// Reads the attributes of the protection element itself. vendor must be non-empty, and
			// device-family must be exactly S16.
			vendor = "";
			family = "";

			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "vendor")
					vendor = xml.Value;
				if (xml.Name == "device-family")
					family = xml.Value;
			}

			if (vendor == "")
			{
				AttributeError("vendor");
				return false;
			}					
			if (family == "")
			{
				AttributeError("family");
				return false;
			}
			if (family != "S16")
			{
				error = "In line " + xml.LineNumber.ToString() + ": Wrong attribute value 'device-family'";
				return false;
			}						
			

			// The switch tests only the node name, whatever its node type. Sections whose helper
			// consumes its own end tag (languages, parameters, online, events) pass through
			// safely. config, however, is only read from its attributes, so it has to be an empty
			// element: a config end tag would reach XmlConfig again, find no attributes and fail
			// with a missing name.
			while (xml.Read())
			{								
				if ((xml.NodeType == XmlNodeType.EndElement) && (xml.Name == "protection"))										
					return true;																										

				switch (xml.Name)
				{
					case "config":
						if (!XmlConfig())
							return false;
						break;
					case "languages":
						if (!GetLanguages())
							return false;
						break;														
					case "parameters":
						if (!XmlParameters())
							return false;
						break;	
					case "online": 
						if (!XmlOnline())
							return false;
						break;
					case "events":
						if (!XmlEvents())
							return false;
						break;
				}						
			}			

			// The file ended before the protection end tag was reached.
			error = "Invalid node in xml file: \"protection\" (line " + xml.LineNumber.ToString() + ")";
			return false;															
		}

		/// <summary>
		/// Läser in config-elementet  i configfilen
		/// </summary>
		/// <returns>true om filen har ok konfiguration</returns>
		bool XmlConfig()
		{			
			// Clearing first means a missing attribute is reported even if an earlier build had
			// set it. Only presence is checked here, in the order name, version, date,
			// systemVersion; their formats matter later to SerializeProperties and CheckHeader.
			config = "";
			version = "";
			date = "";
            systemVersion = "";
			
			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "name")
					config = xml.Value;
				if (xml.Name == "version")
					version = xml.Value;
				if (xml.Name == "date")
					date = xml.Value;
				if (xml.Name == "systemVersion")
					systemVersion = xml.Value;
			}

			if (config == "")
			{
				AttributeError("name");
				return false;
			}							
			if (version == "")
			{
				AttributeError("version");
				return false;
			}							
			if (date == "")
			{
				AttributeError("date");
				return false;
			}	
			if (systemVersion == "")
			{
				AttributeError("systemVersion");
				return false;
			}				
			return true;
		}

		/// <summary>
		/// Läser in parameters-elementet i configfilen
		/// </summary>
		/// <returns>true om filen har ok konfiguration</returns>
		bool XmlParameters()
		{
			// The first end tag reached must be the one for parameters. Function elements are read
			// by helpers that consume their own end tags, so any other end tag here is an error.
			while (xml.Read())
			{												
				if (xml.NodeType == XmlNodeType.EndElement)
				{
					if (xml.Name != "parameters")															
					{
						error = "Invalid node in xml file: \"parameters\" (line " + xml.LineNumber.ToString() + ")";
						return false;
					}
					return true;
				}

				if (xml.Name == "function")							
				{
					// Only the first attribute decides: a function counts as a matrix only when
					// its first attribute is name="matrix".
					xml.MoveToNextAttribute();				
					if ((xml.Name == "name") & (xml.Value == "matrix"))
					{
						if (!XmlMatrix())
							return false;								
					}
					else
					{
						// Rewinds because XmlFunction reads from the current attribute onward with
						// a do-while loop, so it would otherwise skip the first attribute.
						xml.MoveToFirstAttribute();
						if (!XmlFunction(mf.itsParamPage))
							return false;
					}
				}										
			}			
			return false;
		}

		/// <summary>
		/// Läser in online-elementet i configfilen
		/// </summary>
		/// <returns>true om filen har ok konfiguration</returns>
		bool XmlOnline()
		{
			// The same end-tag rule as in XmlParameters applies here, for the online section.
			while (xml.Read())
			{												
				if (xml.NodeType == XmlNodeType.EndElement)
				{
					if (xml.Name != "online")															
					{
						error = "Invalid node in xml file: \"online\" (line " + xml.LineNumber.ToString() + ")";
						return false;
					}
					return true;
				}
				if (xml.Name == "function")							
				{																		
					if (!XmlOnlFunction())
						return false;												
				}										
			}			
			return false;
		}

		bool XmlEvents()
		{
            // Any Events object from an earlier build gets RemoveUI before a new Events and a new
            // EventTemplate replace it, so templates from two files are not mixed.
            if (mf.events != null)
                mf.events.RemoveUI();

			mf.events = new Events(mf.events_container);
            mf.eventTemplate = new EventTemplate();

			while (xml.Read())
			{								
				if (xml.NodeType == XmlNodeType.EndElement)
				{
					if (xml.Name != "events")															
					{
						error = "Invalid node in xml file: \"events\" (line " + xml.LineNumber.ToString() + ")";
						return false;
					}
					return true;															
				}
				if ((xml.Name == "event") && (!XmlEvent()))							
					return false;																
			}			
			return false;
		}

		bool XmlFunction(FunctionPage page)
		{
			String fname = "";
			Boolean act = true;			

			// active defaults to true, and any value other than "1" turns it off.
			do
			{
				if (xml.Name == "name")
					fname = xml.Value;
 
				if (xml.Name == "active")
				{
					if (xml.Value == "1")
						act = true;
					else
						act = false;
				}
			} while (xml.MoveToNextAttribute()); 

			if (fname == "")
			{
				AttributeError("name");
				return false;
			}					

			// The fieldset goes onto the page before its par lines are read, so after a later
			// failure it is already there when BuildDevice calls DestroyConfigUI.
			ParFieldset fs = new ParFieldset(fname, act);			
			page.AddFunction(fs);					

			while (xml.Read())
			{								
				if (xml.NodeType == XmlNodeType.EndElement)
				{
					if (xml.Name != "function")															
					{
						error = "Invalid node in xml file: \"function\" (line " + xml.LineNumber.ToString() + ")";
						return false;
					}
					return true;															
				}
				// par elements are read from their attributes only, so they must be empty
				// elements; a par end tag would count as a wrong end tag for function.
				if ((xml.Name == "par") && (!XmlPar(fs)))							
					return false;																
			}										
			return false;					
		}

		bool XmlOnlFunction()
		{
            String fname = "";
			Boolean act = true;			

			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "name")
					fname = xml.Value;
 
				if (xml.Name == "active")
				{
					if (xml.Value == "1")
						act = true;
					else
						act = false;
				}
			} 

			if (fname == "")
			{
				AttributeError("name");
				return false;
			}					

            OnlineFieldset fs = new OnlineFieldset(fname, act);
            // Counter reset clicks on this fieldset go to mf.ResetCounterByIndex.
            fs.CounterResetClicked += mf.ResetCounterByIndex;
			mf.itsOnlinePage.AddFunction(fs);
					
			while (xml.Read())
			{								
				if (xml.NodeType == XmlNodeType.EndElement)
				{
					if (xml.Name != "function")															
					{
						error = "Invalid node in xml file: \"function\" (line " + xml.LineNumber.ToString() + ")";
						return false;
					}
					return true;															
				}
				if ((xml.Name == "onl") && (!XmlOnl(fs)))							
					return false;																
			}										
			return false;					
		}

		bool XmlPar(ParFieldset function)
		{
			String title = "";
			String stringValue = "";
			// These defaults apply when an attribute is absent: order is 1, and everything else is
			// zero or empty.
			int order = 1;
			int index = 0;
			int intMin = 0;
			int intMax = 0;			
			int intDefault = 0;
			int step = 0;
			int digits = 0;
			int typeID = 0;
			float floatMin = 0f;
			float floatMax = 0f;
			float floatDefault = 0f;
			ItemType type = ItemType.none;
			
			// Attributes are taken in document order, and min, max and default are interpreted
			// with the type known at that moment, so type must come before them. With min="1"
			// placed before type="int", the min is dropped and stays 0.
			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "name")
					title = xml.Value;
				if (xml.Name == "order")
					order = Convert.ToInt32(xml.Value);
				if (xml.Name == "index")
					index = Convert.ToInt32(xml.Value);
				if (xml.Name == "type")
				{
					if (xml.Value == "int")
						type = ItemType.integer;
					if (xml.Value == "float")
						type = ItemType.floating;
					if (xml.Value == "bool")
						type = ItemType.boolean;
					if (xml.Value == "enum")
						type = ItemType.enumeration;
					if (xml.Value == "text")
						type = ItemType.text;
				}
				// min and max apply to int and text (both store into intMin and intMax) and to
				// float; for bool and enum they are ignored.
				if (xml.Name == "min") 
				{
					switch (type)
					{						
						case ItemType.integer: intMin = int.Parse(xml.Value); break;
						case ItemType.text: intMin = int.Parse(xml.Value); break;
						// Uses the invariant culture, so a float such as 1.5 is read with a dot
						// whatever the user's culture.
						case ItemType.floating: floatMin = float.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture); break;
						default: break;
					}
				}
				if (xml.Name == "max") 
				{
					switch (type)
					{						
						case ItemType.integer: intMax = int.Parse(xml.Value); break;
						case ItemType.text: intMax = int.Parse(xml.Value); break;
						case ItemType.floating: floatMax = float.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture); break;
						default: break;
					}
				}
				// default feeds intDefault for int, bool and enum, floatDefault for float, and the
				// raw string for text.
				if (xml.Name == "default")
				{
					switch (type)
					{
						case ItemType.integer: intDefault = int.Parse(xml.Value); break;
						case ItemType.boolean: intDefault = int.Parse(xml.Value); break;
						case ItemType.enumeration: intDefault = int.Parse(xml.Value); break;
						case ItemType.floating: floatDefault = float.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture); break;										
						case ItemType.text: stringValue = xml.Value; break;
						default: break;
					}
				}
				if (xml.Name == "step")
					step = int.Parse(xml.Value);
				if (xml.Name == "digits")
					digits = int.Parse(xml.Value);
				if (xml.Name == "typeID")
					typeID = int.Parse(xml.Value);
			}

            Line line = null;            
			switch (type)
			{
                case ItemType.integer: line = new IntegerLine(title, intMin, intMax, step, intDefault, typeID, order, index); break;
                case ItemType.floating: line = new FloatLine(title, floatMin, floatMax, digits, floatDefault, typeID, order, index); break;
                case ItemType.enumeration: line = new EnumLine(title, intDefault, typeID, order, index); break;
                // Any nonzero integer default becomes true.
                case ItemType.boolean: line = new BoolLine(title, Convert.ToBoolean(intDefault), typeID, order, index); break;
                case ItemType.text: line = new TextLine(title, stringValue, intMin, intMax, typeID, order, index); break;
			}
            function.AddLine(line);

			return true;
		}	

		/// <summary>
		/// Uses the same attribute scheme as XmlPar but without limits or defaults. "cnt" gives a
		/// counter line, and text is not a recognised type here.
		/// </summary>
		bool XmlOnl(OnlineFieldset function)
		{                        
			String title = "";
			int typeID = 0;
			int digits = 0;
			int index = 0;
            int order = 1;
			ItemType type = ItemType.none;
			
			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "name")
					title = xml.Value;
				if (xml.Name == "digits")
					digits = int.Parse(xml.Value);
                if (xml.Name == "order")
                    order = Convert.ToInt32(xml.Value);
				if (xml.Name == "typeID")
					typeID = Convert.ToInt32(xml.Value);
				if (xml.Name == "index")
					index = Convert.ToInt32(xml.Value);
				if (xml.Name == "type")
				{
					if (xml.Value == "int")
						type = ItemType.integer;
					if (xml.Value == "float")
						type = ItemType.floating;
					if (xml.Value == "bool")
						type = ItemType.boolean;
					if (xml.Value == "enum")
						type = ItemType.enumeration;
					if (xml.Value == "cnt")
						type = ItemType.counter;
				}
			}

            function.AddLine(title, type, typeID, digits, order, index);
			return true;
		}

		bool XmlEvent()
		{
			String name = "";
			String title = "";
			String src = "";
			String hmi = "";				

			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "name")
					name = xml.Value;
				if (xml.Name == "title")
					title = xml.Value;
				if (xml.Name == "src")
					src = xml.Value;
				if (xml.Name == "hmi")
					hmi = xml.Value;
				// The fallback runs after every attribute, so a missing or empty title ends up as
				// the name whatever the attribute order.
				if (title == "")
					title = name;
			}

            // The event is only stored as a template here; its localized text is applied later
            // through FindSingleEventByName in XmlLanguageFunction.
            mf.eventTemplate.AddEventTemplate(name, title, src, hmi);		
			return true;
		}

		bool XmlMatrix()
		{
			Boolean act = true;			

			// Continues after the name="matrix" attribute that XmlParameters already consumed,
			// looking only for active.
			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "active") 
				{
					if (xml.Value == "1")
						act = true;
					else
						act = false;
				}
			}
			
			// Columns and rows are numbered by their order inside this function, counted across
			// every matrix it defines. For example, the third mxcol gets index 2 whichever matrix
			// it is assigned to.
			int colNum = 0;
			int rowNum = 0;
			while (xml.Read())
			{								
				if (xml.NodeType == XmlNodeType.EndElement)
				{
					if (xml.Name != "function")															
					{
						error = "Invalid node in xml file: \"function\" (line " + xml.LineNumber.ToString() + ")";
						return false;
					}
					return true;															
				}
				
				if (xml.Name == "par")							
				{
					// The par's first attribute must be type, and a par whose first attribute is
					// anything else is passed over. par must also be an empty element, because its
					// end tag would count as a wrong end tag for function.
					xml.MoveToNextAttribute();
					if (xml.Name == "type")
					{
						switch (xml.Value)
						{
							case "mxid":
								if (!XmlMatrixID(act))
									return false;
							break;
							case "mxcol":
								if (!XmlMxCol(colNum))
									return false;
								colNum++;
							break;
							case "mxrow":
								if (!XmlMxRow(rowNum))
									return false;
								rowNum++;
							break;
							// Any other type value fails the whole build.
							default: error = "Unknown matrix parameter type"; return false;
						} 
						
					} 					 
				}										
			}			
			return false;
		}

		/// <summary>
		/// Creates the matrix fieldset with the enclosing function's active flag and adds it to the
		/// parameter page. It must come before the mxcol and mxrow entries that name it in
		/// assignedTo.
		/// </summary>
		bool XmlMatrixID(Boolean _active)
		{					
			String fname = "";

			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "name")
					fname = xml.Value;
			}

            MatrixFieldset fs = new MatrixFieldset(fname, _active);
			mf.itsParamPage.AddFunction(fs);					
			return true;
		}

		bool XmlMxCol(int index)
		{					
			String colName = "";			
			String fname = "";		
			
			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "name")
					colName = xml.Value;
				if (xml.Name == "assignedTo")
					fname = xml.Value;
			}

			// The fieldset named in assignedTo has to have been created by an earlier mxid;
			// otherwise the description is refused.
			MatrixFieldset fs = (MatrixFieldset)mf.itsParamPage.FindFunctionByName(fname);
			if (fs == null)
			{
				error = "Unknown matrix in line " + xml.LineNumber.ToString() + ": \"" + fname + "\"";
				return false;
			}
			fs.AddColumn(colName, index);
			return true;
		}

		bool XmlMxRow(int index)
		{					
			String name= "";			
			String fname = "";					
			int typeID = 0;
			int _default = 0;			
			
			while (xml.MoveToNextAttribute())
			{
				if (xml.Name == "name")
					name = xml.Value;
				if (xml.Name == "default")
					_default = int.Parse(xml.Value);
				if (xml.Name == "typeID")
					typeID = int.Parse(xml.Value);
				if (xml.Name == "assignedTo")
					fname = xml.Value;
			}

			// As with columns, assignedTo must name a matrix already created by an mxid.
			MatrixFieldset fs = (MatrixFieldset)mf.itsParamPage.FindFunctionByName(fname);
			if (fs == null)
			{
				error = "Unknown matrix in line " + xml.LineNumber.ToString() + ": \"" + fname + "\"";
				return false;
			}
			fs.AddRow(name, _default, typeID, index);			
			return true;
		}
		#endregion

        #region language functions
		/// <summary>
		/// Read the languages supported by the device xml description
		/// </summary>
		/// <returns>true if successful</returns>
		bool GetLanguages()
		{
			// Collects the langid of each language element up to the end of the languages section;
			// other nodes inside the section are read past.
			while (xml.Read())
			{
				if (xml.NodeType == XmlNodeType.EndElement && xml.Name == "languages")
				{
					// At least one language is required, and "en" must be among them, since
					// SetLanguage falls back to English.
					if (languages == null)
					{
						error = Strings.T("Missing language section");
						return false;
					}
					if (Array.Exists(languages, x => x == "en") == false)
					{
						error = Strings.T("The xml file does not contain the default language description.");
						return false;
					}
					return true;
				}

				if (xml.NodeType == XmlNodeType.Element && xml.Name == "language")
				{
					// langid must be the first attribute. The array grows by one entry per
					// language, in document order.
					xml.MoveToNextAttribute();
					if (xml.Name != "langid")
					{
						AttributeError("langid");
						return false;
					}
					if (languages == null)
						languages = new String[1];
					else
						Array.Resize(ref languages, languages.Length + 1);
					languages[languages.Length - 1] = xml.Value;
				}
			}
			return false;
		}

        /// <summary>
		/// Set the language in the device xml description
		/// </summary>
		/// <param name="xmlFile">filepath of device description</param>
		/// <returns>true if successful</returns>
		bool SetLanguage(String xmlFile)
		{
			// This check is needed because a file without a languages section never runs
			// GetLanguages.
			if (languages == null)
			{
				error = Strings.T("Missing language section");
				return false;
			}
			
			// The UI culture's two-letter code is used if the file lists it. Otherwise the culture
			// is switched to English and mf.SetLanguage is called.
			String currentLang = Strings.Culture.TwoLetterISOLanguageName;
			if (Array.Exists(languages, x => x == currentLang) == false)
			{
				MainForm.Information(Strings.T("The current language is not supported by the device. The display language will be set to English."));
				currentLang = "en";
				Strings.Culture = new System.Globalization.CultureInfo(currentLang);
				mf.SetLanguage();
			}						

			// The reader is forward-only and already past the protection content, so the file is
			// opened again from its start to find the chosen language block.
			xml.Close();
			xml = new XmlTextReader(xmlFile);
			xml.XmlResolver = null;
			
			while (xml.Read())
			{
				// Uses the first language element whose first attribute is langid with the chosen
				// code.
				if ((xml.NodeType == XmlNodeType.Element) && (xml.Name == "language"))
				{
					xml.MoveToNextAttribute();
					if ((xml.Name == "langid") && (xml.Value == currentLang))
						return XmlLanguage();
				}
			}
			
			xml.Close();
			return false;
		}

		/// <summary>
		/// Read XML language block and set the strings in the GUI
		/// </summary>
		/// <returns>true if successful</returns>
		bool XmlLanguage()
		{
			// Handles each function entry until the end of this language block. The reader is
			// closed on both outcomes, which is why BuildDevice returns true without closing it.
			while (xml.Read())
			{
				if (xml.NodeType == XmlNodeType.EndElement && xml.Name == "language")
				{
					xml.Close();
					return true;
				}
				
				if (xml.Name == "function" && !XmlLanguageFunction())
						break;
			}
			xml.Close();
			return false;
		}

		/// <summary>
		/// Read the local language of a function
		/// </summary>
		/// <returns>true if successful</returns>
		bool XmlLanguageFunction()
		{
			// GetAttribute reads without moving the reader, so the loop below starts from the
			// function element. name is required. title must exist for non-matrix functions but
			// may be empty, in which case the name is shown and a log entry is written.
			String functionName = xml.GetAttribute("name");
			String functionLang = xml.GetAttribute("title");
			if (functionName == null || functionName == String.Empty)
			{
				AttributeError("name");
				return false;
			}

			if (functionName == "matrix")
				return XmlLanguageMatrix();

			if (functionLang == null)
			{
				AttributeError("title");
				return false;
			}
			
			if (functionLang == String.Empty)
			{
				Log.General(Strings.T("No defined language string for {0} in line {1}", functionName, xml.LineNumber));
				functionLang = functionName;
			}

			// The same title goes to a parameter fieldset and an online fieldset of that name,
			// whichever of them exist.
			Fieldset paramFunction = mf.itsParamPage.FindFunctionByName(functionName);
			Fieldset onlineFunction = mf.itsOnlinePage.FindFunctionByName(functionName);
			if (paramFunction != null)
				paramFunction.Title = functionLang;
			if (onlineFunction != null)
				onlineFunction.Title = functionLang;
		
			while (xml.Read())
			{
				if (xml.NodeType == XmlNodeType.EndElement && xml.Name == "function")
				{
					return true;
				}					
				else if (xml.Name == "l10n")
				{
					// Each l10n needs name as its first attribute and must be an empty element,
					// since its end tag has no attributes and fails as a missing name. The reader,
					// positioned on that attribute, is handed to the parameter line, the online
					// line and the event template with the same name.
					xml.MoveToNextAttribute();
					if (xml.Name != "name")
					{
						AttributeError("name");
						return false;
					}
					String lineName = xml.Value;					
					
					if (paramFunction != null)
					{
                        Line line = paramFunction.FindLineByName(lineName);
						if (line != null)
							line.SetLanguage(xml);
					}
					
					if (onlineFunction != null)
					{
                        Line line = onlineFunction.FindLineByName(lineName);
						if (line != null)
							line.SetLanguage(xml);
					}

                    if (mf.eventTemplate != null)
                    {
                        SingleEventTemplate setEvent = mf.eventTemplate.FindSingleEventByName(lineName);
                        if (setEvent != null)
                            setEvent.SetLanguage(xml); 
                    }
				}
			}
			return false;
		}

		bool XmlLanguageMatrix()
		{
			// Matrices named by an l10n entry are remembered in this list, so the entry for a
			// matrix must come before the entries for its lines and columns.
			MatrixFieldset[] handledMatrixFunctions = new MatrixFieldset[0];

			while (xml.Read())
			{
				if (xml.NodeType == XmlNodeType.EndElement && xml.Name == "function")				
					return true;								
				else if (xml.Name == "l10n") 
				{			
					xml.MoveToNextAttribute();
					if (xml.Name != "name")
					{
						AttributeError("name");
						return false;
					}
					String name = xml.Value;

					// The entry needs name first and title second, and an empty title falls back
					// to the name.
					xml.MoveToNextAttribute();
					if (xml.Name != "title")
					{
						AttributeError("title");
						return false;
					}
					String title = xml.Value;					
					if (title == String.Empty)					
						title = name;

					MatrixFieldset currentMx = ((MatrixFieldset)mf.itsParamPage.FindFunctionByName(name));
					if (currentMx != null)
					{
						Array.Resize(ref handledMatrixFunctions, handledMatrixFunctions.Length + 1);
						handledMatrixFunctions[handledMatrixFunctions.Length - 1] = currentMx;						
						currentMx.Title = title;
						continue;
					}
					 
					// A name that is not a matrix is tried in every remembered matrix: a matching
					// line gets the title, and otherwise SetColumnLanguage is called. The continue
					// only skips SetColumnLanguage for that one matrix.
					for (int k = 0; k < handledMatrixFunctions.Length; k++)
					{
						Line line = handledMatrixFunctions[k].FindLineByName(name);
						if (line != null)
						{
							line.Title = title;
							continue;
						}
						handledMatrixFunctions[k].SetColumnLanguage(name, title);
					}
				}
			}
			return false;
		}

        /// <summary>
        /// Formats the missing-attribute message with the reader's current line number.
        /// </summary>
        void AttributeError(String name)
        {
            error = Strings.T("Missing attribute '{0}' in line {1}", name, xml.LineNumber);
        }
        #endregion
    }
}
