using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using ProgrammingStudio.Sources.Projects.DragAndDrop;
using Image = System.Windows.Controls.Image;

namespace ProgrammingStudio.Sources.Projects
{
    /// <summary>
    /// This class represents the main program.
    /// </summary>
    internal class Main : ProjectItemMixin
    {
        #region Class methods
        /// <summary>
        /// Creates a new main program element from the specified path.
        /// </summary>
        /// <param name="path">Path of the main program.</param>
        internal Main(string path)
            : base(path, (ResourceBase.I.Resources["textIcon"] as Image).Clone())
        {
            // Sets the drag and drop drop target advisor.
            this.header.SetValue(Common.DragAndDrop.DragDropManager.DropTargetAdvisorProperty, new DropOnMainAdvisor());

            // Double clicking opens the main program, like a source.
            this.header.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                this.Activate();
            }
        }

        #region Override

        protected override void RenameFailedMessage()
        {
            // The main program cannot be renamed, so this is never meant to be reached.
            throw new System.NotSupportedException();
        }

        protected override void Rename(string oldPath, string newPath)
        {
            throw new System.NotSupportedException();
        }

        public override int CompareTo(object obj)
        {
            // Sorts the main program after folders and projects, as they sort themselves, and
            // before every class.
            return obj is Folder || obj is Project ? 1 : -1;
        }
        #endregion
        #endregion
    }
}
