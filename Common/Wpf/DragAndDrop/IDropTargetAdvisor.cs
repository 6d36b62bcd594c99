using System.Windows;

namespace Common.DragAndDrop {

    /// <summary>
    /// Tells DragDropManager what an element with this advisor accepts and what a drop does.
    /// </summary>
    public interface IDropTargetAdvisor {

        UIElement TargetUI { get; set; }

        bool ApplyMouseOffset { get; }

        bool IsValidDataObject(IDataObject obj);

        void OnDropCompleted(IDataObject obj, Point dropPoint);

        UIElement GetVisualFeedback(IDataObject obj);

        UIElement GetTopContainer();

    }

}
