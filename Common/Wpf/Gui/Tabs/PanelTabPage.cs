using System.Windows.Controls;
using Common.Commands;
using Common.Languages;

namespace Common.Gui.Tabs {

    /// <summary>
    /// A tab showing one panel (a grid unless set otherwise). Right-clicking its header opens a
    /// menu that subclasses fill; the base adds a Close entry.
    /// </summary>
    public class PanelTabPage : TabItem {

        private Panel panel;

        public PanelTabPage() {
            Panel = new Grid();
            ContextMenu = new ContextMenu();
            ContextMenuOpening += OnContextMenuOpening;
        }

        public Panel Panel {
            get { return panel; }
            set {
                panel = value;
                Content = value;
            }
        }

        public void Select() {
            IsSelected = true;
        }

        /// <summary>
        /// Closes the tab unless OnTabClosing says no.
        /// </summary>
        public void Close() {
            if (!OnTabClosing()) {
                return;
            }
            ItemsControl owner = ItemsControl.ItemsControlFromItemContainer(this);
            if (owner != null) {
                owner.Items.Remove(this);
            }
            OnTabClosed();
        }

        /// <summary>
        /// Whether the tab may close; true unless overridden.
        /// </summary>
        public virtual bool OnTabClosing() {
            return true;
        }

        /// <summary>
        /// Called after the tab was taken away.
        /// </summary>
        public virtual void OnTabClosed() {
        }

        protected virtual void CreateTabPopupMenuHook(ContextMenu menu) {
            var close = new MenuItem { Command = new DelegatedCommand(menu, Close) };
            new LDependencyPropertyBinding(close, HeaderedItemsControl.HeaderProperty, "tabs.menu-item.close");
            menu.Items.Add(close);
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
            ContextMenu.Items.Clear();
            CreateTabPopupMenuHook(ContextMenu);
        }

    }

}
