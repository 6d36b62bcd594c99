using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Common {

    public static class WpfExtensionMethods {

        /// <summary>
        /// A new image showing the same picture, for one image can have only one parent.
        /// </summary>
        public static Image Clone(this Image image) {
            return new Image { Source = image.Source, Width = image.Width, Height = image.Height, Stretch = image.Stretch };
        }

        /// <summary>
        /// Adds one row per height, written as in XAML ("Auto", "*", "2*", "40"); null is "Auto".
        /// </summary>
        public static void CreateRows(this Grid grid, params string[] heights) {
            var converter = new GridLengthConverter();
            foreach (string height in heights) {
                GridLength length = height == null ? GridLength.Auto : (GridLength)converter.ConvertFromInvariantString(height);
                grid.RowDefinitions.Add(new RowDefinition { Height = length });
            }
        }

        /// <summary>
        /// Binds the key gesture to the command on the element and gives back the command.
        /// </summary>
        public static ICommand CommandGestureBinding(this UIElement element, ICommand command, KeyGesture gesture) {
            element.InputBindings.Add(new KeyBinding(command, gesture));
            return command;
        }

    }

}
