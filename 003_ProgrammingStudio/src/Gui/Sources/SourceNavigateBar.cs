/*
 * Draws clickable coloured marks on a narrow canvas beside a source editor, each placed along the
 * height in proportion to its line number. CreateNavigateTag fixes a mark's colours and type;
 * AddPoint builds a NavigatePoint, positions it and puts its shape on the canvas, and ClearType,
 * ClearTag and ClearAll take marks off again. Positions depend on the TextDocument's line count
 * from the shared mediator and are recomputed whenever the canvas size changes. Clicking a mark
 * moves the editor pane's caret to its location.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Common;
using Common.Documents;
using Common.Gui;
using Common.Gui.Documents;

namespace ProgrammingStudio.Gui.Sources
{
	internal partial class SourceNavigateBar : CanvasMixin
	{
		/// <summary>
		/// A kind of mark, handed out by CreateNavigateTag and given back to AddPoint and ClearTag.
		/// </summary>
		internal interface INavigateTag
		{
		}

		/// <summary>
		/// Selects the colour pair in CreateNavigateTag and is what ClearType matches on.
		/// </summary>
		public enum NavigateType
		{
			Error,
			Warning,
			Instance,
			Note
		}

		/// <summary>
		/// ClearTag compares tags by reference, so each CreateNavigateTag call yields its own group
		/// even for the same type.
		/// </summary>
		private class NavigateTag : SourceNavigateBar.INavigateTag
		{
			private NavigateType type;
			private Brush strokeBrush;
			private Brush fillBrush;

			internal NavigateTag(NavigateType type, Brush strokeBrush, Brush fillBrush)
			{
				this.type = type;
				this.strokeBrush = strokeBrush;
				this.fillBrush = fillBrush;
			}

			internal void ColorRectangle(Rectangle rectangle)
			{
				rectangle.Stroke = strokeBrush;
				rectangle.Fill = fillBrush;
			}

			internal bool HasType(NavigateType type)
			{
				return this.type == type;
			}
		}

		private class NavigatePoint : ShapeDecoration
		{
			/// <summary>
			/// Every mark is drawn this high, however much height a line gets.
			/// </summary>
			private const double FIX_HEIGHT = 5.0;

			private ReferenceMediator mediator;
			private TextLocation location;
			private object tooltip;
			private NavigateTag tag;

			internal NavigatePoint(ReferenceMediator mediator, TextLocation location, object tooltip, NavigateTag tag)
			{
				this.mediator = mediator;
				this.location = location;
				this.tooltip = tooltip;
				this.tag = tag;
				Rectangle rectangle = new Rectangle();
				if (tooltip != null)
					rectangle.ToolTip = tooltip;
				tag.ColorRectangle(rectangle);
				rectangle.MouseLeftButtonDown += new MouseButtonEventHandler(OnClicked);
				Shape = rectangle;
			}

			internal bool HasType(NavigateType type)
			{
				return tag.HasType(type);
			}

			internal bool HasTag(INavigateTag tag)
			{
				return this.tag == tag;
			}

			private void OnClicked(object sender, MouseButtonEventArgs e)
			{
				mediator.Get<TextDocumentPane>().MoveCaretTo(location);
			}

			internal int LineNo {
				get { return location.Line; }
			}

			internal double Width {
				set { shape.Width = value; }
			}

			/// <summary>
			/// The value only centres the fixed-height mark in its line slot and Y must already be
			/// set; with a slot of 4.0, dy is -0.5, so the mark starts half a unit above the slot.
			/// </summary>
			internal double Height {
				set {
					shape.Height = FIX_HEIGHT;
					double dy = (value - FIX_HEIGHT) / 2.0;
					Canvas.SetTop(shape, Y + dy);
				}
			}
		}

		private ReferenceMediator mediator;
		private List<NavigatePoint> points;
		private double startOffset;
		private double lineDelta;

		internal SourceNavigateBar(ReferenceMediator mediator)
		{
			this.mediator = mediator;
			// Registers this bar so others using the same mediator can reach it.
			mediator.Set(this);
			points = new List<NavigatePoint>();
			startOffset = 0.0;
			lineDelta = 0.0;
			CanvasWidthChanged += OnCanvasSizeChanged;
			CanvasHeightChanged += OnCanvasSizeChanged;
			// Copies the ScrollBar style's Background setter so the bar matches the scroll bar;
			// without such a setter Background stays unchanged.
			Style style = (Style) FindResource(typeof(ScrollBar));
			foreach (Setter setter in style.Setters) {
				if (setter.Property == ScrollBar.BackgroundProperty) {
					Background = (Brush) setter.Value;
					break;
				}
			}
		}

		internal static INavigateTag CreateNavigateTag(NavigateType type)
		{
			Brush strokeBrush = null;
			Brush fillBrush = null;
			switch (type) {
				case NavigateType.Error:
					strokeBrush = new SolidColorBrush(Color.FromRgb(185, 0, 0));
					fillBrush = new SolidColorBrush(Color.FromRgb(185, 55, 55));
					break;
				case NavigateType.Warning:
					strokeBrush = new SolidColorBrush(Color.FromRgb(185, 185, 0));
					fillBrush = new SolidColorBrush(Color.FromRgb(185, 185, 55));
					break;
				case NavigateType.Instance:
					strokeBrush = new SolidColorBrush(Color.FromRgb(0, 0, 185));
					fillBrush = new SolidColorBrush(Color.FromRgb(55, 55, 185));
					break;
				case NavigateType.Note:
					strokeBrush = Brushes.White;
					fillBrush = Brushes.Black;
					break;
				default:
					break;
			}
			return new NavigateTag(type, strokeBrush, fillBrush);
		}

		internal void AddPoint(int lineNo, object tooltip, INavigateTag tag)
		{
			AddPoint(new TextLocation(0, lineNo), tooltip, tag);
		}

		internal void AddPoint(TextLocation location, object tooltip, INavigateTag tag)
		{
			// The tag must come from CreateNavigateTag, otherwise this cast throws.
			NavigatePoint point = new NavigatePoint(mediator, location, tooltip, (NavigateTag) tag);
			// Uses the last computed startOffset and lineDelta; before the first size change both
			// are 0.0, so the mark sits at the top until DoLayout runs.
			LayoutPoint(point);
			points.Add(point);
			point.AddTo(this);
		}

		private void RemovePoint(NavigatePoint point)
		{
			points.Remove(point);
			point.RemoveFrom(this);
		}

		internal void ClearType(NavigateType type)
		{
			// Iterates over a copy because RemovePoint removes from points.
			foreach (NavigatePoint point in new List<NavigatePoint>(points)) {
				if (point.HasType(type))
					RemovePoint(point);
			}
		}

		internal void ClearTag(INavigateTag tag)
		{
			foreach (NavigatePoint point in new List<NavigatePoint>(points)) {
				if (point.HasTag(tag))
					RemovePoint(point);
			}
		}

		internal void ClearAll()
		{
			foreach (NavigatePoint point in new List<NavigatePoint>(points)) {
				RemovePoint(point);
			}
		}

		private void OnCanvasSizeChanged(object sender)
		{
			DoLayout();
		}

		private void DoLayout()
		{
			int n = mediator.Get<TextDocument>().Count;
			startOffset = CanvasWidth;
			lineDelta = (CanvasHeight - startOffset) / n;
			foreach (NavigatePoint point in points) {
				LayoutPoint(point);
			}
		}

		private void LayoutPoint(NavigatePoint point)
		{
			point.X = 0.0;
			point.Y = startOffset + point.LineNo * lineDelta;
			point.Z = 1;
			point.Width = CanvasWidth;
			point.Height = lineDelta;
		}
	}
}
