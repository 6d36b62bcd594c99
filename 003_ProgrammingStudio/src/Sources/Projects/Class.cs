/*
 * Tree item for one class file in a project, shown with a text icon. It validates new names and
 * renames or deletes the file on disk. After a rename it rewrites the class declaration inside the
 * file so it matches the new file name. Double-clicking or renaming activates the item, and the
 * context menu offers rename on F2 and delete on Del. Class items are ordered among themselves by
 * name.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.DataStructures;
using Common.Documents;
using Common.Documents.Tokens;
using Common.Languages;
using Common.Services;
using Interpreter.Tokens;
using ProgrammingStudio.Gui.Sources;
using ProgrammingStudio.Sources.Projects.DragAndDrop;
using ProgrammingStudio.Sources.TreeViews.Commands;

namespace ProgrammingStudio.Sources.Projects
{
    class Class : ProjectItemMixin
    {
        internal Class(string path) : base(path, (ResourceBase.I.Resources["textIcon"] as Image).Clone())
        {
            header.SetValue(Common.DragAndDrop.DragDropManager.DropTargetAdvisorProperty, new DropOnClassAdvisor());
            header.MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the second click of a double click activates the item.
            if (e.ClickCount == 2) Activate();
        }

        /// <summary>
        /// Validates a proposed name and returns the file name to use, or null to reject it. The
        /// name, without a .txt ending, must be non-empty, start with an uppercase letter or '_',
        /// contain only letters, digits and '_', and not be Main. Examples: "Player" gives
        /// "Player.txt" and "_tmp.txt" stays as is, while "player", "Main.txt" and "My Class" give
        /// null.
        /// </summary>
        protected override string AdjustName(string name)
        {
            string res = name;

            if (res.EndsWith(".txt")) res = System.IO.Path.GetFileNameWithoutExtension(res);

            if (res.Length == 0) return null;
            var first = res[0];
            if (!char.IsLetter(first) || !char.IsUpper(first))
                if (first != '_') return null;

            if (res == "Main") return null;

            foreach (var c in res)
                if (!char.IsLetterOrDigit(c) && c != '_') return null;

            if (!name.EndsWith(".txt")) name += ".txt";
            return name;
        }

        protected override void RenameFailedMessage()
        {
            MessageBox.Show(LanguageBase.I["dialog.error-could-not-rename-class.text"],
                            LanguageBase.I["dialog.error-could-not-rename-class.title"]);
        }

        protected override void OnTextChangedHook(string oldValue, string newValue)
        {
            base.OnTextChangedHook(oldValue, newValue);

            var oldName = System.IO.Path.GetFileNameWithoutExtension(oldValue);
            var newName = System.IO.Path.GetFileNameWithoutExtension(newValue);
            if (oldName != newName)
            {
                // Opens the renamed file and finds the first reserved word class followed directly
                // by an identifier equal to the old name. Only that token is replaced with the new
                // name, so other uses of the old name in the file are left unchanged. If none is
                // found, the text is not touched.
                var mediator = ServiceLocator.I.Get<OpenedSourceFileService>().OpenSourceFile(newValue);

                var iterator = new SourceTokenIterator();
                iterator.FromText(mediator.Get<Interpreter.Sources.Source>().TextSource);
                TextFileInterval nameInterval = null;
                while (iterator.HasCurrent())
                {
                    if (iterator.IsCurrent(SourceTokenType.ReservedWord, "class"))
                    {
                        // When the identifier after class does not match, the loop continues from
                        // that token without a further Next, so that token is itself checked
                        // again.
                        iterator.Next();
                        if (iterator.HasCurrent() && iterator.IsCurrent(SourceTokenType.Identifier, oldName))
                        {
                            nameInterval = iterator.Current.SourceInterval;
                            break;
                        }
                    }
                    else
                    {
                        iterator.Next();
                    }
                }
                if (nameInterval != null)
                    mediator.Get<SourcePane>().ReplaceText(nameInterval.Start, nameInterval.End, newName, "Renamed Class");
            }

            Activate();
        }

        protected override void Rename(string oldPath, string newPath)
        {
            File.Move(oldPath, newPath);
        }

        protected override ContextMenu CreateContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();

            var menuItem = new MenuItem
                               {
                                   InputGestureText = "F2",
                                   Command =
                                       this.CommandGestureBinding(new RenameFileOrDirectoryCmd(this),
                                                                  new KeyGesture(Key.F2))
                               };
            new LDependencyPropertyBinding(menuItem, HeaderedItemsControl.HeaderProperty,
                                           "tabs.projects.menu-item.rename-class");
            contextMenu.Items.Add(menuItem);

            menuItem = new MenuItem
                           {
                               InputGestureText = "Del",
                               Command =
                                   this.CommandGestureBinding(new DeleteFileOrDirectoryCmd(this),
                                                              new KeyGesture(Key.Delete))
                           };

            new LDependencyPropertyBinding(menuItem, HeaderedItemsControl.HeaderProperty,
                                           "tabs.projects.menu-item.delete-class");
            contextMenu.Items.Add(menuItem);

            return contextMenu;
        }

        internal override void Delete()
        {
            // Asks for confirmation first. The file is deleted before the tree item is removed and
            // the opened-file service is told, so if File.Delete throws, the item stays and only
            // the error message is shown.
            var result = MessageBox.Show(
                string.Format(LanguageBase.I["dialog.warning-delete-class.text"], NameOnly),
                LanguageBase.I["dialog.warning-delete-class.title"], MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    File.Delete(path);
                    base.Delete();
                    ServiceLocator.I.Get<OpenedSourceFileService>().OnDeletedSource(path);
                }
                catch
                {
                    MessageBox.Show(
                        string.Format(LanguageBase.I["dialog.warning-delete-class.error"],
                                      NameOnly));
                }
            }
        }

        public override int CompareTo(object obj)
        {
            // Two classes compare with AlphaNumericComparer on their names; any other object
            // yields 1, so a Class comes after it in an ascending sort.
            if (obj is Class)
            {
                return AlphaNumericComparer.Compare(NameOnly, (obj as Class).NameOnly);
            }
            return 1;
        }
    }
}
