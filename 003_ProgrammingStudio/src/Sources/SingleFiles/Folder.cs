using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Common.DataStructures;
using Common.DragAndDrop;
using Common.Languages;
using Common.Services;
using Common.Settings;
using ProgrammingStudio.Sources.SingleFiles.Commands;
using ProgrammingStudio.Sources.SingleFiles.DragAndDrop;
using ProgrammingStudio.Sources.TreeViews.Commands;
using Image = System.Windows.Controls.Image;

namespace ProgrammingStudio.Sources.SingleFiles
{
    /// <summary>
    /// This class represents a directory, that contains sources and/ or directories.
    /// </summary>
    internal class Folder : SingleItemMixin
    {
        #region Class methods
        /// <summary>
        /// Creates a new folder from the specified path.
        /// </summary>
        /// <param name="path">Path of the folder.</param>
        internal Folder(string path)
            : base(path, (ResourceBase.I.Resources["folderIcon"] as Image).Clone())
        {
            // Sets the drag and drop drop target advisor.
            this.header.SetValue(DragDropManager.DropTargetAdvisorProperty, new DropOnFolder());
        }


        #region Override

        /// <summary>
        /// Deletes this folder from the file system and from the project.
        /// </summary>
        internal override void Delete()
        {
            // Ask the user if he really wants to delete this directory.
            bool doDelete = Directory.GetDirectories(this.path).Length + Directory.GetFiles(this.path).Length > 0
                ? MessageBox.Show(string.Format(LanguageBase.I["dialog.warning-delete-directory.text"], this.NameOnly), LanguageBase.I["dialog.warning-delete-directory.title"], MessageBoxButton.YesNo) == MessageBoxResult.Yes
                : true;

            // When a non empty folder should be deleted and the user accepted, or the folder;
            // is empty.
            if (doDelete)
            {
                // Tries to delete it.
                try
                {
                    // Deletes recursively, so all sub folders and files go too. If this throws,
                    // the tree item and the opened sources are left untouched, because the two
                    // calls below are skipped.
                    Directory.Delete(this.path, true);

                    // Deletes this item from the treeview.
                    base.Delete();

                    // Deletes all opened sources that are child of this folder.
                    ServiceLocator.I.Get<OpenedSourceFileService>().OnDeletedDirectory(this.path);
                }
                catch
                {
                    // Error message.
                    MessageBox.Show(string.Format(LanguageBase.I["dialog.warning-delete-directory.error"], this.NameOnly));
                }
            }
        }

        /// <see cref="SingleItemMixin.Rename(string, string)"/>
        protected override void Rename(string oldPath, string newPath)
        {
            // Throws when the target already exists or the path is invalid; the caller is expected
            // to catch this and show RenameFailedMessage.
            Directory.Move(oldPath, newPath);
        }

        /// <see cref="SingleItemMixin.RenameFailedMessage()"/>
        protected override void RenameFailedMessage()
        {
            MessageBox.Show(LanguageBase.I["dialog.error-could-not-rename-directory.text"], LanguageBase.I["dialog.error-could-not-rename-directory.title"]);
        }

        /// <see cref="SingleItemMixin.CreateContextMenu()"/>
        protected override ContextMenu CreateContextMenu()
        {
            var ret = new ContextMenu();
            // The folder is passed twice, so the new file is created inside this folder and shown
            // under this same tree item.
            var newSubFile = new MenuItem { Command = new NewSubFileCmd(this, this) };
            new LDependencyPropertyBinding(newSubFile, HeaderedItemsControl.HeaderProperty, "tabs.files.menu-item.new-file");
            ret.Items.Add(newSubFile); //new file
            ret.Items.Add(new Separator()); //Separator
            
            var newSubDir = new MenuItem { Command = new NewSubDirectoryCmd(this, this) };
            new LDependencyPropertyBinding(newSubDir, HeaderedItemsControl.HeaderProperty, "tabs.files.menu-item.new-folder");
            ret.Items.Add(newSubDir); //new folder
            
            // The command is also bound to F2 on this item, so the key works without opening the
            // menu; InputGestureText only shows the shortcut.
            var rename = new MenuItem { InputGestureText = "F2", Command = this.CommandGestureBinding(new RenameFileOrDirectoryCmd(this), new KeyGesture(Key.F2)) };
            new LDependencyPropertyBinding(rename, HeaderedItemsControl.HeaderProperty, "tabs.files.menu-item.rename-folder");
            ret.Items.Add(rename); //rename folder
            
            // Bound to the Delete key the same way; Delete() still asks for confirmation when the
            // folder is not empty.
            var delete = new MenuItem { InputGestureText = "Del", Command = this.CommandGestureBinding(new DeleteFileOrDirectoryCmd(this), new KeyGesture(Key.Delete)) };
            new LDependencyPropertyBinding(delete, HeaderedItemsControl.HeaderProperty, "tabs.files.menu-item.delete-folder");
            ret.Items.Add(delete); //delete folder
            
            ret.Items.Add(new Separator()); //Separator
            // Pasting always creates a new file inside this folder, which is why only folders
            // offer it.
            var paste = new MenuItem { Command = new PasteAsNewSubFileCmd(this) };
            new LDependencyPropertyBinding(paste, HeaderedItemsControl.HeaderProperty, "tabs.files.menu-item.paste-as-new-file");
            ret.Items.Add(paste); //Paste

            return ret;
        }

        /// <summary>
        /// Compares the name of this item with the name of the specified object.
        /// </summary>
        /// <param name="obj">Object that will be compared with this.</param>
        /// <returns>The alphanumeric comparison of both names if obj is a folder, -1 otherwise.</returns>
        public override int CompareTo(object obj)
        {
            //Sorts folders before textfiles
            if(obj is Folder)
                return AlphaNumericComparer.Compare(this.NameOnly, (obj as Folder).NameOnly);

            // Anything that is not a folder sorts after folders, so folders always come first
            // among siblings.
            return -1;
        }

        /// <see cref="object.ToString()"/>
        public override string ToString()
        {
            // The prefix tells folders and files apart when items are printed.
            return "Directory: " + this.Path;
        }
        #endregion
        #endregion
    }
}
