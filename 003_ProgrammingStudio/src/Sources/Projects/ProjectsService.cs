/*
 * Keeps a tree of projects, folders and source files that mirrors the directories under a base
 * directory taken from the "ProjectsHome" setting. The tree is rebuilt from disk recursively: a
 * directory holding project.xml becomes a Project, any other a Folder, and .txt files become Main
 * or Class nodes. The create methods write the files first, then add and sort the node, open the
 * new source file and start an in-place rename with Edit. File system errors are caught and
 * reported as false, or ignored where nothing is returned.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Controls;
using Common;
using Common.Commands;
using Common.Documents;
using Common.Languages;
using Common.Settings;
using Common.Services;
using Interpreter.Tokens;
using ProgrammingStudio.Sources.Projects.Commands;
using ProgrammingStudio.Sources.Projects.DragAndDrop;
using ProgrammingStudio.Sources.TreeViews;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;

namespace ProgrammingStudio.Sources.Projects
{
	internal class ProjectsService : SourcesService
	{
		private ProjectsService()
		{
		}

		protected override void SetBaseDirectory()
		{
			// An empty setting falls back to ProgrammingStudio/Projects under the user's personal
			// folder, and that path is saved back so later reads get it.
			BaseDirectory = ServiceLocator.I.Get<SettingsService>().Get<string>("ProjectsHome");
			try {
				if (BaseDirectory == string.Empty) {
					BaseDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ProgrammingStudio", "Projects");
					ServiceLocator.I.Get<SettingsService>().Set("ProjectsHome", BaseDirectory);
				}
			} catch (Exception) {
			}
		}

		protected override void OnSettingsChanged(string key, object value)
		{
			try {
				if (key == "ProjectsHome") {
					// A changed setting takes effect at once: the directory is created if missing
					// and the whole tree is rebuilt from it.
					BaseDirectory = (string) value;
					if (!Directory.Exists(BaseDirectory))
						Directory.CreateDirectory(BaseDirectory);
					OnUpdate();
				}
			} catch (Exception) {
			}
		}

		protected override DropAdvisor CreateBottomDropAdvisor()
		{
			return new DropOnRootAdvisor();
		}

		protected override void CreateSubTree(ItemCollection items, string path)
		{
			try {
				string[] paths = Directory.GetDirectories(path);
				foreach (string directoryPath in paths) {
					// project.xml, as written by CreateNewProject(string), is what marks a
					// directory as a project; its contents are not read here.
					if (File.Exists(directoryPath + Path.DirectorySeparatorChar + "project.xml")) {
						Project projectNode = new Project(directoryPath);
						items.Add(projectNode);
						CreateSubTree(projectNode.Items, directoryPath);
					} else {
						Folder folderNode = new Folder(directoryPath);
						items.Add(folderNode);
						CreateSubTree(folderNode.Items, directoryPath);
					}
				}
				string[] files = Directory.GetFiles(path);
				foreach (string filePath in files) {
					// Only names ending in .txt, compared case-sensitively, are shown; a file
					// named exactly Main.txt becomes a Main node even inside a plain folder.
					if (filePath.EndsWith(".txt")) {
						if (Path.GetFileName(filePath) == "Main.txt") {
							Main fileNode = new Main(filePath);
							items.Add(fileNode);
							continue;
						}
						Class classNode = new Class(filePath);
						items.Add(classNode);
					}
				}
				// An exception ends only the current level: items already added stay and Sort is
				// skipped, while each nested call catches its own errors.
				Sort(items);
			} catch (Exception) {
			}
		}

		protected override ContextMenu CreateContextMenu()
		{
			ContextMenu contextMenu = new ContextMenu();

			// Headers come from string keys through LDependencyPropertyBinding rather than fixed
			// text.
			MenuItem menuItem = new MenuItem{ Command = new NewRootProjectCmd(contextMenu) };
			new LDependencyPropertyBinding(menuItem, MenuItem.HeaderProperty, "tabs.projects.menu-item.new-project");
			contextMenu.Items.Add(menuItem);

			menuItem = new MenuItem{ Command = new NewRootDirectoryCmd(contextMenu) };
			new LDependencyPropertyBinding(menuItem, MenuItem.HeaderProperty, "tabs.projects.menu-item.new-folder");
			contextMenu.Items.Add(menuItem);

			contextMenu.Items.Add(new Separator());

			// The refresh entry rebuilds the tree from disk through OnUpdate.
			menuItem = new MenuItem{ Command = new DelegatedCommand(contextMenu, OnUpdate) };
			new LDependencyPropertyBinding(menuItem, MenuItem.HeaderProperty, "tabs.projects.menu-item.update");
			contextMenu.Items.Add(menuItem);

			return contextMenu;
		}

		private void OnUpdate()
		{
			treeView.Items.Clear();
			CreateSubTree(treeView.Items, BaseDirectory);
		}

		internal void CloseAllProjectExcept(Project exception)
		{
			// Each top-level item is cast to ProjectItemMixin and passes the call down its own
			// subtree.
			foreach (ProjectItemMixin item in treeView.Items) {
				item.CloseAllProjectExcept(exception);
			}
		}

		internal bool CreateNewClass(Project node)
		{
			try {
				// A null name from GetNewFileName means no file is made and false is returned.
				string path = GetNewFileName(node.Path, "Class");
				if (path != null) {
					string name = Path.GetFileNameWithoutExtension(path);
					// The class is named after the file, so a path ending Foo.txt gives "class Foo
					// {", an empty line and "}".
					string body = "class " + name + " {\n\n}";
					// FileMode.Create overwrites a file already at this path.
					FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
					using (StreamWriter writer = new StreamWriter(fs, Encoding.UTF8)) {
						writer.Write(body);
					}

					Class classNode = new Class(path);
					node.Items.Add(classNode);
					Sort(node.Items);

					ServiceLocator.I.Get<OpenedSourceFileService>().OpenSourceFile(path);
					node.IsExpanded = true;
					classNode.Edit();

					return true;
				}
				return false;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Adds a class from given text; the file is named after the first "class Identifier"
		/// found when the project has no file of that name yet, else a generated name is used and
		/// a rename is started.
		/// </summary>
		internal bool CreateNewClass(Project node, string content)
		{
			try {
				string path;
				string className = DeriveClassName(content);
				// A derived name whose file already exists in the project is dropped, so existing
				// code is never overwritten by name and a generated name is used instead.
				if (className != null && File.Exists(node.Path + Path.DirectorySeparatorChar + className + ".txt"))
					className = null;
				if (className != null)
					path = node.Path + Path.DirectorySeparatorChar + className + ".txt";
				else
					path = GetNewFileName(node.Path, "Class");
				FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
				using (StreamWriter writer = new StreamWriter(fs, Encoding.UTF8)) {
					writer.Write(content);
				}

				Class classNode = new Class(path);
				node.Items.Add(classNode);
				Sort(node.Items);

				ServiceLocator.I.Get<OpenedSourceFileService>().OpenSourceFile(path);
				node.IsExpanded = true;
				// A rename is started only for a generated name; a name taken from the content
				// already matches the class.
				if (className == null)
					classNode.Edit();

				return true;
			} catch (Exception) {
				return false;
			}
		}

		private string DeriveClassName(string content)
		{
			// Comments are removed first, so "// class X" followed by "class Foo {}" yields Foo; a
			// "class" not followed by an identifier is skipped and the scan goes on.
			SourceTokenIterator itr = new SourceTokenIterator();
			itr.FromText(content);
			itr.RemoveComments();
			while (itr.HasCurrent()) {
				if (itr.IsCurrent(SourceTokenType.ReservedWord, "class")) {
					itr.Next();
					if (itr.IsCurrent(SourceTokenType.Identifier)) {
						return itr.Current.Value;
					}
				}
				itr.Next();
			}
			return null;
		}

		internal bool CreateNewDirectory()
		{
			return CreateNewDirectorySub(treeView.Items, BaseDirectory);
		}

		internal bool CreateNewDirectory(Folder node)
		{
			if (CreateNewDirectorySub(node.Items, node.Path)) {
				node.IsExpanded = true;
				return true;
			}
			return false;
		}

		private bool CreateNewDirectorySub(ItemCollection items, string dirPath)
		{
			try {
				// A null path from GetNewDirectory means nothing is created and false is returned.
				string path = GetNewDirectory(dirPath, "Folder");
				if (path != null) {
					Directory.CreateDirectory(path);
					Folder folderNode = new Folder(path);
					items.Add(folderNode);
					Sort(items);
					folderNode.Edit();
					return true;
				}
				return false;
			} catch (Exception) {
				return false;
			}
		}

		internal bool CreateNewProject()
		{
			return CreateNewProjectSub(treeView.Items, BaseDirectory);
		}

		internal bool CreateNewProject(Folder node)
		{
			if (CreateNewProjectSub(node.Items, node.Path)) {
				node.IsExpanded = true;
				return true;
			}
			return false;
		}

		private bool CreateNewProjectSub(ItemCollection items, string dirPath)
		{
			string path = GetNewDirectory(dirPath, "Project");
			if (path != null) {
				// The node is added only after CreateNewProject(string) has written both files, so
				// a failed write leaves the tree unchanged.
				string entryPath = path + Path.DirectorySeparatorChar + "Main.txt";
				if (CreateNewProject(path)) {
					Project projectNode = new Project(path);
					projectNode.Items.Add(new Main(entryPath));
					items.Add(projectNode);

					ServiceLocator.I.Get<OpenedSourceFileService>().OpenSourceFile(entryPath);

					Sort(items);
					projectNode.IsExpanded = true;
					projectNode.Edit();

					return true;
				}
				return false;
			}
			return false;
		}

		private bool CreateNewProject(string path)
		{
			try {
				Directory.CreateDirectory(path);

				// Writes a project element with no content, which is enough for CreateSubTree to
				// treat the directory as a project.
				string projectPath = path + Path.DirectorySeparatorChar + "project.xml";
				using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(projectPath)) {
					writer.WriteStartDocument();
					writer.WriteStartElement("project");
					writer.WriteEndElement();
				}

				string entryPath = path + Path.DirectorySeparatorChar + "Main.txt";
				FileStream fs = new FileStream(entryPath, FileMode.Create, FileAccess.Write);
				using (StreamWriter writer = new StreamWriter(fs, Encoding.UTF8)) {
					writer.Write("");
				}

				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Every file item made through this hook becomes a Class node, whatever its name.
		/// </summary>
		protected override TreeViewItemMixin CreateFileViewItem(string path)
		{
			return new Class(path);
		}
	}
}
