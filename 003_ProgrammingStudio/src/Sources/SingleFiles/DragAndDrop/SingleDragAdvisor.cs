/*
 * Permits a drag only for tree view item headers whose item is a SingleItemMixin; any other
 * element, including a header for another kind of item, cannot be dragged.
 */
using Common;
using Common.Documents;
using ProgrammingStudio.Sources.TreeViews.DragAndDrop;
using System.Windows;
using ProgrammingStudio.Sources.TreeViews;
using Common.Services;

namespace ProgrammingStudio.Sources.SingleFiles.DragAndDrop
{
	class SingleDragAdvisor : DragAdvisor
	{
		public override bool IsDraggable(UIElement dragElement)
		{
			return dragElement is TreeViewItemHeader &&
				(dragElement as TreeViewItemHeader).Item is SingleItemMixin;
		}
	}
}
