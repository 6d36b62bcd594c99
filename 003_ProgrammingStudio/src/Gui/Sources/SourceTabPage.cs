/*
 * A tab page that hosts a source editor and reaches its pane, its source and the window through
 * the shared ReferenceMediator. On closing it offers to save unsaved changes. Once closed, it
 * removes the mediator from the application window and tells the opened-file service that the
 * source was closed. Its tab context menu adds save and save-and-close commands, and both are
 * enabled only when the pane's command stack has changed since the last save and the source has a
 * filename.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Commands;
using Common.Gui.Documents;
using Common.Languages;
using Common.Services;

namespace ProgrammingStudio.Gui.Sources
{
	internal class SourceTabPage : TextDocumentTabPage
	{
		/// <summary>
		/// When this is set, closing the tab skips the save prompt.
		/// </summary>
		private bool sourceDisposed;

		internal SourceTabPage(ReferenceMediator mediator)
			: base(mediator)
		{
			Panel.Children.Add(new SourceScrollPane(mediator));
			sourceDisposed = false;
		}

		public bool SourceDisposed
		{
			get { return sourceDisposed; }
			set { sourceDisposed = value; }
		}

		public override bool OnTabClosing()
		{
			// The prompt appears only for a modified source that has a filename; answering No
			// skips the save, and the result still comes from the base class.
			if (!sourceDisposed &&
				mediator.Get<SourcePane>().CommandStack.HasChangedSinceLastSave() &&
				mediator.Get<Interpreter.Sources.Source>().HasFilename)
			{
				MessageBoxResult result = MessageBox.Show(
					string.Format(LanguageBase.I["dialog.warning-save-changes.text"],
						Path.GetFileName(mediator.Get<Interpreter.Sources.Source>().Path)),
					LanguageBase.I["dialog.warning-save-changes.title"],
					MessageBoxButton.YesNo);

				if (result == MessageBoxResult.Yes)
				{
					mediator.Get<SourcePane>().SaveToFile();
				}
			}

			return base.OnTabClosing();
		}

		public override void OnTabClosed()
		{
			base.OnTabClosed();
			mediator.Get<ApplicationWindow>().RemoveMediator(mediator);
			ServiceLocator.I.Get<ProgrammingStudio.Sources.OpenedSourceFileService>().OnSourceClosed(mediator.Get<Interpreter.Sources.Source>());
		}

		protected override void CreateTabPopupMenuHook(ContextMenu menu)
		{
			// A separator is added only when earlier items exist, so the menu does not start with
			// one.
			if (menu.Items.Count > 0)
			{
				menu.Items.Add(new Separator());
			}

			MenuItem item = new MenuItem {
				Icon = (ResourceBase.I.Resources["saveIcon"] as Image).Clone(),
				InputGestureText = "Ctrl+S",
				Command = new SaveFileCmd(menu, mediator)
				};
			new LDependencyPropertyBinding(item, HeaderedItemsControl.HeaderProperty, "tabs.source.menu-item.save");
			menu.Items.Add(item);


			item = new MenuItem {Command = new SaveAndCloseFileCmd(menu, mediator)};
			new LDependencyPropertyBinding(item, HeaderedItemsControl.HeaderProperty, "tabs.source.menu-item.save-and-close");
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
				// Uses the same condition as the closing prompt, so Save is disabled when there is
				// nothing to save.
				return mediator.Get<SourcePane>().CommandStack.HasChangedSinceLastSave() &&
						mediator.Get<Interpreter.Sources.Source>().HasFilename;
			}

			protected override void ExecuteHook()
			{
				mediator.Get<SourcePane>().SaveToFile();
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
				return mediator.Get<SourcePane>().CommandStack.HasChangedSinceLastSave() &&
						mediator.Get<Interpreter.Sources.Source>().HasFilename;
			}

			protected override void ExecuteHook()
			{
				mediator.Get<SourcePane>().SaveToFile();
				// The save runs first, and the tab is then looked up through the mediator and
				// closed.
				mediator.Get<SourceTabPage>().Close();
			}
		}
	}
}
