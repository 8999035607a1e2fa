using System;
using Common.MVVM;
using Luminar.GuidedTutorial.Models;
using Prism.Commands;

namespace Luminar.GuidedTutorial.ViewModels;

/// <summary>
/// The card of the active step: its instruction, and the step completed or reverted.
/// </summary>
public class GuidedTutorialStepViewModel : ObservableItem
{
    public GuidedTutorialStepViewModel(StepModel step, Action onCompleted, Action onReverted)
    {
        Step = step;
        CompleteCommand = new DelegateCommand(onCompleted);
        RevertCommand = new DelegateCommand(onReverted);
    }

    public StepModel Step { get; }

    public DelegateCommand CompleteCommand { get; }

    public DelegateCommand RevertCommand { get; }
}
