using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Quicker.Common;
using Quicker.Common.Entities;
using Quicker.Common.Vm.ExeActions;
using Quicker.Domain.Services;
using Xunit;

namespace Quicker.Tests.Web
{
    [Collection("WebApi")]
    public class IconProfileTests
    {
        /// <summary>
        /// Each file gets a directory of its own, so its name stays exactly as given, including
        /// "README" with no extension.
        /// </summary>
        private static string TempFile(string name, string content)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public async Task Icons_UploadWithLimitsFileIconsListDeleteAndExeInfo()
        {
            await WebApi.SignIn();
            using (var small = new Bitmap(16, 16))
            {
                var url = (await WebConnector.UploadIcon("red.png", small)).Data;
                var listed = (await WebConnector.GetIcons("red")).Data.Single();
                // The server holds the bytes whose SHA-1 the client sent.
                var bytes = await new HttpClient().GetByteArrayAsync(url);
                using (var sha1 = SHA1.Create())
                    Assert.Equal(listed.Sha1Hash, BitConverter.ToString(sha1.ComputeHash(bytes)).Replace("-", ""));
            }

            // A PNG over the size limit is refused before anything is sent.
            var random = new Random(1);
            using (var noisy = new Bitmap(120, 120))
            {
                for (var x = 0; x < 120; x++)
                    for (var y = 0; y < 120; y++)
                        noisy.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                await Assert.ThrowsAsync<InvalidOperationException>(() => WebConnector.UploadIcon("noise.png", noisy));
            }
            // The refused icon was never stored.
            Assert.Empty((await WebConnector.GetIcons("noise")).Data);

            // SVG icons: paid edition only, and at most 3000 bytes.
            var svg = TempFile("logo.svg", "<svg xmlns=\"http://www.w3.org/2000/svg\"/>");
            var notPaid = await Assert.ThrowsAsync<InvalidOperationException>(() => WebConnector.UploadSvgIcon(svg));
            Assert.Contains("专业版", notPaid.Message);
            // SVG upload needs the paid edition, so this signs in again as pro.
            await WebApi.SignIn(isPro: true);
            Assert.True((await WebConnector.UploadSvgIcon(svg)).IsSuccess);
            // 3000 spaces plus 11 characters of tags gives 3011 bytes, over the limit.
            var big = TempFile("big.svg", "<svg>" + new string(' ', 3000) + "</svg>");
            await Assert.ThrowsAsync<InvalidOperationException>(() => WebConnector.UploadSvgIcon(big));
            Assert.Equal("logo.svg", (await WebConnector.GetIcons()).Data.Single().FileName);

            // File icons are named after the program, or after the extension of other files.
            using (var icon = SystemIcons.Application)
            {
                await WebConnector.UploadFileIcon(TempFile("tool.exe", ""), icon);
                await WebConnector.UploadFileIcon(TempFile("report.docx", ""), icon);
                await WebConnector.UploadFileIcon(TempFile("README", ""), icon);
            }
            var names = (await WebConnector.GetIcons()).Data.Select(x => x.FileName).OrderBy(x => x, StringComparer.Ordinal);
            // Ordinal order: "filetype_." sorts before "filetype_d" because '.' is below 'd'. A
            // file with no extension gives "filetype_.png"; an exe keeps its full name.
            Assert.Equal(new[] { "filetype_.png", "filetype_docx.png", "logo.svg", "tool.exe.png" }, names);
            // Skips one of the four and returns the next two.
            Assert.Equal(2, (await WebConnector.GetIcons(start: 1, take: 2)).Data.Count);

            // An exe with no stored info is left out rather than returned empty.
            var exes = (await WebConnector.GetExeInfo("tool.exe", "unknown.exe")).Data;
            Assert.Equal("tool.exe", exes.Single().ExeName);
            Assert.EndsWith("tool.exe.png", exes.Single().IconUrl);

            var logo = (await WebConnector.GetIcons("logo")).Data.Single();
            Assert.True((await WebConnector.DeleteIconAsync(logo.Id)).IsSuccess);
            Assert.False((await WebConnector.DeleteIconAsync(logo.Id)).IsSuccess);
            Assert.Empty((await WebConnector.GetIcons("logo")).Data);
        }

        [Fact]
        public async Task Profiles_ExeDataAndActionUsageCounts()
        {
            await WebApi.SignIn();
            var action = new ActionItem { Id = Guid.NewGuid().ToString(), Title = "打开记事本" };
            var profile = new ActionProfile { Id = "p1", Name = "notepad", ExeName = "notepad.exe", Actions = new[] { action } };
            // The update returns the profile id.
            Assert.Equal("p1", (await WebConnector.UpdateProfileAsync(profile)).Data);
            Assert.Equal(action.Id, (await WebConnector.LoadData4Async()).Data.Profiles.Single().Actions.Single().Id);
            // A result the server marks as failed becomes an exception.
            var noId = await Assert.ThrowsAsync<InvalidOperationException>(() => WebConnector.UpdateProfileAsync(new ActionProfile { Name = "x" }));
            Assert.Contains("配置ID不能为空", noId.Message);

            // Deleting by name; a missing profile is an error.
            await WebConnector.DeleteProfile("Notepad");
            Assert.Empty((await WebConnector.LoadData4Async()).Data.Profiles);
            await Assert.ThrowsAsync<InvalidOperationException>(() => WebConnector.DeleteProfile("p1"));

            var info = new ExeFileVersionVm { ExeName = "notepad.exe", FileVersion = "10.0", ProductName = "Notepad" };
            var saved = (await WebConnector.SaveExeFileInfoAsync(info)).Data;
            info.FileVersion = "11.0";
            // A second save for the same exe updates the existing record instead of adding one.
            var again = (await WebConnector.SaveExeFileInfoAsync(info)).Data;
            Assert.Equal(saved.Id, again.Id);
            Assert.Equal("11.0", again.FileVersion);
            Assert.Equal("Notepad", (await WebConnector.GetExeInfo("notepad.exe")).Data.Single().ProductName);
            // A name with '+' reaches the server as it is.
            await WebConnector.SaveExeFileInfoAsync(new ExeFileVersionVm { ExeName = "notepad++.exe", ProductName = "Notepad++" });
            Assert.Equal("Notepad++", (await WebConnector.GetExeInfo("notepad++.exe")).Data.Single().ProductName);

            // Each save of an action backs it up; the counts are per action.
            await WebConnector.BackupActionAfterSave(action);
            await WebConnector.BackupActionManually(action, "", false);
            var counts = (await WebConnector.GetActionUsageCountAsync()).Data;
            // Counts are keyed by the action's Guid. The after-save and the manual backup make 2.
            Assert.Equal(2, counts[Guid.Parse(action.Id)]);
        }
    }
}
