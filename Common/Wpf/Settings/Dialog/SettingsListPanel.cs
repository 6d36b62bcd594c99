using System.Windows;

namespace Common.Settings.Dialog {

    /// <summary>
    /// Setting controls and separators one below the other.
    /// </summary>
    public class SettingsListPanel : SettingsPanel {

        public void Add(UIElement element) {
            Children.Add(element);
        }

    }

}
