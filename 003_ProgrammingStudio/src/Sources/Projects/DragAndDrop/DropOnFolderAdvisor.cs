/*
 * Accepts drops whose FileDrop data is a Folder or Project, unless a parent directory is dropped
 * onto its own subdirectory, and passes the dropped paths with the target item's directory to
 * ProjectsService.Drop.
 */
using System.Windows;
using Common.Services;
using ProgrammingStudio.Sources.TreeViews;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;

namespace ProgrammingStudio.Sources.Projects.DragAndDrop
{
	internal class DropOnFolderAdvisor : DropAdvisor
	{
		protected override bool IsValidDataObjectHook(IDataObject obj)
		{
			object data = obj.GetData(DataFormats.FileDrop);
			return (data is Folder || data is Project) && !DroppingParentDirectoryOnSubDirectory(obj);
		}

		protected override void OnDropCompletedHook(string[] paths)
		{
			string dirPath = (targetElement as TreeViewItemHeader).Item.Path;
			ServiceLocator.I.Get<ProjectsService>().Drop(dirPath, paths);
		}
	}
}
