using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Quicker.Common.Entities;
using Quicker.Domain.Messages;
using Quicker.Domain.Services;
using Quicker.Utilities._3rd;

namespace Quicker.View.Settings
{
    /// <summary>
    /// The settings window's OK: no WPF here, so it runs in tests.
    /// </summary>
    public static class SettingsSaver
    {
        /// <summary>
        /// Runs the pages' saves in order on a copy of the data service's settings. The first that
        /// refuses (it has warned the user) stops the run: its index is returned and the settings
        /// stay as they were. Otherwise the copy is stored as the settings and the change is
        /// announced on the hub, so the hotkeys re-register; -1 is returned.
        /// </summary>
        public static int SaveAll(DataService dataService, ITinyMessengerHub hub, object sender, IList<Func<UserSettings, bool>> saves)
        {
            var settings = JsonConvert.DeserializeObject<UserSettings>(JsonConvert.SerializeObject(dataService.Settings));
            for (var i = 0; i < saves.Count; i++)
            {
                if (!saves[i](settings))
                {
                    return i;
                }
            }
            dataService.SaveSettings(settings);
            hub.NotifyUserSettingsChange(sender);
            return -1;
        }
    }
}
