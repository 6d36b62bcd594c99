/*
 * Builds a scrolling view around a document pane. The pane sits inside a clipping viewport canvas,
 * and scrolling moves the pane by the negative scroll values instead of redrawing it. Layout is
 * worked out again whenever the size, the document, the settings or the line number panel changes.
 * Each layout resets the scroll bar ranges and applies the current offsets again. When the caret
 * moves, the scroll bars change just enough to show its character cell, and that moves the pane
 * through the same scroll handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Common.Gui.Documents {

    /// <summary>
    /// Holds a document pane made by CreateDocumentPane, with the line numbers on its left and
    /// scroll bars on its right and bottom, and keeps the caret in view. Registers itself in the
    /// mediator.
    /// </summary>
    public class TextDocumentScrollPane : Canvas {

        protected ReferenceMediator mediator;
        protected ScrollBar vScrollBar;
        protected ScrollBar hScrollBar;
        private readonly Canvas viewport;
        private readonly TextDocumentPane pane;
        private TextDocumentLineNumberPanel lineNumberPanel;

        public TextDocumentScrollPane(ReferenceMediator mediator) {
            this.mediator = mediator;
            mediator.Set(this);
            ClipToBounds = true;
            vScrollBar = new ScrollBar { Orientation = Orientation.Vertical, Width = SystemParameters.VerticalScrollBarWidth };
            hScrollBar = new ScrollBar { Orientation = Orientation.Horizontal, Height = SystemParameters.HorizontalScrollBarHeight };
            viewport = new Canvas { ClipToBounds = true };
            pane = CreateDocumentPane();
            viewport.Children.Add(pane);
            Children.Add(viewport);
            Children.Add(vScrollBar);
            Children.Add(hScrollBar);
            // This goes through the property so the panel is added to the children and a first
            // layout runs. It comes after the pane is made because layout reads the pane's extent
            // and sizes.
            LineNumberPanel = new TextDocumentLineNumberPanel(mediator);
            vScrollBar.ValueChanged += OnScrolled;
            hScrollBar.ValueChanged += OnScrolled;
            SizeChanged += delegate { DoLayout(); };
            pane.Document.Changed += delegate { DoLayout(); };
            pane.Caret.Moved += ShowCaret;
            pane.SettingsApplied += delegate {
                // The panel may have been set to null through LineNumberPanel, which leaves no
                // numbers to restyle.
                if (lineNumberPanel != null) {
                    lineNumberPanel.ApplySettings();
                }
                DoLayout();
            };
        }

        /// <summary>
        /// The panel showing the line numbers; may be replaced, or set to null for none.
        /// </summary>
        public TextDocumentLineNumberPanel LineNumberPanel {
            get { return lineNumberPanel; }
            set {
                // The old panel is removed before the new one is added, so this setter keeps at
                // most one panel among the children.
                if (lineNumberPanel != null) {
                    Children.Remove(lineNumberPanel);
                }
                lineNumberPanel = value;
                if (value != null) {
                    Children.Add(value);
                }
                DoLayout();
            }
        }

        /// <summary>
        /// The width left for the text.
        /// </summary>
        public virtual double InnerWidth {
            get {
                double numbersWidth = lineNumberPanel != null ? lineNumberPanel.PanelWidth : 0;
                // Margins given to DoLayoutHook are not counted here. For example, 800 wide with a
                // 17 wide scroll bar and a 40 wide number panel leaves 743.
                return Math.Max(0, ActualWidth - vScrollBar.Width - numbersWidth);
            }
        }

        protected virtual TextDocumentPane CreateDocumentPane() {
            return new TextDocumentPane(mediator);
        }

        private void DoLayout() {
            DoLayoutHook(0, 0, 0, 0);
        }

        /// <summary>
        /// Lays out the parts inside the margins; subclasses put parts of their own in the margins.
        /// </summary>
        protected virtual void DoLayoutHook(double leftMargin, double topMargin, double rightMargin, double bottomMargin) {
            double numbersWidth = lineNumberPanel != null ? lineNumberPanel.PanelWidth : 0;
            double left = leftMargin + numbersWidth;
            double width = Math.Max(0, ActualWidth - left - rightMargin - vScrollBar.Width);
            double height = Math.Max(0, ActualHeight - topMargin - bottomMargin - hScrollBar.Height);
            if (lineNumberPanel != null) {
                Place(lineNumberPanel, leftMargin, topMargin, numbersWidth, height);
            }
            Place(viewport, left, topMargin, width, height);
            Place(vScrollBar, left + width, topMargin, vScrollBar.Width, height);
            Place(hScrollBar, left, topMargin + height, width, hScrollBar.Height);
            // The pane is never smaller than the viewport, so it fills the viewport even when the
            // text is short.
            pane.Width = Math.Max(pane.ExtentWidth, width);
            pane.Height = Math.Max(pane.ExtentHeight, height);
            SetRange(vScrollBar, pane.ExtentHeight, height, pane.LineHeight);
            SetRange(hScrollBar, pane.ExtentWidth, InnerWidth, pane.CharWidth);
            // Applies the current scroll values to the pane and the numbers after every layout,
            // even if they did not change.
            OnScrolled(null, null);
        }

        private static void Place(FrameworkElement element, double x, double y, double width, double height) {
            SetLeft(element, x);
            SetTop(element, y);
            element.Width = width;
            element.Height = height;
        }

        private static void SetRange(ScrollBar scrollBar, double extent, double view, double step) {
            // For example, 1000 pixels of text in a 300 pixel view scrolls from 0 to 700. Text
            // shorter than the view gives 0, never a negative maximum.
            scrollBar.Maximum = Math.Max(0, extent - view);
            scrollBar.ViewportSize = view;
            scrollBar.LargeChange = view;
            scrollBar.SmallChange = step;
        }

        private void OnScrolled(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // Negative offsets shift the pane left and up inside the clipping viewport.
            SetLeft(pane, -hScrollBar.Value);
            SetTop(pane, -vScrollBar.Value);
            if (lineNumberPanel != null) {
                lineNumberPanel.Offset = vScrollBar.Value;
            }
        }

        private void ShowCaret() {
            // The caret's cell in pane coordinates, with the pane's margins added to the column
            // and line steps.
            double x = pane.LeftMargin + pane.Caret.Location.Column * pane.CharWidth;
            double y = pane.TopMargin + pane.Caret.Location.Line * pane.LineHeight;
            double height = viewport.Height;
            if (y < vScrollBar.Value) {
                vScrollBar.Value = y;
            } else if (y + pane.LineHeight > vScrollBar.Value + height) {
                vScrollBar.Value = y + pane.LineHeight - height;
            }
            if (x < hScrollBar.Value) {
                hScrollBar.Value = x;
            } else if (x + pane.CharWidth > hScrollBar.Value + InnerWidth) {
                hScrollBar.Value = x + pane.CharWidth - InnerWidth;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e) {
            base.OnMouseWheel(e);
            // A wheel notch commonly reports 120, which scrolls three lines. A positive delta
            // scrolls up.
            vScrollBar.Value -= e.Delta / 120.0 * 3 * pane.LineHeight;
            e.Handled = true;
        }

    }

}
