using Common.MVVM;

namespace Luminar.GuidedTutorial.ViewModels;

/// <summary>
/// The popup the tutorial shows over the editor: a chapter card or the feedback.
/// </summary>
public abstract class GuidedTutorialPopupViewModel : ObservableItem
{
    public virtual double PopupWidth => 320;
}
