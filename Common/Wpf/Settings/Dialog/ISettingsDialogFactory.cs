using System.Collections.Generic;
using System.Windows.Controls;

namespace Common.Settings.Dialog {

    public delegate SettingsPanel SettingsPanelFactoryMethod();

    /// <summary>
    /// Builds the tree of pages that a SettingsDialog shows.
    /// </summary>
    public interface ISettingsDialogFactory {

        List<TreeViewItem> CreateTree();

    }

}
