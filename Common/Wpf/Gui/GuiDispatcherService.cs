using System;
using System.Windows.Threading;
using Common.Services;

namespace Common.Gui {

    /// <summary>
    /// The dispatcher of the GUI thread, for other threads to run code on it.
    /// </summary>
    public class GuiDispatcherService : IService {

        private GuiDispatcherService() {
        }

        public Dispatcher Dispatcher { get; private set; }

        public void Init(Dispatcher dispatcher) {
            Dispatcher = dispatcher;
        }

        /// <summary>
        /// Runs d on the GUI thread and returns when it is done.
        /// </summary>
        public void Invoke(Delegate d) {
            Dispatcher.Invoke(d);
        }

        public void Destruct() {
        }

    }

}
