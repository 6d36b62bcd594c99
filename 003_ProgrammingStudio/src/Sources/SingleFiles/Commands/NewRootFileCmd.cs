using ProgrammingStudio.Sources.SingleFiles;

using Common.Commands;
using Common.Services;

using System.Windows ;

namespace ProgrammingStudio.Sources.SingleFiles.Commands
{
	/// <summary>
	/// Command for creating a new file.
	/// </summary>
	class NewRootFileCmd: AbstractCommand
	{
		/// <summary>
		/// Construct a new command for creating a new root file.
		/// </summary>
		public NewRootFileCmd(UIElement element)
			: base(element)
		{
		}


		protected override void ExecuteHook()
		{
			// This does the same as NewFileCmd and is registered under the single-files commands
			// namespace.
			ServiceLocator.I.Get<SingleFileService>().CreateNewFile();
		}
	}
}
