/*
 * Backs a chapter popup with a translated counter, the chapter's title and description, and a Next
 * command that calls the supplied callback.
 */
using System;
using Common.Localizer.Helpers;
using Luminar.GuidedTutorial.Models;
using Prism.Commands;

namespace Luminar.GuidedTutorial.ViewModels;

public class GuidedTutorialChapterViewModel : GuidedTutorialPopupViewModel
{
    private readonly Action? _onNext;

    public string ChapterCounterDisplay { get; }
    public string Title { get; }
    public string Description { get; }
    public string NextButtonText => "Next".Translate();

    public DelegateCommand NextCommand { get; }

    public GuidedTutorialChapterViewModel(ChapterModel chapter, int chapterNumber, int totalChapters, Action? onNext)
    {
        _onNext = onNext;

        // For chapter 2 of 5, the translated template gets 2 and 5 in its {0} and {1} slots.
        ChapterCounterDisplay = string.Format("Chapter {0} of {1}".Translate(), chapterNumber, totalChapters);
        Title = chapter.Title;
        Description = chapter.Description;

        // A null callback makes Next do nothing.
        NextCommand = new DelegateCommand(OnNext);
    }

    private void OnNext() => _onNext?.Invoke();
}
