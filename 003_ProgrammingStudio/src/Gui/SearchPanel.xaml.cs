/*
 * Lets the user search down or up from two buttons or by pressing Enter, where Enter acts like the
 * down button; each path ends in a method that shows a message box naming the direction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ProgrammingStudio.Gui
{
    /// <summary>
    /// Interaction logic for SearchPanel.xaml
    /// </summary>
    public partial class SearchPanel : UserControl
    {
        public SearchPanel()
        {
            InitializeComponent();
        }

        private void OnSearchDownClick(object sender, RoutedEventArgs e)
        {
            SearchDown();
        }

        private void OnSearchUpClicked(object sender, RoutedEventArgs e)
        {
            SearchUp();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Key.Return and Key.Enter share one value in WPF, so this matches the same key either
            // way; other keys are left to normal handling.
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                SearchDown();
            }
        }

        private void SearchDown()
        {
            MessageBox.Show("Search Down");
        }

        private void SearchUp()
        {
            MessageBox.Show("Search Up");
        }
    }
}
