using System;
using System.Windows;

namespace Common.Commands {

    /// <summary>
    /// A command that runs the given action.
    /// </summary>
    public class DelegatedCommand : AbstractCommand {

        private readonly Action action;

        public DelegatedCommand(UIElement element, Action action)
            : base(element) {
            this.action = action;
        }

        protected override void ExecuteHook() {
            action();
        }

    }

}
