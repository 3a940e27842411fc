/*
 * Gives typed access to three settings stored through ApplicationSettingsBase. The last received
 * reply and an AGC flag are user-scoped and writable; a firmware path is application-scoped and
 * read-only. Each property goes through the base class's string-keyed indexer and casts the stored
 * object to its type.
 */
namespace CyControl.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance, so reads and writes through Default are
        /// synchronized across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// funcToGetVal stores each reply it checks here, as the tests show; the default is an
        /// empty string.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Received_data
        {
            get
            {
                return ((string)(this["Received_data"]));
            }
            set
            {
                this["Received_data"] = value;
            }
        }

        /// <summary>
        /// Application-scoped settings get no setter, so this path changes only in the
        /// configuration file.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"C:\Documents and Settings\Administrator\Desktop\user1\21-03-2019")]
        public string Firmware_path
        {
            get
            {
                return ((string)(this["Firmware_path"]));
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Agc_flag
        {
            get
            {
                return ((int)(this["Agc_flag"]));
            }
            set
            {
                this["Agc_flag"] = value;
            }
        }
    }
}
