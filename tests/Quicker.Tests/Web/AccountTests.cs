using System;
using System.Threading.Tasks;
using Quicker.Common.Entities;
using Quicker.Common.Vm;
using Quicker.Common.Vm.Account;
using Quicker.Domain.Services;
using Xunit;

namespace Quicker.Tests.Web
{
    /// <summary>
    /// Tests in one xUnit collection run one after another. These share the static WebConnector
    /// client, its token and the server.
    /// </summary>
    [Collection("WebApi")]
    public class AccountTests
    {
        [Fact]
        public async Task ClientSetup_TokenProxySwitchAndSeparateClients()
        {
            var user = await WebApi.SignIn();
            var shared = WebConnector.GetClient();
            // The shared client is made with a 25 s timeout and the signed-in token.
            Assert.Equal(TimeSpan.FromSeconds(25), shared.Timeout);
            Assert.Equal(user.Token, shared.DefaultRequestHeaders.Authorization.Parameter);

            // A proxy change rebuilds the shared client; the user stays signed in on it.
            Properties.Settings.Default.UseSystemProxy = true;
            WebConnector.UpdateProxySettings();
            var rebuilt = WebConnector.GetClient();
            Assert.NotSame(shared, rebuilt);
            Assert.Equal(user.Token, rebuilt.DefaultRequestHeaders.Authorization.Parameter);
            // Restores the global setting for the other tests, then checks that the rebuilt client
            // still reaches the server.
            Properties.Settings.Default.UseSystemProxy = false;
            WebConnector.UpdateProxySettings();
            Assert.True((await WebConnector.GetTempTokenAsync()).IsSuccess);

            // A separate client has its own timeout and keeps the token it was made with.
            using (var own = WebConnector.CreateNewClient(1500))
            {
                // SetToken changes only the shared client, not clients made earlier.
                WebConnector.SetToken("another");
                Assert.Equal(TimeSpan.FromMilliseconds(1500), own.Timeout);
                Assert.Equal(user.Token, own.DefaultRequestHeaders.Authorization.Parameter);
                Assert.Equal("another", WebConnector.GetClient().DefaultRequestHeaders.Authorization.Parameter);
            }
        }

        [Fact]
        public async Task Account_RegisterSignInTempTokenSettingsFeedbackUsageAndUpdateCheck()
        {
            var server = WebApi.Server;
            // A fresh name each run keeps registration from colliding with users made earlier on
            // the same server.
            var name = "reg" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var email = name + "@mail.example";
            Assert.True((await WebConnector.SendEmailVerifyCodeAsync(email)).IsSuccess);
            // A wrong code must be refused first. The real code is then read from the test server.
            var vm = new RegisterVm { UserName = name, Password = "secret", Email = email, VerifyCode = "000000x" };
            var wrongCode = await WebConnector.RegisterAsync(vm);
            Assert.False(wrongCode.IsSuccess);
            vm.VerifyCode = server.VerifyCodes[email];
            Assert.True((await WebConnector.RegisterAsync(vm)).IsSuccess);

            Assert.False((await WebConnector.Authenticate2(name, "wrong", null)).IsSuccess);
            var signIn = await WebConnector.Authenticate2(name, "secret", null);
            Assert.True(signIn.IsSuccess);
            Assert.False(signIn.Data.IsPro);
            // Later calls run as this new user.
            WebConnector.SetToken(signIn.Data.Token);

            // A temporary token signs in once.
            var temp = (await WebConnector.GetTempTokenAsync()).Data;
            Assert.Equal(name, (await WebConnector.Authenticate2(null, null, temp)).Data.UserName);
            Assert.False((await WebConnector.Authenticate2(null, null, temp)).IsSuccess);

            await WebConnector.SaveSettings(new UserSettings { ShowStartupTip = false });
            Assert.False((await WebConnector.Authenticate2(name, "secret", null)).Data.Settings.ShowStartupTip);

            var feedback = await WebConnector.SendFeedbackAsync(new FeedBackVm { Content = "很好用", Contact = email });
            Assert.Equal(name, feedback.Data.UserName);
            // Content of only whitespace is refused.
            Assert.False((await WebConnector.SendFeedbackAsync(new FeedBackVm { Content = " " })).IsSuccess);

            var session = new UsageSession { SessionId = Guid.NewGuid(), ActionRunCount = 3 };
            await WebConnector.SaveUsageData(session, true);
            // SaveUsageData stamps LocalTime on the session passed in, and the server receives
            // that same value.
            Assert.NotEqual(default, session.LocalTime);
            Assert.Contains(server.UsageSessions, x => x.SessionId == session.SessionId && x.LocalTime == session.LocalTime);

            server.Releases["fast"] = new AppVersionInfo { Channel = "fast", Version = "9.1.0", DownloadUrl = "setup.exe" };
            // Only a newer version on a known channel counts. An equal version or an unknown
            // channel reports no update.
            Assert.True((await WebConnector.CheckUpdateAsync("fast", "9.0.5")).Data.HasNewVersion);
            Assert.False((await WebConnector.CheckUpdateAsync("fast", "9.1.0")).Data.HasNewVersion);
            Assert.False((await WebConnector.CheckUpdateAsync("slow", "1.0")).Data.HasNewVersion);
        }

        [Fact]
        public async Task SignedOut_CallsThatNeedTheAccountFailAsTheClientReportsThem()
        {
            _ = WebApi.Server;
            WebConnector.SetToken(null);
            // This call reports the HTTP status text.
            var saveSettings = await Assert.ThrowsAsync<InvalidOperationException>(() => WebConnector.SaveSettings(new UserSettings()));
            Assert.Contains("Unauthorized", saveSettings.Message);
            // The shared POST path throws with the server's text.
            var list = await Assert.ThrowsAsync<InvalidOperationException>(() => WebConnector.GetMySharedSubProgramsAsync());
            Assert.Contains("请先登录", list.Message);
        }
    }
}
