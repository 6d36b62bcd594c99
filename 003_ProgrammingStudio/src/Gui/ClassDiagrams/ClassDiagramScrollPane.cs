/*
 * Scroll pane for class diagrams that overrides the base factory hook to build a ClassDiagramPane
 * over the same mediator.
 */
using Common;
using ProgrammingStudio.Gui.Diagrams;

namespace ProgrammingStudio.Gui.ClassDiagrams
{
  
  internal class ClassDiagramScrollPane : DiagramScrollPane
  {
    internal ClassDiagramScrollPane(ReferenceMediator mediator) : base(mediator){}
    protected override DiagramPane CreateDiagramPane()
    {
      return new ClassDiagramPane(mediator);
    }
  }
}
