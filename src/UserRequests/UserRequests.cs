/*
 * Manual VFS requests for interactive use. One runs a raw VFS command and decodes its reply on
 * demand; the other reads a VFS file as display text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UserRequests
{
    public class ManualReadVfs : ReadVfs
    {
        public ManualReadVfs(string command)
            : base(command)
        {
        }

        public string TextResponse
        {
            // Decoded again on every access. Read it only after a reply has arrived, since
            // Response is null before then.
            get { return itsTextEncoding.GetString(Response); }
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }
    }

    public class ManualReadVfsTextFile : ManualGetVfsFile
    {
        private string itsResponse = String.Empty;

        public ManualReadVfsTextFile(string router, string target)
            : base(router, target)
        {
        }

        public string TextResponse
        {
            get { return itsResponse; }
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        /// <summary>
        /// Replaces the parent's file saving, so this request keeps the text with platform newlines
        /// and writes no local file.
        /// </summary>
        protected override void ProcessIncomingData(List<byte> data)
        {
            itsResponse = itsTextEncoding.GetString(data.ToArray()).Replace("\n", Environment.NewLine);
        }
    }
}
