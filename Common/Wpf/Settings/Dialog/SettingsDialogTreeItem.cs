using System.Windows.Controls;

namespace Common.Settings.Dialog {

    /// <summary>
    /// A page of the settings dialog; its panel is made by FactoryMethod when first shown.
    /// </summary>
    public class SettingsDialogTreeItem : TreeViewItem {

        private SettingsPanel panel;

        public SettingsDialogTreeItem() {
            IsExpanded = true;
        }

        public SettingsPanelFactoryMethod FactoryMethod { get; set; }

        /// <summary>
        /// Null for an item without a factory method.
        /// </summary>
        internal SettingsPanel Panel {
            get {
                if (panel == null && FactoryMethod != null) {
                    panel = FactoryMethod();
                }
                return panel;
            }
        }

    }

}
