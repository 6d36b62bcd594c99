/*
 * Drop advisor for single-files folder items; a completed drop goes to SingleFileService.Drop with
 * the path of the item under the drop.
 */
using System.Windows;
using System.IO;
using Common.Services;
using Common.Settings;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;
using ProgrammingStudio.Sources.TreeViews;
namespace ProgrammingStudio.Sources.SingleFiles.DragAndDrop
{
    class DropOnFolder : DropAdvisor
    {
        protected override bool IsValidDataObjectHook(IDataObject obj)
        {
            string homePath = ServiceLocator.I.Get<SingleFileService>().BaseDirectory;
            // && binds before ||, so AreAllFiles alone is enough; otherwise the items must lie
            // under the home directory and no parent may land on its own subdirectory.
            return AreAllFiles(obj) || AreAllSubOf(homePath, obj) && !DroppingParentDirectoryOnSubDirectory(obj);
        }

        protected override void OnDropCompletedHook(string[] paths)
        {
            ServiceLocator.I.Get<SingleFileService>().Drop((targetElement as TreeViewItemHeader).Item.Path, paths);
        }
    }
}
