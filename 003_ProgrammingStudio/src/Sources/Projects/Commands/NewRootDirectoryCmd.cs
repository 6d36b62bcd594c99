/*
 * Command that asks ProjectsService to create a new directory, passing no folder.
 */
using System.Windows;
using Common.Commands;
using Common.Services;

namespace ProgrammingStudio.Sources.Projects.Commands
{
  internal class NewRootDirectoryCmd : AbstractCommand
  {
    public NewRootDirectoryCmd(UIElement element) : base(element){}
    protected override void ExecuteHook()
    {
      ServiceLocator.I.Get<ProjectsService>().CreateNewDirectory();
    }
  }
}
