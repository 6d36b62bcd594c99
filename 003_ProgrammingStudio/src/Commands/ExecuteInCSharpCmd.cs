/*
 * Compiles the focused program to C# through the shared base, then runs the built executable while
 * the source panes are locked. On success it clears old errors, brings the console forward and
 * starts the C# service; on failure it brings the error list forward instead. When the service
 * reports termination, a one-shot handler restores the panes and the status message through the
 * GUI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Common;
using Common.Commands;
using Interpreter.Sources;
using ProgrammingStudio.Gui.V3Panels;
using Interpreter.Compilation;
using Interpreter.Consoles;
using Common.Gui;
using Common.Services;
using ProgrammingStudio.Sources;
using ProgrammingStudio.Gui.Sources;
using Interpreter.Execution;
using Interpreter.CSharp;
using Interpreter;

namespace ProgrammingStudio.Commands
{
	class ExecuteInCSharpCmd : AbstractCompilingCmd
	{
		internal ExecuteInCSharpCmd(UIElement element)
			: base(element)
		{
		}

		protected override void ExecuteHook()
		{
			ApplicationWindow window = ServiceLocator.I.Get<ApplicationWindow>();
			Source source = ServiceLocator.I.Get<ProgrammingStudio.Sources.OpenedSourceFileService>().LastFocusedSource;
			ReferenceMediator mediator = window.FindSourceViewMediator(source);

			ServiceLocator.I.Get<ApplicationWindow>().SetStatusMessage(Common.Languages.LanguageBase.I["status-messages.compiling-csharp"]);
			if (this.CompileCSharp())
			{
				ServiceLocator.I.Get<ApplicationWindow>().SetStatusMessage(Common.Languages.LanguageBase.I["status-messages.compilation-csharp-succeeded"]);

				ServiceLocator.I.Get<ErrorMediatorService>().ClearAllErrors();
				window.DisableAllSourcePanes();
				window.ConsoleToFront();
				window.SetStatusMessage(Common.Languages.LanguageBase.I["status-messages.csharp-program-executing"]);

				// The handler is attached before Execute so that a run which ends quickly still
				// reports back.
				ServiceLocator.I.Get<CSharpProxy.CSharpService>().Terminated += OnTerminated;

				// The console is reset so that the new run's output starts on an empty console.
				ExecutionConsole.I.Reset();
				ServiceLocator.I.Get<CSharpProxy.CSharpService>().Execute(
					"Data/CSharp/bin/Release", "Program.exe",
					System.IO.Path.GetDirectoryName(mediator.Get<Source>().Path),
					window);

				window.Refresh();
			}
			else
			{
				ServiceLocator.I.Get<ApplicationWindow>().ErrorsToFront();
				ServiceLocator.I.Get<ApplicationWindow>().SetStatusMessage(Common.Languages.LanguageBase.I["status-messages.compilation-csharp-failed"]);
			}
		}

		private void OnTerminated()
		{
			// Unsubscribing first keeps each run to one handler, so later runs do not fire this
			// handler again.
			ServiceLocator.I.Get<CSharpProxy.CSharpService>().Terminated -= OnTerminated;

			ServiceLocator.I.Get<GuiDispatcherService>().Invoke(new Action(() =>
			{
				ApplicationWindow window = ServiceLocator.I.Get<ApplicationWindow>();

				window.SetStatusMessage(Common.Languages.LanguageBase.I["status-messages.csharp-program-terminated"]);
				window.EnableAllSourcePanes();
			}));
		}
    }
}
