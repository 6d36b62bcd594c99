/*
 * Specialises the sources tree for text files kept under one home directory taken from the
 * SingleFilesHome setting. The base constructor calls SetBaseDirectory and then fills the tree
 * through CreateSubTree, which scans folders and .txt files recursively. The create methods add
 * folders and files on disk and insert matching nodes, while a change of the home setting or the
 * Update entry rebuilds the whole tree from disk. Exceptions in the file-system steps are caught
 * and end in a false result or no further change.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Shapes;

using Common.Commands;
using Common.Services;
using Common.Settings;
using Common.Languages;
using ProgrammingStudio.Commands;
using ProgrammingStudio.Sources.SingleFiles;
using ProgrammingStudio.Sources.SingleFiles.Commands;
using ProgrammingStudio.Sources.SingleFiles.DragAndDrop;
using ProgrammingStudio.Sources.TreeViews;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;

namespace ProgrammingStudio.Sources.SingleFiles
{
    internal class SingleFileService : SourcesService
    {
        /// <summary>
        /// The base constructor runs first and already calls SetBaseDirectory, CreateContextMenu,
        /// CreateBottomDropAdvisor and CreateSubTree on this instance before this body runs.
        /// </summary>
        private SingleFileService()
            : base()
        {
        }
        /// <summary>
        /// An empty setting is replaced by the Personal folder joined with ProgrammingStudio and
        /// Single Files, and that path is written back. A failure in that step is swallowed and
        /// leaves the value as read.
        /// </summary>
        protected override void SetBaseDirectory()
        {
            this.BaseDirectory = ServiceLocator.I.Get<SettingsService>().Get<string>("SingleFilesHome");
            try
            {
                if (this.BaseDirectory == string.Empty)
                {
                    this.BaseDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ProgrammingStudio", "Single Files");
                    // The base constructor subscribes to SettingsChanged only after
                    // SetBaseDirectory returns, so this write does not reach OnSettingsChanged of
                    // this instance.
                    ServiceLocator.I.Get<SettingsService>().Set("SingleFilesHome", this.BaseDirectory);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reacts only to SingleFilesHome: it switches the base directory, creates the directory
        /// when missing and rebuilds the tree. A failure after the assignment keeps the new
        /// BaseDirectory with the old tree.
        /// </summary>
        protected override void OnSettingsChanged(string key, object value)
        {
            try
            {
                if (key == "SingleFilesHome")
                {
                    this.BaseDirectory = (string)value;
                    if (!Directory.Exists(this.BaseDirectory))
                    {
                        Directory.CreateDirectory(this.BaseDirectory);
                    }
                    this.OnUpdate();
                }
            }
            catch
            {
            }
        }
        protected override DropAdvisor CreateBottomDropAdvisor()
        {
            return new DropOnRootAdvisor();
        }
        /// <summary>
        /// Builds depth-first: each folder is added and filled before the next one, then this
        /// level's .txt files follow, and Sort orders the level.
        /// </summary>
        protected override void CreateSubTree(ItemCollection items, string path)
        {
            // The catch is per call, so an unreadable subdirectory leaves only its own level
            // partly filled and unsorted while the parent level carries on.
            try
            {
                // Create Folders
                string[] directories = Directory.GetDirectories(path);
                foreach (string dir in directories)
                {
                    Folder folderNode = new Folder(dir);
                    items.Add(folderNode);
                    this.CreateSubTree(folderNode.Items, dir);
                }

                // Create Files (only with the extension ".txt")
                string[] files = Directory.GetFiles(path);
                foreach (string file in files)
                {
                    // Case-sensitive test, so a name ending in ".TXT" is not listed.
                    if (file.EndsWith(".txt"))
                    {
                        SingleSource fileNode = new SingleSource(file);
                        items.Add(fileNode);
                    }
                }

                Sort(items);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Menu for the empty area below the tree, so every entry acts on the root; headers are
        /// bound to language keys rather than fixed text.
        /// </summary>
        protected override ContextMenu CreateContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();

            MenuItem item = new MenuItem() { Command = new NewRootFileCmd(contextMenu) };
            new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.files.menu-item.new-file");
            contextMenu.Items.Add(item);

            item = new MenuItem() { Command = new NewRootDirectoryCmd(contextMenu) };
            new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.files.menu-item.new-folder");
            contextMenu.Items.Add(item);

            contextMenu.Items.Add(new Separator());

            item = new MenuItem() { Command = new PasteAsNewRootFileCmd(contextMenu) };
            new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.files.menu-item.paste-as-new-file");
            contextMenu.Items.Add(item);

            contextMenu.Items.Add(new Separator());

            item = new MenuItem() { Command = new DelegatedCommand(contextMenu, OnUpdate) };
            new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.files.menu-item.update");
            contextMenu.Items.Add(item);

            return contextMenu;
        }

        /// <summary>
        /// Rebuilds from disk rather than patching: all nodes are replaced, so the expansion state
        /// of the old nodes is lost.
        /// </summary>
        private void OnUpdate()
        {
            this.treeView.Items.Clear();
            this.CreateSubTree(this.treeView.Items, this.BaseDirectory);
        }

        internal bool CreateNewDirectory()
        {
            return this.CreateNewDirectorySub(this.treeView.Items, this.BaseDirectory);
        }
        /// <summary>
        /// Expands the folder on success so the new child, already in rename mode, is visible.
        /// </summary>
        internal bool CreateNewDirectory(Folder node)
        {
            if (this.CreateNewDirectorySub(node.Items, node.Path))
            {
                node.IsExpanded = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// GetNewDirectory returns null when dirPath is no existing directory, which gives false.
        /// Otherwise the folder is created, inserted in sorted position and put into rename mode;
        /// any exception also gives false.
        /// </summary>
        private bool CreateNewDirectorySub(ItemCollection items, string dirPath)
        {
            try
            {
                string path = GetNewDirectory(dirPath, "Folder");
                if (path != null)
                {
                    Directory.CreateDirectory(path);
                    Folder folderNode = new Folder(path);
                    items.Add(folderNode);
                    Sort(items);
                    folderNode.Edit();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        internal bool CreateNewFile()
        {
            return this.CreateNewFile("");
        }
        /// <summary>
        /// Creates a file at the root under a free "New...File.txt" name, so FileMode.Create does
        /// not replace a file seen by that check. The file is then opened in the editor and its
        /// node put into rename mode.
        /// </summary>
        internal bool CreateNewFile(string content)
        {
            try
            {
                string path = GetNewFileName(this.BaseDirectory, "File");
                if (path != null)
                {
                    using (FileStream writeStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        using (StreamWriter fileWriter = new StreamWriter(writeStream, System.Text.Encoding.UTF8))
                        {
                            fileWriter.Write(content);
                        }
                    }
                    SingleSource fileNode = new SingleSource(path);
                    this.treeView.Items.Add(fileNode);
                    Sort(this.treeView.Items);
                    ServiceLocator.I.Get<OpenedSourceFileService>().OpenSourceFile(path);
                    fileNode.Edit();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        internal bool CreateNewFile(Folder node)
        {
            return this.CreateNewFile(node, "");
        }
        /// <summary>
        /// Same steps as the root variant, inside node's folder, and the folder is expanded to show
        /// the new file.
        /// </summary>
        internal bool CreateNewFile(Folder node, string content)
        {
            try
            {
                string path = GetNewFileName(node.Path, "File");
                if (path != null)
                {
                    using (FileStream writeStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        using (StreamWriter fileWriter = new StreamWriter(writeStream, System.Text.Encoding.UTF8))
                        {
                            fileWriter.Write(content);
                        }
                    }
                    SingleSource fileNode = new SingleSource(path);
                    node.Items.Add(fileNode);
                    Sort(node.Items);
                    ServiceLocator.I.Get<OpenedSourceFileService>().OpenSourceFile(path);
                    node.IsExpanded = true;
                    fileNode.Edit();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Node type that Drop creates for a file copied in from outside the base directory.
        /// </summary>
        protected override TreeViewItemMixin CreateFileViewItem(string path)
        {
            return new SingleSource(path);
        }
    }
}
