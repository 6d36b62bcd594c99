/*
 * Shared base for the source-file panes. It owns a scrollable grid holding a tree of file-system
 * nodes under one lower-cased base directory, plus an empty strip below the tree that carries the
 * context menu and a drop advisor. Subclasses supply the directory, menu, advisor, subtree scan
 * and file node type, and the constructor calls them in that order before it subscribes to
 * settings changes. Drop moves or copies dropped paths on disk and then moves or adds the matching
 * nodes; renames are passed to the nodes and to PathChanged listeners.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;

using Common;
using Common.Services;
using Common.Commands;
using Common.Settings;
using Common.Gui;
using Common.IO;
using Common.Languages;
using Common.DragAndDrop;
using ProgrammingStudio.Commands;
using ProgrammingStudio.Sources.TreeViews;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;
using ProgrammingStudio.Sources.SingleFiles;

namespace ProgrammingStudio.Sources
{
    internal abstract class SourcesService : IService
    {
        /// <summary>
        /// Stored lower-cased through BaseDirectory; PathBelongsToService and Drop compare against
        /// it.
        /// </summary>
        private string baseDirectory;
        protected Grid view;
        protected TreeView treeView;

        abstract protected void SetBaseDirectory();
        abstract protected ContextMenu CreateContextMenu();
        abstract protected DropAdvisor CreateBottomDropAdvisor();
        abstract protected void CreateSubTree(ItemCollection items, string path);
        abstract protected TreeViewItemMixin CreateFileViewItem(string path);

        /// <summary>
        /// These virtual calls run before any subclass constructor body, so the hooks cannot rely
        /// on subclass fields set there. CreateTreeView reads the base directory, hence
        /// SetBaseDirectory comes first.
        /// </summary>
        protected SourcesService()
        {
            this.SetBaseDirectory();
            this.CreateTreeView();
            ServiceLocator.I.Get<SettingsService>().SettingsChanged += OnSettingsChanged;
        }

        protected void CreateTreeView()
        {
            this.view = new Grid();
            ContextMenu contextMenu = this.CreateContextMenu();

            Grid grid = new Grid();
            grid.CreateRows(null, "*");

            this.treeView = new TreeView();
            this.treeView.Template = ResourceBase.I.Resources["SimpleTreeViewControlTemplate"] as ControlTemplate;
            this.treeView.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
            this.treeView.BorderThickness = new System.Windows.Thickness(0);
            Grid.SetColumn(this.treeView, 0);
            Grid.SetRow(this.treeView, 0);
            grid.Children.Add(this.treeView);

            Grid gridBelow = new Grid();
            // A fully transparent brush, unlike no background, makes WPF hit-test the strip, so
            // right-clicks and drops on the empty space below the tree reach its menu and advisor.
            gridBelow.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
            gridBelow.ContextMenu = contextMenu;
            Grid.SetColumn(gridBelow, 0);
            Grid.SetRow(gridBelow, 1);
            grid.Children.Add(gridBelow);

            gridBelow.SetValue(DragDropManager.DropTargetAdvisorProperty, this.CreateBottomDropAdvisor());

            // Initial fill, taken from the directory that SetBaseDirectory has just set.
            this.CreateSubTree(this.treeView.Items, this.baseDirectory);

            ScrollViewer scrollView = new ScrollViewer();
            scrollView.Content = grid;
            scrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            this.view.Children.Add(scrollView);
        }

        internal event PathChangedEventHandler PathChanged;
        internal void OnRenamedPath(string oldPath, string newPath)
        {
            // Only directory renames are passed to the nodes, each top-level node handling its own
            // subtree; PathChanged listeners are told in both cases.
            if (Directory.Exists(newPath))
            {
                foreach (TreeViewItemMixin item in this.treeView.Items)
                {
                    item.OnPathChanged(oldPath, newPath);
                }
            }
            if (this.PathChanged != null)
            {
                this.PathChanged(oldPath, newPath);
            }
        }

        internal Grid View
        {
            get { return this.view; }
        }

        /// <summary>
        /// Lower-cases any non-null value, e.g. "D:/Src" becomes "d:/src"; null is kept.
        /// </summary>
        internal string BaseDirectory
        {
            set
            {
                if (value != null)
                {
                    this.baseDirectory = value.ToLower();
                }
                else
                {
                    this.baseDirectory = value;
                }
            }
            get
            {
                return this.baseDirectory;
            }
        }

        /// <summary>
        /// True when path is the base directory or lies below it, as decided by Files.
        /// </summary>
        internal bool PathBelongsToService(string path)
        {
            return Files.SubPathOf(this.baseDirectory, path) ||
                   Files.PathEquals(this.baseDirectory, path);
        }

        protected virtual void OnSettingsChanged(string key, object value)
        {
        }

        /// <summary>
        /// Returns null when path is no existing directory; otherwise it prefixes "New" until no
        /// file has the name: NewFile.txt, then NewNewFile.txt, and so on. Only files are checked,
        /// not directories of that name.
        /// </summary>
        protected static string GetNewFileName(string path, string suffix)
        {
            if (Directory.Exists(path))
            {
                string name = "New" + suffix + ".txt";
                while (File.Exists(path + Path.DirectorySeparatorChar + name))
                {
                    name = "New" + name;
                }
                return path + Path.DirectorySeparatorChar + name;
            }
            return null;
        }
        /// <summary>
        /// Directory counterpart: NewFolder, NewNewFolder and so on, checking only directories.
        /// </summary>
        protected static string GetNewDirectory(string path, string suffix)
        {
            if (Directory.Exists(path))
            {
                string name = "New" + suffix;
                while (Directory.Exists(path + Path.DirectorySeparatorChar + name))
                {
                    name = "New" + name;
                }
                return path + Path.DirectorySeparatorChar + name;
            }
            return null;
        }
        /// <summary>
        /// Copies the nodes out, empties the collection and re-adds them in the order Array.Sort
        /// gives from the nodes' own comparison; Array.Sort is not stable, so equal nodes may swap.
        /// </summary>
        internal static void Sort(ItemCollection items)
        {
            TreeViewItemMixin[] itemArray = new TreeViewItemMixin[items.Count];
            int i = 0;
            foreach (TreeViewItemMixin item in items)
            {
                itemArray[i++] = item;
            }
            items.Clear();
            Array.Sort<TreeViewItemMixin>(itemArray);
            foreach (TreeViewItemMixin item in itemArray)
            {
                items.Add(item);
            }
        }
        /// <summary>
        /// Asks each top-level node to search its subtree and returns the first hit, or null.
        /// </summary>
        protected TreeViewItemMixin FindItem(string path)
        {
            foreach (TreeViewItemMixin item in this.treeView.Items)
            {
                TreeViewItemMixin found = item.FindItem(path);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
        internal void Drop(string[] paths)
        {
            this.Drop(this.baseDirectory, paths);
        }
        /// <summary>
        /// Dropping on a file means dropping into its folder. Each path lands as target plus its
        /// file name, e.g. target "c:/a" with "c:/b/x.txt" gives "c:/a/x.txt"; a path already at
        /// that place is skipped.
        /// </summary>
        internal void Drop(string target, string[] paths)
        {
            if (File.Exists(target))
            {
                target = Path.GetDirectoryName(target);
            }
            foreach (string path in paths)
            {
                string newPath = target + Path.DirectorySeparatorChar + Path.GetFileName(path);
                if (path != newPath)
                {
                    // Paths inside the base directory are moved, and Directory.Move handles both
                    // files and folders; paths from elsewhere are copied instead.
                    if (this.PathBelongsToService(path))
                    {
                        // Don't overwrite files and directories
                        if ((File.Exists(path) ||
                             Directory.Exists(path)) &&
                            (!File.Exists(newPath) &&
                             !Directory.Exists(newPath)))
                        {
                            try
                            {
                                Directory.Move(path, newPath);
                            }
                            catch
                            {
                                // A failed move or copy is told, and the drop goes on with the
                                // paths after it.
                                System.Windows.MessageBox.Show(string.Format(LanguageBase.I["dialog.error-could-not-move.text"], Path.GetFileName(path)),
                                                LanguageBase.I["dialog.error-could-not-move.title"]);
                                continue;
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(string.Format(LanguageBase.I["dialog.error-could-not-move-because-of-name-collision.text"], Path.GetFileName(path)),
                                            LanguageBase.I["dialog.error-could-not-move-because-of-name-collision.title"]);
                            continue;
                        }
                    }
                    else
                    {
                        // Don't overwrite files
                        if (File.Exists(path) &&
                            !File.Exists(newPath))
                        {
                            // Only an existing file from outside is copied; any other path, a
                            // folder included, takes the collision branch below.
                            try
                            {
                                File.Copy(path, newPath);
                            }
                            catch
                            {
                                System.Windows.MessageBox.Show(string.Format(LanguageBase.I["dialog.error-could-not-copy.text"], Path.GetFileName(path)),
                                                LanguageBase.I["dialog.error-could-not-copy.title"]);
                                continue;
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(string.Format(LanguageBase.I["dialog.error-could-not-copy-because-of-name-collision.text"], Path.GetFileName(path)),
                                            LanguageBase.I["dialog.error-could-not-copy-because-of-name-collision.title"]);
                            continue;
                        }
                    }
                    // After the disk change the tree is updated. A null targetItem means the
                    // target has no node, as with the base directory itself, and the top level is
                    // used.
                    TreeViewItemMixin targetItem = this.FindItem(target);
                    if (this.PathBelongsToService(path))
                    {
                        // The moved node is detached from its current parent, a tree or an item,
                        // before it is re-parented, since a WPF element has only one logical
                        // parent.
                        TreeViewItemMixin foundItem = this.FindItem(path);
                        if (foundItem.Parent is TreeView)
                        {
                            (foundItem.Parent as TreeView).Items.Remove(foundItem);
                        }
                        else if (foundItem.Parent is TreeViewItem)
                        {
                            (foundItem.Parent as TreeViewItem).Items.Remove(foundItem);
                        }
                        if (targetItem != null)
                        {
                            targetItem.Items.Add(foundItem);
                            Sort(targetItem.Items);
                            // Expands the whole target subtree so the moved node is visible.
                            if (!targetItem.IsExpanded)
                            {
                                targetItem.ExpandSubtree();
                            }
                        }
                        else
                        {
                            this.treeView.Items.Add(foundItem);
                            Sort(this.treeView.Items);
                        }
                        // Rewrites the node's stored paths from the old parent directory to the
                        // target.
                        foundItem.OnPathChanged(Path.GetDirectoryName(path), target);
                    }
                    else
                    {
                        // A copied path only gets a node when it is a file at its new place.
                        TreeViewItemMixin item = this.CreateFileViewItem(newPath);
                        if (File.Exists(newPath))
                        {
                            if (targetItem != null)
                            {
                                targetItem.Items.Add(item);
                                Sort(targetItem.Items);
                                if (!targetItem.IsExpanded)
                                {
                                    targetItem.ExpandSubtree();
                                }
                            }
                            else
                            {
                                this.treeView.Items.Add(item);
                                Sort(this.treeView.Items);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empty by default; subclasses may override.
        /// </summary>
        public virtual void Destruct()
        {
        }
    }
}
