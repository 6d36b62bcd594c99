/*
 * Paste command whose CreateFile hands the pasted content to SingleFileService.CreateNewFile; the
 * rest of the paste handling is inherited.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Services;
using ProgrammingStudio.Sources.TreeViews.Commands;

namespace ProgrammingStudio.Sources.SingleFiles.Commands
{
  internal class PasteAsNewRootFileCmd : AbstractPasteAsNewFileCmd
  {
    internal PasteAsNewRootFileCmd(UIElement element)
      : base(element)
    {
    }

    protected override void CreateFile(string content)
    {
      ServiceLocator.I.Get<SingleFileService>().CreateNewFile(content);
    }
  }
}
