using System.Windows;
using Common.DragAndDrop;
using ProgrammingStudio.Gui.Sources;


namespace ProgrammingStudio.Sources.TreeViews.DragAndDrop
{
	/// <summary>
	/// The drag advisor controlling the drag operation.
	/// </summary>
	abstract class DragAdvisor : IDragSourceAdvisor
	{
		/// <summary>
		/// Composite element encapsulated tree view item. A kind of header.
		/// </summary>
		protected UIElement sourceElement;


		/// <summary>
		/// Gets or sets a source user interface element.
		/// </summary>
		public UIElement SourceUI
		{
			get { return sourceElement; }
			set { sourceElement = value; }
		}

		/// <summary>
		/// Gets supported drag and drop effects.
		/// </summary>
		public DragDropEffects SupportedEffects
		{
			// Only moves are offered; copy and link are never advertised.
			get { return DragDropEffects.Move; }
		}

		/// <summary>
		/// Gets data object.
		/// </summary>
		/// <param name="draggedElement">Element to be dragged.</param>
		/// <returns>Data object.</returns>
		public DataObject GetDataObject(UIElement draggedElement)
		{
			// Assumes the dragged element is a TreeViewItemHeader whose item is a
			// TreeViewItemMixin; any other element throws.
			TreeViewItemMixin mixin = (draggedElement as TreeViewItemHeader).Item as TreeViewItemMixin;
			// The mixin is stored under FileDrop instead of a path array, which is why
			// DropAdvisor.GetPaths also accepts a mixin.
			return new DataObject(DataFormats.FileDrop, mixin);
		}

		/// <summary>
		/// Determines whether given element is draggable elemen thandled by the command.
		/// </summary>
		public abstract bool IsDraggable(UIElement dragElement);

		/// <summary>
		/// Called after a drag and drop finished.
		/// </summary>
		/// <param name="draggedElement">Element that was dragged.</param>
		/// <param name="finalEffects">Final drag and drop effects.</param>
		public void FinishDrag(UIElement draggedElement, DragDropEffects finalEffects)
		{
		}

		/// <summary>
		/// Gets top container.
		/// </summary>
		/// <returns>Top container</returns>
		public UIElement GetTopContainer()
		{
			return sourceElement;
		}
	}
}
