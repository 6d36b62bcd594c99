using System.Configuration;
using Common.Services;

namespace Common.Settings {

    public delegate void SettingsChangedEventHandler(string key, object value);

    /// <summary>
    /// The application's settings by key.
    /// </summary>
    public class SettingsService : IService {

        private ApplicationSettingsBase settings;

        private SettingsService() {
        }

        /// <summary>
        /// Raised by every Set.
        /// </summary>
        public event SettingsChangedEventHandler SettingsChanged;

        public void Init(ApplicationSettingsBase settings) {
            this.settings = settings;
        }

        public T Get<T>(string key) {
            return (T)settings[key];
        }

        /// <summary>
        /// The default when the settings have no such key or its value is not a T (as when null).
        /// </summary>
        public T Get<T>(string key, T defaultValue) {
            if (settings.Properties[key] == null) {
                return defaultValue;
            }
            object value = settings[key];
            return value is T ? (T)value : defaultValue;
        }

        public void Set(string key, object value) {
            settings[key] = value;
            if (SettingsChanged != null) {
                SettingsChanged(key, value);
            }
        }

        public void Save() {
            settings.Save();
        }

        public void Destruct() {
        }

    }

}
