/*
 * Represents one project folder as an item in the projects tree, with its own icon, drop handling
 * and context menu. Expanding a project asks ProjectsService to collapse the others, and
 * CloseAllProjectExcept collapses this project unless it is the one passed in. Renaming moves the
 * directory on disk. Deleting removes it recursively after the user confirms. In sorting, projects
 * come before Main and Class items.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Common.Languages;
using Common.Services;
using Common.DragAndDrop;
using ProgrammingStudio.Sources.Projects.DragAndDrop;
using Common.DataStructures;
using ProgrammingStudio.Sources.TreeViews.Commands;
using ProgrammingStudio.Sources.Projects.Commands;

namespace ProgrammingStudio.Sources.Projects {
    internal class Project : ProjectItemMixin {
        
        /// <summary>
        /// The shared icon resource is cloned so each project gets its own Image instance.
        /// </summary>
        internal Project(string path) : base(path, (ResourceBase.I.Resources["projectIcon"] as Image).Clone()) {
            header.SetValue(DragDropManager.DropTargetAdvisorProperty, new DropOnProjectAdvisor());
            this.Expanded += OnExpanded;
        }

        private void OnExpanded(object sender, RoutedEventArgs e) {
            ServiceLocator.I.Get<ProjectsService>().CloseAllProjectExcept(this);
        }

        internal override void CloseAllProjectExcept(Project exception) {
            if (exception != this) {
                // The expanded state is written only when it changes.
                if (this.IsExpanded) {
                    this.IsExpanded = false;
                }
            }
        }

        protected override void RenameFailedMessage() {
            MessageBox.Show(LanguageBase.I["dialog.error-could-not-rename-project.text"], LanguageBase.I["dialog.error-could-not-rename-project.title"]);
        }

        protected override void Rename(string oldPath, string newPath) {
            Directory.Move(oldPath, newPath);
        }

        /// <summary>
        /// The directory is deleted first; only if that succeeds is the tree item removed and the
        /// service for opened files told of the path. Any exception, including one partway through
        /// the recursive delete, ends in the error message.
        /// </summary>
        internal override void Delete() {
            MessageBoxResult result = MessageBox.Show(string.Format(LanguageBase.I["dialog.warning-delete-project.text"], NameOnly), LanguageBase.I["dialog.warning-delete-project.title"], MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes) {
                try {
                    Directory.Delete(path, true);
                    base.Delete();
                    ServiceLocator.I.Get<OpenedSourceFileService>().OnDeletedDirectory(path);
                } catch {
                    MessageBox.Show(string.Format(LanguageBase.I["dialog.warning-delete-project.error"], NameOnly));
                }
            }
        }

        protected override ContextMenu CreateContextMenu() {
            ContextMenu contextMenu = new ContextMenu();

            MenuItem item = new MenuItem() {
                Command = new NewClassCmd(contextMenu, this)
            };
            new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.projects.menu-item.new-class");
            contextMenu.Items.Add(item);

            contextMenu.Items.Add(new Separator());

            // InputGestureText only shows the key name in the menu; the key gesture itself goes to
            // the command through CommandGestureBinding.
            item = new MenuItem() {
                InputGestureText = "F2",
                Command = this.CommandGestureBinding
                     (new RenameFileOrDirectoryCmd(this),
                         new KeyGesture(Key.F2))
            };
            new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.projects.menu-item.rename-project");
            contextMenu.Items.Add(item);

            item = new MenuItem() {
                InputGestureText = "Del",
                Command = this.CommandGestureBinding
                    (new DeleteFileOrDirectoryCmd(this),
                        new KeyGesture(Key.Delete))
            };
            new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.projects.menu-item.delete-project");
            contextMenu.Items.Add(item);

            contextMenu.Items.Add(new Separator());

            item = new MenuItem() {
                Command = new PasteAsNewClassCmd(contextMenu, this)
            };
            new LDependencyPropertyBinding(item, MenuItem.HeaderProperty, "tabs.projects.menu-item.paste-as-new-class");
            contextMenu.Items.Add(item);

            return contextMenu;
        }

        /// <summary>
        /// Projects order among themselves by name with AlphaNumericComparer. They come before Main
        /// and Class items and after any other kind.
        /// </summary>
        public override int CompareTo(object obj) {
            if (obj is Project) {
                return AlphaNumericComparer.Compare(this.NameOnly, (obj as Project).NameOnly);
            } else if (obj is Main || obj is Class) {
                return -1;
            } else {
                return 1;
            }
        }
    }
}
