using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Common.Gui {

    /// <summary>
    /// An icon with a text beside it. When Editable, Edit() turns the text into a text box:
    /// Enter or leaving it ends the edit with TextChanged if the text differs and TextConfirmed if
    /// not; Escape ends it with the old text and no event.
    /// </summary>
    public class IconAndText : StackPanel {

        private readonly TextBlock textBlock = new TextBlock();
        private readonly TextBox textBox = new TextBox();
        private bool editing;

        public IconAndText(Image icon) {
            Orientation = Orientation.Horizontal;
            if (icon != null) {
                icon.Margin = new Thickness(0, 0, 4, 0);
                Children.Add(icon);
            }
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            Children.Add(textBlock);
            textBox.Visibility = Visibility.Collapsed;
            textBox.PreviewKeyDown += OnTextBoxKeyDown;
            textBox.LostKeyboardFocus += (sender, e) => EndEdit(true);
            Children.Add(textBox);
        }

        public event SenderEventHandler TextChanged;

        public event SenderEventHandler TextConfirmed;

        public bool Editable { get; set; }

        /// <summary>
        /// Setting it raises no event.
        /// </summary>
        public string Text {
            get { return textBlock.Text; }
            set { textBlock.Text = value; }
        }

        public void Edit() {
            if (!Editable || editing) {
                return;
            }
            editing = true;
            textBox.Text = Text;
            textBlock.Visibility = Visibility.Collapsed;
            textBox.Visibility = Visibility.Visible;
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => {
                textBox.Focus();
                textBox.SelectAll();
            }));
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return || e.Key == Key.Escape) {
                EndEdit(e.Key == Key.Return);
                e.Handled = true;
            }
        }

        private void EndEdit(bool confirmed) {
            if (!editing) {
                return;
            }
            editing = false;
            textBox.Visibility = Visibility.Collapsed;
            textBlock.Visibility = Visibility.Visible;
            if (!confirmed) {
                return;
            }
            if (textBox.Text != Text) {
                Text = textBox.Text;
                if (TextChanged != null) {
                    TextChanged(this);
                }
            } else if (TextConfirmed != null) {
                TextConfirmed(this);
            }
        }

    }

}
