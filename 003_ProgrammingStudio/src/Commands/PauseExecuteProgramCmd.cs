/*
 * Command that asks the ExecutionService, fetched from the service locator on each check and each
 * call, to pause, so its enabled state follows the service's current state rather than anything
 * cached here.
 */
using Common.Commands;
using System.Windows;
using Common.Services;
using Interpreter.Execution;
using Common;
namespace ProgrammingStudio.Commands
{
    class PauseExecuteProgramCmd : AbstractCommand
    {        
        internal PauseExecuteProgramCmd(UIElement element)
            : base(element)
        {
        }

        protected override bool CanExecuteHook()
        {
            // The pause command is enabled in every state other than Stopped.
            return ServiceLocator.I.Get<ExecutionService>().State != ExecuteState.Stopped;
        }
        protected override void ExecuteHook()
        {
            ServiceLocator.I.Get<ExecutionService>().Pause();
        }
    }
}
