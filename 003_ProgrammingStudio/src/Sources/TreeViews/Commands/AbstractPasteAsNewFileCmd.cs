/*
 * Turns clipboard text into a new file, and each subclass decides in CreateFile where that file
 * goes.
 */
using Common.Commands;
using System.Windows;
using Common;
using Common.Services;
using ProgrammingStudio.Sources.SingleFiles;
using Interpreter.Sources;
using ProgrammingStudio.Gui.Sources;
using ProgrammingStudio.Sources.Projects;

namespace ProgrammingStudio.Sources.TreeViews.Commands
{
	// File paste as copy
	abstract class AbstractPasteAsNewFileCmd : AbstractCommand
	{
		protected abstract void CreateFile(string content);

		internal AbstractPasteAsNewFileCmd(UIElement element)
			: base(element)
		{
		}

		protected override bool CanExecuteHook()
		{
			return Clipboard.ContainsText();
		}

		protected override void ExecuteHook()
		{
			// The clipboard is checked again because its content can change between the enabled
			// check and execution.
			if (Clipboard.ContainsText())
			{
				CreateFile(Clipboard.GetText());
			}
		}
	}
}
