/*
 * Declares a visitor over user requests, with one Accept overload for each request class and one
 * for the UserRequest base type. C# chooses the overload at compile time from the argument's
 * static type. A call made through a variable typed UserRequest therefore resolves to the base
 * overload, never to a specific one.
 */
namespace S16Tool
{
    public interface UserRequestVisitor
    {
        // User requests
        void Accept(UserRequests.UserRequest request);
        /// <summary>
        /// Each overload added here must also be implemented by every class that implements this
        /// interface.
        /// </summary>
        void Accept(UserRequests.IdentifyDevice request);
        void Accept(UserRequests.GetDeviceXmlRequest request);
        void Accept(UserRequests.SettingsRead request);
        void Accept(UserRequests.ParametersRead request);
        void Accept(UserRequests.ReadEvents request);
        void Accept(UserRequests.CorrectionsGet request);
        void Accept(UserRequests.PerformanceGet request);
        void Accept(UserRequests.ReadAnyMemory request);
        void Accept(UserRequests.ManualStringRequest request);
        void Accept(UserRequests.OnlineRequest request);
        void Accept(UserRequests.EventsClear request);
        void Accept(UserRequests.CheckParamChanges request);
        void Accept(UserRequests.ParametersWrite request);
        void Accept(UserRequests.VerifyParameters request);
        void Accept(UserRequests.ActiveParametersRead request);
        void Accept(UserRequests.CounterReset request);
        void Accept(UserRequests.TimeSet request);
        void Accept(UserRequests.WriteSettingsAndRestart request);
        void Accept(UserRequests.GetVfsDeviceStatus request);
        void Accept(UserRequests.ManualReadVfs request);
        void Accept(UserRequests.ManualGetVfsFile request);
        void Accept(UserRequests.ManualReadVfsTextFile request);
    }
}
