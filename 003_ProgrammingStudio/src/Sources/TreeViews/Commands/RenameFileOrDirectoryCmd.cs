using ProgrammingStudio.Sources.SingleFiles;
using ProgrammingStudio.Sources.TreeViews.Commands;

using Common.Commands;

using System.Windows;

namespace ProgrammingStudio.Sources.TreeViews.Commands
{
	/// <summary>
	/// Rename file or directory.
	/// </summary>
	class RenameFileOrDirectoryCmd: AbstractCommand
	{
		TreeViewItemMixin node;

		/// <summary>
		/// Construct a new rename tree view node command.
		/// </summary>
		/// <param name="node">The tree view node that the command belongs to.</param>
		internal RenameFileOrDirectoryCmd(TreeViewItemMixin node)
			: base(node)
		{
			this.node = node;
		}

		/// <summary>
		/// The rename is started as an in-place edit on the tree node itself.
		/// </summary>
		protected override void ExecuteHook()
		{
			node.Edit();
		}
	}
}
