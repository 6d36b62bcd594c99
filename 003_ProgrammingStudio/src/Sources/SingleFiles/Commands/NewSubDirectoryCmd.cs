/*
 * Command that, when executed, asks the single-file service to create a new directory inside the
 * given folder node.
 */
using Common.Commands;
using Common.Services;

namespace ProgrammingStudio.Sources.SingleFiles.Commands
{
    class NewSubDirectoryCmd : AbstractCommand
    {
        Folder node;

        public NewSubDirectoryCmd(System.Windows.UIElement element, Folder node) : base(element)
        {
            this.node = node;
        }

        protected override void ExecuteHook()
        {
            ServiceLocator.I.Get<SingleFileService>().CreateNewDirectory(node);
        }
    }
}
