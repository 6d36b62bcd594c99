using System;
using System.Windows.Controls;
using Common.Languages;

namespace Common.Settings.Dialog.Controls {

    /// <summary>
    /// A choice of values, each shown as the text under the translation key of the same index.
    /// </summary>
    public class ComboBoxSetting : SettingControl {

        private readonly string[] values;
        private readonly ComboBox comboBox = new ComboBox();

        public ComboBoxSetting(string key, string[] values, string[] translationKeys)
            : base(key) {
            this.values = values;
            foreach (string translationKey in translationKeys) {
                comboBox.Items.Add(LanguageBase.I[translationKey]);
            }
            comboBox.SelectedIndex = Array.IndexOf(values, Settings.Get<string>(key));
            Children.Add(label);
            Children.Add(comboBox);
        }

        public override void Apply() {
            if (comboBox.SelectedIndex >= 0) {
                ApplyValue(values[comboBox.SelectedIndex]);
            }
        }

    }

}
