using System.Windows.Controls;

namespace Common.Gui.Tabs {

    /// <summary>
    /// Stand-in until the branch of the developer who writes PanelTabPage is merged; theirs
    /// replaces this file. It has only the member TextDocumentTabPage uses.
    /// A tab page showing one panel.
    /// </summary>
    public class PanelTabPage : TabItem {

        private Panel panel;

        public Panel Panel {
            get { return panel; }
            set {
                panel = value;
                Content = value;
            }
        }

    }

}
