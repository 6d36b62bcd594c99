/*
 * Drop rule for the single-files tree; it passes the target item's path and the dropped paths to
 * SingleFileService.
 */
using System.Windows;
using Common.Services;
using ProgrammingStudio.Sources.TreeViews;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;

namespace ProgrammingStudio.Sources.SingleFiles.DragAndDrop
{
  internal class DropOnFile : DropAdvisor
  {
    protected override bool IsValidDataObjectHook(IDataObject obj)
    {
      string path = ServiceLocator.I.Get<SingleFileService>().BaseDirectory;
      // && binds tighter than ||, so data made only of files is accepted at once. Otherwise every
      // item must lie under the base directory and must not be a parent dropped onto its own
      // subdirectory.
      return AreAllFiles(obj) || AreAllSubOf(path, obj) &&
        !DroppingParentDirectoryOnSubDirectory(obj);
    }

    protected override void OnDropCompletedHook(string[] paths)
    {
      ServiceLocator.I.Get<SingleFileService>().Drop((targetElement as TreeViewItemHeader).Item.Path, paths);
    }
  }
}
