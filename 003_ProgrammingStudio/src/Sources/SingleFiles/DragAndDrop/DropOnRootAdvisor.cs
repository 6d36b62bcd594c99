/*
 * Drop rule for the root of the single-file tree. A drop is accepted when the data is all files or
 * all lies under the service's base directory, and the dropped paths go to the service.
 */
using System.Windows;
using Common.Services;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;

namespace ProgrammingStudio.Sources.SingleFiles.DragAndDrop
{
    class DropOnRootAdvisor : DropAdvisor
    {
        protected override bool IsValidDataObjectHook(IDataObject obj)
        {
            string root = ServiceLocator.I.Get<SingleFileService>().BaseDirectory;
            return AreAllFiles(obj) || AreAllSubOf(root, obj);
        }

        protected override void OnDropCompletedHook(string[] paths)
        {
            ServiceLocator.I.Get<SingleFileService>().Drop(paths);
        }
    }
}
