namespace Quicker.Domain.Network
{
    /// <summary>
    /// Where the push client connects: the gateway's WebSocket address, from the app's settings
    /// unless set.
    /// </summary>
    public class ConnectionServerInfo
    {
        public string Url { get; set; } = Properties.Settings.Default.PushGatewayServer;
    }
}
