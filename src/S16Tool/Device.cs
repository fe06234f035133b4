/*
 * Describes a device reached through a CommunicationPort. It reads its details from a
 * FunctionPage, sends them to hardware with an error text on failure, and builds its LinkLayer.
 */
using System;

namespace S16Tool
{
    public interface Device : IDisposable
    {
        string PortName { get; }

        string GetName(bool portRequired);
        bool GetDetailsFromUI(FunctionPage page);
        bool SendDetailsToHardware(out string error);
        void CreateSpecificUI(FunctionPage page, Action specificMethod);

        CommunicationPort ItsCommunicationPort { get; }

        LinkLayer CreateLinkLayer();
        bool CheckAndUpdateSerialNumber(DeviceId deviceId);
    }
}
