/*
 * A tab page that hosts a diagram for one mediator. The constructor registers the tab in that
 * mediator and gives it a focusable grid as the panel that subclasses fill. Closing the tab
 * removes the mediator from the application window held by that mediator. The tab's context menu
 * gains save and save-and-close entries, and their commands keep the same mediator.
 */
using System.Windows.Controls;

using Common;
using Common.Commands;
using Common.Gui;
using Common.Gui.Tabs;
using Common.Languages;

namespace ProgrammingStudio.Gui.Diagrams
{
	public class DiagramTabPage : PanelTabPage
	{
		protected ReferenceMediator mediator;

		public DiagramTabPage(ReferenceMediator mediator)
		{
			this.mediator = mediator;
			// Registering here lets other code that holds the mediator reach this tab through it.
			mediator.Set(this);
			Grid grid = new Grid();
			grid.Focusable = true;
			grid.GotFocus += new System.Windows.RoutedEventHandler(OnGridGotFocus);
			this.Panel = grid;
		}

		private void OnGridGotFocus(object sender, System.Windows.RoutedEventArgs e)
		{
		}

		public override bool OnTabClosing()
		{
			return base.OnTabClosing();
		}

		public override void OnTabClosed()
		{
			base.OnTabClosed();
			// The base close handling runs first, and then the mediator is dropped from the
			// window, so the mediator must still hold the window at this point.
			mediator.Get<ApplicationWindow>().RemoveMediator(mediator);
		}

		protected override void CreateTabPopupMenuHook(ContextMenu menu)
		{
			// A separator is added only when earlier items exist, so these entries are set apart
			// from items already in the menu and the menu never begins with a separator.
			if (menu.Items.Count > 0)
			{
				menu.Items.Add(new Separator());
			}

			MenuItem item = new MenuItem();
			// The icon is a clone, so the shared resource image itself is not placed in this menu.
			item.Icon = (ResourceBase.I.Resources["saveIcon"] as System.Windows.Controls.Image).Clone();
			item.InputGestureText = "Ctrl+S";
			item.Command = new SaveFileCmd(menu, mediator);
			new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.source.menu-item.save");
			menu.Items.Add(item);

			item = new MenuItem();
			item.Command = new SaveAndCloseFileCmd(menu, mediator);
			new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.source.menu-item.save-and-close");
			menu.Items.Add(item);

			base.CreateTabPopupMenuHook(menu);
		}

		private class SaveFileCmd : AbstractCommand
		{
			private ReferenceMediator mediator;

			internal SaveFileCmd(ContextMenu menu, ReferenceMediator mediator)
				: base(menu)
			{
				this.mediator = mediator;
			}

			protected override bool CanExecuteHook()
			{
				return false;
			}

			protected override void ExecuteHook()
			{
			}
		}

		private class SaveAndCloseFileCmd : AbstractCommand
		{
			private ReferenceMediator mediator;

			internal SaveAndCloseFileCmd(ContextMenu menu, ReferenceMediator mediator)
				: base(menu)
			{
				this.mediator = mediator;
			}

			protected override bool CanExecuteHook()
			{
				return false;
			}

			protected override void ExecuteHook()
			{
			}
		}
	}
}
