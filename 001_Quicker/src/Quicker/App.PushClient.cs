using Quicker.Domain;
using Quicker.Domain.Connect;
using Quicker.Domain.Network;

namespace Quicker
{
    /// <summary>
    /// The start's part for the push client; it builds with ConnectionClientMgr (issue 10), which
    /// supplies TokenContext and ConnectionServerInfo.
    /// </summary>
    public partial class App
    {
        private ConnectionClientMgr _connectionClientMgr;

        partial void StartPushClient()
        {
            _connectionClientMgr = new ConnectionClientMgr(new TokenContext()) { IsDisabled = false };
            _connectionClientMgr.Start(new ConnectionServerInfo { Url = Quicker.Properties.Settings.Default.PushGatewayServer });
        }

        partial void StopPushClient()
        {
            _connectionClientMgr?.Stop();
        }
    }
}
