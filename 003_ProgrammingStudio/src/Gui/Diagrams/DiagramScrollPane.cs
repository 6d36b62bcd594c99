/*
 * Shows a diagram inside a canvas with its own vertical and horizontal scroll bars. It scrolls by
 * shifting the diagram pane to negative offsets and clipping it. Subclasses supply the pane
 * through CreateDiagramPane and may reserve margins by overriding DoLayoutHook. Size changes of
 * this canvas reset each bar's viewport and page size, while size changes of the pane only
 * recompute the maximums. Each scroll value change lays the pane out again before forwarding the
 * change to VerticalScrollChanged or HorizontalScrollChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Common;
using Common.Documents;
using Common.Languages;

namespace ProgrammingStudio.Gui.Diagrams {
    public abstract class DiagramScrollPane : Canvas {

        protected ScrollBar vScrollBar;
        protected ScrollBar hScrollBar;
        protected ReferenceMediator mediator;

        private DiagramPane diagramPane;

        /// <summary>
        /// The bars are added before the pane, so the pane is the last child and draws above them;
        /// the clip set in DoLayoutHook limits what of it shows.
        /// </summary>
        public DiagramScrollPane(ReferenceMediator mediator) {
            this.mediator = mediator;
            mediator.Set(this);
            this.vScrollBar = CreateScrollBar();
            this.vScrollBar.Orientation = Orientation.Vertical;
            this.vScrollBar.ValueChanged += OnVerticalChanged;
            this.hScrollBar = CreateScrollBar();
            this.hScrollBar.Orientation = Orientation.Horizontal;
            this.hScrollBar.ValueChanged += OnHorizontalChanged;
            this.diagramPane = CreateDiagramPane();
            diagramPane.CanvasWidthChanged += OnDiagramPaneSizeChanged;
            diagramPane.CanvasHeightChanged += OnDiagramPaneSizeChanged;
            this.Children.Add(diagramPane);
            this.MouseWheel += OnMouseWheel;
            this.PreviewMouseLeftButtonDown += OnPreviewMouseButtonDown;
            this.PreviewMouseRightButtonDown += OnPreviewMouseButtonDown;
            this.SizeChanged += OnSizeChanged;
        }

        private void OnPreviewMouseButtonDown(object sender, MouseButtonEventArgs e) {
        }

        protected abstract DiagramPane CreateDiagramPane();

        internal event RoutedPropertyChangedEventHandler<double> VerticalScrollChanged;
        internal event RoutedPropertyChangedEventHandler<double> HorizontalScrollChanged;

        /// <summary>
        /// Focusable is off so clicking a bar does not take keyboard focus.
        /// </summary>
        private ScrollBar CreateScrollBar() {
            ScrollBar scrollBar = new ScrollBar();
            scrollBar.Focusable = false;
            scrollBar.Minimum = 0;
            this.Children.Add(scrollBar);
            return scrollBar;
        }

        /// <summary>
        /// A bar width that is unset (NaN) or zero is not subtracted, and the result never goes
        /// below 0.
        /// </summary>
        public virtual double InnerWidth {
            get{
                double iw = this.ActualWidth;
                if (vScrollBar != null && vScrollBar.Width > 0) {
                    iw -= vScrollBar.Width;
                }
                return Math.Max(0, iw);
            }
        }
        
        public virtual double InnerHeight {
            get {
                double ih = this.ActualHeight;
                if (hScrollBar != null && hScrollBar.Height > 0) {
                    ih -= hScrollBar.Height;
                }
                return Math.Max(0, ih);
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e) {
        }

        /// <summary>
        /// Laying out first means listeners see the pane already at its new offset.
        /// </summary>
        private void OnVerticalChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            DoLayout();
            if (VerticalScrollChanged != null) {
                VerticalScrollChanged(sender, e);
            }
        }

        private void OnHorizontalChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            DoLayout();
            if (HorizontalScrollChanged != null) {
                HorizontalScrollChanged(sender, e);
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            // Skipped while the canvas has no area yet. A viewport equal to the visible extent
            // makes the thumb proportional, and a LargeChange of one viewport makes a click in the
            // track scroll one page.
            if (this.ActualWidth > 0 && this.ActualHeight > 0) {
                DoLayout();
                vScrollBar.ViewportSize = Math.Max(0, InnerHeight);
                vScrollBar.LargeChange = vScrollBar.ViewportSize;
                hScrollBar.ViewportSize = Math.Max(0, InnerWidth);
                hScrollBar.LargeChange = hScrollBar.ViewportSize;
                UpdateScrollBarMaximum();
            }
        }
        private void OnDiagramPaneSizeChanged(object sender) {
            UpdateScrollBarMaximum();
        }

        /// <summary>
        /// The maximum is the part of the content that does not fit: a pane 1000 high in 400 of
        /// inner height gives 600, so at value 600 the rows 600 to 1000 are visible. A pane size of
        /// 0 leaves the old maximum.
        /// </summary>
        private void UpdateScrollBarMaximum() {
            if (vScrollBar != null && diagramPane != null && diagramPane.CanvasHeight > 0) {
                vScrollBar.Maximum = diagramPane.CanvasHeight - InnerHeight;
            }
            if (hScrollBar != null && diagramPane != null && diagramPane.CanvasWidth > 0) {
                hScrollBar.Maximum = diagramPane.CanvasWidth - InnerWidth;
            }
        }

        internal void DoLayout() {
            DoLayoutHook(0, 0, 0, 0);
        }

        protected virtual void DoLayoutHook(double leftMargin, double topMargin, double rightMargin, double bottomMargin) {
            if (vScrollBar != null && hScrollBar != null && diagramPane != null) {
                // Each bar is pinned to its edge and shortened by the other bar's size so the two
                // do not overlap in the corner.
                SetLeft(vScrollBar, this.ActualWidth - vScrollBar.Width - rightMargin);
                SetTop(vScrollBar, topMargin);
                vScrollBar.Height = Math.Max(0, this.ActualHeight - hScrollBar.Height - topMargin - bottomMargin);
                SetLeft(hScrollBar, leftMargin);
                SetTop(hScrollBar, this.ActualHeight - hScrollBar.Height - bottomMargin);
                hScrollBar.Width = Math.Max(0, this.ActualWidth - vScrollBar.Width - leftMargin - rightMargin);
                // The pane moves left and up by the scroll value while its clip moves right and
                // down by the same amount in the pane's coordinates. With no margins and value
                // 100, the pane sits at -100 and its clip starts at 100, which lands at 0 on this
                // canvas.
                SetLeft(diagramPane, -hScrollBar.Value + leftMargin);
                SetTop(diagramPane, -vScrollBar.Value + topMargin);
                diagramPane.Clip = new RectangleGeometry(new Rect(new Point(hScrollBar.Value + leftMargin, vScrollBar.Value + topMargin), new Size(InnerWidth, InnerHeight)));
                UpdateScrollBarMaximum();
            }
        }

    }
}
