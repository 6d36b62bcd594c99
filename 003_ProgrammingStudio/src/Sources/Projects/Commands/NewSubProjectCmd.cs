/*
 * Command bound to one Folder at construction; running it asks ProjectsService to create a new
 * project, passing that folder.
 */
using System.Windows;
using Common.Commands;
using Common.Services;

namespace ProgrammingStudio.Sources.Projects.Commands
{
  internal class NewSubProjectCmd : AbstractCommand
  {
    private Folder node;

    public NewSubProjectCmd(UIElement element, Folder node) : base(element)
    {
      this.node = node;
    }

    protected override void ExecuteHook()
    {
      ServiceLocator.I.Get<ProjectsService>().CreateNewProject(node);
    }
  }
}
