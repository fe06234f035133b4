/*
 * Contract for an application mode: validating, leaving pages, starting and stopping
 * communication, and flags that tell callers what the mode needs. IsConfigNeeded is the only flag
 * callers can set.
 */
namespace S16Tool
{
    public interface AppMode
    {
        void Validate();
        void Invalidate();
        void ControlStatus();
        bool IsPageLeaveAllowed();
        void LeavePage(FunctionPage page);
        void StartCommunication();
        void StopCommunication();

        bool ShowCOM { get; }
        bool IsResizeAllowed { get; }
        bool IsConfigNeeded { get; set; }
        bool IsConnectionNeeded { get; }
        bool IsPeriodicLogNeeded { get; }
        bool IsDeviceRefreshPermitted { get; }

        void DeviceConnected();
    }
}
