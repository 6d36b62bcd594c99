using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Common.DataStructures;
using Common.Languages;
using Common.Services;
using Common.Settings;
using ProgrammingStudio.Sources.TreeViews.Commands;
using Image = System.Windows.Controls.Image;

namespace ProgrammingStudio.Sources.SingleFiles
{
    /// <summary>
    /// This class represents a source. Every leaf of the project tree is a source.
    /// </summary>
    internal class SingleSource : SingleItemMixin
    {
        #region Class methods
        /// <summary>
        /// Creates a new source form the specified path.
        /// </summary>
        /// <param name="path">Path of the source.</param>
        internal SingleSource(string path)
            : base(path, (ResourceBase.I.Resources["textIcon"] as Image).Clone())
        {
            // Sets the drag and drop drop target advisor.
            this.header.SetValue(Common.DragAndDrop.DragDropManager.DropTargetAdvisorProperty, new DragAndDrop.DropOnFile());
            // Mouse event.
            this.header.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
        }


        #region Helper methods

        /// <see cref="UIElement.OnKeyDown(KeyEventArgs)"/>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if(e.Key == Key.Return)
            {
                // Handled stops Return from also reaching parent controls, such as the tree view.
                this.Activate();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Occurs when the user double clicks on this source. This item gets activated.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Arguments of this event.</param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only double clicks open the source; a single click just selects it.
            if (e.ClickCount == 2)
            {
                this.Activate();
            }
        }

        /// <see cref="SingleItemMixin.OnTextConfirmed(object)"/>
        protected override void OnTextConfirmed(object sender)
        {
            // Confirming the name opens the source right away.
            this.Activate();
        }

        /// <see cref="SingleItemMixin.OnTextChangedHook(string, string)"/>
        protected override void OnTextChangedHook(string oldValue, string newValue)
        {
            // The base call comes first so the rename is done before the source is opened under
            // its new name.
            base.OnTextChangedHook(oldValue, newValue);
            this.Activate();
        }
        #endregion
        #region Override

        /// <summary>
        /// Deletes this file.
        /// </summary>
        internal override void Delete()
        {
            // Confirm before deletion.
            MessageBoxResult result = MessageBox.Show(string.Format(LanguageBase.I["dialog.warning-delete-file.text"], this.NameOnly), LanguageBase.I["dialog.warning-delete-file.title"], MessageBoxButton.YesNo);
            // Every file deletion asks, even for empty files, unlike folders which ask only when
            // not empty.
            if (result == MessageBoxResult.Yes)
            {
                // Try to delete.
                try
                {
                    // If deleting the file throws, the tree item and the opened source stay,
                    // because the calls below are skipped.
                    File.Delete(this.path);

                    // Deletes this item from the treeview.
                    base.Delete();

                    // Removes the deleted source from the opened sources.
                    ServiceLocator.I.Get<OpenedSourceFileService>().OnDeletedSource(this.path);
                }
                catch
                {
                    // Error message.
                    MessageBox.Show(string.Format(LanguageBase.I["dialog.warning-delete-file.error"], this.NameOnly));
                }
            }
        }

        /// <see cref="SingleItemMixin.AdjustName(string)"/>
        protected override string AdjustName(string name)
        {
            // Every source keeps the .txt extension, so "a" becomes "a.txt" and "a.txt" stays the
            // same. The check is case sensitive, so "a.TXT" becomes "a.TXT.txt".
            if (!name.EndsWith(".txt"))
                name += ".txt";
            return name;
        }

        /// <see cref="SingleItemMixin.Rename(string, string)"/>
        protected override void Rename(string oldPath, string newPath)
        {
            // Throws when the target exists; the caller shows RenameFailedMessage then.
            File.Move(oldPath, newPath);
        }

        /// <see cref="SingleItemMixin.RenameFailedMessage()"/>
        protected override void RenameFailedMessage()
        {
            MessageBox.Show(LanguageBase.I["dialog.error-could-not-rename-file.text"], LanguageBase.I["dialog.error-could-not-rename-file.title"]);
        }

        /// <summary>
        /// Files offer only rename and delete; creating and pasting are on folders.
        /// </summary>
        protected override ContextMenu CreateContextMenu()
        {
            var ret = new ContextMenu();
            var rename = new MenuItem { InputGestureText = "F2", Command = this.CommandGestureBinding(new RenameFileOrDirectoryCmd(this), new KeyGesture(Key.F2)) };
            new LDependencyPropertyBinding(rename, HeaderedItemsControl.HeaderProperty, "tabs.files.menu-item.rename-file");
            ret.Items.Add(rename); //rename file

            var delete = new MenuItem { InputGestureText = "Del", Command = this.CommandGestureBinding(new DeleteFileOrDirectoryCmd(this), new KeyGesture(Key.Delete)) };
            new LDependencyPropertyBinding(delete, HeaderedItemsControl.HeaderProperty, "tabs.files.menu-item.delete-file");
            ret.Items.Add(delete); //delete file

            return ret;
        }

        /// <summary>
        /// Compares the name of this item with the name of the specified object.
        /// </summary>
        /// <param name="obj">Object that will be compared with this.</param>
        /// <returns>The alphanumeric comparison of both names if obj is a source, 1 otherwise.</returns>
        public override int CompareTo(object obj)
        {
            //Sorts folders before textfiles
            if (obj is SingleSource)
                return AlphaNumericComparer.Compare(this.NameOnly, (obj as SingleSource).NameOnly);

            // Anything that is not a source, such as a folder, sorts before this one.
            return 1;
        }

        /// <see cref="object.ToString()"/>
        public override string ToString()
        {
            return "File: " + this.Path;
        }
        #endregion
        #endregion
    }
}
