/*
 * Sends a VFS read command as encoded text ending in a null character and keeps the raw reply
 * bytes in Response.
 */
using S16Tool;
using System;
using System.Collections.Generic;

namespace UserRequests
{
    public class ReadVfs : AtomicRequest
  {
    string itsCommand;

    public ReadVfs (string command)
      : base(SubFunction.VFS_READ)
    {
        // Only the empty string is rejected here; a null command passes this check.
        if (command == String.Empty)
        {
            throw new VfsException(S16Tool.Strings.T("VFS command cannot be empty"));
        }

        itsCommand = command + "\0";
    }

    /// <summary>
    /// Null until a reply has been processed.
    /// </summary>
    byte[] responseData; 
    
    public byte[] Response
    {
      get { return responseData; }
    }

    protected override void ProcessIncomingData(List<byte> data)
    {
      responseData = data.ToArray();
    }

    sealed protected override List<byte> BuildPayload()
    {
      List<byte> payload = new List<byte>();
      payload.AddRange(itsTextEncoding.GetBytes(itsCommand));
      return payload;
    }
  }
}
