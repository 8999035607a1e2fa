/*
 * Describes one page of the version onboarding: its translated title and text, its display number,
 * the UI element it points at, the video file it plays, the version it belongs to, and an optional
 * step that runs when the page is entered or left. All values are fixed by the constructor and
 * have private setters, except Name.
 */
using System;
using System.IO;

using Common.Localizer.Helpers;
using Common.MVVM;

using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.UI.Enums;

namespace Luminar.UI.ViewModels.VersionOnboarding
{
    /// <summary>
    /// Version onboarding page
    /// </summary>
    public class VersionOnboardingPage : ObservableItem
    {
        /// <summary>
        /// Optional step object. Navigate and NavigateFrom forward to it and do nothing when it is
        /// null.
        /// </summary>
        public IVersionElementStep ElementStep { get; private set; }

        private string _title;

        public string Title
        {
            get => _title;

            private set => SetProperty(ref _title, value);
        }

        private string _info;

        public string Info
        {
            get => _info;

            private set => SetProperty(ref _info, value);
        }

        private string _pageNumber;

        public string PageNumber
        {
            get => _pageNumber;

            private set => SetProperty(ref _pageNumber, value);
        }

        private string _nameUIElement;

        public string NameUIElement
        {
            get => _nameUIElement;

            private set => SetProperty(ref _nameUIElement, value);
        }

        private bool _isShowDone;

        public bool IsShowDone
        {
            get => _isShowDone;

            private set => SetProperty(ref _isShowDone, value);
        }

        private bool _isShowBack;

        public bool IsShowBack
        {
            get => _isShowBack;

            private set => SetProperty(ref _isShowBack, value);
        }

        private Uri _fileContent;

        public Uri FileContent
        {
            get => _fileContent;

            private set => SetProperty(ref _fileContent, value);
        }

        private Version _version;

        public Version Version
        {
            get => _version;

            private set => SetProperty(ref _version, value);
        }

        /// <summary>
        /// The onboarding view model uses this to recognise special pages, such as AutoAdjust, when
        /// it filters pages.
        /// </summary>
        public VersionOnboardingEnum Name { get; set; }

        /// <summary>
        /// pageNumber is the page's zero-based position within its version. PageNumber shows
        /// pageNumber + 1, so 0 is shown as "1", and only page 0 hides the Back button. isLast
        /// turns on the Done button.
        /// </summary>
        public VersionOnboardingPage(VersionOnboardingEnum name,
            string title,
            string info,
            int pageNumber,
            string nameUIElement,
            string resourceFileName,
            Version version,
            IVersionElementStep elementStep,
            bool isLast = false)
        {
            Name = name;
            Title = TranslatorExtension.Translate(title);
            Info = TranslatorExtension.Translate(info);
            PageNumber = $"{pageNumber + 1}";
            NameUIElement = nameUIElement;
            ElementStep = elementStep;
            // The video path is resolved under the application base directory. For example,
            // MergeLayers.mp4 becomes BaseDirectory\Data\Onboarding\MergeLayers.mp4.
            FileContent = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Data\Onboarding", resourceFileName));
            IsShowDone = isLast;
            IsShowBack = pageNumber != 0;
            Version = version;
        }

        public void Navigate()
        {
            ElementStep?.NavigateTo();
        }

        public void NavigateFrom()
        {
            ElementStep?.NavigateFrom();
        }
    }
}
