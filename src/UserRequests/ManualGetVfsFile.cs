/*
 * Reads a file from the device VFS and saves it under the VFS folder of the base directory as
 * router/target. OutputPath reports where the file went. Incoming data overwrites any existing
 * local file, and an empty reply writes nothing. An error reply sets both the internal and the
 * public error text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using S16Tool;

namespace UserRequests
{
    public class ManualGetVfsFile : ReadVfsFile
    {
        private readonly string itsRemotePath;
        private readonly string itsLocalPath;
        private readonly string itsLocalDirectory;
        private readonly string DESTINATION_FOLDER = Path.Combine(FilePaths.BASE_DIRECTORY, "VFS");

        public ManualGetVfsFile(string router, string target)
            : base (router, target)
        {
            // Used only to build the file-not-found message. It keeps a trailing null character.
            itsRemotePath = router + "://" + target + "\0";
            itsLocalPath = Path.Combine(DESTINATION_FOLDER, router, target);
            itsLocalDirectory = Path.Combine(DESTINATION_FOLDER, router);
        }

        public String OutputPath
        {
            get { return itsLocalPath; }
        }

        public override void Visit(UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        protected override void ProcessIncomingData(List<byte> data)
        {
            if (data.Count == 0)
            {
              return;
            }
            try
            {
                // The router folder is created before writing, and CreateDirectory does nothing if
                // the folder already exists.
                Directory.CreateDirectory(itsLocalDirectory);
                using (FileStream fileStream = File.Create(itsLocalPath))
                {
                    fileStream.Write(data.ToArray(), 0, data.Count);
                }
            }
            catch (IOException except)
            {
                // CheckErrors logs it and fails the request, so no output path is reported.
                itsError = except.Message;
                return;
            }
            Log.General(S16Tool.Strings.T("File updated: ") +  itsLocalPath);
        }

        protected override void ProcessErrorMessage(byte errorCode, List<byte> message)
        {
            if (message.Count == 0)
            {
                itsPublicErrorMessage = itsError = S16Tool.Strings.T("File not found: " + itsRemotePath);
            }
            else
            {
                itsPublicErrorMessage = itsError = itsTextEncoding.GetString(message.ToArray());
			}
        }
    }
}
