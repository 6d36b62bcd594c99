/*
 * Compiles only the focused source's editor text, with no user library and no project files, and
 * starts a Debugger on the result for the step command to drive.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Common;
using Common.Commands;
using Interpreter;
using Interpreter.Sources;
using ProgrammingStudio.Gui.V3Panels;
using Interpreter.Execution;
using Interpreter.Compilation;
using Common.Gui;
using Common.Services;
using ProgrammingStudio.Sources;
using ProgrammingStudio.Gui.Sources;

namespace ProgrammingStudio.Commands
{
	class DebugStartCmd : AbstractCommand
	{
		private CompilationService compiler;

		internal DebugStartCmd(UIElement element)
			: base(element)
		{
			this.compiler = new CompilationService();
		}

		protected override bool CanExecuteHook()
		{
			ReferenceMediator med = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
				ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
			return med != null && med.Has<Source>();

		}

		protected override void ExecuteHook()
		{
			ReferenceMediator med = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
				ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);

			CContext context = new CContext();
			// The focused file's path is placed in the context before compilation starts and is
			// carried through start, compile and end.
			context.CurrentSourcePath = med.Get<Source>().Path;

			Process process = this.compiler.StartCompilation(context);
			this.compiler.CompileFromText(context, process, med.Get<Source>().TextSource);
			this.compiler.EndCompilation(context, process);

			Debugger dbg = new Debugger(process);
			// Init runs before the debugger is stored, so the step command only finds a debugger
			// that has been initialised.
			dbg.Init();

			// The debugger is kept in the mediator, where Debug Step and Stop find it.
			med.Set(dbg);
		}
	}
}
