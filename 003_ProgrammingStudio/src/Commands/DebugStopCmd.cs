/*
 * Stops debugging in the source view that last had focus by removing the Debugger from that view's
 * mediator; the command is enabled only while that mediator exists and holds a Debugger.
 */
using System.Windows;
using Common;
using Common.Commands;
using Common.Services;
using Interpreter;
using ProgrammingStudio.Sources;

namespace ProgrammingStudio.Commands
{
  internal class DebugStopCmd : AbstractCommand
  {
    public DebugStopCmd(UIElement element) : base(element){}
    protected override bool CanExecuteHook()
    {
      ReferenceMediator mediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
      return mediator != null && mediator.Has<Debugger>();
    }
    protected override void ExecuteHook()
    {
      // There is no null check here; this relies on CanExecuteHook having found the mediator.
      ReferenceMediator mediator = ServiceLocator.I.Get<ApplicationWindow>().FindSourceViewMediator(ServiceLocator.I.Get<OpenedSourceFileService>().LastFocusedSource);
      mediator.Remove<Debugger>();
    }
  }
}
