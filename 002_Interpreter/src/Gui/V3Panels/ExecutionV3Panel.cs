/*
 * A service that forwards open, close and title changes to a single listener. Until a listener is
 * set, each of these calls does nothing.
 */
using Common.Services;

namespace Interpreter.Gui.V3Panels {
    public class ExecutionV3Panel : IService {
        private IV3PanelListener listener;

        private ExecutionV3Panel() { }

        /// <summary>
        /// A later call replaces the earlier listener, and passing null turns forwarding off.
        /// </summary>
        public void SetListener(IV3PanelListener listener) {
            this.listener = listener;
        }

        internal void Open(int width, int height) {
            if (listener != null) {
                listener.OnOpen(width, height);
            }
        }

        internal void Close() {
            if (listener != null) {
                listener.OnClose();
            }
        }

        internal void SetTitle(string title) {
            if (listener != null) {
                listener.OnTitleChanged(title);
            }
        }

        public void Destruct() { }
    }
}
