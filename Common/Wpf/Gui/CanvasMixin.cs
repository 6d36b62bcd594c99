/*
 * A Canvas whose CanvasWidth and CanvasHeight are copied into Width and Height and raise an event
 * carrying the canvas, but only when the new value differs from the stored one.
 */
using System.Windows.Controls;

namespace Common.Gui {

    /// <summary>
    /// A canvas whose size is set through CanvasWidth and CanvasHeight, which tell when they change.
    /// </summary>
    public class CanvasMixin : Canvas {

        private double canvasWidth;
        private double canvasHeight;

        public event SenderEventHandler CanvasWidthChanged;

        public event SenderEventHandler CanvasHeightChanged;

        public double CanvasWidth {
            get { return canvasWidth; }
            set {
                // Both fields start at 0, so setting 0 first changes neither Width nor raises the
                // event. Equal values are skipped, so a listener that sets the same size again
                // does not loop.
                if (value != canvasWidth) {
                    canvasWidth = value;
                    Width = value;
                    if (CanvasWidthChanged != null) {
                        CanvasWidthChanged(this);
                    }
                }
            }
        }

        public double CanvasHeight {
            get { return canvasHeight; }
            set {
                if (value != canvasHeight) {
                    canvasHeight = value;
                    Height = value;
                    if (CanvasHeightChanged != null) {
                        CanvasHeightChanged(this);
                    }
                }
            }
        }

    }

}
