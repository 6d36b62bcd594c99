/*
 * Turns the selected lines, or just the caret's line when nothing is marked, into line comments by
 * handing LineCommentLines to the source pane as a text transform.
 */
using System;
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
using Common.Languages;
using Common.Gui.Documents;

namespace ProgrammingStudio.Commands
{
	class LineCommentSelectionCmd : AbstractCommand
	{
		internal LineCommentSelectionCmd(UIElement element)
			: base(element)
		{
		}

		protected override bool CanExecuteHook()
		{
			ReferenceMediator mediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
				ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
			return mediator != null;
		}

		protected override void ExecuteHook()
		{
			ReferenceMediator med = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
				ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
			if (med.Get<SourcePane>().MarkedArea.IsValid)
			{
				med.Get<SourcePane>().TransformSelectedLines(LineCommentLines);
			}
			else
			{
				med.Get<SourcePane>().TransformLine(LineCommentLines, med.Get<SourcePane>().Caret.Location.Line);
			}
		}

		/// <summary>
		/// Lines whose trimmed text already starts with // are left as they are, so running the
		/// command twice adds nothing; other lines get // at column 0, before any indentation. For
		/// "a\n  //b\n" the result is "//a\n  //b\n".
		/// </summary>
		private string LineCommentLines(string text)
		{
			// The trailing newline is taken off before splitting so it yields no extra empty line
			// to be commented; the output is then made to end the same way as the input.
			bool endNewLine = text.EndsWith("\n");
			if (endNewLine)
			{
				// Remove \n at the end
				text = text.Substring(0, text.Length - 1);
			}

			string[] lines = text.Split(new char[] { '\n' });

			for (int i = 0; i < lines.Length; i++)
			{
				if (!lines[i].Trim().StartsWith("//"))
				{
					lines[i] = "//" + lines[i];
				}
			}

			TextBuilder builder = new TextBuilder("\n");
			foreach (string line in lines)
			{
				builder.WriteLine(line);
			}
			text = builder.Text;

			if (!endNewLine)
			{
				// Add \n to the end again
				text = text.Substring(0, text.Length - 1);
			}

			return text;
		}
    }
}
