/*
 * Advances, one step at a time, the debugger that debug start stored in the focused source's
 * mediator, and discards the debugger when stepping reports the end.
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
	class DebugStepCmd : AbstractCommand
	{
		public DebugStepCmd(UIElement element) : base(element)
		{
		}

		protected override bool CanExecuteHook()
		{
			ReferenceMediator med = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
				ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
			return med != null && med.Has<Debugger>();
		}

		protected override void ExecuteHook()
		{
			ReferenceMediator med = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
				ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
			// When Step returns false the debugger is removed, which also disables this command,
			// because CanExecuteHook needs a Debugger in the mediator; a new debug start is then
			// needed.
			if (!med.Get<Debugger>().Step())
			{
				med.Remove<Debugger>();
			}
		}
	}
}
