/*
 * Fixed VFS text reads of device information, each reading one file under the device router.
 * ReadVfsTextFile decodes the reply into TextResponse after the base class has stored the raw
 * bytes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using S16Tool;
using System.Xml.XPath;

namespace UserRequests
{
    public sealed class GetVfsDeviceId : ReadVfsTextFile
  {
      private const string ROUTER = "device";
      private const string TARGET = "deviceId";

    public GetVfsDeviceId()
        : base (ROUTER, TARGET)
      {
      }
  }

    public sealed class GetVfsDeviceStatus : ReadVfsTextFile
  {
        private const string ROUTER = "device";
        private const string TARGET = "status";

        public GetVfsDeviceStatus()
            : base(ROUTER, TARGET)
        {
        }

        /// <summary>
        /// Among these classes, only the status read is marked as background and has its own
        /// visitor dispatch.
        /// </summary>
        public override bool IsBackgroundRequest
        {
            get { return true; }
        }

        public override void Visit(UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }
  }

    public class GetVfsModules : ReadVfsTextFile
    {
        public GetVfsModules()
            : base("device", "modules")
        {
        }
    }

    public class GetVfsNameplate : ReadVfsTextFile
  {
      public GetVfsNameplate()
          : base ("device", "nameplate")
    {
    }
  }

    public abstract class ReadVfsTextFile : ReadVfsFile
    {
        /// <summary>
        /// An empty string until a reply is decoded.
        /// </summary>
        private string response = "";
        protected ReadVfsTextFile(string router, string target)
            : base(router, target)
        {
        }

        public string TextResponse
        {
            get
            {
                return response;
            }
          }

        protected override void ProcessIncomingData(List<byte> data)
        {
            // The base call keeps Response filled with the raw bytes as well as the text.
            base.ProcessIncomingData(data);
            response = itsTextEncoding.GetString(data.ToArray());
        }      
  }
}
