/*
 * Checks bootloader image files and keeps an in-memory model of a device file table made of
 * 64-byte records, each holding an id, start address, length, checksum, memory id and name,
 * together with a list of free address ranges. A FileTable starts empty or is filled from an
 * uploaded 1024-byte table by ParseFileTable. AddFile reads a host file, takes the first free
 * range large enough, fills the slot after the last valid record and encodes its bytes. Both paths
 * then rebuild the free-range list with UpdateEmptySpaceTable, which walks a fixed address window
 * and jumps over every valid record. FileRecord also splits its file into payload-sized segments
 * keyed by address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using S16Tool;

namespace FileManager
{
	internal static class FileParameters
	{
		/// <summary>
		/// A fresh array is built on every read, so changing one result does not affect the next;
		/// the device description file is the first entry.
		/// </summary>
		public static string[] FileList 
		{
			get
			{
				return new string[]
				{
					DEVICE_DESCRIPTION_FILE, "epcalg.bin", "epcalgeval.bin", "epcconfig.bin", "epcpardefault.bin",
					"equL1.bin", "equL2.bin", "equL3.bin", "Font.pcf", "legacy.conf"
				};
			}
		}

		public const string DEVICE_DESCRIPTION_FILE   = "device.xml";
		public const string BIN_PARAMETER_FILE        = "epcpar.bin";
	}

	internal static class FileOperations
	{
		/// <summary>
		/// Both bounds are inclusive: files of 500 to 500000 bytes pass the size check.
		/// </summary>
		const int MIN_FILE_SIZE             = 500;
		const int MAX_FILE_SIZE             = 500000;

		/// <summary>
		/// Walks the file as a chain of 16-byte block headers, each followed by its payload unless
		/// flag bit 0x100 is set. It returns false for a size out of range, for any header whose
		/// signature byte is not 0xAD, or on I/O or access errors. A block cut short by the end of
		/// the file throws EndOfStreamException, which is an IOException, so it also yields false.
		/// </summary>
		public static bool CheckLoaderFile (string fileName)
		{
			Log.General(Strings.T("Checking loader file: ") + fileName);
			try
			{
				using (BinaryReader binReader = new BinaryReader(File.OpenRead(fileName)))
				{
					long fileLen = binReader.BaseStream.Length;
					if (fileLen < MIN_FILE_SIZE || fileLen > MAX_FILE_SIZE)
					{
						Log.General(Strings.T("Invalid file size ({0} bytes)", fileLen));
						return false;
					}
					
					int sectionCount = 0;
					int sectionLen = 0;
					// sectionLen counts the bytes consumed so far. Example: a 600-byte file with
					// one header and a 584-byte payload stops after one pass, since 16 + 584 =
					// 600.
					while (sectionLen < fileLen)
					{
						// Header layout: bytes 0-1 hold the flags, byte 3 the signature, bytes
						// 8-11 the payload length, and bytes 2, 4-7 and 12-15 are skipped.
						// UartBoot reads the same offsets when it sends the file.
						ushort flags = binReader.ReadUInt16();
						binReader.ReadByte();

						byte signature = binReader.ReadByte();
						binReader.ReadUInt32();
						uint payloadLength = binReader.ReadUInt32();
						binReader.ReadUInt32();

						sectionLen += 16;
						sectionCount++;

						if (signature != 0xAD)
						{
							Log.General(Strings.T("Wrong signature on header of block ") + sectionCount.ToString());
							return false;
						}

						if((flags & 0x100) == 0) // Whether this is a secondary loader but not a hw test.
						{
							binReader.ReadBytes((int)payloadLength);
							sectionLen += (int)payloadLength;
						}
					}
					Log.General(Strings.T("This is a valid loader file. It contains {0} sections.", sectionCount));
				}
			}
			catch (IOException e)
			{
				Log.General(e.Message);
				return false;
			}
			catch (UnauthorizedAccessException e)
			{
				Log.General(e.Message);
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// One free address range: where it starts and how many bytes it spans.
	/// </summary>
	public class FileSysEmptySpace
	{
		public int EmptySegmentStartAddress;
		public int EmptySegmentLength;
	}

	class FileTable
	{
		/// <summary>
		/// With no records yet, the scan finds the whole window as one range: it starts at 0x1B0400
		/// and is 0x3FC00 (261120) bytes long.
		/// </summary>
		public FileTable(string UPath)
		{
			uploadedFilePath = UPath;
			records = new FileRecord[MAX_ENTRY_NUMBER];
			fileSysEmptySpaceTable = new FileSysEmptySpace[MAX_EMPTY_SEGMENT];
			UpdateEmptySpaceTable();
		}

		/// <summary>
		/// Each 64-byte record holds, in order: a little-endian 32-bit id, start address, length
		/// and checksum, a 16-bit memory id, 6 skipped bytes, and a name of up to 40 bytes ending
		/// at the first zero byte. Every slot receives a FileRecord, even when its id marks it as
		/// unused.
		/// </summary>
		public bool ParseFileTable (byte[] UploadedTable)
		{
			if (UploadedTable.Length != TABLE_LENGTH)
			{
				Log.General(Strings.T("Invalid file table length, expected: {0} bytes, but was: {1} bytes", TABLE_LENGTH, UploadedTable.Length));
				return false;
			}

			String tempFileName;
			for (int i = 0; i < MAX_ENTRY_NUMBER; i++)
			{
				int index = (i * FileRecord.RECORDLENGTH);

				// Example: the bytes 78 56 34 12 give 0x12345678, the valid-record id.
				int recordId = UploadedTable[index++] + UploadedTable[index++] * 256 + UploadedTable[index++] * 65536 + UploadedTable[index++] * 16777216;
				int startAddress = UploadedTable[index++] + UploadedTable[index++] * 256 + UploadedTable[index++] * 65536 + UploadedTable[index++] * 16777216;
				int fileLength = UploadedTable[index++] + UploadedTable[index++] * 256 + UploadedTable[index++] * 65536 + UploadedTable[index++] * 16777216;
				int fileChecksum = UploadedTable[index++] + UploadedTable[index++] * 256 + UploadedTable[index++] * 65536 + UploadedTable[index++] * 16777216;
				UInt16 memoryId = (UInt16)(UploadedTable[index++] + UploadedTable[index++] * 256);
				index += 6;

				int j = 0;
				tempFileName = "";
				while (j < FileRecord.FILENAME_LENGTH)
				{
					if (UploadedTable[index] == 0x00)
					{
						break;
					}
					tempFileName += ((char)UploadedTable[index]).ToString();
					j++;
					index++;
				}
				records[i] = new FileRecord(tempFileName, uploadedFilePath, recordId, startAddress, fileLength, fileChecksum, Memory.CreateById(memoryId));
				// Files added later go after the last valid record, and its files take space.
				if (recordId == VALID_RECORD_ID)
				{
					currentEntry = i + 1;
				}
			}
			UpdateEmptySpaceTable();
			return true;
		}

		/// <summary>
		/// Returns "OK" on success, or otherwise a message text. Because fullness is judged by
		/// currentEntry, free slots that come before the last valid record are not reused.
		/// </summary>
		public string AddFile (string fileName, Memory targetMemory)
		{
			if (currentEntry >= MAX_ENTRY_NUMBER)
			{
				return Strings.T("No more space in the device (file table is full)");
			}

			byte[] data;
			try
			{
				using (FileStream fs = File.OpenRead(fileName))
				{
					data = new byte[fs.Length];
					fs.Read(data, 0, data.Length);
				}
			}
			catch (IOException e)
			{
				return e.Message;
			}
			catch (UnauthorizedAccessException e)
			{
				return e.Message;
			}

			// The checksum covers the whole file content and is stored in the record as an int.
			CheckSumArray      chkSum  = new CheckSumArray(data);
			FileSysEmptySpace  space   = new FileSysEmptySpace();

			// The search is first-fit: it takes the lowest free range whose length is at least the
			// file size.
			if (GetEmptySpace(data.Length, ref space))
			{
				records[currentEntry] = new FileRecord(Path.GetFileName(fileName), Path.GetDirectoryName(fileName), VALID_RECORD_ID, space.EmptySegmentStartAddress, data.Length, (int)chkSum.Value, targetMemory);
				// The post-increment moves currentEntry to the next slot only after that slot's
				// bytes are built.
				records[currentEntry++].BuildRecordBytes();
			}
			else
			{
				return Strings.T("No more space in the device (not enough free memory)");
			}
			// Rescanning removes the new file's range from the free list.
			UpdateEmptySpaceTable();
			return "OK";
		}

		public FileRecord GetFile(string name)
		{
			// Only records carrying the valid id are matched, so empty slots, unused (null) or
			// not, are never found by name.
			FileRecord fileRecord = Array.Find(records, x => x != null && x.recordId == VALID_RECORD_ID && x.name == name);
			// Callers get null when no match is found; the miss is logged here.
			if (fileRecord == null)
			{
				Log.General(Strings.T("File table does not contain the required file: {0}", name));
			}
			return fileRecord;
		}

		/// <summary>
		/// Looks only at slots below currentEntry. On a hit, shiftForward is set to the full length
		/// of the record that contains the address, not to the distance left to the record's end.
		/// </summary>
		bool InFile(int byteAddress, ref int shiftForward)
		{
			shiftForward = 0;
			for (int i = 0; i < currentEntry; i++)
			{
				if (byteAddress >= records[i].startAddress & byteAddress < (records[i].startAddress + records[i].length) & records[i].recordId == VALID_RECORD_ID)
				{
					shiftForward = records[i].length;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Walks addresses 0x1B0400 up to 0x1F0000. Each run of addresses outside valid records
		/// becomes one entry, whose start is rounded up to a multiple of 256. Its length counts one
		/// byte for each address visited after that rounding. Example: a file at 0x1B0400 of 0x150
		/// bytes ends at 0x1B0550, so the next free range starts at 0x1B0600.
		/// </summary>
		void UpdateEmptySpaceTable()
		{
			int  index = -1;
			bool emptySpace = false;
			int  filelength = 0;

			for (int i = 0x1B0400; i < 0x1F0000; )
			{
				if (InFile(i, ref filelength))
				{
					emptySpace = false;
				}
				else
				{
					if (!emptySpace)
					{
						index++;
						if (currentEntry > 0xFF)
						{
							return;
						}

						// A new entry object is created so that its length count starts from zero.
						fileSysEmptySpaceTable[index] = new FileSysEmptySpace();

						if (i % 256 > 0)
						{
							i = i - (i % 256) + 256;
						}
                
						fileSysEmptySpaceTable[index].EmptySegmentStartAddress = i;
					}
					emptySpace = true;
					fileSysEmptySpaceTable[index].EmptySegmentLength++;
				}
				// After a hit, the scan jumps ahead by the file length; in free space it moves one
				// byte at a time.
				if (filelength != 0)
				{
					i = i + filelength;
					filelength = 0;
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary>
		/// Entries are filled from index 0 upward, so the first null slot marks the end of the
		/// list. The chosen range's start and length are copied into the caller's object.
		/// </summary>
		bool GetEmptySpace(int NeededSpace, ref FileSysEmptySpace EmptySpace)
		{
			for (int i = 0; i < MAX_EMPTY_SEGMENT; i++)
			{
				if (fileSysEmptySpaceTable[i] == null)
				{
					return false;
				}
				if (fileSysEmptySpaceTable[i].EmptySegmentLength >= NeededSpace)
				{
					EmptySpace.EmptySegmentStartAddress = fileSysEmptySpaceTable[i].EmptySegmentStartAddress;
					EmptySpace.EmptySegmentLength = fileSysEmptySpaceTable[i].EmptySegmentLength;
					return true;
				}
			}
			return false;
		}

		public FileRecord[] records;
		string uploadedFilePath;
		FileSysEmptySpace[] fileSysEmptySpaceTable;
		/// <summary>
		/// Index of the next record slot to fill; after parsing it is one past the last valid
		/// record.
		/// </summary>
		int currentEntry;
		const int TABLE_LENGTH = 0x0400;
		/// <summary>
		/// Records carrying any other id are treated as empty by GetFile and InFile.
		/// </summary>
		const int VALID_RECORD_ID = 0x12345678;
		public const int MAX_ENTRY_NUMBER = 0x10;
		const int MAX_EMPTY_SEGMENT = 0x100;
	}

	public class FileRecord
	{
		public FileRecord(string FileName, string _Path, int _RecordId, int FileStartAddress, int FileLength, int FileChecksum, Memory targetMemory)
		{
			name = FileName;
			// An empty path falls back to the current directory. After the next step, the stored
			// path always ends with a directory separator.
			path = _Path == "" ? Directory.GetCurrentDirectory() : _Path;
			if (path.Substring(path.Length - 1) != Path.DirectorySeparatorChar.ToString())
			{
				path += Path.DirectorySeparatorChar;
			}
			startAddress = FileStartAddress;
			length = FileLength;
			checksum = FileChecksum;
			this.targetMemory = targetMemory;
			recordId = _RecordId;
			recordBytes = new byte[RECORDLENGTH];
			InitSegments();
		}
        
		public Dictionary<int, short>.KeyCollection SegmentAddresses
		{
			get { return segments.Keys; }
		}
		
		/// <summary>
		/// Throws KeyNotFoundException for any address that is not a segment start.
		/// </summary>
		public short SegmentLength(int address)
		{
			return segments[address];
		}
		
		/// <summary>
		/// Example: a length of 5000 with 2048-byte payloads gives 5000 / 2048 = 2 full segments
		/// and a remainder of 904. That makes 3 segments, at start, start+2048 and start+4096, the
		/// last one 904 bytes long. A length of 0 gives no segments.
		/// </summary>
		void InitSegments()
		{
			int segmentCount   = length / MAXIMUM_PAYLOAD;
			short lastSegmentLength = (short)(length % MAXIMUM_PAYLOAD);
			if (lastSegmentLength > 0) segmentCount++;
			
			segments = new Dictionary<int, short>(segmentCount);
			
			for (int i = 0; i < segmentCount; i++)
			{
				// When the length is an exact multiple, e.g. 4096, segmentCount is 2 and i never
				// reaches 2, so every segment is full-size.
				short segmentLength = (i == length / MAXIMUM_PAYLOAD) ? lastSegmentLength : MAXIMUM_PAYLOAD;
				segments.Add(startAddress + i * MAXIMUM_PAYLOAD, segmentLength);
			}
		}

		/// <summary>
		/// Writes the same layout that ParseFileTable reads. The buffer is pre-filled with 0xFF, so
		/// skipped and unused bytes stay 0xFF.
		/// </summary>
		public void BuildRecordBytes()
		{
			int index = 0;
								
			for (int i = 0; i < RECORDLENGTH; i++)
			{
				recordBytes[i] = 0xFF;
			}

			recordBytes[index++] = Convert.ToByte(recordId & 0xFF);
			recordBytes[index++] = Convert.ToByte((recordId >> 8) & 0xFF);
			recordBytes[index++] = Convert.ToByte((recordId >> 16) & 0xFF);
			recordBytes[index++] = Convert.ToByte((recordId >> 24) & 0xFF);

			recordBytes[index++] = Convert.ToByte(startAddress & 0xFF);
			recordBytes[index++] = Convert.ToByte((startAddress >> 8) & 0xFF);
			recordBytes[index++] = Convert.ToByte((startAddress >> 16) & 0xFF);
			recordBytes[index++] = Convert.ToByte((startAddress >> 24) & 0xFF);

			recordBytes[index++] = Convert.ToByte(length & 0xFF);
			recordBytes[index++] = Convert.ToByte((length >> 8) & 0xFF);
			recordBytes[index++] = Convert.ToByte((length >> 16) & 0xFF);
			recordBytes[index++] = Convert.ToByte((length >> 24) & 0xFF);

			recordBytes[index++] = Convert.ToByte(checksum & 0xFF);
			recordBytes[index++] = Convert.ToByte((checksum >> 8) & 0xFF);
			recordBytes[index++] = Convert.ToByte((checksum >> 16) & 0xFF);
			recordBytes[index++] = Convert.ToByte((checksum >> 24) & 0xFF);
            
			// The memory id is written as a 16-bit value, low byte first.
			recordBytes[index++] = Convert.ToByte(targetMemory.Id % 0x100);
			recordBytes[index++] = Convert.ToByte(targetMemory.Id / 0x100);

			index += 6;

			int j = 0;
			// An empty name throws here because name[0] is read before the length check. The name
			// field holds FILENAME_LENGTH bytes; a name that fills it has no closing zero, as
			// ParseFileTable reads at most that many.
			do
			{
				if (name[j] == 0x00)
				{
					break;
				}
				recordBytes[index++] = (byte)name[j++];
			}
			while (j < name.Length && j < FILENAME_LENGTH);

			// A name shorter than the field gets a single zero terminator; the bytes after it stay
			// 0xFF.
			if (j < FILENAME_LENGTH)
			{
				recordBytes[index] = 0x00;
			}
		}

		public byte[] recordBytes;
		public int startAddress;
		public int length;
		public int checksum;
		public int recordId;
		public Memory targetMemory;
		public string name;
		public string path;
		
		Dictionary<int, short> segments;

		public const int FILENAME_LENGTH       = 0x28;
		public const int RECORDLENGTH          = 0x40;
		public const short MAXIMUM_PAYLOAD     = 0x0800;
		public const short MAXIMUM_CHK_SEGMENT = 0x4000;
	}
}
