/*
 * Builds the VFS read command from a router and a target path.
 */
using S16Tool;

namespace UserRequests
{
    public class ReadVfsFile : ReadVfs
    {
        public ReadVfsFile(string router, string target)
            : base(VFSEngine.CheckAndCreateVfsPath(router, target))
        {}
    }
}
