/*
 * Runs the compile step from the base class and reports the outcome in the main window's status
 * bar. On failure it also brings the error list to the front.
 */
using ProgrammingStudio.Sources.Projects;
using Common.Services;
using Common.Documents;
using Interpreter.Compilation.Events;
using Common.Languages;

namespace ProgrammingStudio.Commands {
    internal class CompileProgramCmd : AbstractCompilingCmd{
        internal CompileProgramCmd(System.Windows.UIElement element) : base(element) { }

        protected override void ExecuteHook() {
            // A null result from Compile is taken as failure.
            if (Compile() != null) {
                ServiceLocator.I.Get<ApplicationWindow>().SetStatusMessage(LanguageBase.I["status-messages.compilation-succeeded"]);
            } else {
                ServiceLocator.I.Get<ApplicationWindow>().ErrorsToFront();
                ServiceLocator.I.Get<ApplicationWindow>().SetStatusMessage(LanguageBase.I["status-messages.compilation-failed"]);
            }
        }
    }
}
