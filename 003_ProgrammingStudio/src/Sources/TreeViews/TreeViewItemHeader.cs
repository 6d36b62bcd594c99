/*
 * Header control for a tree item that keeps a link back to its item and takes its string form from
 * the item's ToString.
 */
using System.Windows.Controls;
using Common.Gui;

namespace ProgrammingStudio.Sources.TreeViews
{
    class TreeViewItemHeader : IconAndText
    {
        TreeViewItemMixin item;

        internal TreeViewItemHeader(TreeViewItemMixin item, Image icon) : base(icon)
        {
            this.item = item;
        }

        internal TreeViewItemMixin Item
        {
            get { return item; }
        }

        public override string ToString()
        {
            return item.ToString();
        }
    }
}
