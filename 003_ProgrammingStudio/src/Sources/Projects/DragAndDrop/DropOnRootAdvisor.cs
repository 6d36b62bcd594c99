/*
 * Drop advisor for the projects tree root: a drag is accepted only when its FileDrop data is a
 * Folder or Project object, and a completed drop hands the paths to ProjectsService.Drop.
 */
using System.Windows;
using Common.Services;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;
namespace ProgrammingStudio.Sources.Projects.DragAndDrop
{   
    class DropOnRootAdvisor : DropAdvisor
    {
        protected override bool IsValidDataObjectHook(IDataObject obj)
        {
            object source = obj.GetData(DataFormats.FileDrop);
            return source is Folder || source is Project;
        }

        protected override void OnDropCompletedHook(string[] paths)
        {
            ServiceLocator.I.Get<ProjectsService>().Drop(paths);
        }
    }
}
