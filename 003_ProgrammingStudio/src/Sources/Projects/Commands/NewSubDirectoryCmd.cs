using System.Windows;
using Common.Commands;
using Common.Services;
using Microsoft.Win32;


namespace ProgrammingStudio.Sources.Projects.Commands
{
	/// <summary>
	/// Command creating new directory.
	/// </summary>
	class NewSubDirectoryCmd : AbstractCommand
	{
		/// <summary>
		/// Folder node creating new directory.
		/// </summary>
		private Folder node;


		/// <summary>
		/// Constructor.
		/// </summary>
		public  NewSubDirectoryCmd(UIElement element, Folder node)
			: base(element)
		{
			this.node = node;
		}


		/// <summary>
		/// Performs command.
		/// </summary>
		protected override void ExecuteHook()
		{
			// The service is looked up on each execution rather than in the constructor, so the
			// command uses whatever instance is registered when it runs.
			ServiceLocator.I.Get<ProjectsService>().CreateNewDirectory(node);
		}
	}
}
