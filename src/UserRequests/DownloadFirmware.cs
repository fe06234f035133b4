/*
 * Downloads one firmware file. It first checks the loader file, then erases as many bytes as the
 * file is long starting at the firmware start address, then downloads the record into its target
 * memory. A failed check or erase stops the request with false before any data is sent.
 */
using System.IO;

namespace UserRequests
{
    sealed class DownloadFirmware : DownloadRequest
    {
        readonly FileManager.FileRecord itsFileRecord;

        public DownloadFirmware(FileManager.FileRecord fileRecord)
        {
            itsFileRecord = fileRecord;
        }

        protected override bool PerformRequest()
        {
            if (!FileManager.FileOperations.CheckLoaderFile(itsFileRecord.path + itsFileRecord.name))
            {
                return false;
            }

            FileInfo fileInfo = new FileInfo(itsFileRecord.path + itsFileRecord.name);
            ClearMemory eraser = new ClearMemory(S16Tool.S16MemoryMap.FIRMWARE_START_ADDRESS, fileInfo.Length, itsFileRecord.targetMemory);
            if (!eraser.ExecuteWithResult())
            {
                return false;
            }
            return FileDownload(itsFileRecord, itsFileRecord.targetMemory);
        }
    }
}
