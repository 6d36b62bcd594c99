/*
 * Asks SingleFileService to create a new directory; availability is left to AbstractCommand since
 * no CanExecuteHook is given.
 */
using System.Windows;
using Common.Commands;
using Common.Services;

namespace ProgrammingStudio.Sources.SingleFiles.Commands
{
  internal class NewRootDirectoryCmd : AbstractCommand
  {
    public NewRootDirectoryCmd(UIElement element)
      : base(element)
    {
    }

    protected override void ExecuteHook()
    {
      ServiceLocator.I.Get<SingleFileService>().CreateNewDirectory();
    }
  }
}
