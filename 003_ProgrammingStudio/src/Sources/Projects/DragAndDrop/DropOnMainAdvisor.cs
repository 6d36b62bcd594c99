/*
 * Drop rule for project tree items. Only data made up entirely of files is accepted, and the drop
 * hands the target item's path and the dropped paths to ProjectsService.
 */
using System.Windows;
using Common.Services;
using ProgrammingStudio.Sources.TreeViews;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;

namespace ProgrammingStudio.Sources.Projects.DragAndDrop
{
  internal class DropOnMainAdvisor : DropAdvisor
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
