using Common.MVVM;
using Luminar.GuidedTutorial.Models;

namespace Luminar.GuidedTutorial.ViewModels;

/// <summary>
/// A view model over one guided tutorial.
/// </summary>
public abstract class GuidedTutorialViewModelBase : ObservableItem
{
    protected GuidedTutorialViewModelBase(GuidedTutorialModel model)
    {
        Model = model;
    }

    public GuidedTutorialModel Model { get; }
}
