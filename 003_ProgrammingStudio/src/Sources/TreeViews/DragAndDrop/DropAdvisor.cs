using System;
using System.Windows;
using Common.DragAndDrop;
using System.Windows.Shapes;
using ProgrammingStudio.Gui.Sources;
using Common.IO;
using System.IO;


namespace ProgrammingStudio.Sources.TreeViews.DragAndDrop
{
	/// <summary>
	/// The drop target in a drag and drop operaion.
	/// </summary>
	abstract class DropAdvisor : IDropTargetAdvisor
	{
		/// <summary>
		/// Composite element of tree view items.
		/// </summary>
		protected UIElement targetElement;


		/// <summary>
		/// Repression point of a drag and drop target.
		/// </summary>
		public UIElement TargetUI
		{
			get { return targetElement; }
			set { targetElement = value; }
		}

		/// <summary>
		/// Always true, so mouse offset is applied for every drop target.
		/// </summary>
		public bool ApplyMouseOffset
		{
			get { return true; }
		}


		/// <summary>
		/// Determines whether given data object is in valid format.
		/// </summary>
		/// <param name="obj">Data object dragged over drop target.</param>
		/// <returns>True if data file format is supported, false otherwise.</returns>
		public bool IsValidDataObject(IDataObject obj)
		{
			// Only data present in the FileDrop format is considered, before the subclass check
			// runs.
			return obj.GetDataPresent(DataFormats.FileDrop)
				&& IsValidDataObjectHook(obj);
		}

		/// <summary>
		/// Determines whether given data object is in valid format (hook method).
		/// </summary>
		/// <param name="obj">Data object dragged over drop target.</param>
		/// <returns>True if data file format is supported, false otherwise.</returns>
		protected abstract bool IsValidDataObjectHook(IDataObject obj);

		/// <summary>
		/// Gets paths of dragged data item.
		/// </summary>
		/// <param name="obj">Object to be dragged.</param>
		/// <returns>Paths of data item.</returns>
		protected string[] GetPaths(IDataObject obj)
		{
			// External drops carry a string array; drags started in the tree carry a single
			// TreeViewItemMixin under the same format, which is wrapped into a one-element array.
			if (obj.GetData(DataFormats.FileDrop) is string[])
				return obj.GetData(DataFormats.FileDrop) as string[];
			else
				return new string[] {
					(obj.GetData(DataFormats.FileDrop) as TreeViewItemMixin).Path };
		}

		/// <summary>
		/// Determines whether current drop element is a sub path directory of dragged items.
		/// </summary>
		/// <param name="obj">Dragged element.</param>
		/// <returns>True, if all drop targets are sub paths of drag items, false otherwise.</returns>
		/// <remarks>
		/// A directory shoud not be drag and dropped to a sub directory of itselft. Also
		/// an object shoudlnot be moved to the directory it is at the moment.
		/// </remarks>
		protected bool AreAllSubOf(string path, IDataObject obj)
		{
			// True for an empty path list; one dragged path that is not a sub path makes it false.
			foreach (string s in GetPaths(obj))
				if (!Files.SubPathOf(path, s))
					return false;

			return true;
		}

		/// <summary>
		/// Determines whether current drop element is not a sub path of dragged items.
		/// </summary>
		/// <param name="obj">Dragged element.</param>
		/// <returns>True, if all drop targets are not sub path of external drag items, false otherwise.</returns>
		protected bool AreAllExternalTo(string path, IDataObject obj)
		{
			// True for an empty path list; one dragged path that is a sub path makes it false.
			foreach (string s in GetPaths(obj))
				if (Files.SubPathOf(path, s))
					return false;

			return true;
		}

		/// <summary>
		/// Determines whether all dragged items are files.
		/// </summary>
		/// <param name="obj">Dragged elements.</param>
		/// <returns>True, if all items are files, false otherwise.</returns>
		protected bool AreAllFiles(IDataObject obj)
		{
			// Checks the file system at call time, so a path that was deleted or is a directory
			// makes this false.
			foreach (string s in GetPaths(obj))
				if (!File.Exists(s))
					return false;

			return true;
		}

		/// <summary>
		/// Determines whether all dragged items are directories.
		/// </summary>
		/// <param name="obj">Dragged elements.</param>
		/// <returns>True, if all items are directories, false otherwise.</returns>
		protected bool AreAllDirectories(IDataObject obj)
		{
			foreach (string s in GetPaths(obj))
				if (!Directory.Exists(s))
					return false;

			return true;
		}

		protected bool DroppingParentDirectoryOnSubDirectory(IDataObject obj)
		{
			// Assumes the target is a TreeViewItemHeader whose item is a TreeViewItemMixin; any
			// other target throws here.
			TreeViewItemMixin mixin = (targetElement as TreeViewItemHeader).Item as TreeViewItemMixin;

			string directoryPath;
			// A file target is resolved to the directory that contains it, because that is where a
			// drop would land.
			if (Directory.Exists(mixin.Path))
				directoryPath = mixin.Path;
			else
				directoryPath = System.IO.Path.GetDirectoryName(mixin.Path);

			foreach (string s in GetPaths(obj))
				if (Files.SubPathOf(s, directoryPath) || Files.PathEquals(s, directoryPath))
					return true;

			return false;
		}


		/// <summary>
		/// Called when a drag and drop operation is dropped on a drop target.
		/// </summary>
		/// <param name="obj">Object dropped on drop target.</param>
		/// <param name="dropPoint">Point of drop in drop target.</param>
		public void OnDropCompleted(IDataObject obj, Point dropPoint)
		{
			// The paths are resolved once here and passed on, so hooks never see the raw data
			// object.
			OnDropCompletedHook(GetPaths(obj));
		}

		/// <summary>
		/// Called when a drag and drop operation is dropped on a drop target (hook method).
		/// </summary>
		/// <param name="paths">Paths of files to be drag and dropped in specific way.</param>
		protected abstract void OnDropCompletedHook(string[] paths);


		/// <summary>
		/// Gets drag shadow.
		/// </summary>
		/// <param name="obj">Data object to retrieve drag shadow for.</param>
		/// <returns>User interface element when shadow could be retrieved, null otherwise.</returns>
		public UIElement GetVisualFeedback(IDataObject obj)
		{
			// No drag shadow is provided.
			return null;
		}

		/// <summary>
		/// Gets top container.
		/// </summary>
		/// <returns>Top container.</returns>
		public UIElement GetTopContainer()
		{
			return targetElement;
		}
	}
}
