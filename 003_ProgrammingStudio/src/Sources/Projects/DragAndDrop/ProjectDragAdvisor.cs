/*
 * Lets an element be dragged only when it is a tree item header whose item is a Folder, Project or
 * Class; every other element is refused.
 */
using System.Windows;
using ProgrammingStudio.Sources.TreeViews;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;

namespace ProgrammingStudio.Sources.Projects.DragAndDrop
{
  internal class ProjectDragAdvisor : DragAdvisor
  {
    public override bool IsDraggable(UIElement dragElement)
    {
      if (dragElement is TreeViewItemHeader)
        return (dragElement as TreeViewItemHeader).Item is Folder || (dragElement as TreeViewItemHeader).Item is Project || (dragElement as TreeViewItemHeader).Item is Class;
      return false;
    }
  }
}
