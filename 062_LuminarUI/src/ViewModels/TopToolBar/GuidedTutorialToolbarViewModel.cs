/*
 * Drives the toolbar shown while a guided tutorial image is selected. It becomes active and shows
 * the tutorial title when the selected image model is a guided tutorial, and offers exit and
 * restart commands. Completion is tracked from the GuidedTutorialCompleted event and reset when a
 * tutorial image is selected or restarted. Exiting an unfinished tutorial asks for confirmation
 * first. Exit collapses the last expanded instrument, navigates to the library, passes a null
 * image to the gallery and publishes GuidedTutorialExited. Restart resets edits through the DAM
 * command mediator and publishes GuidedTutorialRestart.
 */
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using Common.Core.Interfaces.Utilities;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.MVVM;
using Common.Infrastructure.Common.Helpers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.GuidedTutorial;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Common.Files.Interfaces;
using Luminar.DAM.Infrastructure.Interfaces;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Luminar.DAM.Core.Commands;

namespace Luminar.UI.ViewModels.TopToolBar;

public class GuidedTutorialToolbarViewModel : ObservableItem
{
    private readonly IEventAggregator _eventAggregator;
    private readonly INavigationManager _navigationManager;
    private readonly GalleryManager _galleryManager;
    private readonly IInstrumentCollapser _collapser;
    private readonly IDialogCreator _dialogCreator;
    private readonly IDAMCommandMediatorContainer _damMediatorContainer;

    private bool _isActive;
    private string _title;
    /// <summary>
    /// True only after GuidedTutorialCompleted until the next tutorial selection or restart; it
    /// decides whether exit asks for confirmation.
    /// </summary>
    private bool _isCompleted;
    private DelegateCommand _exitCommand;
    private DelegateCommand _restartCommand;

    public bool IsActive
    {
        get => _isActive;
        private set => SetProperty(ref _isActive, value);
    }

    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public DelegateCommand ExitCommand => _exitCommand ??= new DelegateCommand(ExitExecute);

    public DelegateCommand RestartCommand => _restartCommand ??= new DelegateCommand(RestartExecute);

    public GuidedTutorialToolbarViewModel(
        IEventAggregator eventAggregator,
        INavigationManager navigationManager,
        GalleryManager galleryManager,
        IInstrumentCollapser collapser,
        IDialogCreator dialogCreator)
    {
        _eventAggregator = eventAggregator;
        _navigationManager = navigationManager;
        _galleryManager = galleryManager;
        _collapser = collapser;
        _dialogCreator = dialogCreator;

        // The mediator is fetched once from the shared container at construction.
        _damMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

        // Handlers run on the UI thread, and the true argument makes Prism keep a strong reference
        // to this subscriber.
        _eventAggregator.GetEvent<SelectedImageModelChanged>()
            .Subscribe(OnSelectImageChanged, ThreadOption.UIThread, true);

        _eventAggregator.GetEvent<GuidedTutorialCompleted>()
            .Subscribe(OnTutorialCompleted, ThreadOption.UIThread, true);
    }

    private void OnSelectImageChanged(SelectedImageChangedParameters parameters)
    {
        // A null parameter or model counts as not a tutorial; Title becomes null unless the model
        // is a GuidedTutorialImageModel.
        IsActive = parameters?.SelectedModel?.IsGuidedTutorial == true;
        Title = (parameters?.SelectedModel as GuidedTutorialImageModel)?.TutorialTitle;

        // Only reset on activation; selecting a non-tutorial image leaves the completion flag as
        // it was.
        if (IsActive)
            _isCompleted = false;
    }

    private void OnTutorialCompleted()
    {
        _isCompleted = true;
    }

    private void ExitExecute()
    {
        // A completed tutorial exits without asking.
        if (_isCompleted)
        {
            ExitAsync().DontAwait();
            return;
        }

        var messageBoxInfo = new MessageBoxInfo(TranslatorExtension.Translate("Exit tutorial?"),
            TranslatorExtension.Translate("Your current progress will not be saved. You can always restart the tutorial later."),
            CustomMessageBoxButton.OkCancel)
        {
            OkButtonText = TranslatorExtension.Translate("Exit Tutorial"),
            CancelButtonText = TranslatorExtension.Translate("Cancel"),
            OkCommand = () => ExitAsync().DontAwait()
        };

        _dialogCreator.CustomMessageBox.ShowDialog(messageBoxInfo);
    }

    private async Task ExitAsync()
    {
        // The collapse is awaited, but navigation is not, so the gallery call and the event can
        // run before navigation finishes.
        await _collapser.CollapseLastExpandedAsync();
        _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Library).DontAwait();
        _galleryManager.SelectImage(null, null, true);
        _eventAggregator.GetEvent<GuidedTutorialExited>().Publish();
    }

    private void RestartExecute()
    {
        // Cleared before edits are reset, so a later exit asks for confirmation again.
        _isCompleted = false;
        _damMediatorContainer.GalleryCommands.ResetEdits.Execute();
        _eventAggregator.GetEvent<GuidedTutorialRestart>().Publish();
    }
}
