/*
 * Downloads a configuration folder into the device file system. PerformRequest builds a file table
 * from the fixed file list, erases the whole file-system area, writes the serialized table at that
 * area's start address, downloads each marked file record, and then runs the after-config cleanup.
 * The first failing step ends the request with false. Every memory operation here uses the target
 * memory of the table's first record.
 */
using System;
using System.Collections.Generic;
using S16Tool;
using System.Xml.XPath;

namespace UserRequests
{
    sealed class DownloadConfig : DownloadRequest
    {
        readonly string itsConfigPath;

        public DownloadConfig(string configPath)
        {
          itsConfigPath = configPath;
        }

        protected override bool PerformRequest()
        {
            FileManager.FileTable fileTable = CreateFileTable();
            if (fileTable == null)
            {
                return false;
            }

            // The whole file-system region is erased before anything is written, and the table
            // then goes to the start of that same region.
            ClearMemory request = new ClearMemory(S16MemoryMap.FILESYSTEM_STARTADDRESS, S16MemoryMap.FILESYSTEM_SPACE, fileTable.records[0].targetMemory);
            if (!request.ExecuteWithResult())
            {
                return false;
            }
            if (!DownloadFileTable(fileTable))
            {
                return false;
            }
            if (!DownloadFilesFromTable(fileTable))
            {
                return false;
            }
            return CleanUp();
        }

        private FileManager.FileTable CreateFileTable()
        {
            FileManager.FileTable fileTable = new FileManager.FileTable("");

            // Each listed file is added with its path under the config folder. Any result other
            // than "OK" is logged and the whole table is dropped by returning null, which stops
            // PerformRequest before anything is erased.
            foreach (string fileName in FileManager.FileParameters.FileList)
            {
                string retCode = fileTable.AddFile(System.IO.Path.Combine(itsConfigPath, fileName), Memory.FileSystemMemory);
                if (retCode != "OK")
                {
                    Log.General(retCode);
                    return null;
                }
            }
            return fileTable;
        }

        private List<byte> SerializeFileTable(FileManager.FileTable fileTable)
        {
            List<byte> buffer = new List<byte>();

            // The output always has MAX_ENTRY_NUMBER × RECORDLENGTH bytes. Occupied slots copy
            // their record bytes and empty slots are filled with 0xFF, so the table size does not
            // depend on how many files were added.
            for (int i = 0; i < FileManager.FileTable.MAX_ENTRY_NUMBER; i++)
            {
                for (int j = 0; j < FileManager.FileRecord.RECORDLENGTH; j++)
                {
                    if (fileTable.records[i] != null)
                    {
                        buffer.Add(fileTable.records[i].recordBytes[j]);
                    }
                    else
                    {
                        buffer.Add(0xFF);
                    }
                }
            }
            return buffer;
        }

        private bool DownloadFilesFromTable(FileManager.FileTable fileTable)
        {
            for (int i = 0; i < fileTable.records.Length; i++)
            {
                // Only records whose recordId equals this fixed marker are downloaded. Null slots
                // and records with other ids are skipped.
                if ((fileTable.records[i] != null) && (fileTable.records[i].recordId == 0x12345678))
                {
                    if (!FileDownload(fileTable.records[i], fileTable.records[0].targetMemory))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool DownloadFileTable(FileManager.FileTable fileTable)
        {
            Log.General(Strings.T("Downloading file table..."));
            List<byte> fileTableBuffer = SerializeFileTable(fileTable);
            // The serialized table is written at the start of the file-system area, in the first
            // record's target memory.
            MemoryWrite request = new MemoryWrite(S16MemoryMap.FILESYSTEM_STARTADDRESS, fileTable.records[0].targetMemory, fileTableBuffer);
            if (!request.ExecuteWithResult())
            {
                return false;
            }
            Log.General("...OK");
            return true;
        }

        private bool CleanUp()
        {
            // Runs only after every marked file has downloaded, and a failure here still fails the
            // whole request.
            Log.General(Strings.T("Cleaning up after configuration..."));
            CleanUpAfterConfig request = new CleanUpAfterConfig();
            if (!request.ExecuteWithResult())
            {
                return false;
            }
            Log.General("...OK");
            return true;
        }
    }
}
