using System.Windows.Controls;

namespace Common.Settings.Dialog.Controls {

    public class BooleanSetting : SettingControl {

        private readonly CheckBox checkBox = new CheckBox();

        public BooleanSetting(string key)
            : base(key) {
            checkBox.IsChecked = Settings.Get<bool>(key);
            Children.Add(checkBox);
        }

        public override void Apply() {
            ApplyValue(checkBox.IsChecked == true);
        }

        protected override void ShowText(string text) {
            checkBox.Content = text;
        }

    }

}
