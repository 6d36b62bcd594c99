/*
 * Accepts a drop on a project tree item only when the dragged data is all files, then asks
 * ProjectsService to drop those paths at the target item's path.
 */
using System.Windows;
using Common.Services;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;
using ProgrammingStudio.Sources.TreeViews;

namespace ProgrammingStudio.Sources.Projects.DragAndDrop
{
  internal class DropOnProjectAdvisor : DropAdvisor
  {
    protected override bool IsValidDataObjectHook(IDataObject obj)
    {
      return AreAllFiles(obj);
    }

    protected override void OnDropCompletedHook(string[] paths)
    {
      ServiceLocator.I.Get<ProjectsService>().Drop((targetElement as TreeViewItemHeader).Item.Path, paths);
    }
  }
}
