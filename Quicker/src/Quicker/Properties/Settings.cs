using System.Configuration;

namespace Quicker.Properties
{
    /// <summary>
    /// The app's own settings (user scope). The server addresses default to the addresses the
    /// code was written with; runs and tests point them at the stand-ins on 127.0.0.1.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Update channel: "fast" or "slow".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("slow")]
        public string Channel
        {
            get => (string)this[nameof(Channel)];
            set => this[nameof(Channel)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseSystemProxy
        {
            get => (bool)this[nameof(UseSystemProxy)];
            set => this[nameof(UseSystemProxy)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("https://api.toolbox.example")]
        public string ApiServer
        {
            get => (string)this[nameof(ApiServer)];
            set => this[nameof(ApiServer)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("https://helperservice.toolbox.example")]
        public string HelperServiceServer
        {
            get => (string)this[nameof(HelperServiceServer)];
            set => this[nameof(HelperServiceServer)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("wss://connect.pushgate.example:2255/ws")]
        public string PushGatewayServer
        {
            get => (string)this[nameof(PushGatewayServer)];
            set => this[nameof(PushGatewayServer)] = value;
        }

        /// <summary>
        /// The account the start signs in with; empty = signed out.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AccountUserName
        {
            get => (string)this[nameof(AccountUserName)];
            set => this[nameof(AccountUserName)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AccountPassword
        {
            get => (string)this[nameof(AccountPassword)];
            set => this[nameof(AccountPassword)] = value;
        }
    }
}
