/*
 * Document scroll pane for source files that adds a navigation bar along the right edge and
 * shrinks the document area by the bar's width.
 */
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Gui.Documents;

namespace ProgrammingStudio.Gui.Sources
{
    class SourceScrollPane : TextDocumentScrollPane
    {
        SourceNavigateBar sourceNavigateBar;

        internal SourceScrollPane(ReferenceMediator mediator) : base(mediator)
        {
            sourceNavigateBar = new SourceNavigateBar(mediator);
            Children.Add(sourceNavigateBar);
        }

        public override double InnerWidth
        {
            get
            {
                double w = base.InnerWidth;
                // The field is null until the constructor body assigns it after the base
                // constructor. Example: a base width of 500 and a bar width of 17 give 483, and
                // the result never drops below 0.
                if (sourceNavigateBar != null)
                    w -= sourceNavigateBar.CanvasWidth;
                return System.Math.Max(0, w);
            }
        }

        protected override TextDocumentPane CreateDocumentPane()
        {
            return new SourcePane(mediator);
        }

        protected override void DoLayoutHook(double leftMargin, double topMargin, double rightMargin, double bottomMargin)
        {
            if (sourceNavigateBar != null)
            {
                // The bar takes the vertical scroll bar's width and the height above the
                // horizontal scroll bar, and sits against the right margin. Adding its width to
                // the right margin passed to the base keeps the document from drawing under it.
                // With a null bar no layout is done.
                sourceNavigateBar.CanvasWidth = System.Math.Max(0,
                                                                vScrollBar.Width);
                sourceNavigateBar.CanvasHeight = System.Math.Max(0,
                                                                 ActualHeight - hScrollBar.Height - topMargin -
                                                                 bottomMargin);
                Canvas.SetLeft(sourceNavigateBar, ActualWidth - sourceNavigateBar.CanvasWidth - rightMargin);
                Canvas.SetTop(sourceNavigateBar, topMargin);
                base.DoLayoutHook(leftMargin, topMargin, rightMargin + sourceNavigateBar.CanvasWidth, bottomMargin);
            }

        }
    }
}
