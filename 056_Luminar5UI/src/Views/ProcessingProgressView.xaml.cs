/*
 * Plays a text slide animation whenever the bound processing status view model asks for one. On
 * load it subscribes to TextAnimationRequested if the DataContext is a ProcessingStatusViewModel.
 * Each request puts the previous message into oldTextBlock and moves the view from ResetState into
 * SlidingState. A flag blocks overlapping runs for 300 ms, so requests arriving in that window are
 * dropped, not queued.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Logics.Loggers;
using Luminar.UI.ViewModels.BottomPanel;

namespace Luminar5.UI.Views
{
    /// <summary>
    /// Логика взаимодействия для ProcessingProgressView.xaml
    /// </summary>
    public partial class ProcessingProgressView
    {
        /// <summary>
        /// How long isAnimationInProgress stays set after a run starts.
        /// </summary>
        private readonly TimeSpan _timeout = TimeSpan.FromMilliseconds(300);
        private bool isAnimationInProgress;
        public ProcessingProgressView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The subscription is made only if the DataContext is already this view model when
            // Loaded fires.
            if (DataContext is ProcessingStatusViewModel vm)
            {
                vm.TextAnimationRequested += OnTextAnimationRequested;
            }
        }

        private async void OnTextAnimationRequested(string oldMessage)
        {
            try
            {
                if (!isAnimationInProgress)
                {
                    isAnimationInProgress = true;
                    // Going to ResetState first lets SlidingState run again on every request,
                    // because WPF does nothing when asked to go to the state that is already
                    // current.
                    VisualStateManager.GoToElementState(this, "ResetState", false);
                    oldTextBlock.Text = oldMessage;
                    VisualStateManager.GoToElementState(this, "SlidingState", false);
                    await Task.Delay(_timeout);
                    isAnimationInProgress = false;
                }
            }
            catch (Exception e)
            {
                Log.Warning("Error on showing text processing animation. " + e.Message);
            }
        }
    }
}
