/*
 * Formats the text of the source pane in the last focused source view.
 */
using System.Windows;
using System.Windows.Controls;

using Common;
using Common.Commands;
using Interpreter.Sources;
using ProgrammingStudio.Gui.V3Panels;
using Interpreter.Consoles;
using Common.Gui;
using Common.Services;
using ProgrammingStudio.Sources;
using ProgrammingStudio.Gui.Sources;

namespace ProgrammingStudio.Commands
{
	class FormatDocumentCmd : AbstractCommand
	{
		internal FormatDocumentCmd(UIElement element)
			: base(element)
		{
		}

		protected override bool CanExecuteHook()
		{
			ReferenceMediator mediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
				ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
			// Only a view needs to exist; unlike the compiling commands, this one stays available
			// while a program runs.
			return mediator != null;
		}

		protected override void ExecuteHook()
		{
			ReferenceMediator med = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
				ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
			if (med.Get<SourcePane>().MarkedArea.IsValid)
			{
				med.Get<SourcePane>().Format();
			}
			else
			{
				med.Get<SourcePane>().Format();
			}
		}
    }
}
