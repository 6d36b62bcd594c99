using Common.Commands;
using Common.Services;

using ProgrammingStudio.Sources;
using ProgrammingStudio.Sources.SingleFiles;

using System.Windows ;

namespace ProgrammingStudio.Commands
{
	/// <summary>
	/// Command for creating a new file.
	/// </summary>
	class NewFileCmd: AbstractCommand
	{
		/// <summary>
		/// Construct a new command for creating a new file.
		/// </summary>
		public NewFileCmd(UIElement element)
			: base(element)
		{
		}


		protected override void ExecuteHook()
		{
			// Creates an unnamed single file through the shared service.
			ServiceLocator.I.Get<SingleFileService>().CreateNewFile();
		}
	}
}
