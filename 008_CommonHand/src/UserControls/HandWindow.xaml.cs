/*
 * Hosts a HandView in a window owned by the editor window. Construction switches navigation to the
 * full-screen render module. When the window's source is initialized, the image document goes to
 * the view's HandViewModel, and on Loaded the view is placed into the window. Closing reverses the
 * steps: the view model leaves hand mode, navigation returns to the image editor, the parent
 * regains focus and the content is fit to screen.
 */
using Common.Hand.Views;
using Common.Hand.ViewModels;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using System.Windows;
using System.Windows.Input;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;

namespace Common.Hand.UserControls
{
  /// <summary>
  /// Interaction logic for HandWindow.xaml
  /// </summary>
  public partial class HandWindow : Window
  {
        private Window _parentWindow;
        private IImageDocument _imageDocument;
        private ICommonCommandMediatorContainer _commandMediator;
        private HandView _handView;

        public HandWindow(HandView handView, Window parent, IImageDocument imageDocument)
        {
            _handView = handView;
            _parentWindow = parent;
            _imageDocument = imageDocument;
            // Giving the window an owner keeps it above the parent and lets focus return to the
            // parent on close.
            this.Owner = _parentWindow;
            _commandMediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.FullScreenRenderView);
            // Content is attached on Loaded, not in the constructor, so the named "hand" element
            // already exists.
            this.Loaded += OnLoaded;
            InitializeComponent();            
            SourceInitialized += OnSourceInitialized;
            Closed += OnClosed;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            hand.Content = _handView;
        }

        

        /// <summary>
        /// Leaving the view model first resets its control settings before the editor module
        /// becomes active again.
        /// </summary>
        private void OnClosed(object sender, System.EventArgs e)
        {
            (_handView.DataContext as HandViewModel)?.OnNavigateFrom();
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.ImageEditor);
            _parentWindow.Focus();
            _commandMediator.ContentCommands.FitToScreen.Execute();
        }

        /// <summary>
        /// The cast yields null if the view's DataContext is not a HandViewModel, and then the step
        /// is skipped.
        /// </summary>
        void OnSourceInitialized(object sender, System.EventArgs e)
        {
            (_handView.DataContext as HandViewModel)?.OnFullScreenNavigateTo(_imageDocument);
        }

        /// <summary>
        /// Any key except left Ctrl closes the window. The key is marked handled so no other
        /// handler acts on it. Left Ctrl alone is let through, so it does not close the window.
        /// </summary>
        private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl)
                return;
            
            e.Handled = true;
            Close();
        }

    private HandWindow()
    {
    }

  }
}
