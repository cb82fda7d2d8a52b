using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Quicker.Common;
using Quicker.Common.Entities;
using Quicker.Common.Vm;
using Quicker.Common.Vm.Sync.V3;
using Quicker.Common.Vm.Sync.V4;
using Quicker.Domain.Services;
using Xunit;

namespace Quicker.Tests.Web
{
    [Collection("WebApi")]
    public class DataTests
    {
        [Fact]
        public async Task TextCommands_CreateUpdateDeleteRegroupAndGetSince()
        {
            await WebApi.SignIn();
            var one = (await WebConnector.CreateTextCommandAsync(new TextCommand { Command = "dz", Content = "地址" })).Data;
            Assert.NotEqual(Guid.Empty, one.Id);
            // Creating again with an existing id fails.
            Assert.False((await WebConnector.CreateTextCommandAsync(one)).IsSuccess);
            var many = (await WebConnector.CreateMultiAsync(new[]
            {
                new TextCommand { Command = "yx", Content = "邮箱" },
                new TextCommand { Command = "dh", Content = "电话" },
            })).Data;
            Assert.Equal(2, many.Select(x => x.Id).Distinct().Count());

            // Only what changed after the given time comes back.
            Thread.Sleep(1100);
            var since = DateTime.UtcNow;
            one.Content = "新地址";
            await WebConnector.UpdateTextCommandAsync(one);
            Assert.Equal("新地址", (await WebConnector.GetTextCommandsAsync(since)).Data.Single().Content);
            // Null returns everything.
            Assert.Equal(3, (await WebConnector.GetTextCommandsAsync(null)).Data.Count);
            // Updating an unknown id fails rather than creating it.
            Assert.False((await WebConnector.UpdateTextCommandAsync(new TextCommand { Id = Guid.NewGuid() })).IsSuccess);

            await WebConnector.UpdateTextCommandGroup(new UpdateTextCommandGroupVm { IdList = many.Select(x => x.Id).ToList(), Group = "联系" });
            Assert.Equal(2, (await WebConnector.GetTextCommandsAsync(null)).Data.Count(x => x.Group == "联系"));

            Assert.True((await WebConnector.DeleteTextCommandAsync(one.Id)).IsSuccess);
            // A second delete of the same id fails.
            Assert.False((await WebConnector.DeleteTextCommandAsync(one.Id)).IsSuccess);
            // The bulk delete reports its count as a string.
            Assert.Equal("2", (await WebConnector.DeleteTextCommandsAsync(many.Select(x => x.Id))).Data);
            Assert.Empty((await WebConnector.GetTextCommandsAsync(null)).Data);
        }

#pragma warning disable CS0612 // LoadData3Async is obsolete but still called
        [Fact]
        public async Task Sync_V3V4OverwriteAndLoad()
        {
            await WebApi.SignIn();
            var a = new ActionProfile { Id = "a", Name = "A" };
            // The server held nothing else, and the profile just sent is not echoed back.
            var first = (await WebConnector.DoSync4Async(new SyncVm4 { Profiles = new[] { a } })).Data;
            Assert.Empty(first.Profiles);

            // Another machine changes B; the next sync brings it, not A that this one sends again.
            await WebConnector.UpdateProfileAsync(new ActionProfile { Id = "b", Name = "B" });
            a.Name = "A2";
            var next = (await WebConnector.DoSync4Async(new SyncVm4 { LastSyncTimeUtc = first.SyncTimeUtc, Profiles = new[] { a } })).Data;
            Assert.Equal("b", next.Profiles.Single().Id);

            // Overwrite returns the server's copy of the requested ids, which the previous sync
            // stored as A2.
            var overwrite = (await WebConnector.SyncOverwrite4(new SyncOverwriteVm4 { ProfileIds = new[] { "a" } })).Data;
            Assert.Equal("A2", overwrite.Profiles.Single().Name);
            Assert.Equal(new[] { "a", "b" }, (await WebConnector.LoadData4Async()).Data.Profiles.Select(x => x.Id).OrderBy(x => x));

            // The v3 sync uploads c. Nothing else changed since the last sync, so nothing comes
            // back, yet c is stored.
            var v3 = (await WebConnector.DoSync3Async(new SyncVm3 { LastSyncTimeUtc = next.SyncTimeUtc, Profiles = new[] { new ActionProfile { Id = "c" } } })).Data;
            Assert.Empty(v3.Profiles);
            Assert.Equal(3, (await WebConnector.LoadData3Async()).Data.Profiles.Count);
            // A deletion reaches the next sync.
            await WebConnector.DeleteProfile("c");
            // The deleted profile comes back flagged IsDeleted rather than omitted.
            Assert.True((await WebConnector.DoSync4Async(new SyncVm4 { LastSyncTimeUtc = v3.SyncTimeUtc })).Data.Profiles.Single().IsDeleted);
        }
#pragma warning restore CS0612

        [Fact]
        public async Task Backups_MainApiAndHelperService_AndNotes()
        {
            await WebApi.SignIn();
            var action = new ActionItem { Id = Guid.NewGuid().ToString(), Title = "整理桌面", Icon = "fa:Light_Broom", Data = "steps" };
            await WebConnector.BackupActionAfterSave(action);
            await WebConnector.BackupActionManually(action, "改版前", true);
            var list = (await WebConnector.GetBackupItemsAsync(UserObjectType.ActionItem, action.Id)).Data;
            Assert.Equal(2, list.Count);
            var auto = list.Single(x => !x.IsManualSave);
            // An automatic backup carries a system note and expires more than 6 days ahead.
            Assert.Equal("编辑后自动保存", auto.SystemNote);
            Assert.True(auto.ExpireTimeUtc > DateTime.UtcNow.AddDays(6));
            // A manual backup keeps the user's note; "never delete" means no expiry.
            var manual = list.Single(x => x.IsManualSave);
            Assert.Equal("改版前", manual.UserNote);
            Assert.Null(manual.ExpireTimeUtc);
            var detail = (await WebConnector.DownloadBackupItemAsync(UserObjectType.ActionItem, action.Id, manual.Id)).Data;
            Assert.Equal("steps", JsonConvert.DeserializeObject<ActionItem>(detail.Data).Data);
            // An unknown backup id throws rather than returning empty data.
            await Assert.ThrowsAsync<InvalidOperationException>(() => WebConnector.DownloadBackupItemAsync(UserObjectType.ActionItem, action.Id, -1));

            await WebConnector.BackupActionToHelperService(action, "运行前", DateTime.UtcNow.AddDays(1));
            // A helper-service backup already past its expiry is not listed. Helper backups stay
            // out of the main list, which keeps its 2 entries.
            await WebConnector.BackupActionToHelperService(action, "已过期", DateTime.UtcNow.AddMinutes(-1));
            var helper = (await WebConnector.GetAutoBackupItemsAsync(UserObjectType.ActionItem, action.Id)).Data.Single();
            Assert.Equal("运行前", helper.SystemNote);
            Assert.Equal(2, (await WebConnector.GetBackupItemsAsync(UserObjectType.ActionItem, action.Id)).Data.Count);
            Assert.Equal("整理桌面", (await WebConnector.DownloadAutoBackupItemAsync(UserObjectType.ActionItem, action.Id, helper.Id)).Data.DisplayName);

            // An action without a note yields null data.
            Assert.Null((await WebConnector.GetActionNote(action.Id)).Data);
            await WebConnector.SaveNote(action, "每周一次");
            Assert.Equal("每周一次", (await WebConnector.GetActionNote(action.Id)).Data.Note);
        }
    }
}
