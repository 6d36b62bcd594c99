/*
 * Lets elements drag and take drops through advisors set as attached properties. Setting an
 * advisor hooks the element's events and clearing it unhooks them. A left press on a source
 * records the element and point in static fields. A later move past the system drag distance runs
 * a drag with the advisor's data. On a target, DropEffects decides the effect shown during the
 * drag and at the drop, and a drop with an effect other than None goes to the advisor's
 * OnDropCompleted.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Common.DragAndDrop {

    /// <summary>
    /// Drag and drop through advisors: an element with a DragSourceAdvisor starts a drag when the
    /// mouse moves far enough with the left button down, and an element with a DropTargetAdvisor
    /// takes the drops its advisor finds valid. No drag shadow is shown.
    /// </summary>
    public static class DragDropManager {

        public static readonly DependencyProperty DragSourceAdvisorProperty = DependencyProperty.RegisterAttached(
            "DragSourceAdvisor", typeof(IDragSourceAdvisor), typeof(DragDropManager),
            new PropertyMetadata(null, OnDragSourceAdvisorChanged));

        public static readonly DependencyProperty DropTargetAdvisorProperty = DependencyProperty.RegisterAttached(
            "DropTargetAdvisor", typeof(IDropTargetAdvisor), typeof(DragDropManager),
            new PropertyMetadata(null, OnDropTargetAdvisorChanged));

        /// <summary>
        /// Shared by every source element, so only one press is tracked at a time; pressedPoint is
        /// relative to pressedElement.
        /// </summary>
        private static UIElement pressedElement;
        private static Point pressedPoint;

        private static void OnDragSourceAdvisorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var element = (UIElement)d;
            // Handlers come off before going on, so replacing one advisor with another leaves a
            // single subscription of each; a null advisor only unhooks.
            element.PreviewMouseLeftButtonDown -= OnMouseDown;
            element.PreviewMouseMove -= OnMouseMove;
            element.PreviewMouseLeftButtonUp -= OnMouseUp;
            if (e.NewValue != null) {
                ((IDragSourceAdvisor)e.NewValue).SourceUI = element;
                element.PreviewMouseLeftButtonDown += OnMouseDown;
                element.PreviewMouseMove += OnMouseMove;
                element.PreviewMouseLeftButtonUp += OnMouseUp;
            }
        }

        private static void OnDropTargetAdvisorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var element = (UIElement)d;
            element.DragEnter -= OnDragOver;
            element.DragOver -= OnDragOver;
            element.Drop -= OnDrop;
            if (e.NewValue != null) {
                ((IDropTargetAdvisor)e.NewValue).TargetUI = element;
                element.AllowDrop = true;
                // DragEnter and DragOver share one handler, so the effect is set as soon as the
                // drag enters, not only on the next move.
                element.DragEnter += OnDragOver;
                element.DragOver += OnDragOver;
                element.Drop += OnDrop;
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e) {
            // Preview events tunnel from the root, so with nested sources the innermost element
            // runs last and is the one kept.
            pressedElement = (UIElement)sender;
            pressedPoint = e.GetPosition(pressedElement);
        }

        private static void OnMouseUp(object sender, MouseButtonEventArgs e) {
            pressedElement = null;
        }

        private static void OnMouseMove(object sender, MouseEventArgs e) {
            var element = (UIElement)sender;
            // An outer source also sees the move first, but it is not pressedElement, so it
            // returns here.
            if (element != pressedElement || e.LeftButton != MouseButtonState.Pressed) {
                return;
            }
            // No drag while text is typed or selected in a text box inside the element.
            if (element.IsKeyboardFocusWithin && Keyboard.FocusedElement is TextBoxBase) {
                return;
            }
            // A drag starts once either axis reaches its minimum. With minimums of 4, a move of
            // (5, 1) starts one and (3, 3) does not.
            Vector moved = e.GetPosition(element) - pressedPoint;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance) {
                return;
            }
            // Cleared before the drag, so one press starts at most one drag. DoDragDrop returns
            // only when the drag ends, and its resulting effect goes to FinishDrag.
            pressedElement = null;
            var advisor = (IDragSourceAdvisor)element.GetValue(DragSourceAdvisorProperty);
            if (advisor.IsDraggable(element)) {
                DragDropEffects effects = DragDrop.DoDragDrop(element, advisor.GetDataObject(element), advisor.SupportedEffects);
                advisor.FinishDrag(element, effects);
            }
        }

        private static void OnDragOver(object sender, DragEventArgs e) {
            e.Effects = DropEffects(sender, e);
            // Marked handled, so elements the event bubbles to next do not set other effects.
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e) {
            e.Effects = DropEffects(sender, e);
            if (e.Effects != DragDropEffects.None) {
                var element = (UIElement)sender;
                var advisor = (IDropTargetAdvisor)element.GetValue(DropTargetAdvisorProperty);
                // The drop point is relative to the target element.
                advisor.OnDropCompleted(e.Data, e.GetPosition(element));
            }
            e.Handled = true;
        }

        /// <summary>
        /// None for data the advisor does not take; else Copy when the source allows it (so that
        /// a drag from outside never has its files moved away), Move when not.
        /// </summary>
        private static DragDropEffects DropEffects(object sender, DragEventArgs e) {
            var advisor = (IDropTargetAdvisor)((UIElement)sender).GetValue(DropTargetAdvisorProperty);
            if (!advisor.IsValidDataObject(e.Data)) {
                return DragDropEffects.None;
            }
            // Copy is preferred. For example, Copy|Move gives Copy, Move alone gives Move, and
            // Link alone gives None.
            if ((e.AllowedEffects & DragDropEffects.Copy) != 0) {
                return DragDropEffects.Copy;
            }
            return e.AllowedEffects & DragDropEffects.Move;
        }

    }

}
