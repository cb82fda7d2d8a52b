using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Quicker.Common.Vm.Share;
using Quicker.Common.Vm.Skin;
using Quicker.Domain.Services;
using Xunit;

namespace Quicker.Tests.Web
{
    [Collection("WebApi")]
    public class SkinSubProgramTests
    {
        [Fact]
        public async Task SkinsSubProgramsOcrAndStorageCredentials()
        {
            await WebApi.SignIn();
            var image = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3, 4 });
            var url = (await WebConnector.UploadFile(image, UserFileType.SkinImage)).Data;
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, await new HttpClient().GetByteArrayAsync(url));
            var skinId = (await WebConnector.ShareSkinAsync(new ShareSkinVm { Name = "夜间", Data = "{\"Background\":\"" + url + "\"}" })).Data;
            Assert.Contains(url, (await WebConnector.GetSkinAsync(skinId)).Data.Data);
            Assert.False((await WebConnector.GetSkinAsync(Guid.NewGuid())).IsSuccess);

            // Sub-programs: a title once per user unless overwritten.
            var title = "取选中文本" + Guid.NewGuid().ToString("N");
            var vm = new SharedActionVm { Title = title, Description = "子程序", Data = "v1" };
            var sub = (await WebConnector.ShareSubProgramAsync(vm, false)).Data;
            Assert.True(await WebConnector.IsSubProgramExistsAsync(title, null));
            Assert.False(await WebConnector.IsSubProgramExistsAsync(title, sub.Id));
            vm.Data = "v2";
            Assert.False((await WebConnector.ShareSubProgramAsync(vm, false)).IsSuccess);
            Assert.Equal(2, (await WebConnector.ShareSubProgramAsync(vm, true)).Data.Revision);
            Assert.Equal("v2", (await WebConnector.GetSubProgramByIdAsync(sub.Id.ToString())).Data.Data);
            Assert.Equal(sub.Id, (await WebConnector.QuerySharedSubProgramsAsync(title)).Data.Single().Id);
            Assert.Equal(sub.Id, (await WebConnector.GetMySharedSubProgramsAsync()).Data.Single().Id);
            Assert.Equal("v1", (await WebConnector.DownloadSubProgramAsync(sub.Id, 1)).Data.Data);
            var byLink = await WebConnector.DownloadSubProgramByLinkAsync("HTTPS://toolbox.example/subprogram?id=" + sub.Id + "&from=share");
            Assert.Equal("v2", byLink.Data.Data);
            await Assert.ThrowsAsync<InvalidDataException>(() => WebConnector.DownloadSubProgramByLinkAsync("https://toolbox.example/sharedaction?id=" + sub.Id));

            var ocr = (await WebConnector.AuthorizeBasicOcrAsync("2026-12-13T00:00:00Z", "POST\n/ocr\n\nhost:ocr.example", 1800)).Data;
            Assert.StartsWith("bce-auth-v1/standin-ak/2026-12-13T00:00:00Z/1800/host/", ocr.Authorization);
            var oss = (await WebConnector.GetAliyunCredentialAsync("icons")).Data;
            Assert.False(string.IsNullOrEmpty(oss.AccessKeyId + oss.AccessKeySecret + oss.SecurityToken));
            Assert.True(oss.Expiration > DateTime.UtcNow);
        }
    }
}
