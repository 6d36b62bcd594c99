using System.Windows;

namespace Common.DragAndDrop {

    /// <summary>
    /// Tells DragDropManager what an element with this advisor drags.
    /// </summary>
    public interface IDragSourceAdvisor {

        UIElement SourceUI { get; set; }

        DragDropEffects SupportedEffects { get; }

        bool IsDraggable(UIElement dragElement);

        DataObject GetDataObject(UIElement draggedElement);

        void FinishDrag(UIElement draggedElement, DragDropEffects finalEffects);

        UIElement GetTopContainer();

    }

}
