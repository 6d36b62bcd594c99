/*
 * A project-tree node for a directory that builds on the shared project-item base and adds
 * directory-specific rename and delete. Rename moves the directory on disk. Delete asks before
 * removing a non-empty directory and shows a message instead of throwing when the delete fails.
 * Its context menu offers a new sub-project, a new sub-folder, rename (F2) and delete (Del), and
 * CompareTo orders folders by name and puts a folder before any item that is not a folder.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Common.DataStructures;
using Common.DragAndDrop;
using Common.Languages;
using Common.Services;
using ProgrammingStudio.Sources.Projects.Commands;
using ProgrammingStudio.Sources.Projects.DragAndDrop;
using ProgrammingStudio.Sources.TreeViews.Commands;

namespace ProgrammingStudio.Sources.Projects
{
	internal class Folder : ProjectItemMixin
	{
		internal Folder(string path)
			: base(path,
				(ResourceBase.I.Resources["folderIcon"] as Image).Clone())
		{
			// Lets the header take dropped items through the folder drop advisor.
			header.SetValue(DragDropManager.DropTargetAdvisorProperty, new DropOnFolderAdvisor());
		}

		protected override void RenameFailedMessage()
		{
			MessageBox.Show(
				LanguageBase.I["dialog.error-could-not-rename-directory.text"],
				LanguageBase.I["dialog.error-could-not-rename-directory.title"]);
		}

		protected override void Rename(string oldPath, string newPath)
		{
			Directory.Move(oldPath, newPath);
		}

		internal override void Delete()
		{
			bool deleteTheDirectory;

			// A single subdirectory or file is enough to count as non-empty and trigger the
			// confirmation; an empty directory is deleted without asking.
			if (Directory.GetDirectories(path).Length + Directory.GetFiles(path).Length > 0)
			{
				MessageBoxResult result = MessageBox.Show(
					string.Format(LanguageBase.I["dialog.warning-delete-directory.text"], NameOnly),
					LanguageBase.I["dialog.warning-delete-directory.title"],
					MessageBoxButton.YesNo);
				deleteTheDirectory = result == MessageBoxResult.Yes;
			}
			else
			{
				deleteTheDirectory = true;
			}

			if (deleteTheDirectory)
			{
				try
				{
					// The recursive delete removes all contents, and base.Delete and the
					// opened-file notification run only if it succeeds, because an exception goes
					// straight to the error message.
					Directory.Delete(path, true);
					base.Delete();
					ServiceLocator.I.Get<Sources.OpenedSourceFileService>().OnDeletedDirectory(path);
				}
				catch
				{
					MessageBox.Show(string.Format(LanguageBase.I["dialog.warning-delete-directory.error"], NameOnly));
				}
			}
		}

		protected override ContextMenu CreateContextMenu()
		{
			ContextMenu menu = new ContextMenu();

			MenuItem item = new MenuItem {Command = new NewSubProjectCmd(menu, this)};
			new LDependencyPropertyBinding(item, HeaderedItemsControl.HeaderProperty, "tabs.projects.menu-item.new-project");
			menu.Items.Add(item);

			menu.Items.Add(new Separator());

			item = new MenuItem {Command = new NewSubDirectoryCmd(menu, this)};
			new LDependencyPropertyBinding(item, HeaderedItemsControl.HeaderProperty, "tabs.projects.menu-item.new-folder");
			menu.Items.Add(item);

			item = new MenuItem {
				InputGestureText = "F2",
				Command = this.CommandGestureBinding(new RenameFileOrDirectoryCmd(this), new KeyGesture(Key.F2))
				};
			new LDependencyPropertyBinding(item, HeaderedItemsControl.HeaderProperty, "tabs.projects.menu-item.rename-folder");
			menu.Items.Add(item);

			item = new MenuItem {
				InputGestureText = "Del",
				Command = this.CommandGestureBinding(new DeleteFileOrDirectoryCmd(this), new KeyGesture(Key.Delete))
				};
			new LDependencyPropertyBinding(item, HeaderedItemsControl.HeaderProperty, "tabs.projects.menu-item.delete-folder");
			menu.Items.Add(item);

			return menu;
		}

		public override int CompareTo(object obj)
		{
			// Folders are compared by name with AlphaNumericComparer, and any item that is not a
			// folder makes this return -1, which places this folder first.
			return obj is Folder ? AlphaNumericComparer.Compare(NameOnly, (obj as Folder).NameOnly) : -1;
		}
	}
}
