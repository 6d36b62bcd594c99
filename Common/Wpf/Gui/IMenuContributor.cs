using System.Windows.Controls;

namespace Common.Gui {

    public interface IMenuContributor {

        /// <summary>
        /// Adds entries to the menu; false when none were added.
        /// </summary>
        bool BuildContextMenu(ContextMenu contextMenu);

    }

}
