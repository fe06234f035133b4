/*
 * Defines a link layer that runs, stops and queues outgoing data. It reports through events: state
 * changes, received bytes, error text, timeouts and stopping.
 */
using System;
using System.Collections.Generic;

namespace S16Tool
{
    public interface LinkLayer
    {
        event Action<LinkStatus> LinkStateChanged;
        event Action<List<byte>> DataReceived;
        event Action<string> LinkError;
        event Action Timeout;
        event Action LinkStopped;

        void Run();
        void Stop();
        void SendDataAsync(LinkData data);
    }

    public enum LinkStatus
    {
        Connecting,
        Connected,
        Disconnected
    }

    /// <summary>
    /// Wider than LinkStatus: it adds Stopped, Running and Operating to the disconnected and
    /// connecting states.
    /// </summary>
    public enum Status
    {
        Stopped,
        Disconnected,
        Connecting,
        Running,
        Operating
    }
}
