/*
 * Line number panel for source views that adds nothing to its base and only passes the mediator
 * through.
 */
using Common;
using Common.Gui.Documents;

namespace ProgrammingStudio.Gui.Sources
{
  internal class SourceLineNumberPanel : TextDocumentLineNumberPanel
  {
    internal SourceLineNumberPanel(ReferenceMediator mediator)
      : base(mediator)
    {
    }
  }
}
