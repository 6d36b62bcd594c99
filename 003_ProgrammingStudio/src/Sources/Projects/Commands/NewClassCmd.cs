/*
 * Command that asks ProjectsService to create a new class file in the project it was built with.
 */
using System.Windows;
using Common.Commands;
using Common.Services;

namespace ProgrammingStudio.Sources.Projects.Commands
{
	internal class NewClassCmd : AbstractCommand
	{
		private Project node;

		public NewClassCmd(UIElement element, Project node) : base(element)
		{
			this.node = node;
		}

		protected override void ExecuteHook()
		{
			ServiceLocator.I.Get<ProjectsService>().CreateNewClass(node);
		}
	}
}
