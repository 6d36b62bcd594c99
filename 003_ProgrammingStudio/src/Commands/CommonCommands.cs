/*
 * Two commands: one stops whichever program run is active, and the other opens a file by name
 * through the application window.
 */
using System.Windows;
using Common.Commands;
using Common.Documents;
using Common.Documents.Tokens;
using Common.Gui;
using Common.Languages;
using Common.Services;
using Interpreter.Execution;
using Interpreter.Sources;
using Interpreter.Tokens;
using Microsoft.Win32;
using ProgrammingStudio.Gui;
using ProgrammingStudio.Gui.V3Panels;
using ProgrammingStudio.Sources;

namespace ProgrammingStudio.Commands
{
    class StopExecuteProgramCmd : AbstractCommand
    {
        internal StopExecuteProgramCmd(UIElement element) : base(element)
        {
        }

        /// <summary>
        /// Enabled while either the interpreter or the C# runner is in a state other than
        /// Stopped.
        /// </summary>
        protected override bool CanExecuteHook()
        {
            return ServiceLocator.I.Get<ExecutionService>().State != ExecuteState.Stopped
                || ServiceLocator.I.Get<CSharpProxy.CSharpService>().State != CSharpProxy.CSharpExecuteState.Stopped;
        }

        /// <summary>
        /// The interpreter takes priority. If it is running or paused, only it is stopped, and the
        /// pause toggle is unchecked so it does not stay pressed. The C# runner is stopped only
        /// when the interpreter is already Stopped, so with both active a second execution is
        /// needed.
        /// </summary>
        protected override void ExecuteHook()
        {
            if (ServiceLocator.I.Get<ExecutionService>().State != ExecuteState.Stopped)
            {
                ServiceLocator.I.Get<ExecutionService>().Stop();
                ServiceLocator.I.Get<ApplicationWindow>().PauseButton.IsChecked = false;
            }
            else
            {
                ServiceLocator.I.Get<CSharpProxy.CSharpService>().StopExecution();
            }
        }
    }

    class OpenResentFileCmd : AbstractCommand
    {
        /// <summary>
        /// Path given at construction, passed unchanged to NavigateTo.
        /// </summary>
        string filename;

        public OpenResentFileCmd(UIElement element, string filename) : base(element)
        {
            this.filename = filename;
        }

        protected override void ExecuteHook()
        {
            ServiceLocator.I.Get<ApplicationWindow>().NavigateTo(filename);
        }
    }
}
