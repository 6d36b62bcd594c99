/*
 * A diagram tab for class diagrams: the base tab registers itself with the mediator and supplies a
 * grid, and a class diagram scroll pane for the same mediator is placed in that grid.
 */
using Common;
using System.Windows.Controls;
using ProgrammingStudio.Sources;
using ProgrammingStudio.Gui.Diagrams;
using ProgrammingStudio.Gui.Sources;
using Interpreter.Sources;
using ProgrammingStudio.Sources.SingleFiles;
using Common.Languages;
using Common.Services;
using Common.Commands;
using ProgrammingStudio.Sources.TreeViews.Commands;

namespace ProgrammingStudio.Gui.ClassDiagrams
{
	internal class ClassDiagramTabPage : DiagramTabPage
	{
		internal ClassDiagramTabPage(ReferenceMediator mediator) : base(mediator)
		{
			Panel.Children.Add(new ClassDiagramScrollPane(mediator));
		}
	}
}
