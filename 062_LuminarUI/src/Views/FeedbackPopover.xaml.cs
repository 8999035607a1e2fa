/*
 * Code-behind for a control that collects a like or dislike on a result. It exposes translated
 * button texts, bindable message and feature-name properties, and two commands supplied by the
 * host. Its own click commands first run the matching host command, then publish a
 * ShowFeatureFeedback event through the shared event aggregator, carrying the feature name and a
 * rating flag.
 */
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Logics.EventsAggregator;
using Common.Localizer.Helpers;
using Prism.Commands;
using Prism.Events;
using Luminar.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Luminar.UI.Views
{
    /// <summary>
    /// Interaction logic for FeedbackPopover.xaml
    /// </summary>
    public partial class FeedbackPopover : UserControl
    {
        /// <summary>
        /// These are translated once, when the type is first used, and every instance shares them,
        /// so both texts keep the language that was active at that moment.
        /// </summary>
        private static readonly string _likeText = "I like the result".Translate();
        private static readonly string _dislikeText = "I don't like the result".Translate();

        public string LikeText => _likeText;
        public string DislikeText => _dislikeText;

        private readonly IEventAggregator _eventAggregator;
        public FeedbackPopover()
        {
            InitializeComponent();
            // The aggregator comes from a shared static container, so every popover publishes on
            // the same event bus.
            _eventAggregator = Common.Infrastructure.Logics.EventContainer.EventInstance.EventAggregator;
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(FeedbackPopover), new PropertyMetadata(string.Empty));

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        /// <summary>
        /// The host supplies this command. If it is left null, a click only publishes the feedback
        /// event.
        /// </summary>
        public static readonly DependencyProperty LikeCommandProperty =
           DependencyProperty.Register(nameof(LikeCommand), typeof(ICommand), typeof(FeedbackPopover), new PropertyMetadata(null));

        public ICommand LikeCommand
        {
            get => (ICommand)GetValue(LikeCommandProperty);
            set => SetValue(LikeCommandProperty, value);
        }

        public static readonly DependencyProperty DislikeCommandProperty =
            DependencyProperty.Register(nameof(DislikeCommand), typeof(ICommand), typeof(FeedbackPopover), new PropertyMetadata(null));

        public ICommand DislikeCommand
        {
            get => (ICommand)GetValue(DislikeCommandProperty);
            set => SetValue(DislikeCommandProperty, value);
        }

        public static readonly DependencyProperty FeatureNameProperty =
            DependencyProperty.Register(nameof(FeatureName), typeof(string), typeof(FeedbackPopover), new PropertyMetadata(string.Empty));

        public string FeatureName
        {
            get => (string)GetValue(FeatureNameProperty);
            set => SetValue(FeatureNameProperty, value);
        }

        private DelegateCommand? _likeCommand;
        /// <summary>
        /// The command is created on first access and then reused, so every binding to this
        /// property gets the same instance.
        /// </summary>
        public DelegateCommand LikeClickCommand => _likeCommand ??= new DelegateCommand(OnLikeCommandExecute);

        private DelegateCommand? _dislikeCommand;
        public DelegateCommand DislikeClickCommand => _dislikeCommand ??= new DelegateCommand(OnDislikeCommandExecute);

        private void OnDislikeCommandExecute()
        {
            DislikeCommand?.Execute(this);
            // The host command runs first, with the popover itself as its parameter. The published
            // tuple pairs FeatureName, which is empty unless set, with "0" for a dislike.
            _eventAggregator.GetEvent<ShowFeatureFeedback>().Publish((FeatureName, "0"));
        }

        private void OnLikeCommandExecute()
        {
            LikeCommand?.Execute(this);
            // This follows the same order as a dislike, with "1" marking a like.
            _eventAggregator.GetEvent<ShowFeatureFeedback>().Publish((FeatureName, "1"));
        }
    }
}
