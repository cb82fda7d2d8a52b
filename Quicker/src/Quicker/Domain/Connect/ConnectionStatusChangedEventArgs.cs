using System;

namespace Quicker.Domain.Connect
{
    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        public ConnectionStatusChangedEventArgs(ClientStatus status)
        {
            Status = status;
        }

        public ClientStatus Status { get; }
    }
}
