/*
 * Backs the Mask menu: fill, copy and paste run the shared mediator's mask commands. Each
 * can-query requires both a flag computed on navigation and the command's own FunctionCanExecute.
 * The flag is recomputed on every navigation event. Navigation and current-layer changes, both on
 * the UI thread, invoke EnabledMaskChanged so the view re-queries all three items.
 */
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Mediators;
using Prism.Events;
using System;

namespace Luminar.TopMenu.Models
{
    public class MaskMenuModel
    {
        protected readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// The flag stays false until the first navigation event.
        /// </summary>
        private Boolean _isEnabledMask;

        private ICommonCommandMediatorContainer _mediatorContainer;

        public Action EnabledMaskChanged;

        public MaskMenuModel()
        {
            _eventAggregator = EventInstance.EventAggregator;
            Init();
        }

        public void FillMask()
        {
            _mediatorContainer.MaskCommands.FillMask.Execute();
        }

        public void CopyMask()
        {
            _mediatorContainer.MaskCommands.CopyMask.Execute();
        }

        public void PasteMask()
        {
            _mediatorContainer.MaskCommands.PasteMask.Execute();
        }

        public Boolean GetCanFillMask()
        {
            // The command's FunctionCanExecute delegate is invoked directly; because of &&, it is
            // called only while the flag is true.
            return _isEnabledMask && _mediatorContainer.MaskCommands.FillMask.FunctionCanExecute();
        }

        public Boolean GetCanCopyMask()
        {
            return _isEnabledMask && _mediatorContainer.MaskCommands.CopyMask.FunctionCanExecute();
        }

        public Boolean GetCanPasteMask()
        {
            return _isEnabledMask && _mediatorContainer.MaskCommands.PasteMask.FunctionCanExecute();
        }

        private void Init()
        {
            _isEnabledMask = false;
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CurrentLayerChanged>().Subscribe(OnCurrentLayerChanged, ThreadOption.UIThread);
        }

        private void OnCurrentLayerChanged(ILayer layer)
        {
            EnabledMaskChanged?.Invoke();
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum module)
        {
            _isEnabledMask = false;
            // This uses the same order-dependent range, Edit1 to Portrait or Watermarking, as the
            // filters menu. The ShowFilters permission can still keep masks disabled.
            if (module >= NavigationToViewEnum.Edit1 && module <= NavigationToViewEnum.Portrait ||
                module == NavigationToViewEnum.Watermarking)
            {
                _isEnabledMask = ApplicationHelper.Instance.IsEnabled(PermissionEnum.ShowFilters);
            }

            EnabledMaskChanged?.Invoke();
        }
    }
}
