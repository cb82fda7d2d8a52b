using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using Quicker.Common;
using Quicker.Common.Entities;
using Quicker.Common.Vm.Account;
using Quicker.Common.Vm.Sync.V4;

namespace Quicker.Domain.Services
{
    /// <summary>
    /// The user's data: settings, power keys and actions, kept as JSON files in the user's data
    /// folder, and the state of the signed-in account.
    /// </summary>
    public class DataService
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string SettingsFile = "settings.json";
        private const string PowerKeysFile = "powerkeys.json";
        private const string ActionsFile = "actions.json";
        private const string LeftButtonPlusFile = "leftbuttonplus.json";

        private readonly object _fileLock = new object();
        private IDictionary<int, PowerKey> _powerKeys = new Dictionary<int, PowerKey>();
        private List<ActionItem> _actions = new List<ActionItem>();
        private bool _isPro;
        private bool _isDemoUser;
        private DateTime _demoEndDate;

        public DataService(string dataFolder)
        {
            DataFolder = dataFolder;
        }

        /// <summary>
        /// The user's data folder under the application data folder, named for the app.
        /// </summary>
        public static string DefaultDataFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            typeof(DataService).Assembly.GetName().Name);

        public string DataFolder { get; }

        public UserSettings Settings { get; private set; } = new UserSettings();

        /// <summary>
        /// The server's time of the last sync, sent with the next; null before the first.
        /// </summary>
        public DateTime? LastSyncTimeUtc { get; private set; }

        /// <summary>
        /// Reads the settings, power keys and actions; a missing file keeps the defaults.
        /// </summary>
        public void LoadData()
        {
            Settings = Read<UserSettings>(SettingsFile) ?? new UserSettings();
            _powerKeys = Read<Dictionary<int, PowerKey>>(PowerKeysFile) ?? new Dictionary<int, PowerKey>();
            _actions = Read<List<ActionItem>>(ActionsFile) ?? new List<ActionItem>();
        }

        public void SaveSettings(UserSettings settings)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            Write(SettingsFile, Settings);
        }

        /// <summary>
        /// Saves the current settings object after it was changed in place.
        /// </summary>
        public void TriggerSaveSettings()
        {
            SaveSettings(Settings);
        }

        public IDictionary<int, PowerKey> GetPowerKeys()
        {
            return _powerKeys;
        }

        public void SavePowerKeysData(IDictionary<int, PowerKey> powerKeys)
        {
            _powerKeys = powerKeys ?? new Dictionary<int, PowerKey>();
            Write(PowerKeysFile, _powerKeys);
        }

        /// <summary>
        /// The user's left-button-plus set; null when the user has none saved.
        /// </summary>
        public IList<PowerKeyActionItem> GetLeftButtonPlusActions()
        {
            return Read<List<PowerKeyActionItem>>(LeftButtonPlusFile);
        }

        public void SaveLeftButtonPlusActions(IList<PowerKeyActionItem> actions)
        {
            Write(LeftButtonPlusFile, actions ?? new List<PowerKeyActionItem>());
        }

        public ActionItem GetActionById(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return _actions.FirstOrDefault(x => x.Id == id);
        }

        public ActionItem GetActionByTitle(string title)
        {
            if (string.IsNullOrEmpty(title)) return null;
            return _actions.FirstOrDefault(x => string.Equals(x.Title, title, StringComparison.OrdinalIgnoreCase));
        }

        public IList<ActionItem> GetActions()
        {
            return _actions.ToList();
        }

        /// <summary>
        /// Starts a sync with the signed-in account in the background: the local actions go to
        /// the web API as this machine's profile, with the time of the previous sync; the actions
        /// of the profiles that come back replace the local ones of the same Id or are added, and
        /// the actions are stored.
        /// </summary>
        public Task TriggerSync()
        {
            return Task.Run(async () =>
            {
                if (string.IsNullOrEmpty(AccountToken))
                {
                    _logger.Info("未登录，不同步");
                    return;
                }
                try
                {
                    var profile = new ActionProfile { Id = Environment.MachineName, Name = Environment.MachineName, Actions = GetActions(), UpdateTimeUtc = DateTime.UtcNow };
                    var result = await WebConnector.DoSync4Async(new SyncVm4 { LastSyncTimeUtc = LastSyncTimeUtc, Profiles = new List<ActionProfile> { profile } }).ConfigureAwait(false);
                    var actions = _actions.ToList();
                    foreach (var action in result.Data.Profiles.Where(x => !x.IsDeleted && x.Actions != null).SelectMany(x => x.Actions))
                    {
                        var index = actions.FindIndex(x => x.Id == action.Id);
                        if (index >= 0) actions[index] = action;
                        else actions.Add(action);
                    }
                    _actions = actions;
                    Write(ActionsFile, _actions);
                    LastSyncTimeUtc = result.Data.SyncTimeUtc;
                }
                catch (Exception ex)
                {
                    _logger.Error("同步失败", ex);
                }
            });
        }

        /// <summary>
        /// Signs in with the account of the app settings (AccountUserName, AccountPassword), if
        /// one is set: the answer's token goes onto the web client and into AccountToken, its
        /// account state into SetAccountState. A refused sign-in or an error is logged and leaves
        /// the app signed out. Returns the answer, or null when not signed in.
        /// </summary>
        public async Task<AuthenticateResult2> SignInAsync()
        {
            var userName = Properties.Settings.Default.AccountUserName;
            if (string.IsNullOrEmpty(userName)) return null;
            try
            {
                var result = await WebConnector.Authenticate2(userName, Properties.Settings.Default.AccountPassword, null).ConfigureAwait(false);
                if (!result.IsSuccess)
                {
                    _logger.Warn("登录失败：" + result.Message);
                    return null;
                }
                WebConnector.SetToken(result.Data.Token);
                AccountToken = result.Data.Token;
                SetAccountState(result.Data.IsPro, result.Data.IsDemoUser, result.Data.DemoEndDate ?? DateTime.MinValue);
                return result.Data;
            }
            catch (Exception ex)
            {
                _logger.Error("登录出错", ex);
                return null;
            }
        }

        /// <summary>
        /// Takes the account state from the web API's sign-in answer.
        /// </summary>
        public void SetAccountState(bool isPro, bool isDemoUser, DateTime demoEndDate)
        {
            _isPro = isPro;
            _isDemoUser = isDemoUser;
            _demoEndDate = demoEndDate;
        }

        /// <summary>
        /// The paid edition, as the sign-in answered it; false when not signed in.
        /// </summary>
        public bool IsProNow => _isPro;

        public bool IsDemoUser => _isDemoUser;

        /// <summary>
        /// Token of the signed-in account, as the sign-in answered it; null when not signed in.
        /// </summary>
        public string AccountToken { get; set; }

        public DateTime GetDemoEndDate()
        {
            return _demoEndDate;
        }

        private T Read<T>(string fileName) where T : class
        {
            var path = Path.Combine(DataFolder, fileName);
            lock (_fileLock)
            {
                if (!File.Exists(path)) return null;
                try
                {
                    return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
                }
                catch (Exception ex)
                {
                    _logger.Error("读取数据文件出错：" + path, ex);
                    return null;
                }
            }
        }

        private void Write(string fileName, object data)
        {
            lock (_fileLock)
            {
                Directory.CreateDirectory(DataFolder);
                var path = Path.Combine(DataFolder, fileName);
                var temp = path + ".tmp";
                File.WriteAllText(temp, JsonConvert.SerializeObject(data, Formatting.Indented));
                if (File.Exists(path)) File.Delete(path);
                File.Move(temp, path);
            }
        }
    }
}
