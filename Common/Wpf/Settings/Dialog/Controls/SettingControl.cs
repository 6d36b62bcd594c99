using System.Windows;
using System.Windows.Controls;
using Common.Languages;
using Common.Services;

namespace Common.Settings.Dialog.Controls {

    /// <summary>
    /// A control for the setting under one key, with a label showing the TextBuilder's text.
    /// Subclasses put the label where they want it.
    /// </summary>
    public abstract class SettingControl : StackPanel {

        protected readonly string key;
        protected readonly TextBlock label = new TextBlock();
        private LTextBuilder textBuilder;

        protected SettingControl(string key) {
            this.key = key;
            Margin = new Thickness(0, 4, 0, 4);
        }

        public LTextBuilder TextBuilder {
            get { return textBuilder; }
            set {
                textBuilder = value;
                ShowText(value.Text);
            }
        }

        /// <summary>
        /// Whether the value shown may be applied; true unless overridden.
        /// </summary>
        public virtual bool IsValid {
            get { return true; }
        }

        /// <summary>
        /// Stores the value shown.
        /// </summary>
        public abstract void Apply();

        protected static SettingsService Settings {
            get { return ServiceLocator.I.Get<SettingsService>(); }
        }

        protected virtual void ShowText(string text) {
            label.Text = text;
        }

        /// <summary>
        /// Sets the value unless the setting holds it already, so unchanged settings raise no event.
        /// </summary>
        protected void ApplyValue(object value) {
            if (!Equals(Settings.Get<object>(key), value)) {
                Settings.Set(key, value);
            }
        }

    }

}
