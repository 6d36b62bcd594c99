/*
 * Saves every opened source file through OpenedSourceFileService, and is enabled only while that
 * service reports unsaved files.
 */
using System.Windows;
using Common.Commands;
using Common.Services;
using ProgrammingStudio.Sources;

namespace ProgrammingStudio.Commands
{
  internal class SaveAllFilesCmd : AbstractCommand
  {
    internal SaveAllFilesCmd(UIElement element)
      : base(element)
    {
    }

    protected override bool CanExecuteHook()
    {
      return ServiceLocator.I.Get<OpenedSourceFileService>().AnyUnsavedFiles();
    }

    protected override void ExecuteHook()
    {
      ServiceLocator.I.Get<OpenedSourceFileService>().SaveAll();
    }
  }
}
