using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Quicker.Common.Vm.Account;
using Quicker.Domain;
using Quicker.Domain.Services;
using WebApiServer;
using Xunit;

namespace Quicker.Tests.Web
{
    /// <summary>
    /// One stand-in web API for all web tests (WebConnector reads its addresses once), started
    /// in-process on a free port of 127.0.0.1 and set into the app's settings.
    /// </summary>
    internal static class WebApi
    {
        private static readonly Lazy<ApiServer> _server = new Lazy<ApiServer>(() =>
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new ApiServer(port);
            server.Start();
            Properties.Settings.Default.ApiServer = server.BaseUrl;
            Properties.Settings.Default.HelperServiceServer = server.HelperUrl;
            if (AppState.DataService == null)
                AppState.DataService = new DataService(Path.Combine(Path.GetTempPath(), "web-tests-" + port));
            return server;
        });

        public static ApiServer Server => _server.Value;

        /// <summary>
        /// A new account (its paid or demo state set by the test's own call), signed in as the app
        /// does it: the token onto the client, the account state into the data service.
        /// </summary>
        public static async Task<AuthenticateResult2> SignIn(bool isPro = false, bool isDemo = false)
        {
            var name = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Server.Accounts[name] = new Account { UserName = name, Password = "pw", IsPro = isPro, IsDemoUser = isDemo };
            var result = await WebConnector.Authenticate2(name, "pw", null);
            Assert.True(result.IsSuccess, result.Message);
            WebConnector.SetToken(result.Data.Token);
            AppState.DataService.SetAccountState(result.Data.IsPro, result.Data.IsDemoUser, result.Data.DemoEndDate ?? DateTime.MinValue);
            return result.Data;
        }
    }

    [CollectionDefinition("WebApi", DisableParallelization = true)]
    public class WebApiCollection
    {
    }
}
