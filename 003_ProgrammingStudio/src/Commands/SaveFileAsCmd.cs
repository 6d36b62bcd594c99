/*
 * Asks for a file name in a save dialog and writes the focused source pane to that file; the
 * command is offered only when the last focused source has a view mediator that holds a Source.
 */
using Common;
using Common.Commands;
using Common.Services;

using Interpreter.Sources;

using Microsoft.Win32;

using ProgrammingStudio.Gui.Sources;
using ProgrammingStudio.Sources;

using System.Windows;

namespace ProgrammingStudio.Commands
{
	/// <summary>
	/// Save file as command.
	/// </summary>
	class SaveFileAsCmd: AbstractCommand
	{
		public SaveFileAsCmd(UIElement element)
			: base(element)
		{
		}

		protected override bool CanExecuteHook()
		{
			ReferenceMediator mediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);

			return
				mediator != null &&
				mediator.Has<Source>();
		}

		protected override void ExecuteHook()
		{
			SaveFileDialog dlg = new SaveFileDialog();

			dlg.DefaultExt = ".txt";
			dlg.Filter = "Text documents (.txt)|*.txt";

			ReferenceMediator mediator = ServiceLocator.I.Get<ApplicationWindow>().FindFocusedSourceViewMediator();

			bool? result = dlg.ShowDialog();

			// A cancelled dialog gives false and a dialog closed without a result gives null, and
			// in both cases nothing is saved.
			if (result == true && result != null)
			{
				mediator.Get<SourcePane>().SaveToFile(dlg.FileName);
			}
		}
	}
}
