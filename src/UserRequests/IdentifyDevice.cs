/*
 * Identifies the connected device by reading three text files from the device VFS in turn: device
 * id, nameplate and modules. Short-circuit || stops at the first failed read, and then no answer
 * is updated, so the properties keep their earlier values or empty strings. It runs as a
 * background request.
 */
namespace UserRequests
{
    public sealed class IdentifyDevice : UserRequest
    {
        public IdentifyDevice()
        {
        }

        private string idAnswer = "";
        private string nameplateAnswer = "";
        private string modulesAnswer = "";

        public string DeviceIdFile
        {
            get { return idAnswer; }
        }

        public string NameplateFile
        {
            get { return nameplateAnswer; }
        }

        public string ModulesFile
        {
            get { return modulesAnswer; }
        }

        public override bool IsBackgroundRequest
        {
            get { return true; }
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get { return S16Tool.Strings.T("Identifying"); }
        }


        protected override bool PerformRequest()
        {
            GetVfsDeviceId id = new GetVfsDeviceId();
            GetVfsNameplate nameplate = new GetVfsNameplate();
            GetVfsModules modules = new GetVfsModules();

            if (!id.ExecuteWithResult() ||
              !nameplate.ExecuteWithResult() ||
              !modules.ExecuteWithResult())
            {
              return false;
            }

            // The answers are copied only after all three reads succeed, so the three properties
            // always come from the same run.
            idAnswer = id.TextResponse;
            nameplateAnswer = nameplate.TextResponse;
            modulesAnswer = modules.TextResponse;

            return true;
        }


    }
}
