/*
 * Removes a leading line-comment marker from each selected line, or from the caret's line when
 * nothing is marked, in the last focused source view.
 */
namespace ProgrammingStudio.Commands
{
    using System;

    using Common;
    using Common.Commands;
    using Common.Services;

    using Gui.Sources;

    using ProgrammingStudio.Sources;

    internal class LineUncommentSelectionCmd : AbstractCommand
    {
        internal LineUncommentSelectionCmd(System.Windows.UIElement element) : base(element)
        {
        }

        /// <summary>
        /// The command is enabled only when the last focused source has a view mediator.
        /// </summary>
        protected override bool CanExecuteHook()
        {
            var mediator =
                ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
                    ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
            if (mediator == null)
                return false;
            return true;
        }

        protected override void ExecuteHook()
        {
            var mediator =
                ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(
                    ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
            // A valid marked area transforms every selected line; otherwise only the line holding
            // the caret is transformed.
            if (mediator.Get<SourcePane>().MarkedArea.IsValid)
                mediator.Get<SourcePane>().TransformSelectedLines(this.LineUncommentLines);
            else
                mediator.Get<SourcePane>().TransformLine(
                    this.LineUncommentLines, mediator.Get<SourcePane>().Caret.Location.Line);
        }

        private string LineUncommentLines(string text)
        {
            // A trailing newline is removed before splitting so it does not produce an extra empty
            // line, and it is put back at the end.
            var hasEndingNewLine = text.EndsWith("\n");
            if (hasEndingNewLine)
                text = text.Substring(0, text.Length - 1);

            var lines = text.Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                // Only lines whose first non-whitespace text is // change, and only their first //
                // is cut, keeping the indentation: "  // x" becomes "   x".
                if (lines[i].Trim().StartsWith("//"))
                {
                    var index = lines[i].IndexOf("//", StringComparison.Ordinal);
                    lines[i] = lines[i].Substring(0, index) + lines[i].Substring(index + 2);
                }
            }

            var builder = new Common.TextBuilder("\n");
            foreach (var line in lines)
                builder.WriteLine(line);
            text = builder.Text;

            // Drops the final character the builder added after the last line when the input had
            // no trailing newline.
            if (!hasEndingNewLine)
                text = text.Substring(0, text.Length - 1);

            return text;
        }
    }
}
