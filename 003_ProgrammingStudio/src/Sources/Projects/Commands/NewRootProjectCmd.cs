/*
 * Asks the projects service to create a new project; this command adds no enabling rule of its
 * own.
 */
using Common.Commands;
using System.Windows;
using Common;
using Common.Services;

namespace ProgrammingStudio.Sources.Projects.Commands
{
	class NewRootProjectCmd : AbstractCommand
	{
		public NewRootProjectCmd(UIElement element)
			: base(element)
		{
		}

		protected override void ExecuteHook()
		{
			ServiceLocator.I.Get<ProjectsService>().CreateNewProject();
		}
	}
}
