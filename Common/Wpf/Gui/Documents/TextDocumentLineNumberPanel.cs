using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Common.Documents;
using Common.Services;
using Common.Settings;

namespace Common.Gui.Documents {

    /// <summary>
    /// The numbers of the lines of a document pane, counted from 1, beside the pane, in the font
    /// and colours of the settings.
    /// </summary>
    public class TextDocumentLineNumberPanel : FrameworkElement {

        private readonly ReferenceMediator mediator;
        private double offset;
        private Typeface typeface;
        private Brush background;
        private Brush rectangleBrush;
        private double leftMargin;
        private double rightMargin;

        public TextDocumentLineNumberPanel(ReferenceMediator mediator) {
            this.mediator = mediator;
            ClipToBounds = true;
            ApplySettings();
        }

        /// <summary>
        /// The margins are counted in characters of the pane; the rectangles lie on the lines that
        /// the pane draws them on.
        /// </summary>
        internal void ApplySettings() {
            SettingsService settings = ServiceLocator.I.Get<SettingsService>();
            typeface = new Typeface(settings.Get("LineNumberFontFamilyName", "Consolas"));
            background = new SolidColorBrush(TextDocumentPane.ThemeColor(settings.Get("LineNumberBackgroundColor", Colors.WhiteSmoke)));
            rectangleBrush = settings.Get("TextDocumentBackgroundRectangles", false)
                ? new SolidColorBrush(TextDocumentPane.ThemeColor(settings.Get("LineNumberBackgroundRectangleColor", Colors.WhiteSmoke))) : null;
            leftMargin = settings.Get("LineNumberLeftMargin", 1.0);
            rightMargin = settings.Get("LineNumberRightMargin", 1.0);
            InvalidateVisual();
        }

        /// <summary>
        /// How far the pane is scrolled down.
        /// </summary>
        internal double Offset {
            set {
                offset = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Room for the largest number, and the margins on each side.
        /// </summary>
        internal double PanelWidth {
            get {
                int digits = mediator.Get<TextDocument>().Count.ToString().Length;
                return (digits + leftMargin + rightMargin) * mediator.Get<TextDocumentPane>().CharWidth;
            }
        }

        protected override void OnRender(DrawingContext drawingContext) {
            TextDocumentPane pane = mediator.Get<TextDocumentPane>();
            int count = mediator.Get<TextDocument>().Count;
            drawingContext.DrawRectangle(background, null, new Rect(RenderSize));
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            double top = pane.TopMargin - offset;
            int last = Math.Min(count - 1, (int)((ActualHeight - top) / pane.LineHeight));
            for (int line = Math.Max(0, (int)(-top / pane.LineHeight)); line <= last; line++) {
                if (rectangleBrush != null && line % 2 == 1) {
                    drawingContext.DrawRectangle(rectangleBrush, null, new Rect(0, top + line * pane.LineHeight, ActualWidth, pane.LineHeight));
                }
                var text = new FormattedText((line + 1).ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                    typeface, pane.FontSize, Brushes.Gray, pixelsPerDip);
                drawingContext.DrawText(text, new Point(ActualWidth - text.Width - rightMargin * pane.CharWidth, top + line * pane.LineHeight));
            }
        }

    }

}
