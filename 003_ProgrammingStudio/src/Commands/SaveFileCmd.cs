using Common;
using Common.Commands;
using Common.Services;

using Interpreter.Sources;

using ProgrammingStudio.Gui.Sources;
using ProgrammingStudio.Sources;

using System.Windows ;
using System.Windows.Input;

namespace ProgrammingStudio.Commands
{
	/// <summary>
	/// Save file command.
	/// </summary>
	class SaveFileCmd: AbstractCommand
	{
		/// <summary>
		/// Construct a new save file command.
		/// </summary>
		internal SaveFileCmd(UIElement element)
			: base(element)
		{
			// Renaming a source can change whether it has a filename, so command availability is
			// queried again.
			ServiceLocator.I.Get<OpenedSourceFileService>().SourcePathChanged += OnSourceFilenameChanged;
		}

		/// <summary>
		/// Event handler for when the filename changes.
		/// </summary>
		private void OnSourceFilenameChanged(string oldPath, string newPath)
		{
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Check if the file can save to file.
		/// </summary>
		/// <returns>True if the file can be saved to file, otherwise false.</returns>
		protected override bool CanExecuteHook()
		{
			// Saving is allowed only for a source that has a filename and has changed since it was
			// last saved, and Save As covers sources that have no filename.
			ReferenceMediator mediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);

			return
				mediator != null &&
				mediator.Has<Source>() &&
				mediator.Get<SourcePane>().CommandStack.HasChangedSinceLastSave() &&
				mediator.Get<Source>().HasFilename;
		}

		/// <summary>
		/// Save the source code.
		/// </summary>
		protected override void ExecuteHook()
		{
			ReferenceMediator mediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);

			mediator.Get<SourcePane>().SaveToFile();
		}
	}
}
