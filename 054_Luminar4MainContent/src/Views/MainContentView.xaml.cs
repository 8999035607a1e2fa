/*
 * Code-behind for the main content control. Once the control is loaded, it moves keyboard focus to
 * the next element in tab order through a Next traversal request.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Luminar4.MainContent.Views
    {
    public partial class MainContentView : UserControl
        {
        public MainContentView()
            {
            InitializeComponent();
            Loaded += MainContentLoaded;
            }

        private void MainContentLoaded(object sender, RoutedEventArgs e)
            {
            ChangeFocus();
            }

        private void ChangeFocus()
            {
            var request = new TraversalRequest(FocusNavigationDirection.Next);
            MoveFocus(request);
            }
        }
    }
