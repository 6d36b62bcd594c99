/*
 * Diagram pane subtype adding no behaviour; DiagramPane's constructor registers it with the given
 * mediator.
 */
using Common;
using Common.Gui;
using ProgrammingStudio.Gui.Diagrams;
namespace ProgrammingStudio.Gui.ClassDiagrams
{
    class ClassDiagramPane : DiagramPane
    {
        internal ClassDiagramPane(ReferenceMediator mediator)
            : base(mediator)
        {
        }
    }
}
