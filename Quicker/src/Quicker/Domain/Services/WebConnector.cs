/*
 * Wraps the application's web API in static async methods. Each method builds a URL from a
 * configured base address, sends JSON, multipart or empty content over one shared HttpClient, and
 * turns the reply into an ApiResult or an exception. The static constructor fixes the API base
 * address and builds the shared client. SetToken stores the bearer token so that the current
 * client and every client built later carry it, and UpdateProxySettings rebuilds the shared client
 * when the proxy choice changes. Most methods throw InvalidOperationException on a non-success
 * HTTP status; some also throw when the decoded ApiResult reports failure, while others hand it
 * back for the caller to check.
 */
using log4net;
using Newtonsoft.Json;
using Quicker.Common;
using Quicker.Common.Entities;
using Quicker.Common.QuickActions;
using Quicker.Common.Vm;
using Quicker.Common.Vm.Account;
using Quicker.Common.Vm.Backup;
using Quicker.Common.Vm.ExeActions;
using Quicker.Common.Vm.Note;
using Quicker.Common.Vm.Share;
using Quicker.Common.Vm.Skin;
using Quicker.Common.Vm.SubPrograms;
using Quicker.Common.Vm.Sync.V3;
using Quicker.Common.Vm.Sync.V4;
using Quicker.Utilities;
using Quicker.Utilities.Ext;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Quicker.Domain.Services
{
    internal static class WebConnector
    {
        /// <summary>
        /// Base address for every main-API call. It is set once in the static constructor and never
        /// ends with '/', so the TrimEnd('/') calls applied to it later change nothing.
        /// </summary>
        private static readonly string SERVER;
        /// <summary>
        /// The shared client used by nearly every request here. CreateClient replaces the instance,
        /// so a reference obtained earlier through GetClient keeps pointing at the previous client.
        /// </summary>
        private static HttpClient _client;
        /// <summary>
        /// Last bearer token passed to SetToken. CreateClient and CreateNewClient copy it into the
        /// Authorization header of each client they build; while it is null or empty, no header is
        /// set.
        /// </summary>
        private static string _token;
        private static readonly ILog _logger;

        static WebConnector()
        {
            // A trailing '/' on the setting is trimmed before "/api" is appended, so "x/" and "x"
            // both give "x/api".
            SERVER = (Properties.Settings.Default.ApiServer.TrimEnd('/'))+"/api";
            // The logger is assigned before CreateClient runs because CreateClient's error path
            // writes to it. At this point _token is still null, so the first client is built
            // without an Authorization header.
            _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            // CreateClient assigns _client with its 25 second timeout.
            CreateClient();
        }

        /// <summary>
        /// Returns the current shared instance, not a copy. After UpdateProxySettings it is a
        /// different object, so callers should fetch it again rather than cache it.
        /// </summary>
        public static HttpClient GetClient()
        {
            return _client;
        }

        /// <summary>
        /// Builds the shared client and assigns it to _client. It reads the system-proxy flag,
        /// turns on GZip and Deflate decompression when the handler supports it, sets a 25 second
        /// timeout, and reapplies any stored token.
        /// </summary>
        private static void CreateClient()
        {
            var useProxy = false;
            try
            {
                // If the proxy setting cannot be read, the warning is shown and useProxy stays
                // false, so the client connects directly instead of failing to start.
                useProxy = ConfigHelper.UseSystemProxy;
            }
            catch (Exception ex)
            {
                AppHelper.ShowWarning("读取代理配置出错："+ ex.GetMessageWithInner());
            }

            var httpClientHandler = new HttpClientHandler
            {
                UseProxy = useProxy
            };
            if (httpClientHandler.SupportsAutomaticDecompression)
                httpClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // _client is replaced before the token header is set. If setting the header fails, the
            // new client stays in use without authorization, and the error is logged and shown
            // rather than thrown.
            _client = new HttpClient(httpClientHandler);
            _client.Timeout = new TimeSpan(0, 0,25);

            if (!string.IsNullOrEmpty(_token))
            {
                try
                {
                    _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                }
                catch (Exception e)
                {
                    var errMsg = "设置http请求token出错：" + e.Message;
                    _logger.Error(errMsg, e);
                    AppHelper.ShowWarning(errMsg);
                }
            }
        }

        /// <summary>
        /// Builds the same kind of client as CreateClient but with a timeout chosen by the caller
        /// in milliseconds, e.g. 60000 for one minute. The client is not stored here, so the caller
        /// owns it and decides when to dispose it. It gets the token held at creation time, and a
        /// later SetToken does not update it.
        /// </summary>
        public static HttpClient CreateNewClient(int timeoutMs)
        {
            var useProxy = false;
            try
            {
                // A failed read of the proxy setting falls back to a direct connection, as in
                // CreateClient.
                useProxy = ConfigHelper.UseSystemProxy;
            }
            catch (Exception ex)
            {
                AppHelper.ShowWarning("读取代理配置出错：" + ex.GetMessageWithInner());
            }

            var httpClientHandler = new HttpClientHandler
            {
                UseProxy = useProxy
            };
            if (httpClientHandler.SupportsAutomaticDecompression)
                httpClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            var client = new HttpClient(httpClientHandler);
            client.Timeout = TimeSpan.FromMilliseconds(timeoutMs);

            if (!string.IsNullOrEmpty(_token))
            {
                try
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                }
                catch (Exception e)
                {
                    var errMsg = "设置http请求token出错：" + e.Message;
                    _logger.Error(errMsg, e);
                    AppHelper.ShowWarning(errMsg);
                }
            }

            return client;
        }

        /// <summary>
        /// Call after the proxy configuration changes: the shared client is rebuilt so the new
        /// UseSystemProxy value and the stored token take effect.
        /// </summary>
        public static void UpdateProxySettings()
        {
            try
            {
                CreateClient();
            }
            catch (Exception e)
            {
                var errMsg = "创建HttpClient出错：" + e.Message;
                _logger.Error(errMsg, e);
                AppHelper.ShowWarning(errMsg);
                return;
            }
        }

        /// <summary>
        /// Stores the token for clients built later and sets the Bearer header on the current
        /// shared client at once. Clients already handed out by CreateNewClient keep whatever
        /// header they had.
        /// </summary>
        public static void SetToken(string token)
        {
            _token = token;
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>
        /// Posts the credentials together with the software version, machine name, OS version and
        /// bitness. On a success status the decoded ApiResult is returned without checking its
        /// IsSuccess flag, so the caller must check it. On any other status the raw response body
        /// becomes the exception message.
        /// </summary>
        public static async Task<ApiResult<AuthenticateResult2>> Authenticate2(string username,string password,string token)
        {
            var url = (SERVER.TrimEnd('/')) + "/account/authenticate2";
            var vm = new AuthenticateVm
            {
                UserName = username,
                Password= password,
                Token = token,
                SoftVersion = AppHelper.GetSoftVersion(),
                MachineName =Environment.MachineName,
                OsVersion = Environment.OSVersion.VersionString,
                Is64Bit=Environment.Is64BitOperatingSystem,
                Channel="",
            };
            var timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            timer.Stop();
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<AuthenticateResult2>>().ConfigureAwait(false);
                return result;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// Succeeds only when both the HTTP status and the decoded ApiResult report success. The
        /// two failure routes give different messages: an HTTP failure carries the status code and
        /// body, an API failure carries result.Message.
        /// </summary>
        public static async Task<ApiResult<string>> UpdateProfileAsync(ActionProfile profile)
        {
            var url = (SERVER.TrimEnd('/')) + "/profiles/UpdateProfile";
            var response = await _client.PostAsJsonAsync(url, profile).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result= await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
                if (!result.IsSuccess)
                    throw new InvalidOperationException("错误："+result.Message);
                return result;
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException($"错误：({response.StatusCode})" + content);
            }
        }

        public static async Task DeleteProfile(string profileIdOrName)
        {
            // The id or name is URL-encoded into the query string and the POST carries no body. A
            // success status returns without reading the response; any other status throws with
            // the status code.
            var url = SERVER.TrimEnd('/') + "/profiles/DeleteProfile?profileId=" + HttpUtility.UrlEncode(profileIdOrName);
            var response = await _client.PostAsync(new Uri(url), null).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return;
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }
        

        /// <summary>
        /// Encodes the image as PNG into memory and rejects the upload before any request is made
        /// if the encoded size exceeds 17000 bytes. The size limit therefore applies to the PNG
        /// bytes, not to the source image.
        /// </summary>
        public static async Task<ApiResult<string>> UploadIcon(string fileName, Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                // Rewinds the stream after writing so that its length check and DoUploadIcon see
                // the whole PNG. DoUploadIcon also rewinds the stream itself.
                stream.Position = 0;

                if (stream.Length > 17000)
                {
                    throw new InvalidOperationException("图标转换为png格式后尺寸超过了15k，请简化图标内容后重试。");
                }

                var result = await DoUploadIcon(fileName, stream).ConfigureAwait(false);
                return result;
            }
        }

        public static async Task<ApiResult<string>> UploadSvgIcon(string fileName)
        {
            // Only users for whom IsProNow is true may upload SVG icons. For everyone else the
            // method throws before the file is opened.
            if (!AppState.DataService.IsProNow)
            {
                throw new InvalidOperationException("您需要购买专业版才可以使用矢量图标(svg文件)功能。");
            }

            // FileMode.Open requires the file to exist, so a missing path throws
            // FileNotFoundException. Files larger than 3000 bytes are rejected before anything is
            // sent.
            using (var stream = new FileStream(fileName, FileMode.Open))
            {
                if (stream.Length > 3000)
                {
                    throw new InvalidOperationException("SVG图标文件尺寸太大，最大3000字节。");
                }

                var result = await DoUploadIcon(fileName, stream).ConfigureAwait(false);
                return result;
            }
        }

        /// <summary>
        /// Chooses the upload name from the source path. For example, "C:\\apps\\tool.exe" becomes
        /// "tool.exe.png" and "report.docx" becomes "filetype_docx.png"; a path with no extension
        /// gives "filetype_.png". Executables and shortcuts thus get one icon per file, while other
        /// files share one icon per extension. Unlike UploadIcon, no size limit is applied here.
        /// </summary>
        public static async Task<ApiResult<string>> UploadFileIcon(string fileName, Icon icon)
        {
            string actualFileName;

            if (fileName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
            {
                actualFileName = Path.GetFileName(fileName) + ".png";
            }
            else
            {
                actualFileName = "filetype_" + Path.GetExtension(fileName).TrimStart('.') + ".png";
            }


            // The bitmap made from the icon is disposed together with the stream once the upload
            // finishes.
            using (var stream = new MemoryStream())
            using (var bitmap = icon.ToBitmap())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                var result = await DoUploadIcon(actualFileName, stream).ConfigureAwait(false);
                return result;
            }
        }


        /// <summary>
        /// Hashes the stream with SHA-1 and sends the hex digest in the query string next to the
        /// bare file name, then posts the bytes as a multipart "file" part. The response body is
        /// decoded as an ApiResult whatever the HTTP status, so a non-JSON error page fails during
        /// decoding rather than with a status message.
        /// </summary>
        private static async Task<ApiResult<string>> DoUploadIcon(string iconFileName, Stream stream)
        {
            stream.Position = 0;
            using (var sha1=new SHA1Managed())
            {
                // ComputeHash reads the stream to its end, so the position must be reset
                // afterwards or the multipart content would send nothing.
                var hash = sha1.ComputeHash(stream);
                stream.Position = 0;
                var sha1Hash = new StringBuilder(2*hash.Length);
                foreach (var b in hash)
                {
                    // Each byte becomes two uppercase hex digits, so the 20-byte SHA-1 digest
                    // gives a 40-character string; a byte of 0x0A, for example, is written as
                    // "0A".
                    sha1Hash.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", b);
                }

                var result = sha1Hash.ToString();
                // Only the last path segment is sent, so a full local path such as the one
                // UploadSvgIcon passes is reduced to its file name.
                var fileName = Path.GetFileName(iconFileName);
                var url = SERVER.TrimEnd('/') + "/icons/UploadIcon?" 
                          + "fileName=" + HttpUtility.UrlEncode(fileName) 
                          + "&sha1Hash=" + HttpUtility.UrlEncode(result);

                using (var content =
                    new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
                {
                    content.Add(new StreamContent(stream), "file", fileName);

                    using (var message = await _client.PostAsync(new Uri(url), content).ConfigureAwait(false))
                    {
                        return await message.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
                    }
                }
            }
        }
        

        /// <summary>
        /// Pages through icons: start is the offset and take the page size, e.g. start=20 with
        /// take=20 asks for the second page. The tick value changes from call to call, so no two
        /// request URLs are identical.
        /// </summary>
        public static async Task<ApiResult<IList<IconFileDto>>> GetIcons(string keyword="",int start=0,int take=20)
        {
            var url = $"{SERVER.TrimEnd('/')}/icons/GetIcons?keyword={HttpUtility.UrlEncode(keyword)}&start={start}&take={take}&tick={DateTime.Now.Ticks}";
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<IList<IconFileDto>>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        public static async Task<ApiResult<string>> DeleteIconAsync(Guid fileId)
        {
            var url = $"{SERVER.TrimEnd('/')}/icons/DeleteIcon?fileId={fileId}";
            var response = await _client.PostAsync(new Uri(url),null).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        public static async Task<IList<SharedActionDto>> GetSharedActionsAsync(string filter)
        {
            // Only the filter is URL-encoded; the decoded body is a plain list, not wrapped in an
            // ApiResult.
            var url = SERVER.TrimEnd('/') + "/Profiles/GetSharedActions?filter=" + HttpUtility.UrlEncode(filter)
                                                                                + "&tick" + DateTime.Now.Ticks.ToString();
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<IList<SharedActionDto>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        /// <summary>
        /// Posts the action as JSON and returns the decoded result without checking IsSuccess; only
        /// a non-success HTTP status throws.
        /// </summary>
        public static async Task<ApiResult<SharedActionDto>> ShareActionAsync(SharedActionVm action)
        {
            var url = SERVER.TrimEnd('/') + "/profiles/ShareAction";
            var response = await _client.PostAsJsonAsync(url, action).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<SharedActionDto>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        /// <summary>
        /// 分享快捷操作
        /// </summary>
        public static async Task<ApiResult<ShareObjectResult>> SharePowerKeyAsync(SharePowerKeyVm vm)
        {
            // Demo accounts are refused before any request is made, with InvalidDataException
            // rather than the InvalidOperationException used for network errors.
            if (AppState.DataService.IsDemoUser)
                throw new InvalidDataException("体验账号不支持此功能。");

            var url = SERVER.TrimEnd('/') + "/share/SharePowerKeys";
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<ShareObjectResult>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        public static async Task<ApiResult<SharedPowerKeyDto>> DownloadPowerKey(Guid id)
        {
            // The id is sent in its default hyphenated GUID form, and Environment.TickCount makes
            // the URL differ between calls.
            var url = SERVER.TrimEnd('/') + $"/share/DownloadPowerKey?tick={Environment.TickCount}&id=" + HttpUtility.UrlEncode(id.ToString());
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<SharedPowerKeyDto>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        /// <summary>
        /// Lists the power-key shares of the signed-in user; which user is decided by the bearer
        /// token, since the request names none.
        /// </summary>
        public static async Task<ApiResult<IList<SharedPowerKeyDto>>> GetMeSharedPowerKeys()
        {
            var url = SERVER.TrimEnd('/') + $"/share/GetMeSharedPowerKeys?tick={Environment.TickCount}";
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<IList<SharedPowerKeyDto>>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        public static async Task<ApiResult<ShareObjectResult>> ShareTextCommandsAsync(ShareTextCommandsVm vm)
        {
            // The same demo-account rule as SharePowerKeyAsync applies to sharing text commands.
            if (AppState.DataService.IsDemoUser)
                throw new InvalidDataException("体验账号不支持此功能。");

            var url = SERVER.TrimEnd('/') + "/share/ShareTextCommands";
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<ShareObjectResult>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }
        

        public static async Task<ApiResult<SharedTextCommandPackageDto>> DownloadTextCommandPackage(Guid id)
        {
            var url = SERVER.TrimEnd('/') + $"/share/DownloadTextCommandPackage?tick={Environment.TickCount}&id=" + HttpUtility.UrlEncode(id.ToString());
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<SharedTextCommandPackageDto>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }
        
        public static async Task<ApiResult<IList<SharedTextCommandPackageDto>>> GetMeSharedTextCommands()
        {
            var url = SERVER.TrimEnd('/') + $"/share/GetMeSharedTextCommands?tick={Environment.TickCount}";
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<IList<SharedTextCommandPackageDto>>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        /// <summary>
        /// Looks up the shared copy of a local action by its Id, which is URL-encoded because it is
        /// a string.
        /// </summary>
        public static async Task<ApiResult<SharedActionDto>> GetUserSharedActionAsync(ActionItem action)
        {
            var url = SERVER.TrimEnd('/') +
                $"/profiles/GetUserSharedAction?tick={DateTime.Now.Ticks}&actionId=" + HttpUtility.UrlEncode(action.Id);
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<SharedActionDto>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        public static async Task<ApiResult<SharedActionDto>> GetSharedActionByLinkAsync(string link)
        {
            // Sends the link together with the running software version, so the server receives
            // the client version along with the shared action request.
            var url = SERVER.TrimEnd('/') + $"/profiles/GetSharedActionByLink?tick={DateTime.Now.Ticks}&url=" + HttpUtility.UrlEncode(link)
                                                                                                              + "&softVersion=" + AppHelper.GetSoftVersion();
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<SharedActionDto>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        public static async Task<ApiResult<SharedActionDto>> DownloadSharedActionAsync(Guid sharedActionId,int? revision, bool forPreview = false)
        {
            // For a demo user downloading for real, any requested revision is dropped; with
            // forPreview set, the requested revision is kept.
            if(AppState.DataService.IsDemoUser  && forPreview == false)
            {
                //不能下载有版本的动作，只能下载最新版本的动作
                revision = null;
            }

            // A null revision becomes "revision=" with nothing after it, because interpolating a
            // null int? yields an empty string. The bool forPreview is written as "True" or
            // "False".
            var url = SERVER.TrimEnd('/') + $"/SharedAction/Download?id={sharedActionId}&revision={revision}&softVersion={AppHelper.GetSoftVersion()}&forPreview={forPreview}";
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<SharedActionDto>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        /// <summary>
        /// Returns nothing on success. It throws on a non-success status and also when the decoded
        /// ApiResult reports failure, in the latter case with the server's message.
        /// </summary>
        public static async Task SaveSettings(UserSettings settings)
        {
            var url = (SERVER.TrimEnd('/')) + "/account/SaveSettings";
            var response = await _client.PostAsJsonAsync(url, settings).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<object>>().ConfigureAwait(false);
                if(!result.IsSuccess)
                    throw new InvalidOperationException("保存配置失败："+result.Message);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        /// <summary>
        /// 发送反馈信息
        /// </summary>
        public static async Task<ApiResult<FeedbackDto>> SendFeedbackAsync(FeedBackVm feedback)
        {
            var url = (SERVER.TrimEnd('/')) + "/account/Feedback";
            var response = await _client.PostAsJsonAsync(url, feedback).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<FeedbackDto>>();
                return result;
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }
        public static async Task<ApiResult<string>> RegisterAsync(RegisterVm vm)
        {
            var url = (SERVER.TrimEnd('/')) + "/account/Register";
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
                return result;
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }
        
        public static async Task<ApiResult<ExeFileVersionDto>> SaveExeFileInfoAsync( ExeFileVersionVm vm)
        {
            var url = SERVER.TrimEnd('/') + "/profiles/SaveExeFileInfo";
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<ExeFileVersionDto>>().ConfigureAwait(false);
                return result;
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        /// <summary>
        /// Stamps the session with the local time before sending, which changes the caller's
        /// object. No failure is reported back: an unsuccessful ApiResult is ignored, and on a
        /// non-success status the body is read and discarded instead of throwing. Network errors
        /// and timeouts still surface as exceptions from the client.
        /// </summary>
        public static async Task SaveUsageData(UsageSession session,bool closing)
        {
            session.LocalTime = DateTime.Now;
            // closing is written into the query as "True" or "False".
            var url = $"{SERVER.TrimEnd('/')}/Account/SaveUsage?closing={closing}";
            var response = await _client.PostAsJsonAsync(new Uri(url), session).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
                if (!result.IsSuccess)
                {
                }
            }
            else
            {
                await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Requests a temporary token with the current bearer token; the returned string is not
        /// stored here and SetToken is not called with it.
        /// </summary>
        public static async Task<ApiResult<string>> GetTempTokenAsync()
        {
            var url = $"{SERVER.TrimEnd('/')}/Account/GetTempToken?tick={DateTime.Now.Ticks}";
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
                return result;
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        public static async Task<ApiResult<string>> VoteSharedActionAsync(Guid sharedActionId)
        {
            var url = SERVER.TrimEnd('/') + "/SharedAction/Vote";
     
            // The id is wrapped in a SharedActionVoteVm so it travels as a JSON body rather than a
            // query parameter.
            var response = await _client.PostAsJsonAsync(new Uri(url), new SharedActionVoteVm {SharedActionId = sharedActionId}).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
                return result;
            }
            else
            {
                // On failure the raw response body, not the status code, goes into the exception
                // message.
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException("网络请求出错：" + content);
            }
        }

        public static async Task<ApiResult<string>> VerifySharedActionAsync(ActionVerifyVm vm)
        {
            var url = SERVER.TrimEnd('/') + "/SharedAction/Verify";
            var response = await _client.PostAsJsonAsync(new Uri(url), vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
                return result;
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException("网络请求出错：" + content);
            }
        }

        public static async Task<ApiResult<string>> SendEmailVerifyCodeAsync(string email)
        {
            var url = SERVER.TrimEnd('/') + "/Account/SendVerifyEmail?email=" + HttpUtility.UrlEncode(email);
            // The email address travels URL-encoded in the query string; the POST has no body.
            var response = await _client.PostAsync(new Uri(url), null).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
                return result;
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException("网络请求出错：" + content);
            }
        }

        /// <summary>
        /// Every text parameter is URL-encoded, so a null argument becomes an empty value. The
        /// ticks value has minute resolution, e.g. "202401011530", so repeating the same query
        /// within one minute gives the same URL.
        /// </summary>
        public static async Task<ApiResult<IList<SharedActionListDto>>> GetSharedActionsAsync(string exe,
                        string keyword, string tag, string order, int pageSize, int page)
        {
            var url = SERVER.TrimEnd('/') 
                      + "/sharedaction/GetSharedActions?"  
                      + "exe=" + HttpUtility.UrlEncode(exe) 
                      + "&keyword=" + HttpUtility.UrlEncode(keyword)
                      + "&order=" + HttpUtility.UrlEncode(order) 
                      + "&tag=" + HttpUtility.UrlEncode(tag) 
                      + $"&pageSize={pageSize}&page={page}"
                      + "&ticks="+DateTime.Now.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture);
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<IList<SharedActionListDto>>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        /// <summary>
        /// Sends the local sync state and returns the server's reply. It throws on an HTTP failure
        /// and also when the ApiResult is unsuccessful, so a returned result always has IsSuccess
        /// set.
        /// </summary>
        public static async Task<ApiResult<SyncResult3>> DoSync3Async(SyncVm3 vm)
        {
            var url = (SERVER.TrimEnd('/')) + "/sync/sync3";
            var response =  await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<SyncResult3>>().ConfigureAwait(false);
                if (!result.IsSuccess)
                    throw new InvalidOperationException("错误：" + result.Message);
                return result;
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException($"错误：({response.StatusCode})" + content);
            }
        }
        
        /// <summary>
        /// Uses the generic helper, so the same two-way failure rule as DoSync3Async applies: HTTP
        /// status failure and ApiResult failure both throw.
        /// </summary>
        public static async Task<ApiResult<SyncResult4>> DoSync4Async(SyncVm4 vm)
        {
            var result = await PostToApiAsync<SyncVm4, SyncResult4>(vm, "/sync4/sync");
            return result;
        }

        /// <summary>
        /// 站点同步数据覆盖本地
        /// </summary>
        public static async Task<ApiResult<SyncOverwriteResult4>> SyncOverwrite4(SyncOverwriteVm4 vm)
        {
            var result = await PostToApiAsync<SyncOverwriteVm4, SyncOverwriteResult4>(vm, "/sync4/overwrite");
            return result;
        }

        /// <summary>
        /// Requires a path that starts with '/', which keeps the joined URL from losing or doubling
        /// the separator, e.g. "/sync4/sync" gives SERVER + "/sync4/sync". An empty string makes
        /// urlPath[0] throw IndexOutOfRangeException, and null throws NullReferenceException.
        /// </summary>
        private static string GetFullUrl(string urlPath)
        {
            if(urlPath[0]!='/')
                throw new InvalidDataException("URLPath应该以/开始");
            return (SERVER.TrimEnd('/')) + urlPath;
        }

        /// <summary>
        /// Joins the path to the main API base address and delegates to PostToUrlAsync. Paths may
        /// carry a query string, which callers such as GetBackupItemsAsync use to pass parameters
        /// next to an empty body.
        /// </summary>
        private static async Task<ApiResult<TResult>> PostToApiAsync<TVm,TResult>(TVm vm, string urlPath)
        {
            var fullUrl = GetFullUrl(urlPath);
            var result = await PostToUrlAsync<TVm, TResult>(vm, fullUrl).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Central POST routine for the generic helpers. It serializes vm as JSON, and on success
        /// decodes ApiResult&lt;TResult&gt; and throws if IsSuccess is false. On a non-success
        /// status it throws with the status code in parentheses followed by the body.
        /// </summary>
        private static async Task<ApiResult<TResult>> PostToUrlAsync<TVm, TResult>(TVm vm, string url)
        {
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<TResult>>().ConfigureAwait(false);
                if (!result.IsSuccess)
                    throw new InvalidOperationException("错误：" + result.Message);
                return result;
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException($"错误：({response.StatusCode})" + content);
            }
        }
        

        /// <summary>
        /// 第一次上线同步时候调用，取回站点上所有的数据
        /// </summary>
        [Obsolete]
        public static async Task<ApiResult<SyncResult3>> LoadData3Async()
        {
            var url = (SERVER.TrimEnd('/')) + "/sync/load3";
            // An empty anonymous object is posted, so the body is "{}" and the token alone
            // identifies whose data is loaded.
            var response =  await _client.PostAsJsonAsync(url, new { }).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<SyncResult3>>().ConfigureAwait(false);
                if (!result.IsSuccess)
                    throw new InvalidOperationException("错误："+result.Message);
                return result;
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException($"错误：({response.StatusCode})" + content);
            }
        }
        

        public static async Task<ApiResult<SyncResult4>> LoadData4Async()
        {
            var url = (SERVER.TrimEnd('/')) + "/sync4/load";
            var response =  await _client.PostAsJsonAsync(url, new { }).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<SyncResult4>>().ConfigureAwait(false);
                // The failure message is logged here as well as thrown, so it is recorded even if
                // the caller swallows the exception.
                if (!result.IsSuccess)
                {
                    _logger.Error("LoadData4 Error："+result.Message);
                    throw new InvalidOperationException("错误：" + result.Message);
                }
                return result;
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException($"错误：({response.StatusCode})" + content);
            }
        }
        

        public static async Task<ApiResult<AppVersionInfo>> CheckUpdateAsync(string channel, string version)
        {
            // channel and version are URL-encoded; the minute-resolution ticks value keeps the URL
            // the same for all calls within one minute.
            var url = (SERVER.TrimEnd('/')) + "/account/CheckUpdate?channel=" + HttpUtility.UrlEncode(channel)
                      + "&version=" + HttpUtility.UrlEncode(version)
                      + "&ticks=" + DateTime.Now.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture);
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return  await response.Content.ReadAsAsync<ApiResult<AppVersionInfo>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }
        

        public static async Task<ApiResult<IList<ExeDto>>> GetExeInfo(params string[] exeList)
        {
            // Names are joined with commas and encoded into the URL. A name that contains ','
            // would be split into two on the server side. An empty array sends "exe=".
            var exeStr = Uri.EscapeDataString(string.Join(",", exeList));
            var url = (SERVER.TrimEnd('/')) + "/icons/GetExeInfo?exe=" + exeStr;
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<IList<ExeDto>>>().ConfigureAwait(false);
                return result;
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        /// <summary>
        /// onlyversion travels in the query as "True" or "False" and vm in the body. Both the HTTP
        /// status and the ApiResult flag are checked.
        /// </summary>
        public static async Task<ApiResult<CheckActionUpdatesDto>> CheckActionUpdates(CheckActionUpdatesVm vm,bool onlyversion=false)
        {
            var url = SERVER.TrimEnd('/')+$"/sync/CheckActionUpdates?onlyversion={onlyversion}";
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<CheckActionUpdatesDto>>().ConfigureAwait(false);
                if (!result.IsSuccess)
                    throw new InvalidOperationException("错误：" + result.Message);
                return result;
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException($"错误：({response.StatusCode})" + content);
            }
        }

        /// <summary>
        /// Streams the file from disk as a multipart "file" part named after its bare file name;
        /// type is sent as the enum's name. The response is decoded whatever the HTTP status, as in
        /// DoUploadIcon.
        /// </summary>
        internal static async Task<ApiResult<string>> UploadFile(string fileName, UserFileType type)
        {
            using (var stream = File.OpenRead(fileName))
            {
                var normalizedFileName = Path.GetFileName(fileName);
                var url = (SERVER.TrimEnd('/')) + $"/skin/uploadimage?fileName={HttpUtility.UrlEncode(normalizedFileName)}&type={type}";
                using (var content =
                    new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
                {
                    content.Add(new StreamContent(stream), "file", normalizedFileName);

                    using (var message = await _client.PostAsync(new Uri(url), content).ConfigureAwait(false))
                    {
                        return await message.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// No status check is made: the body is decoded as ApiResult&lt;Guid&gt; even for an error
        /// status, and the decoding fails if the body is not that JSON.
        /// </summary>
        internal static async Task<ApiResult<Guid>> ShareSkinAsync(ShareSkinVm vm)
        {
            var url = SERVER.TrimEnd('/') + "/skin/shareskin";
            var httpResponseMessage = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            var content = await httpResponseMessage.Content.ReadAsAsync<ApiResult<Guid>>().ConfigureAwait(false);
            return content;
        }


        internal static async Task<ApiResult<GetSkinDto>> GetSkinAsync(Guid id)
        {
            var url = SERVER.TrimEnd('/') + $"/skin/getskin?id={id}";
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<GetSkinDto>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        /// <summary>
        /// Packs the signing inputs into a string dictionary under fixed keys, with expireInSeconds
        /// turned into text, and posts them with a fixed provider name. The server's reply is
        /// returned as BasicOcrRtn.
        /// </summary>
        internal static async Task<ApiResult<Common.Vm.Services.BasicOcrRtn>> AuthorizeBasicOcrAsync(string signDate, string canonicalRequestString, int expireInSeconds)
        {
            var url = SERVER.TrimEnd('/') + "/services/BasicOcr";

            var vm = new Common.Vm.Services.BasicOcrVm()
            {
                Provider = "baidu",
                Params= new Dictionary<string, string>
                {
                    {"signDate",signDate },
                    {"canonicalRequestString",canonicalRequestString },
                    {"expireInSeconds",expireInSeconds.ToString() }
                }
            };

            var response = await _client.PostAsJsonAsync(new Uri(url),vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<Common.Vm.Services.BasicOcrRtn>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        /// <summary>
        /// 查询每个动作在服务器上的保存次数
        /// </summary>
        internal static async Task<ApiResult<IDictionary<Guid,int>>> GetActionUsageCountAsync()
        {
            // The result maps each action Guid to a count; Environment.TickCount makes the URL
            // differ between calls.
            var url = SERVER.TrimEnd('/') + "/profiles/GetActionUsageCount?tick=" + Environment.TickCount;
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<IDictionary<Guid,int>>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        /// <summary>
        /// 使用ID获取子程序动作
        /// </summary>
        public static async Task<ApiResult<SharedActionDto>> GetSubProgramByIdAsync(string subProgramId)
        {
            // The id is appended as given, without URL-encoding.
            var url = SERVER.TrimEnd('/') + "/SubPrograms/GetById?id=" + subProgramId;
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<SharedActionDto>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        /// <summary>
        /// Returns only the Data flag of the result and ignores its IsSuccess flag. A null id is
        /// sent as an empty value, e.g. "title=abc&amp;id=".
        /// </summary>
        public static async Task<bool> IsSubProgramExistsAsync(string title,Guid? id)
        {
            var url = SERVER.TrimEnd('/') + $"/SubPrograms/IsSubProgramExists?title={HttpUtility.UrlEncode(title)}&id={id}";
            var response = await _client.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<ApiResult<bool>>().ConfigureAwait(false);
                return result.Data;
            }
            throw new InvalidOperationException("服务器访问错误。" + response.StatusCode);
        }

        /// <summary>
        /// 分享子程序
        /// </summary>
        public static async Task<ApiResult<SharedActionDto>> ShareSubProgramAsync(SharedActionVm action,bool overwrite)
        {
            // overwrite is sent in the query as "True" or "False", and the action as a JSON body.
            var url = SERVER.TrimEnd('/') + "/SubPrograms/Share?overwrite=" + overwrite;
            var response = await _client.PostAsJsonAsync(url, action).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<SharedActionDto>>().ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException("错误：" + response.StatusCode);
            }
        }

        /// <summary>
        /// 下载子程序
        /// </summary>
        public static async Task<ApiResult<SharedActionDto>> DownloadSubProgramAsync(Guid sharedActionId, int? revision)
        {
            var url = SERVER.TrimEnd('/') + $"/SharedAction/Download?id={sharedActionId}&revision=" + revision + "&softVersion="+ AppHelper.GetSoftVersion();
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<SharedActionDto>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        public static async Task<ApiResult<SharedActionDto>> DownloadSubProgramByLinkAsync(string url)
        {
            // Only links starting with this fixed prefix are accepted; the comparison ignores
            // case.
            const string urlPrefix = "https://toolbox.example/subprogram?id=";
            if(url.StartsWith(urlPrefix,StringComparison.OrdinalIgnoreCase))
            {
                // Takes exactly 36 characters after the prefix, the length of a hyphenated GUID.
                // Anything after them is ignored, a shorter tail throws
                // ArgumentOutOfRangeException, and text that is not a GUID makes Guid.Parse throw
                // FormatException. The latest revision is then downloaded, since null is passed.
                var programId = url.Substring(urlPrefix.Length, 36);
                var result = await DownloadSubProgramAsync(Guid.Parse(programId), null).ConfigureAwait(false);
                return result;
            }
            else
            {
                throw new InvalidDataException("不是合法的子程序下载链接。");
            }
        }

        public static async Task<ApiResult<IList<SharedSubProgramListItemDto>>> QuerySharedSubProgramsAsync(string keyword)
        {
            // The keyword rides in the query of a POST with an empty body; Uri.EscapeDataString
            // throws ArgumentNullException if keyword is null.
            var result = await PostToApiAsync<EmptyVm, IList<SharedSubProgramListItemDto>>(new EmptyVm(),"/subprograms/query?keyword="+Uri.EscapeDataString(keyword)).ConfigureAwait(false);
            return result;
        }

        public static async Task<ApiResult<IList<SharedSubProgramListItemDto>>> GetMySharedSubProgramsAsync()
        {
            // Same empty-body POST pattern; the bearer token identifies whose subprograms are
            // returned.
            var result = await PostToApiAsync<EmptyVm, IList<SharedSubProgramListItemDto>>(new EmptyVm(), "/subprograms/GetMySubPrograms").ConfigureAwait(false);
            return result;
        }
        

        internal static async Task<ApiResult<Utilities._3rd.Aliyun.AliyunCredentials>> GetAliyunCredentialAsync(string category)
        {
            // category is inserted without URL-encoding; the credential object is returned as the
            // server sent it.
            var url = SERVER.TrimEnd('/') + $"/services/GetOssCredential?category={category}&tick={Environment.TickCount}";
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<Utilities._3rd.Aliyun.AliyunCredentials>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        /// <summary>
        /// 编辑后自动备份动作
        /// </summary>
        internal static async Task<ApiResult<string>> BackupActionAfterSave(ActionItem action)
        {
            var result = await BackupAction(action, false, "编辑后自动保存", "",
                            DateTime.UtcNow.AddDays(7)).ConfigureAwait(false);
            return result;
        }
        /// <summary>
        /// A manual backup expires after seven days unless neverDelete is true, in which case the
        /// expiry is null.
        /// </summary>
        internal static async Task<ApiResult<string>> BackupActionManually(ActionItem action,string note,bool neverDelete)
        {
            var result = await BackupAction(action, true, "手动保存", note,
                            neverDelete ? (DateTime?)null : DateTime.UtcNow.AddDays(7)).ConfigureAwait(false);
            return result;
        }
        /// <summary>
        /// 备份某个动作
        /// </summary>
        internal static async Task<ApiResult<string>> BackupAction(ActionItem action, bool isManual, string sysNote, string userNote, DateTime? expireTime)
        {
            var vm = new BackupItemVm
            {
                ObjectType = UserObjectType.ActionItem,
                ObjectId = action.Id,
                CreateTimeUtc = DateTime.UtcNow,
                DisplayName = action.Title,
                ObjectIcon = action.Icon,
                UserNote = userNote,
                SystemNote = sysNote,
                IsManualSave = isManual,
                QuickerVersion = AppHelper.GetCurrAppVersion(),
                MachineName = Environment.MachineName,
                ExpireTimeUtc = expireTime,
                Data = JsonConvert.SerializeObject(action)
            };
            var result = await BackupItem(vm).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// 通用备份动作
        /// </summary>
        internal static async Task<ApiResult<string>> BackupItem(BackupItemVm vm)
        {
            // Because PostToApiAsync throws on any failure, a returned result has always
            // succeeded.
            var result = await PostToApiAsync<BackupItemVm, string>(vm, "/backup/save").ConfigureAwait(false);
            return result;
        }

        public static async Task<ApiResult<IList<BackupItemListDto>>> GetBackupItemsAsync(UserObjectType objectType, string objectId)
        {
            // Lists backups of one object from the main API; the query is not URL-encoded, so
            // objectId must be safe to place in a URL as it is.
            var result = await PostToApiAsync<EmptyVm, IList<BackupItemListDto>>(new EmptyVm(), $"/backup/GetItemBackupItems?objectType={objectType}&objectid={objectId}").ConfigureAwait(false);
            return result;
        }
        
        public static async Task<ApiResult<BackupItemDetailDto>> DownloadBackupItemAsync(UserObjectType objectType, string objectId, long backupId)
        {
            // backupId picks one entry returned by GetBackupItemsAsync; the same endpoint on the
            // helper service is reached through DownloadAutoBackupItemAsync.
            var result = await PostToApiAsync<EmptyVm, BackupItemDetailDto>(new EmptyVm(), $"/backup/DownloadBackup?objectType={objectType}&objectid={objectId}&backupId={backupId}").ConfigureAwait(false);
            return result;
        }

        public static async Task<ApiResult<IList<BackupItemListDto>>> GetAutoBackupItemsAsync(UserObjectType objectType, string objectId)
        {
            // Same path and parameters as GetBackupItemsAsync, but sent to the helper service
            // rather than the main API.
            var result = await PostToHelperServiceAsync<IList<BackupItemListDto>>($"/backup/GetItemBackupItems?objectType={objectType}&objectid={objectId}").ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Same leading-'/' rule as GetFullUrl, but the base comes from the HelperServiceServer
        /// setting, which is read on every call, and no "/api" is appended.
        /// </summary>
        private static string GetHelperServiceFullUrl(string urlPath)
        {
            if (urlPath[0] != '/')
                throw new InvalidDataException("URLPath应该以/开始");
            var serverUrl = Properties.Settings.Default.HelperServiceServer;
            return serverUrl.TrimEnd('/') + urlPath;
        }
        /// <summary>
        /// Helper-service calls go through the same shared client, so they carry the same bearer
        /// token, proxy choice and 25 second timeout as main-API calls.
        /// </summary>
        private static async Task<ApiResult<TResult>> PostToHelperServiceAsync<TVm, TResult>(TVm vm, string urlPath)
        {
            var url = GetHelperServiceFullUrl(urlPath);
            return await PostToUrlAsync<TVm, TResult>(vm, url).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Overload for endpoints that take only query parameters: it posts an empty EmptyVm body.
        /// </summary>
        private static async Task<ApiResult<TResult>> PostToHelperServiceAsync<TResult>(string urlPath)
        {
            var url = GetHelperServiceFullUrl(urlPath);
            return await PostToUrlAsync<EmptyVm,TResult>(new EmptyVm(), url).ConfigureAwait(false);
        }

        internal static async Task<ApiResult<string>> BackupItemToHelperService(BackupItemVm vm)
        {
            return await PostToHelperServiceAsync<BackupItemVm, string>(vm, "/backup/save").ConfigureAwait(false);
        }
        /// <summary>
        /// Builds the same backup record as BackupAction with no user note, always as an automatic
        /// save, and stores it on the helper service rather than the main API.
        /// </summary>
        public static async Task<ApiResult<string>> BackupActionToHelperService(ActionItem action, string sysNote, DateTime? expireTime)
        {
            var vm = new BackupItemVm
            {
                ObjectType = UserObjectType.ActionItem,
                ObjectId = action.Id,
                CreateTimeUtc = DateTime.UtcNow,
                DisplayName = action.Title,
                ObjectIcon = action.Icon,
                UserNote = "",
                SystemNote = sysNote,
                IsManualSave = false,
                QuickerVersion = AppHelper.GetCurrAppVersion(),
                MachineName = Environment.MachineName,
                ExpireTimeUtc = expireTime,
                Data = JsonConvert.SerializeObject(action)
            };
            var result = await BackupItemToHelperService(vm).ConfigureAwait(false);
            return result;
        }

        public static async Task<ApiResult<BackupItemDetailDto>> DownloadAutoBackupItemAsync(UserObjectType objectType, string objectId, long backupId)
        {
            var result = await PostToHelperServiceAsync<BackupItemDetailDto>($"/backup/DownloadBackup?objectType={objectType}&objectid={objectId}&backupId={backupId}").ConfigureAwait(false);
            return result;
        }
        #region 注释
        /// <summary>
        /// Saves a note against an action, keyed by the action's Id and labelled with its title;
        /// throws if the request or the ApiResult fails.
        /// </summary>
        internal static async Task<ApiResult<string>> SaveNote(ActionItem action, string note)
        {
            var vm = new UserNoteVm
            {
                ObjectType = UserObjectType.ActionItem,
                ObjectId = action.Id,
                DisplayName = action.Title,
                Note = note,
            };
            var result = await PostToApiAsync<UserNoteVm, string>(vm, "/note/save").ConfigureAwait(false);
            return result;
        }

        internal static async Task<ApiResult<UserNoteDto>> GetActionNote(string actionId)
        {
            // The object type enum is written into the query by name, and the action id is
            // inserted without URL-encoding.
            var result = await PostToApiAsync<EmptyVm, UserNoteDto>(new EmptyVm(), $"/note/get?objectType={UserObjectType.ActionItem}&objectId={actionId}").ConfigureAwait(false);
            return result;
        }
        #endregion

        #region 文本命令
        public static async Task<ApiResult<IList<TextCommand>>> GetTextCommandsAsync(DateTime? updatedAfter)
        {
            // A null updatedAfter gives "updatedAfter=", which asks for all commands. A non-null
            // value is sent encoded in the round-trip format.
            var url = SERVER.TrimEnd('/') + $"/TextCommands/GetAll?updatedAfter={Uri.EscapeDataString(updatedAfter?.ToString("o", CultureInfo.InvariantCulture) ?? "")}";
            var response = await _client.GetAsync(new Uri(url)).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<IList<TextCommand>>>().ConfigureAwait(false);
            }
            throw new InvalidOperationException("错误：" + response.StatusCode);
        }

        /// <summary>
        /// Returns the created command from the server. A failure carries the response body in the
        /// message, but a successful status does not check IsSuccess.
        /// </summary>
        public static async Task<ApiResult<TextCommand>> CreateTextCommandAsync(TextCommand vm)
        {
            var url = (SERVER.TrimEnd('/')) + "/TextCommands/Create";
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<TextCommand>>().ConfigureAwait(false);
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException("错误：" + content);
            }
        }

        /// <summary>
        /// Sends the whole list as one JSON array in a single request and returns the list the
        /// server sends back.
        /// </summary>
        public static async Task<ApiResult<IList<TextCommand>>> CreateMultiAsync(IList<TextCommand> cmdList)
        {
            var url = (SERVER.TrimEnd('/')) + "/TextCommands/CreateMulti";
            var response = await _client.PostAsJsonAsync(url, cmdList).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<IList<TextCommand>>>().ConfigureAwait(false);
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException("错误：" + content);
            }
        }

        public static async Task<ApiResult<TextCommand>> UpdateTextCommandAsync(TextCommand vm)
        {
            var url = (SERVER.TrimEnd('/')) + "/TextCommands/Update";
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<TextCommand>>().ConfigureAwait(false);
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException("错误：" + content);
            }
        }

        public static async Task<ApiResult<string>> DeleteTextCommandAsync(Guid id)
        {
            var url = $"{SERVER.TrimEnd('/')}/TextCommands/Delete?id={id}";
            // The id is a Guid, so it is safe in the query without encoding; the POST has no body.
            var response = await _client.PostAsync(url, null).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException("错误：" + content);
            }
        }
        public static async Task<ApiResult<string>> DeleteTextCommandsAsync(IEnumerable<Guid> textCommandIdList)
        {
            // Ids are joined with commas in their default hyphenated form, e.g. two ids give
            // "idList=<id1>,<id2>"; an empty sequence sends "idList=".
            var url = $"{SERVER.TrimEnd('/')}/TextCommands/DeleteMulti?idList="+
                      string.Join(",", textCommandIdList);
            var response = await _client.PostAsync(url, null).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException("错误：" + content);
            }
        }
        /// <summary>
        /// Posts the group change as JSON; as with the other text-command calls, a failure status
        /// puts the response body into the exception message.
        /// </summary>
        public static async Task<ApiResult<string>> UpdateTextCommandGroup(UpdateTextCommandGroupVm vm)
        {
            var url = (SERVER.TrimEnd('/')) + "/TextCommands/UpdateGroup";
            var response = await _client.PostAsJsonAsync(url, vm).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<ApiResult<string>>().ConfigureAwait(false);
            }
            else
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new InvalidOperationException("错误：" + content);
            }
        }
        #endregion
    }
}
