using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Mediators;
using Luminar.DAM.Core.Mediators;
using Prism.Events;

namespace Luminar.DAM.TopMenu.ViewModels
{
    /// <summary>
    /// Base of the file menu's view models: the catalogue's folder and album commands, and the
    /// purchase entry, shown while the licence is not activated and refreshed when the trial changes.
    /// </summary>
    public class FileMenuViewModel : MenuViewModelBase
    {
        protected readonly NodeCommandManager _nodeCommands;
        private bool _purchaseVisible;

        public FileMenuViewModel()
        {
            _nodeCommands = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().NodeCommands;
            EventAggregator.GetEvent<TrialChanged>().Subscribe(OnTrialChanged, ThreadOption.UIThread, true);
        }

        public bool PurchaseVisible
        {
            get => _purchaseVisible;
            set => SetProperty(ref _purchaseVisible, value);
        }

        protected virtual void OnTrialChanged()
        {
            PurchaseVisible = !LicenseChecker.IsActivated;
        }
    }
}
