using System;
using System.Windows;
using System.Windows.Threading;

namespace Common {

    /// <summary>
    /// Focuses the element once the dispatcher is idle, after the current input and layout.
    /// </summary>
    public class DelayedFocusSetter {

        public DelayedFocusSetter(UIElement element) {
            element.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => element.Focus()));
        }

    }

}
