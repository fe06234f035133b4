/*
 * Writes a file to the device VFS. The payload is the encoded path, a null terminator, then the
 * file bytes; it is built once in the constructor and returned unchanged.
 */
using S16Tool;
using System.Collections.Generic;

namespace UserRequests
{
    public class WriteVfsFile : AtomicRequest
     {
         private const int MAX_MESSAGE_LENGTH = 2048;
        private List<byte> dataToSend; 

        public WriteVfsFile(string router, string target, byte[] file)
            : base(SubFunction.VFS_WRITE)
        {
            string path = VFSEngine.CheckAndCreateVfsPath(router, target) + "\0";
            dataToSend = new List<byte>();
            dataToSend.AddRange(itsTextEncoding.GetBytes(path));
            dataToSend.AddRange(file);

            // The limit covers the path and the file together. For example, a 20-byte path with a
            // 2030-byte file makes 2050 bytes and throws.
            if (dataToSend.Count > MAX_MESSAGE_LENGTH)
            {
                throw new VfsException(S16Tool.Strings.T("Total length of path and file is limted to {0} bytes. Given file: {1} bytes, path: {2} bytes", MAX_MESSAGE_LENGTH, file.Length, itsTextEncoding.GetByteCount(path)));
            }
        }

        sealed protected override List<byte> BuildPayload()
        {
            return dataToSend;
        }

        
    
    }
}
