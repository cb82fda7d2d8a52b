// Replaces: the program's web API server (the /api endpoints that the main app's WebConnector
// calls) and its helper service (served here under /helper). A plain in-memory server on
// 127.0.0.1: it stores what it is sent and answers from what it holds. Sign-in never grants the
// paid edition: only a test's own call (Accounts[...].IsPro) sets it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Quicker.Common;
using Quicker.Common.Entities;
using Quicker.Common.Vm;
using Quicker.Common.Vm.Account;
using Quicker.Common.Vm.Backup;
using Quicker.Common.Vm.ExeActions;
using Quicker.Common.Vm.Note;
using Quicker.Common.Vm.Services;
using Quicker.Common.Vm.Share;
using Quicker.Common.Vm.Skin;
using Quicker.Common.Vm.SubPrograms;
using Quicker.Common.Vm.Sync.V3;
using Quicker.Common.Vm.Sync.V4;

namespace WebApiServer
{
    public class Account
    {
        public string UserName;
        public string Password;
        public string Email;
        public bool IsPro;
        public DateTime? ProExpireTimeUtc;
        public bool IsDemoUser;
        public DateTime? DemoEndDate;
        public UserSettings Settings;
    }

    public class ApiServer : IDisposable
    {
        private class Request
        {
            public string Root;
            public NameValueCollection Query;
            public byte[] Body;
            public string ContentType;
            public Account User;

            public string Q(string name) => Query[name] ?? "";
            public T Json<T>() => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(Body));
        }

        private class HttpError : Exception
        {
            public readonly int Status;
            public HttpError(int status, string message) : base(message) { Status = status; }
        }

        private class SharedAction
        {
            public bool IsSubProgram;
            public readonly List<SharedActionDto> Revisions = new List<SharedActionDto>();
            public readonly HashSet<string> Voters = new HashSet<string>();
            public SharedActionDto Latest => Revisions[Revisions.Count - 1];
        }

        private class StoredFile
        {
            public IconFileDto Info;
            public string UserName;
            public bool IsIcon;
            public byte[] Bytes;
        }

        private class Backup
        {
            public string UserName;
            public BackupItemDetailDto Item;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, Func<Request, object>> _routes =
            new Dictionary<string, Func<Request, object>>(StringComparer.OrdinalIgnoreCase);

        public string BaseUrl { get; }
        public string HelperUrl => BaseUrl + "/helper";

        // What the server holds. Tests may read it, and set an account's paid or demo state.
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, string> VerifyCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, AppVersionInfo> Releases = new Dictionary<string, AppVersionInfo>(StringComparer.OrdinalIgnoreCase);
        public readonly List<FeedbackDto> Feedbacks = new List<FeedbackDto>();
        public readonly List<UsageSession> UsageSessions = new List<UsageSession>();
        public int ClosingSessions;
        public readonly Dictionary<string, ExeFileVersionDto> ExeFiles = new Dictionary<string, ExeFileVersionDto>(StringComparer.OrdinalIgnoreCase);
        public string OcrAccessKeyId = "standin-ak";
        public string OcrSecretKey = "standin-sk";

        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, (Account User, DateTime ExpireUtc)> _tempTokens = new Dictionary<string, (Account, DateTime)>();
        private readonly Dictionary<Guid, StoredFile> _files = new Dictionary<Guid, StoredFile>();
        private readonly Dictionary<Guid, SharedAction> _shared = new Dictionary<Guid, SharedAction>();
        private readonly Dictionary<Guid, SharedPowerKeyDto> _powerKeys = new Dictionary<Guid, SharedPowerKeyDto>();
        private readonly Dictionary<Guid, SharedTextCommandPackageDto> _textPackages = new Dictionary<Guid, SharedTextCommandPackageDto>();
        private readonly Dictionary<Guid, GetSkinDto> _skins = new Dictionary<Guid, GetSkinDto>();
        private readonly Dictionary<string, Dictionary<string, ActionProfile>> _profiles = new Dictionary<string, Dictionary<string, ActionProfile>>();
        private readonly Dictionary<string, Dictionary<Guid, TextCommand>> _textCommands = new Dictionary<string, Dictionary<Guid, TextCommand>>();
        private readonly Dictionary<string, List<Backup>> _backups = new Dictionary<string, List<Backup>> { { "api", new List<Backup>() }, { "helper", new List<Backup>() } };
        private readonly Dictionary<string, UserNoteDto> _notes = new Dictionary<string, UserNoteDto>();
        private long _lastBackupId;

        public ApiServer(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            AddAccountRoutes();
            AddProfileRoutes();
            AddIconRoutes();
            AddShareRoutes();
            AddTextCommandRoutes();
            AddSyncRoutes();
            AddBackupRoutes();
            AddOtherRoutes();
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = _listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        private void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string type = "application/json; charset=utf-8";
            byte[] output;
            try
            {
                var path = ctx.Request.Url.AbsolutePath.Trim('/');
                var slash = path.IndexOf('/');
                var root = slash < 0 ? path : path.Substring(0, slash);
                byte[] body;
                using (var ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }

                if (root.Equals("files", StringComparison.OrdinalIgnoreCase))
                {
                    lock (_lock)
                    {
                        var parts = path.Split('/');
                        if (parts.Length < 2 || !Guid.TryParse(parts[1], out var id) || !_files.TryGetValue(id, out var file))
                            throw new HttpError(404, "文件不存在。");
                        output = file.Bytes;
                        type = "application/octet-stream";
                    }
                }
                else
                {
                    if (!_routes.TryGetValue(path, out var handler))
                        throw new HttpError(404, "没有这个接口：" + path);
                    var raw = ctx.Request.RawUrl;
                    var q = raw.IndexOf('?');
                    var req = new Request
                    {
                        Root = root.ToLowerInvariant(),
                        Query = HttpUtility.ParseQueryString(q < 0 ? "" : raw.Substring(q + 1)),
                        Body = body,
                        ContentType = ctx.Request.ContentType ?? "",
                    };
                    object result;
                    lock (_lock)
                    {
                        var auth = ctx.Request.Headers["Authorization"];
                        if (auth != null && auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                            _tokens.TryGetValue(auth.Substring(7).Trim(), out req.User);
                        result = handler(req);
                    }
                    output = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                }
            }
            catch (Exception e)
            {
                status = e is HttpError he ? he.Status : 500;
                type = "text/plain; charset=utf-8";
                output = Encoding.UTF8.GetBytes(e.Message);
            }

            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = output.Length;
                ctx.Response.OutputStream.Write(output, 0, output.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private void Route(string path, Func<Request, object> handler) => _routes["api/" + path] = handler;

        private static ApiResult<T> Ok<T>(T data) => new ApiResult<T> { IsSuccess = true, Data = data };
        private static ApiResult<T> Fail<T>(string message) => new ApiResult<T> { IsSuccess = false, Message = message };

        private static Account Need(Request r) => r.User ?? throw new HttpError(401, "请先登录。");

        private static T Of<T>(Dictionary<string, T> perUser, Account user) where T : new()
        {
            if (!perUser.TryGetValue(user.UserName, out var value))
                perUser[user.UserName] = value = new T();
            return value;
        }

        private static T Copy<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        #region account
        private void AddAccountRoutes()
        {
            Route("account/authenticate2", r =>
            {
                var vm = r.Json<AuthenticateVm>();
                Account user = null;
                if (!string.IsNullOrEmpty(vm.Token))
                {
                    if (_tempTokens.TryGetValue(vm.Token, out var temp))
                    {
                        // A temporary token signs in once, within its lifetime.
                        _tempTokens.Remove(vm.Token);
                        if (temp.ExpireUtc > DateTime.UtcNow)
                            user = temp.User;
                    }
                    else
                        _tokens.TryGetValue(vm.Token, out user);
                }
                else if (vm.UserName != null && Accounts.TryGetValue(vm.UserName, out var account) && account.Password == vm.Password)
                    user = account;

                if (user == null)
                    return Fail<AuthenticateResult2>("用户名或密码错误。");
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = user;
                return Ok(new AuthenticateResult2
                {
                    Token = token,
                    UserName = user.UserName,
                    Email = user.Email,
                    IsPro = user.IsPro,
                    ProExpireTimeUtc = user.ProExpireTimeUtc,
                    IsDemoUser = user.IsDemoUser,
                    DemoEndDate = user.DemoEndDate,
                    Settings = user.Settings,
                });
            });
            Route("account/sendverifyemail", r =>
            {
                var email = r.Q("email");
                if (!email.Contains("@"))
                    return Fail<string>("邮箱格式不正确。");
                // Instead of a mail: VerifyCodes holds the code, and the console shows it.
                VerifyCodes[email] = new Random().Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
                Console.WriteLine("验证码 " + email + ": " + VerifyCodes[email]);
                return Ok("验证码已发送。");
            });
            Route("account/register", r =>
            {
                var vm = r.Json<RegisterVm>();
                if (string.IsNullOrWhiteSpace(vm.UserName) || string.IsNullOrEmpty(vm.Password))
                    return Fail<string>("用户名和密码不能为空。");
                if (Accounts.ContainsKey(vm.UserName))
                    return Fail<string>("用户名已被使用。");
                if (vm.Email == null || !VerifyCodes.TryGetValue(vm.Email, out var code) || code != vm.VerifyCode)
                    return Fail<string>("验证码错误。");
                VerifyCodes.Remove(vm.Email);
                Accounts[vm.UserName] = new Account { UserName = vm.UserName, Password = vm.Password, Email = vm.Email };
                return Ok(vm.UserName);
            });
            Route("account/gettemptoken", r =>
            {
                var token = Guid.NewGuid().ToString("N");
                _tempTokens[token] = (Need(r), DateTime.UtcNow.AddMinutes(5));
                return Ok(token);
            });
            Route("account/savesettings", r =>
            {
                Need(r).Settings = r.Json<UserSettings>();
                return Ok<object>(null);
            });
            Route("account/feedback", r =>
            {
                var vm = r.Json<FeedBackVm>();
                if (string.IsNullOrWhiteSpace(vm.Content))
                    return Fail<FeedbackDto>("反馈内容不能为空。");
                var dto = new FeedbackDto
                {
                    Id = Guid.NewGuid(), UserName = r.User?.UserName, Content = vm.Content, Contact = vm.Contact,
                    CreateTimeUtc = DateTime.UtcNow
                };
                Feedbacks.Add(dto);
                return Ok(dto);
            });
            Route("account/saveusage", r =>
            {
                UsageSessions.Add(r.Json<UsageSession>());
                if (bool.TryParse(r.Q("closing"), out var closing) && closing)
                    ClosingSessions++;
                return Ok("");
            });
            Route("account/checkupdate", r =>
            {
                if (!Version.TryParse(r.Q("version"), out var current))
                    return Fail<AppVersionInfo>("版本号格式不正确。");
                var info = new AppVersionInfo { Channel = r.Q("channel"), Version = r.Q("version") };
                if (Releases.TryGetValue(r.Q("channel"), out var release) && Version.Parse(release.Version) > current)
                {
                    info = Copy(release);
                    info.HasNewVersion = true;
                }
                return Ok(info);
            });
        }
        #endregion

        #region profiles, exe info, usage counts
        private void AddProfileRoutes()
        {
            Route("profiles/updateprofile", r =>
            {
                var profile = r.Json<ActionProfile>();
                if (string.IsNullOrEmpty(profile.Id))
                    return Fail<string>("配置ID不能为空。");
                profile.UpdateTimeUtc = DateTime.UtcNow;
                Of(_profiles, Need(r))[profile.Id] = profile;
                return Ok(profile.Id);
            });
            Route("profiles/deleteprofile", r =>
            {
                var key = r.Q("profileId");
                var profile = Of(_profiles, Need(r)).Values.FirstOrDefault(x => !x.IsDeleted
                    && (x.Id == key || string.Equals(x.Name, key, StringComparison.OrdinalIgnoreCase)));
                if (profile == null)
                    throw new HttpError(404, "配置不存在。");
                profile.IsDeleted = true;
                profile.UpdateTimeUtc = DateTime.UtcNow;
                return Ok(profile.Id);
            });
            Route("profiles/saveexefileinfo", r =>
            {
                var vm = r.Json<ExeFileVersionVm>();
                if (string.IsNullOrWhiteSpace(vm.ExeName))
                    return Fail<ExeFileVersionDto>("程序名不能为空。");
                var dto = Copy(new ExeFileVersionDto
                {
                    ExeName = vm.ExeName, FileVersion = vm.FileVersion, ProductName = vm.ProductName,
                    FileDescription = vm.FileDescription, CompanyName = vm.CompanyName,
                    Id = ExeFiles.TryGetValue(vm.ExeName, out var old) ? old.Id : Guid.NewGuid(),
                    UpdateTimeUtc = DateTime.UtcNow
                });
                ExeFiles[vm.ExeName] = dto;
                return Ok(dto);
            });
            Route("profiles/getactionusagecount", r =>
            {
                // How often each action was saved here: its backups on the main API.
                var user = Need(r);
                IDictionary<Guid, int> counts = new Dictionary<Guid, int>();
                foreach (var b in _backups["api"].Where(x => x.UserName == user.UserName && x.Item.ObjectType == UserObjectType.ActionItem))
                    if (Guid.TryParse(b.Item.ObjectId, out var id))
                        counts[id] = counts.TryGetValue(id, out var n) ? n + 1 : 1;
                return Ok(counts);
            });
        }
        #endregion

        #region icons and files
        private static byte[] FilePart(Request r)
        {
            var at = r.ContentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
                throw new HttpError(400, "没有上传文件。");
            var boundary = "--" + r.ContentType.Substring(at + 9).Split(';')[0].Trim().Trim('"');
            // Latin-1 keeps one char per byte, so positions in the text are positions in the body.
            var text = Encoding.GetEncoding(28591).GetString(r.Body);
            var part = text.IndexOf(boundary, StringComparison.Ordinal);
            var start = part < 0 ? -1 : text.IndexOf("\r\n\r\n", part, StringComparison.Ordinal);
            var end = start < 0 ? -1 : text.IndexOf("\r\n" + boundary, start, StringComparison.Ordinal);
            if (end < 0)
                throw new HttpError(400, "上传的数据不完整。");
            return r.Body.Skip(start + 4).Take(end - start - 4).ToArray();
        }

        private static string Sha1Of(byte[] bytes)
        {
            using (var sha1 = SHA1.Create())
                return string.Concat(sha1.ComputeHash(bytes).Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }

        private string StoreFile(Account user, string fileName, byte[] bytes, bool isIcon)
        {
            var sha1 = Sha1Of(bytes);
            var same = _files.Values.FirstOrDefault(x => x.UserName == user.UserName && x.IsIcon == isIcon
                                                         && x.Info.Sha1Hash == sha1 && x.Info.FileName == fileName);
            if (same != null)
                return same.Info.Url;
            var id = Guid.NewGuid();
            _files[id] = new StoredFile
            {
                UserName = user.UserName, IsIcon = isIcon, Bytes = bytes,
                Info = new IconFileDto
                {
                    Id = id, FileName = fileName, Sha1Hash = sha1, Size = bytes.Length, CreateTimeUtc = DateTime.UtcNow,
                    Url = BaseUrl + "/files/" + id + "/" + Uri.EscapeDataString(fileName)
                }
            };
            return _files[id].Info.Url;
        }

        private void AddIconRoutes()
        {
            Route("icons/uploadicon", r =>
            {
                var user = Need(r);
                var bytes = FilePart(r);
                if (!string.Equals(Sha1Of(bytes), r.Q("sha1Hash"), StringComparison.OrdinalIgnoreCase))
                    return Fail<string>("文件校验失败，请重新上传。");
                return Ok(StoreFile(user, r.Q("fileName"), bytes, true));
            });
            Route("icons/geticons", r =>
            {
                var user = Need(r);
                int.TryParse(r.Q("start"), out var start);
                if (!int.TryParse(r.Q("take"), out var take))
                    take = 20;
                IList<IconFileDto> list = _files.Values
                    .Where(x => x.IsIcon && x.UserName == user.UserName
                                && x.Info.FileName.IndexOf(r.Q("keyword"), StringComparison.OrdinalIgnoreCase) >= 0)
                    .Select(x => x.Info).OrderByDescending(x => x.CreateTimeUtc).Skip(start).Take(take).ToList();
                return Ok(list);
            });
            Route("icons/deleteicon", r =>
            {
                var user = Need(r);
                if (!Guid.TryParse(r.Q("fileId"), out var id) || !_files.TryGetValue(id, out var file)
                    || !file.IsIcon || file.UserName != user.UserName)
                    return Fail<string>("图标不存在。");
                _files.Remove(id);
                return Ok("");
            });
            Route("icons/getexeinfo", r =>
            {
                IList<ExeDto> list = new List<ExeDto>();
                foreach (var exe in r.Q("exe").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    ExeFiles.TryGetValue(exe, out var info);
                    // An exe's icon is the icon file named after it ("tool.exe.png").
                    var icon = _files.Values.Where(x => x.IsIcon && string.Equals(x.Info.FileName, exe + ".png", StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(x => x.Info.CreateTimeUtc).FirstOrDefault();
                    if (info != null || icon != null)
                        list.Add(new ExeDto
                        {
                            ExeName = exe, ProductName = info?.ProductName, FileDescription = info?.FileDescription,
                            IconUrl = icon?.Info.Url
                        });
                }
                return Ok(list);
            });
            Route("skin/uploadimage", r =>
            {
                var user = Need(r);
                if (!Enum.TryParse(r.Q("type"), true, out UserFileType _))
                    return Fail<string>("文件类型不正确。");
                return Ok(StoreFile(user, r.Q("fileName"), FilePart(r), false));
            });
        }
        #endregion

        #region shared actions, sub-programs, packages
        private const string LinkSite = "https://toolbox.example";

        private SharedAction FindShared(string id, bool? isSubProgram = null)
        {
            return Guid.TryParse(id, out var gid) && _shared.TryGetValue(gid, out var s)
                   && (isSubProgram == null || s.IsSubProgram == isSubProgram) ? s : null;
        }

        private SharedActionDto AddRevision(SharedAction shared, Guid id, SharedActionVm vm, Account user)
        {
            var dto = new SharedActionDto
            {
                Id = id, ActionId = vm.ActionId, Title = vm.Title, Description = vm.Description, Icon = vm.Icon,
                Exe = vm.Exe, Tags = vm.Tags, Data = vm.Data, UserName = user.UserName,
                Revision = shared.Revisions.Count + 1, VoteCount = shared.Voters.Count, UpdateTimeUtc = DateTime.UtcNow,
                Url = LinkSite + (shared.IsSubProgram ? "/subprogram?id=" : "/sharedaction?id=") + id
            };
            shared.Revisions.Add(dto);
            _shared[id] = shared;
            return dto;
        }

        private IEnumerable<SharedActionDto> Latest(bool isSubProgram) =>
            _shared.Values.Where(x => x.IsSubProgram == isSubProgram).Select(x => x.Latest);

        private static bool Has(string text, string part) =>
            string.IsNullOrEmpty(part) || (text ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        private static SharedSubProgramListItemDto SubProgramItem(SharedActionDto x) => new SharedSubProgramListItemDto
        {
            Id = x.Id, Title = x.Title, Description = x.Description, UserName = x.UserName, Revision = x.Revision,
            UpdateTimeUtc = x.UpdateTimeUtc
        };

        private void AddShareRoutes()
        {
            Route("profiles/shareaction", r =>
            {
                var user = Need(r);
                var vm = r.Json<SharedActionVm>();
                // Sharing the same action again adds a revision to its share.
                var shared = _shared.Values.FirstOrDefault(x => !x.IsSubProgram && x.Latest.UserName == user.UserName
                                                               && x.Latest.ActionId == vm.ActionId);
                return Ok(AddRevision(shared ?? new SharedAction(), shared?.Latest.Id ?? Guid.NewGuid(), vm, user));
            });
            Route("profiles/getsharedactions", r =>
                (IList<SharedActionDto>)Latest(false).Where(x => Has(x.Title, r.Q("filter")) || Has(x.Description, r.Q("filter"))).ToList());
            Route("profiles/getusersharedaction", r =>
            {
                var user = Need(r);
                return Ok(Latest(false).FirstOrDefault(x => x.UserName == user.UserName && x.ActionId == r.Q("actionId")));
            });
            Route("profiles/getsharedactionbylink", r =>
            {
                Uri.TryCreate(r.Q("url"), UriKind.Absolute, out var link);
                var shared = link == null ? null : FindShared(HttpUtility.ParseQueryString(link.Query)["id"], false);
                return shared == null ? Fail<SharedActionDto>("不是有效的动作分享链接。") : Ok(shared.Latest);
            });
            Route("sharedaction/download", r =>
            {
                var shared = FindShared(r.Q("id"));
                if (shared == null)
                    return Fail<SharedActionDto>("分享的动作不存在。");
                if (r.Q("revision") == "")
                    return Ok(shared.Latest);
                return int.TryParse(r.Q("revision"), out var rev) && rev >= 1 && rev <= shared.Revisions.Count
                    ? Ok(shared.Revisions[rev - 1])
                    : Fail<SharedActionDto>("没有这个版本。");
            });
            Route("sharedaction/getsharedactions", r =>
            {
                int.TryParse(r.Q("pageSize"), out var pageSize);
                int.TryParse(r.Q("page"), out var page);
                var found = Latest(false).Where(x => (r.Q("exe") == "" || string.Equals(x.Exe, r.Q("exe"), StringComparison.OrdinalIgnoreCase))
                                                     && (Has(x.Title, r.Q("keyword")) || Has(x.Description, r.Q("keyword")))
                                                     && (r.Q("tag") == "" || (x.Tags ?? "").Split(',').Contains(r.Q("tag"))));
                found = r.Q("order") == "vote" ? found.OrderByDescending(x => x.VoteCount) : found.OrderByDescending(x => x.UpdateTimeUtc);
                IList<SharedActionListDto> list = found.Skip(Math.Max(page - 1, 0) * pageSize).Take(pageSize)
                    .Select(x => Copy<SharedActionListDto>(x)).ToList();
                return Ok(list);
            });
            Route("sharedaction/vote", r =>
            {
                var user = Need(r);
                var shared = FindShared(r.Json<SharedActionVoteVm>().SharedActionId.ToString());
                if (shared == null)
                    return Fail<string>("分享的动作不存在。");
                if (!shared.Voters.Add(user.UserName))
                    return Fail<string>("您已经投过票了。");
                shared.Revisions.ForEach(x => x.VoteCount = shared.Voters.Count);
                return Ok(shared.Voters.Count.ToString(CultureInfo.InvariantCulture));
            });
            Route("sharedaction/verify", r =>
            {
                Need(r);
                var vm = r.Json<ActionVerifyVm>();
                var shared = FindShared(vm.SharedActionId.ToString());
                if (shared == null)
                    return Fail<string>("分享的动作不存在。");
                shared.Revisions.ForEach(x => x.IsVerified = vm.IsVerified);
                return Ok(vm.Note);
            });
            Route("sync/checkactionupdates", r =>
            {
                var vm = r.Json<CheckActionUpdatesVm>();
                bool.TryParse(r.Q("onlyversion"), out var onlyVersion);
                var updates = new List<SharedActionDto>();
                foreach (var pair in vm.Revisions ?? new Dictionary<Guid, int>())
                    if (_shared.TryGetValue(pair.Key, out var shared) && shared.Latest.Revision > pair.Value)
                    {
                        var dto = Copy(shared.Latest);
                        if (onlyVersion)
                            dto.Data = null;
                        updates.Add(dto);
                    }
                return Ok(new CheckActionUpdatesDto { Updates = updates });
            });

            Route("subprograms/share", r =>
            {
                var user = Need(r);
                var vm = r.Json<SharedActionVm>();
                bool.TryParse(r.Q("overwrite"), out var overwrite);
                var same = _shared.Values.FirstOrDefault(x => x.IsSubProgram && x.Latest.UserName == user.UserName
                                                             && string.Equals(x.Latest.Title, vm.Title, StringComparison.OrdinalIgnoreCase));
                if (same != null && !overwrite)
                    return Fail<SharedActionDto>("已经存在同名的子程序。");
                return Ok(AddRevision(same ?? new SharedAction { IsSubProgram = true }, same?.Latest.Id ?? Guid.NewGuid(), vm, user));
            });
            Route("subprograms/getbyid", r =>
            {
                var shared = FindShared(r.Q("id"), true);
                return shared == null ? Fail<SharedActionDto>("子程序不存在。") : Ok(shared.Latest);
            });
            Route("subprograms/issubprogramexists", r =>
            {
                var user = Need(r);
                return Ok(Latest(true).Any(x => x.UserName == user.UserName && x.Id.ToString() != r.Q("id")
                                                && string.Equals(x.Title, r.Q("title"), StringComparison.OrdinalIgnoreCase)));
            });
            Route("subprograms/query", r =>
            {
                IList<SharedSubProgramListItemDto> list = Latest(true)
                    .Where(x => Has(x.Title, r.Q("keyword")) || Has(x.Description, r.Q("keyword"))).Select(SubProgramItem).ToList();
                return Ok(list);
            });
            Route("subprograms/getmysubprograms", r =>
            {
                var user = Need(r);
                IList<SharedSubProgramListItemDto> list = Latest(true).Where(x => x.UserName == user.UserName).Select(SubProgramItem).ToList();
                return Ok(list);
            });

            Route("share/sharepowerkeys", r =>
            {
                var dto = new SharedPowerKeyDto();
                JsonConvert.PopulateObject(Encoding.UTF8.GetString(r.Body), dto);
                dto.Id = Guid.NewGuid();
                dto.UserName = Need(r).UserName;
                dto.ShareTimeUtc = DateTime.UtcNow;
                _powerKeys[dto.Id] = dto;
                return Ok(new ShareObjectResult { Id = dto.Id, Url = "https://powerkeys.example/share/powerkeys/package?id=" + dto.Id });
            });
            Route("share/downloadpowerkey", r =>
                Guid.TryParse(r.Q("id"), out var id) && _powerKeys.TryGetValue(id, out var dto) ? Ok(dto) : Fail<SharedPowerKeyDto>("分享包不存在。"));
            Route("share/getmesharedpowerkeys", r =>
            {
                var user = Need(r);
                IList<SharedPowerKeyDto> list = _powerKeys.Values.Where(x => x.UserName == user.UserName).ToList();
                return Ok(list);
            });
            Route("share/sharetextcommands", r =>
            {
                var dto = new SharedTextCommandPackageDto();
                JsonConvert.PopulateObject(Encoding.UTF8.GetString(r.Body), dto);
                if (dto.Commands == null || dto.Commands.Count == 0)
                    return Fail<ShareObjectResult>("没有要分享的文本命令。");
                dto.Id = Guid.NewGuid();
                dto.UserName = Need(r).UserName;
                dto.ShareTimeUtc = DateTime.UtcNow;
                _textPackages[dto.Id] = dto;
                return Ok(new ShareObjectResult { Id = dto.Id, Url = LinkSite + "/share/textcommands?id=" + dto.Id });
            });
            Route("share/downloadtextcommandpackage", r =>
                Guid.TryParse(r.Q("id"), out var id) && _textPackages.TryGetValue(id, out var dto) ? Ok(dto) : Fail<SharedTextCommandPackageDto>("分享包不存在。"));
            Route("share/getmesharedtextcommands", r =>
            {
                var user = Need(r);
                IList<SharedTextCommandPackageDto> list = _textPackages.Values.Where(x => x.UserName == user.UserName).ToList();
                return Ok(list);
            });
        }
        #endregion

        #region text commands
        private void AddTextCommandRoutes()
        {
            TextCommand Create(Dictionary<Guid, TextCommand> mine, TextCommand cmd)
            {
                if (cmd.Id == Guid.Empty)
                    cmd.Id = Guid.NewGuid();
                if (mine.ContainsKey(cmd.Id))
                    return null;
                cmd.CreateTimeUtc = cmd.UpdateTimeUtc = DateTime.UtcNow;
                return mine[cmd.Id] = cmd;
            }

            Route("textcommands/getall", r =>
            {
                var mine = Of(_textCommands, Need(r));
                DateTime after = DateTime.MinValue;
                // The client writes the time in the round-trip format.
                if (r.Q("updatedAfter") != "" && !DateTime.TryParse(r.Q("updatedAfter"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out after))
                    return Fail<IList<TextCommand>>("时间格式不正确。");
                IList<TextCommand> list = mine.Values.Where(x => x.UpdateTimeUtc > after).OrderBy(x => x.UpdateTimeUtc).ToList();
                return Ok(list);
            });
            Route("textcommands/create", r =>
            {
                var created = Create(Of(_textCommands, Need(r)), r.Json<TextCommand>());
                return created == null ? Fail<TextCommand>("命令已存在。") : Ok(created);
            });
            Route("textcommands/createmulti", r =>
            {
                var mine = Of(_textCommands, Need(r));
                var list = r.Json<List<TextCommand>>();
                if (list.Any(x => x.Id != Guid.Empty && mine.ContainsKey(x.Id)))
                    return Fail<IList<TextCommand>>("命令已存在。");
                IList<TextCommand> created = list.Select(x => Create(mine, x)).ToList();
                return Ok(created);
            });
            Route("textcommands/update", r =>
            {
                var mine = Of(_textCommands, Need(r));
                var cmd = r.Json<TextCommand>();
                if (!mine.TryGetValue(cmd.Id, out var old))
                    return Fail<TextCommand>("命令不存在。");
                cmd.CreateTimeUtc = old.CreateTimeUtc;
                cmd.UpdateTimeUtc = DateTime.UtcNow;
                return Ok(mine[cmd.Id] = cmd);
            });
            Route("textcommands/delete", r =>
                Guid.TryParse(r.Q("id"), out var id) && Of(_textCommands, Need(r)).Remove(id) ? Ok("") : Fail<string>("命令不存在。"));
            Route("textcommands/deletemulti", r =>
            {
                var mine = Of(_textCommands, Need(r));
                var count = r.Q("idList").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Count(x => Guid.TryParse(x, out var id) && mine.Remove(id));
                return Ok(count.ToString(CultureInfo.InvariantCulture));
            });
            Route("textcommands/updategroup", r =>
            {
                var mine = Of(_textCommands, Need(r));
                var vm = r.Json<UpdateTextCommandGroupVm>();
                var count = 0;
                foreach (var id in vm.IdList ?? new List<Guid>())
                    if (mine.TryGetValue(id, out var cmd))
                    {
                        cmd.Group = vm.Group;
                        cmd.UpdateTimeUtc = DateTime.UtcNow;
                        count++;
                    }
                return Ok(count.ToString(CultureInfo.InvariantCulture));
            });
        }
        #endregion

        #region sync
        /// <summary>
        /// Stores the profiles sent (stamped with this sync's time) and answers the others changed
        /// since the last sync; a first sync (no time) gets all that are not deleted.
        /// </summary>
        private (DateTime, IList<ActionProfile>) Sync(Account user, DateTime? lastSyncUtc, IList<ActionProfile> sent)
        {
            var mine = Of(_profiles, user);
            var now = DateTime.UtcNow;
            var sentIds = new HashSet<string>();
            foreach (var p in sent ?? new List<ActionProfile>())
            {
                p.UpdateTimeUtc = now;
                mine[p.Id] = p;
                sentIds.Add(p.Id);
            }
            IList<ActionProfile> changed = mine.Values.Where(x => !sentIds.Contains(x.Id)
                && (lastSyncUtc == null ? !x.IsDeleted : x.UpdateTimeUtc > lastSyncUtc)).ToList();
            return (now, changed);
        }

        private void AddSyncRoutes()
        {
            Route("sync/sync3", r =>
            {
                var vm = r.Json<SyncVm3>();
                var (time, profiles) = Sync(Need(r), vm.LastSyncTimeUtc, vm.Profiles);
                return Ok(new SyncResult3 { SyncTimeUtc = time, Profiles = profiles });
            });
            Route("sync/load3", r =>
            {
                var (time, profiles) = Sync(Need(r), null, null);
                return Ok(new SyncResult3 { SyncTimeUtc = time, Profiles = profiles });
            });
            Route("sync4/sync", r =>
            {
                var vm = r.Json<SyncVm4>();
                var (time, profiles) = Sync(Need(r), vm.LastSyncTimeUtc, vm.Profiles);
                return Ok(new SyncResult4 { SyncTimeUtc = time, Profiles = profiles });
            });
            Route("sync4/load", r =>
            {
                var (time, profiles) = Sync(Need(r), null, null);
                return Ok(new SyncResult4 { SyncTimeUtc = time, Profiles = profiles });
            });
            Route("sync4/overwrite", r =>
            {
                var ids = r.Json<SyncOverwriteVm4>().ProfileIds;
                var (time, profiles) = Sync(Need(r), null, null);
                if (ids != null && ids.Count > 0)
                    profiles = profiles.Where(x => ids.Contains(x.Id)).ToList();
                return Ok(new SyncOverwriteResult4 { SyncTimeUtc = time, Profiles = profiles });
            });
        }
        #endregion

        #region backups and notes
        private void AddBackupRoutes()
        {
            foreach (var root in new[] { "api", "helper" })
            {
                var store = _backups[root];
                _routes[root + "/backup/save"] = r =>
                {
                    var user = Need(r);
                    var item = JsonConvert.DeserializeObject<BackupItemDetailDto>(Encoding.UTF8.GetString(r.Body));
                    if (string.IsNullOrEmpty(item.ObjectId))
                        return Fail<string>("备份对象ID不能为空。");
                    item.Id = ++_lastBackupId;
                    store.Add(new Backup { UserName = user.UserName, Item = item });
                    return Ok(item.Id.ToString(CultureInfo.InvariantCulture));
                };
                _routes[root + "/backup/getitembackupitems"] = r =>
                {
                    var user = Need(r);
                    // Backups past their expiry time are no longer listed.
                    IList<BackupItemListDto> list = Find(store, user, r)
                        .Where(x => x.ExpireTimeUtc == null || x.ExpireTimeUtc > DateTime.UtcNow)
                        .OrderByDescending(x => x.CreateTimeUtc).Select(x => Copy<BackupItemListDto>(x)).ToList();
                    return Ok(list);
                };
                _routes[root + "/backup/downloadbackup"] = r =>
                {
                    var item = Find(store, Need(r), r).FirstOrDefault(x => x.Id.ToString(CultureInfo.InvariantCulture) == r.Q("backupId"));
                    return item == null ? Fail<BackupItemDetailDto>("备份不存在。") : Ok(item);
                };
            }

            Route("note/save", r =>
            {
                var user = Need(r);
                var vm = r.Json<UserNoteVm>();
                _notes[user.UserName + "|" + vm.ObjectType + "|" + vm.ObjectId] = new UserNoteDto
                {
                    ObjectType = vm.ObjectType, ObjectId = vm.ObjectId, DisplayName = vm.DisplayName, Note = vm.Note,
                    UpdateTimeUtc = DateTime.UtcNow
                };
                return Ok("");
            });
            Route("note/get", r =>
            {
                var user = Need(r);
                _notes.TryGetValue(user.UserName + "|" + r.Q("objectType") + "|" + r.Q("objectId"), out var note);
                return Ok(note);
            });
        }

        private static IEnumerable<BackupItemDetailDto> Find(List<Backup> store, Account user, Request r)
        {
            Enum.TryParse(r.Q("objectType"), true, out UserObjectType type);
            return store.Where(x => x.UserName == user.UserName && x.Item.ObjectType == type && x.Item.ObjectId == r.Q("objectid"))
                .Select(x => x.Item);
        }
        #endregion

        #region skins and services
        private void AddOtherRoutes()
        {
            Route("skin/shareskin", r =>
            {
                var vm = r.Json<ShareSkinVm>();
                var dto = new GetSkinDto
                {
                    Id = Guid.NewGuid(), Name = vm.Name, Description = vm.Description, Data = vm.Data,
                    UserName = Need(r).UserName, CreateTimeUtc = DateTime.UtcNow
                };
                _skins[dto.Id] = dto;
                return Ok(dto.Id);
            });
            Route("skin/getskin", r =>
                Guid.TryParse(r.Q("id"), out var id) && _skins.TryGetValue(id, out var dto) ? Ok(dto) : Fail<GetSkinDto>("皮肤不存在。"));
            Route("services/basicocr", r =>
            {
                Need(r);
                var vm = r.Json<BasicOcrVm>();
                if (vm.Provider != "baidu" || vm.Params == null || !vm.Params.TryGetValue("signDate", out var date)
                    || !vm.Params.TryGetValue("canonicalRequestString", out var request) || !vm.Params.TryGetValue("expireInSeconds", out var expire))
                    return Fail<BasicOcrRtn>("不支持的服务或参数不完整。");
                // Signed with this stand-in's own key pair: prefix, key derived from it, signature of the request.
                var prefix = $"bce-auth-v1/{OcrAccessKeyId}/{date}/{expire}";
                var signingKey = Hmac(OcrSecretKey, prefix);
                return Ok(new BasicOcrRtn { Authorization = prefix + "/host/" + Hmac(signingKey, request) });
            });
            Route("services/getosscredential", r =>
            {
                Need(r);
                if (r.Q("category") == "")
                    return Fail<object>("缺少类别。");
                return Ok<object>(new
                {
                    AccessKeyId = "STS." + Guid.NewGuid().ToString("N"),
                    AccessKeySecret = Guid.NewGuid().ToString("N"),
                    SecurityToken = Convert.ToBase64String(Guid.NewGuid().ToByteArray()),
                    Expiration = DateTime.UtcNow.AddHours(1)
                });
            });
        }

        private static string Hmac(string key, string text)
        {
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return string.Concat(h.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
        }
        #endregion
    }
}
