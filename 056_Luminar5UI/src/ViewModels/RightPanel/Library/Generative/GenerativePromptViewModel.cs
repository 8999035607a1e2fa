/*
 * Holds the prompt for a generative panel and drives its length feedback. Setting PromptText
 * updates the remaining-character count, the progress value and the progress brush, while edits in
 * the TextBox rebuild FormattedText as runs split at the shared 256-character limit.
 * UpdateInlineColors rebuilds those runs or repaints them with the default brush through the
 * injected dispatcher, and PromptChanged tells listeners when the user edits or resets the prompt.
 */
namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    using Common.Infrastructure.ApplicationEnvironment;
    using Common.MVVM;
    using Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class GenerativePromptViewModel : ObservableItem
    {
        /// <summary>
        /// Shares the panel's 256-character limit so the counter, the brushes and the run split all
        /// agree.
        /// </summary>
        private const int MaxSymbolsCount = GenerativePanelViewModel.MaxSymbolsCount;

        private readonly IDispatcher _dispatcher;

        private readonly SolidColorBrush _almostFullBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFAF75"));
        private readonly SolidColorBrush _fullBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6960"));

        private static readonly SolidColorBrush _defaultBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#99FFFFFF"));
        private static readonly SolidColorBrush _extraTextBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));

        private string _promptText;

        private ObservableCollection<Inline> _formattedText;

        private DelegateCommand<TextChangedEventArgs> _textChangedCommand;
        private DelegateCommand _resetCommand;

        public event Action PromptChanged;

        /// <summary>
        /// Remaining characters; it goes negative once the prompt is over the limit.
        /// </summary>
        public int CharactersCount { get; set; }

        public int Progress { get; set; }

        public string PromptText
        {
            get => _promptText;
            set
            {
                SetProperty(ref _promptText, value);
                // E.g. 200 characters gives CharactersCount 56 and Progress 200, and 300
                // characters gives -44 and 300; a null prompt counts as length 0.
                CharactersCount = MaxSymbolsCount - (_promptText?.Length ?? 0);
                Progress = _promptText?.Length ?? 0;
                RaisePropertyChanged(nameof(Progress));
                ChangeProgressColor();
                RaisePropertyChanged(nameof(CharactersCount));
            }
        }

        public ObservableCollection<Inline> FormattedText
        {
            get => _formattedText;
            set => SetProperty(ref _formattedText, value);
        }

        public SolidColorBrush ProgressColor { get; set; } = _defaultBrush;

        public DelegateCommand<TextChangedEventArgs> TextChangedCommand => _textChangedCommand
                ?? (_textChangedCommand = new DelegateCommand<TextChangedEventArgs>(TextChangedCommandExecute));

        public DelegateCommand ResetCommand => _resetCommand
            ?? (_resetCommand = new DelegateCommand(ResetCommandExecute));

        public GenerativePromptViewModel(IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            FormattedText = new ObservableCollection<Inline>();
            CharactersCount = MaxSymbolsCount;
        }

        /// <summary>
        /// Picks the brush from Progress: 0 uses the default brush, 256 or more the full brush, 192
        /// to 255 (the limit minus 64) the almost-full brush, and 1 to 191 a new white brush.
        /// </summary>
        private void ChangeProgressColor()
        {
            if (Progress == 0)
            {
                ProgressColor = _defaultBrush;
            }
            else if (Progress >= MaxSymbolsCount)
            {
                ProgressColor = _fullBrush;
            }
            else if (Progress >= MaxSymbolsCount - 64)
            {
                ProgressColor = _almostFullBrush;
            }
            else
            {
                ProgressColor = new SolidColorBrush(Colors.White);
            }
            RaisePropertyChanged(nameof(ProgressColor));
        }

        /// <summary>
        /// Repaints the current runs with the default brush without rebuilding them.
        /// </summary>
        private void ChangeInlineColorsToDisabled()
        {
            foreach (var item in FormattedText)
            {
                item.Foreground = _defaultBrush;
            }
        }

        /// <summary>
        /// While removing, the existing runs are repainted; otherwise they are rebuilt from
        /// PromptText. Both go through the injected dispatcher, since WPF inlines are
        /// dispatcher-bound objects.
        /// </summary>
        public void UpdateInlineColors(bool isRemoving)
        {
            if (isRemoving)
            {
                _dispatcher.Invoke(ChangeInlineColorsToDisabled);
                return;
            }

            _dispatcher.Invoke(() => ChangeInlineColors(PromptText));
        }

        /// <summary>
        /// Rebuilds FormattedText from scratch: null or empty text leaves it empty, text within the
        /// limit becomes one white run, and longer text is split, e.g. 300 characters become a
        /// 256-character white run and a 44-character run in the extra-text brush.
        /// </summary>
        private void ChangeInlineColors(string text)
        {
            FormattedText.Clear();

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (text.Length > MaxSymbolsCount)
            {
                var run = new Run(text.Substring(0, MaxSymbolsCount))
                {
                    Foreground = Brushes.White,
                };
                var extraText = new Run(text.Substring(MaxSymbolsCount))
                {
                    Foreground = _extraTextBrush
                };
                FormattedText.AddRange(new List<Run>() { run, extraText });
            }
            else
            {
                var run = new Run(text)
                {
                    Foreground = Brushes.White,
                };
                FormattedText.Add(run);
            }

            RaisePropertyChanged(nameof(FormattedText));
        }

        /// <summary>
        /// Builds the runs from the TextBox's live text rather than from PromptText; when the
        /// source is not a TextBox the runs stay as they are, but PromptChanged is raised in either
        /// case.
        /// </summary>
        private void TextChangedCommandExecute(TextChangedEventArgs e)
        {
            if (e.OriginalSource is TextBox textBox)
            {
                var text = textBox.Text;
                ChangeInlineColors(text);
            }

            PromptChanged?.Invoke();
        }

        /// <summary>
        /// Resets the prompt through Clear, then tells listeners as a user edit would.
        /// </summary>
        private void ResetCommandExecute()
        {
            Clear();
            PromptChanged?.Invoke();
        }

        /// <summary>
        /// Going through the PromptText setter also resets the progress brush and raises
        /// notifications for the progress and the count.
        /// </summary>
        public void Clear()
        {
            PromptText = string.Empty;
            Progress = 0;
            CharactersCount = MaxSymbolsCount;
        }
    }
}
