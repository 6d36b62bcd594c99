/*
 * Base for items in the single-file tree: each header becomes a drag source, and every rename is
 * reported to the single-file service with the old and new value after the base class has handled
 * it.
 */
using System.Windows.Controls;
using Common;
using Common.DragAndDrop;
using Common.Services;
using ProgrammingStudio.Sources.SingleFiles.DragAndDrop;
using ProgrammingStudio.Sources.TreeViews;

namespace ProgrammingStudio.Sources.SingleFiles
{
    abstract class SingleItemMixin : TreeViewItemMixin
    {
        internal SingleItemMixin(string path, Image icon) : base(path, icon)
        {
            header.SetValue(DragDropManager.DragSourceAdvisorProperty, new SingleDragAdvisor());
        }

        protected override void OnTextChangedHook(string oldValue, string newValue)
        {
            base.OnTextChangedHook(oldValue, newValue);
            ServiceLocator.I.Get<SingleFileService>().OnRenamedPath(oldValue, newValue);
        }
    }
}
