/*
 * Command bound to a tree item that calls its Delete when executed; any confirmation or error
 * handling is the item's own.
 */
using Common.Commands;

namespace ProgrammingStudio.Sources.TreeViews.Commands
{
    class DeleteFileOrDirectoryCmd : AbstractCommand
    {
        TreeViewItemMixin node;

        internal DeleteFileOrDirectoryCmd(TreeViewItemMixin node) : base(node)
        {
            this.node = node;
        }

        protected override void ExecuteHook()
        {
            node.Delete();
        }
    }
}
