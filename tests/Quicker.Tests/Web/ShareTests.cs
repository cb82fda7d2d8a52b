using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quicker.Common;
using Quicker.Common.Entities;
using Quicker.Common.Vm;
using Quicker.Common.Vm.Share;
using Quicker.Domain.Services;
using Xunit;

namespace Quicker.Tests.Web
{
    [Collection("WebApi")]
    public class ShareTests
    {
        /// <summary>
        /// The sharing flow runs as one test because each later step depends on the action shared
        /// first.
        /// </summary>
        [Fact]
        public async Task SharedActions_ShareListGetDownloadVoteVerifyAndUpdateChecks()
        {
            await WebApi.SignIn();
            // A fresh tag per run, so lookups by tag match only this action on a server that keeps
            // data between tests.
            var tag = Guid.NewGuid().ToString("N");
            var action = new ActionItem { Id = Guid.NewGuid().ToString(), Title = "截图翻译" };
            var vm = new SharedActionVm { ActionId = action.Id, Title = "截图翻译 " + tag, Exe = "tool.exe", Tags = "ocr," + tag, Data = "v1" };
            var first = (await WebConnector.ShareActionAsync(vm)).Data;
            // Sharing again with the same ActionId updates the existing shared action and raises
            // its revision to 2, rather than adding a second one.
            vm.Data = "v2";
            var second = (await WebConnector.ShareActionAsync(vm)).Data;
            Assert.Equal(first.Id, second.Id);
            Assert.Equal(2, second.Revision);

            Assert.Equal(first.Id, (await WebConnector.GetSharedActionsAsync(tag)).Single().Id);
            // "TOOL.EXE" still matches "tool.exe", and "截图" matches part of the title.
            var page = (await WebConnector.GetSharedActionsAsync("TOOL.EXE", "截图", tag, "vote", 10, 1)).Data;
            Assert.Equal(first.Id, page.Single().Id);
            // A different exe filters the action out even when the tag matches.
            Assert.Empty((await WebConnector.GetSharedActionsAsync("other.exe", "", tag, "", 10, 1)).Data);
            Assert.Equal(first.Id, (await WebConnector.GetUserSharedActionAsync(action)).Data.Id);
            Assert.Equal("v2", (await WebConnector.GetSharedActionByLinkAsync(first.Url)).Data.Data);
            // An unknown link comes back as a failed result, not an exception.
            Assert.False((await WebConnector.GetSharedActionByLinkAsync("https://toolbox.example/nothing")).IsSuccess);

            Assert.Equal("v1", (await WebConnector.DownloadSharedActionAsync(first.Id, 1)).Data.Data);
            // A null revision means the newest; asking for 7 when only 2 exist fails.
            Assert.Equal("v2", (await WebConnector.DownloadSharedActionAsync(first.Id, null)).Data.Data);
            Assert.False((await WebConnector.DownloadSharedActionAsync(first.Id, 7)).IsSuccess);

            // Maps each shared id to the revision the client holds; only ids the server has moved
            // past come back.
            var check = new CheckActionUpdatesVm { Revisions = new Dictionary<Guid, int> { { first.Id, 1 } } };
            Assert.Equal("v2", (await WebConnector.CheckActionUpdates(check)).Data.Updates.Single().Data);
            // With the second argument true, only the revision comes back and Data stays null.
            var versionOnly = (await WebConnector.CheckActionUpdates(check, true)).Data.Updates.Single();
            Assert.Equal(2, versionOnly.Revision);
            Assert.Null(versionOnly.Data);
            check.Revisions[first.Id] = 2;
            Assert.Empty((await WebConnector.CheckActionUpdates(check)).Data.Updates);

            // A demo account always gets the newest revision, except for a preview.
            await WebApi.SignIn(isDemo: true);
            Assert.Equal(2, (await WebConnector.DownloadSharedActionAsync(first.Id, 1)).Data.Revision);
            Assert.Equal(1, (await WebConnector.DownloadSharedActionAsync(first.Id, 1, true)).Data.Revision);

            // A second vote by the same account is refused, so the count below stays at 1.
            Assert.True((await WebConnector.VoteSharedActionAsync(first.Id)).IsSuccess);
            Assert.False((await WebConnector.VoteSharedActionAsync(first.Id)).IsSuccess);
            Assert.True((await WebConnector.VerifySharedActionAsync(new ActionVerifyVm { SharedActionId = first.Id, IsVerified = true })).IsSuccess);
            var listed = (await WebConnector.GetSharedActionsAsync("", "", tag, "vote", 10, 1)).Data.Single();
            Assert.Equal(1, listed.VoteCount);
            Assert.True(listed.IsVerified);
        }

        [Fact]
        public async Task Packages_ShareRefusedForDemoDownloadAndListMine()
        {
            var key = new SharePowerKeyVm { Title = "窗口操作", Key = 20, KeepOriginKeyFunc = true, Data = "[{\"SecondaryKey\":65}]" };
            var texts = new ShareTextCommandsVm
            {
                Title = "常用回复",
                Commands = new List<TextCommand> { new TextCommand { Command = "tks", Content = "谢谢" } }
            };

            // Demo accounts may not share; nothing is sent.
            await WebApi.SignIn(isDemo: true);
            // The refusal is thrown rather than returned as a failed result, so both calls need
            // ThrowsAsync.
            await Assert.ThrowsAsync<InvalidDataException>(() => WebConnector.SharePowerKeyAsync(key));
            await Assert.ThrowsAsync<InvalidDataException>(() => WebConnector.ShareTextCommandsAsync(texts));
            // The "mine" lists still succeed for the demo account and are empty.
            Assert.Empty((await WebConnector.GetMeSharedPowerKeys()).Data);
            Assert.Empty((await WebConnector.GetMeSharedTextCommands()).Data);

            // A new account, so the "mine" lists hold only the shares made below.
            await WebApi.SignIn();
            var keyShare = (await WebConnector.SharePowerKeyAsync(key)).Data;
            // The share URL ends with the package id.
            Assert.EndsWith(keyShare.Id.ToString(), keyShare.Url);
            var keyPackage = (await WebConnector.DownloadPowerKey(keyShare.Id)).Data;
            Assert.Equal(20, keyPackage.Key);
            Assert.True(keyPackage.KeepOriginKeyFunc);
            Assert.Equal(key.Data, keyPackage.Data);
            Assert.Equal(keyShare.Id, (await WebConnector.GetMeSharedPowerKeys()).Data.Single().Id);
            Assert.False((await WebConnector.DownloadPowerKey(Guid.NewGuid())).IsSuccess);

            var textShare = (await WebConnector.ShareTextCommandsAsync(texts)).Data;
            Assert.Equal("谢谢", (await WebConnector.DownloadTextCommandPackage(textShare.Id)).Data.Commands.Single().Content);
            Assert.Equal(textShare.Id, (await WebConnector.GetMeSharedTextCommands()).Data.Single().Id);
            // A package with no commands is refused.
            Assert.False((await WebConnector.ShareTextCommandsAsync(new ShareTextCommandsVm { Title = "空" })).IsSuccess);
        }
    }
}
