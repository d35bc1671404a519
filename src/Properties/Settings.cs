using System.Configuration;

namespace IOTClient.Properties
{
    /// <summary>
    /// The program's settings. serverPath and mqttServer point at the platform; by default at this
    /// machine, where the platform stand-in (stubs/IOTServer) listens. The user-scoped ones are
    /// written by the program and kept by Save().
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>Base URL of the platform's HTTP API, without a trailing slash.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8086")]
        public string serverPath
        {
            get { return (string)this["serverPath"]; }
        }

        /// <summary>Host of the platform's MQTT broker.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string mqttServer
        {
            get { return (string)this["mqttServer"]; }
        }

        /// <summary>Device model sent with the device requests.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("eg8000")]
        public string http_dev_model
        {
            get { return (string)this["http_dev_model"]; }
        }

        /// <summary>Account the SSH upgrade signs in to the device with.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("pi")]
        public string sshUser
        {
            get { return (string)this["sshUser"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("<password>")]
        public string sshPassword
        {
            get { return (string)this["sshPassword"]; }
        }

        /// <summary>Machine the remembered password was saved on.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string localKey
        {
            get { return (string)this["localKey"]; }
            set { this["localKey"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ifUserPass
        {
            get { return (bool)this["ifUserPass"]; }
            set { this["ifUserPass"] = value; }
        }

        /// <summary>The remembered password, DPAPI-protected, in Base64.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string userPass
        {
            get { return (string)this["userPass"]; }
            set { this["userPass"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string username
        {
            get { return (string)this["username"]; }
            set { this["username"] = value; }
        }

        /// <summary>0 Chinese, 1 English.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int language
        {
            get { return (int)this["language"]; }
            set { this["language"] = value; }
        }
    }
}
