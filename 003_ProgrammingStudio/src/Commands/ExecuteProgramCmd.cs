/*
 * Compiles the current program and, when the result holds code, runs it through the execution
 * service while all source panes are disabled and the status bar tracks the run. Pause and
 * termination events from the execution service are handled by running status updates through the
 * GUI dispatcher service. A runtime error reported by the callback is stored and shown only once
 * termination arrives. The handlers are attached just before Execute and removed again in
 * OnTerminated.
 */
using Common;
using Common.Commands;
using Common.Gui;
using Common.Languages;
using Common.Services;

using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;

using ProgrammingStudio.Gui.Sources;
using ProgrammingStudio.Sources;
using ProgrammingStudio.Sources.SingleFiles;

using System;
using System.Windows;

namespace ProgrammingStudio.Commands
{
	/// <summary>
	/// Command for executing the program.
	/// </summary>
	class ExecuteProgramCmd: AbstractCompilingCmd
	{
		/// <summary>
		/// Written by OnRuntimeError during a run and read in OnTerminated; it is reset before each
		/// run so an error from an earlier run is not reported again.
		/// </summary>
		private Error runtimeError;

		/// <summary>
		/// Construct a new execute program
		/// </summary>
		internal ExecuteProgramCmd(UIElement element)
			: base(element)
		{
		}

		/// <summary>
		/// Executes the program.
		/// </summary>
		protected override void ExecuteHook()
		{
			ApplicationWindow appWindow = ServiceLocator.I.Get<ApplicationWindow>();
			Process process = base.Compile();

			// A null process or an empty one means nothing runs, and the panes stay enabled.
			if (process != null && !process.IsEmpty == true)
			{
				runtimeError = null;

				ServiceLocator.I.Get<ErrorMediatorService>().ClearRuntimeErrors(process);

				appWindow.DisableAllSourcePanes();
				appWindow.ConsoleToFront();
				appWindow.SetStatusMessage(LanguageBase.I["status-messages.program-executing"]);

				// If OnTerminated did not remove these handlers, the next run of this command
				// would add a second pair and each event would be handled twice.
				ServiceLocator.I.Get<ExecutionService>().Paused += OnPaused;
				ServiceLocator.I.Get<ExecutionService>().Terminated += OnTerminated;

				ServiceLocator.I.Get<ExecutionService>().Execute(process, OnRuntimeError, true);
				appWindow.Refresh();
			}
		}

		/// <summary>
		/// Event handler for when the execution is paused.
		/// </summary>
		/// <param name="pause">Pause or unpause.</param>
		private void OnPaused(bool pause)
		{
			ApplicationWindow appWindow = ServiceLocator.I.Get<ApplicationWindow>();

			// The status change is not made directly in the handler; it is passed to the GUI
			// dispatcher service as an action.
			ServiceLocator.I.Get<GuiDispatcherService>().Invoke(new Action(
				() =>
				{
					if (pause == true)
					{
						appWindow.SetStatusMessage(LanguageBase.I["status-messages.program-paused"]);
					}

					else
					{
						appWindow.SetStatusMessage(LanguageBase.I["status-messages.program-executing"]);
					}
				}
			));
		}

		/// <summary>
		/// Event handler for termination of execution.
		/// </summary>
		private void OnTerminated()
		{
			ServiceLocator.I.Get<ExecutionService>().Paused -= OnPaused;
			ServiceLocator.I.Get<ExecutionService>().Terminated -= OnTerminated;

			ApplicationWindow appWindow = ServiceLocator.I.Get<ApplicationWindow>();

			ServiceLocator.I.Get<GuiDispatcherService>().Invoke(new Action(
				() =>
				{
					// Exactly one of the two messages is shown, and the panes are re-enabled in
					// both cases, undoing the DisableAllSourcePanes call in ExecuteHook.
					if (runtimeError != null)
					{
						ServiceLocator.I.Get<ErrorMediatorService>().RuntimeError(runtimeError);

						MessageBox.Show(LanguageBase.I["status-messages.runtime-error"]);
						appWindow.SetStatusMessage(LanguageBase.I["status-messages.runtime-error"]);
					}

					else
					{
						appWindow.SetStatusMessage(LanguageBase.I["status-messages.program-terminated"]);
					}

					appWindow.EnableAllSourcePanes();
				}
			));
		}

		/// <summary>
		/// Set an error if an error occured.
		/// </summary>
		private void OnRuntimeError(RuntimeError e)
		{
			runtimeError = e.Error;
		}
	}
}
