// Stand-in for the OpenVPN management library (not served by NuGet here): the tunnel's state and
// its change events.
using System;

namespace OpenVPNUtils.States
{
    public enum VPNConnectionState
    {
        DISCONNECTED,
        CONNECTING,
        CONNECTED,
        DISCONNECTING,
        DISCONNECTING_WAITING
    }

    public class StateSnapshot
    {
        public StateSnapshot(VPNConnectionState connectionState)
        {
            ConnectionState = connectionState;
        }

        public VPNConnectionState ConnectionState { get; }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(StateSnapshot newState)
        {
            NewState = newState;
        }

        public StateSnapshot NewState { get; }
    }

    public class State
    {
        private VPNConnectionState current = VPNConnectionState.DISCONNECTED;

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public StateSnapshot CreateSnapshot()
        {
            return new StateSnapshot(current);
        }

        internal void Set(VPNConnectionState next)
        {
            if (next == current)
                return;
            current = next;
            StateChanged?.Invoke(this, new StateChangedEventArgs(CreateSnapshot()));
        }
    }
}
