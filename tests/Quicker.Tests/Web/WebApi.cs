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
            return server;
        });

        public static ApiServer Server => _server.Value;

        /// <summary>
        /// A new account (its paid or demo state set by the test's own call), set into the app
        /// settings and signed in by the app's data service (a new one when none is set) as the
        /// start does it.
        /// </summary>
        public static async Task<AuthenticateResult2> SignIn(bool isPro = false, bool isDemo = false)
        {
            var name = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Server.Accounts[name] = new Account { UserName = name, Password = "pw", IsPro = isPro, IsDemoUser = isDemo };
            Properties.Settings.Default.AccountUserName = name;
            Properties.Settings.Default.AccountPassword = "pw";
            if (AppState.DataService == null)
                AppState.DataService = new DataService(Path.Combine(Path.GetTempPath(), "web-tests"));
            var result = await AppState.DataService.SignInAsync();
            Assert.NotNull(result);
            return result;
        }
    }

    [CollectionDefinition("WebApi", DisableParallelization = true)]
    public class WebApiCollection
    {
    }
}
