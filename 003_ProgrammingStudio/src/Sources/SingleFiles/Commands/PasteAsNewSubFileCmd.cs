/*
 * Pastes clipboard text as a new single file inside a folder; the folder node is passed to the
 * base as the command's element and kept as the parent of the new file.
 */
using Common;
using System.Windows;
using Common.Services;
using ProgrammingStudio.Sources.TreeViews.Commands;

namespace ProgrammingStudio.Sources.SingleFiles.Commands
{
	class PasteAsNewSubFileCmd : AbstractPasteAsNewFileCmd
	{
		private Folder node;

		internal PasteAsNewSubFileCmd(Folder node)
			: base(node)
		{
			this.node = node;
		}

		protected override void CreateFile(string content)
		{
			ServiceLocator.I.Get<SingleFileService>().CreateNewFile(node, content);
		}
	}
}
