/*
 * Runs the C# compilation through the base class's CompileCSharp and shows a compiling status
 * first. On failure the errors view is brought forward before the failure message is set.
 */
using System.Windows;
using Common.Languages;
using Common.Services;

namespace ProgrammingStudio.Commands
{
  internal class CompileToCSharpCmd : AbstractCompilingCmd
  {
    internal CompileToCSharpCmd(UIElement element) : base(element){}
    protected override void ExecuteHook()
    {
      ServiceLocator.I.Get<ApplicationWindow>().SetStatusMessage(LanguageBase.I["status-messages.compiling-csharp"]);

      if (CompileCSharp())
        ServiceLocator.I.Get<ApplicationWindow>().SetStatusMessage(LanguageBase.I["status-messages.compilation-csharp-succeeded"]);
      else
      {
        ServiceLocator.I.Get<ApplicationWindow>().ErrorsToFront();
        ServiceLocator.I.Get<ApplicationWindow>().SetStatusMessage(LanguageBase.I["status-messages.compilation-csharp-failed"]);
      }
    }
  }
}
