/*
 * Backs the radial-gradient toolbar. Apply and cancel navigate back to the workspace, mask
 * commands act on the document's current layer, and the visibility and invert toggles start, stop
 * or restart the model's mask stream. OnNavigateTo stores the document and subscribes to
 * aggregator events by token, and OnNavigateFrom removes them with those tokens. Three events tell
 * the owning view model about visibility changes, mask updates and control resets. Mask commands
 * read the stored document, so OnNavigateTo must have run with a non-null document before they
 * execute.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Common.Core.DataModels.Parameters;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.MVVM;
using Common.RadialGradient.Models;

namespace Common.RadialGradient.ViewModels
{
    internal class ToolBarViewModel : ObservableItem
    {
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private readonly IEventAggregator _eventAggregator;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private IImageDocument _document;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private RadialGradientModel _gradientModel;

        /// <summary>
        /// Filled in OnNavigateTo and used by OnNavigateFrom to unsubscribe.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private SubscriptionToken _eventTokenCurrentLayoutChanged;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private SubscriptionToken _eventTokenShowMask;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private SubscriptionToken _eventTokenLayerMaskChanged;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private SubscriptionToken _eventTokenFilterMaskChanged;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private string _selectedLayoutName;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private bool _isMaskInverted;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private bool _isMaskVisible;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private NavigationToViewEnum _currentMaskMode;

        /// <summary>
        /// Filled in Init; provides the mask commands' can-execute functions and receives the apply
        /// action.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private ICommonCommandMediatorContainer _mediatorContainer;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private DelegateCommand _applyCommand;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private DelegateCommand _cancelCommand;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private DelegateCommand _invertMaskCommand;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private DelegateCommand _fillMaskCommand;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private DelegateCommand _copyMaskCommand;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private DelegateCommand _pasteMaskCommand;
        /// <summary>
        /// Raised only when the mask is hidden, after the model stops receiving it.
        /// </summary>
        public event Action UpdateMask;
        /// <summary>
        /// Raised after the mask is cleared.
        /// </summary>
        public event Action ReinitControl;
        /// <summary>
        /// Raised with the new visibility before the model starts or stops the mask stream.
        /// </summary>
        public event Action<bool> MaskVisibilityChanged;

        public ToolBarViewModel(RadialGradientModel gradientModel)
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _gradientModel = gradientModel;
            // Init must run before any mask command is read, since their can-execute functions
            // come from the mediator.
            Init();
        }

        public NavigationToViewEnum CurrentMaskMode
        {
            get => _currentMaskMode;
            set
            {
                // No equality check, so every set notifies; OnNavigateTo depends on this.
                _currentMaskMode = value;
                RaisePropertyChanged(() => CurrentMaskMode);
            }
        }

        public string SelectedLayoutName
        {
            get => _selectedLayoutName;
            set
            {
                _selectedLayoutName = value;
                RaisePropertyChanged(() => SelectedLayoutName);
            }
        }

        public bool IsMaskVisible
        {
            get => _isMaskVisible;
            set
            {
                if (_isMaskVisible == value)
                    return;

                _isMaskVisible = value;
                // The model and the owner are updated before the property notification.
                UpdateMaskVisibility(value);

                RaisePropertyChanged(() => IsMaskVisible);
            }
        }

        public bool IsMaskInverted
        {
            get => _isMaskInverted;
            set
            {
                if (_isMaskInverted == value)
                    return;

                _isMaskInverted = value;
                UpdateMaskInvert(value);

                RaisePropertyChanged(() => IsMaskInverted);
            }
        }

        public DelegateCommand ApplyCommand => _applyCommand ?? (_applyCommand = new DelegateCommand(ApplyCommandExecute));
        public DelegateCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelCommandExecute));

        /// <summary>
        /// Built with no can-execute predicate, so the command is always enabled; clearing also
        /// asks the owner to reset the control.
        /// </summary>
        public DelegateCommand ClearMaskCommand => new DelegateCommand(() =>
        {
            _gradientModel.ClearMask(_document.CurrentLayout.ID);
            RedrawMask();
            RaiseReinitControl();
        });

        /// <summary>
        /// Built once; enablement comes from the mediator's invert-mask function.
        /// </summary>
        public DelegateCommand InvertMaskCommand => _invertMaskCommand ?? (_invertMaskCommand =
            new DelegateCommand(() =>
            {
                _gradientModel.InvertMask(_document.CurrentLayout.ID);
                RedrawMask();
            }
            , _mediatorContainer.MaskCommands.InvertMask.FunctionCanExecute
            ));
        public DelegateCommand FillMaskCommand => _fillMaskCommand ?? (_fillMaskCommand =
             new DelegateCommand(() =>
                {
                    _gradientModel.FillMask(_document.CurrentLayout.ID);
                    RedrawMask();
                }
                , _mediatorContainer.MaskCommands.FillMask.FunctionCanExecute
            ));
        public DelegateCommand CopyMaskCommand => _copyMaskCommand ?? (_copyMaskCommand =
            new DelegateCommand(() =>
             {
                 _gradientModel.CopyMask(_document.CurrentLayout.ID);
                 RedrawMask();
             }
             , _mediatorContainer.MaskCommands.CopyMask.FunctionCanExecute
            ));
        public DelegateCommand PasteMaskCommand => _pasteMaskCommand ?? (_pasteMaskCommand =
                     new DelegateCommand(() =>
                    {
                        _gradientModel.PasteMask(_document.CurrentLayout.ID);
                        RedrawMask();
                    }
                    , _mediatorContainer.MaskCommands.PasteMask.FunctionCanExecute
                ));

        /// <summary>
        /// Toggles visibility through the property, so the same start and stop logic runs.
        /// </summary>
        public ICommand InvertMaskVisibilityCommand => new DelegateCommand(InvertMaskVisibility);

        /// <summary>
        /// Stopping then starting makes the model send the current mask again; nothing happens
        /// while the mask is hidden.
        /// </summary>
        public void RedrawMask()
        {
            if (IsMaskVisible)
            {
                _gradientModel.StopReceiveMask();
                _gradientModel.StartReceiveMask();
            }
        }

        private void Init()
        {
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            // An external done action through the mediator behaves the same as Apply.
            _mediatorContainer.ModesCommands.RadialDone.ActionExecute = ApplyCommandExecute;
        }

        private void ApplyCommandExecute()
        {
            // Apply keeps the gradient and only leaves the module.
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Workspace);
        }

        private void CancelCommandExecute()
        {
            // Cancel discards the gradient in the model before leaving.
            _gradientModel?.CancelGradient();
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Workspace);
        }

        private void OnLayoutChanged(ILayout layout)
        {
            // A null layout gives a null name.
            SelectedLayoutName = layout?.Name;
        }

        private void UpdateMaskInvert(bool isInverted)
        {
            if (_gradientModel == null)
                return;

            _gradientModel.SetMaskInvert(isInverted);
            // Restarts the stream only while the mask is shown, so the inverted mask is sent
            // again.
            if (_isMaskVisible)
            {
                _gradientModel.StopReceiveMask();
                _gradientModel.StartReceiveMask();
            }
        }

        private void UpdateMaskVisibility(bool isMaskVisible)
        {
            if (_gradientModel == null)
                return;

            // Hiding stops the stream and raises UpdateMask; showing only starts the stream.
            RaiseMaskVisibilityChanged(isMaskVisible);

            if (isMaskVisible)
            {
                _gradientModel.StartReceiveMask();
            }
            else
            {
                _gradientModel.StopReceiveMask();
                RaiseUpdateMask();
            }
        }

        private void RaiseUpdateMask()
        {
            UpdateMask?.Invoke();
        }

        private void RaiseReinitControl()
        {
            ReinitControl?.Invoke();
        }

        private void RaiseMaskVisibilityChanged(bool maskVisibility) { MaskVisibilityChanged?.Invoke(maskVisibility); }

        internal void OnNavigateTo(IImageDocument document)
        {
            // With a null document, nothing is stored or subscribed.
            if (document == null)
                return;

            _document = document;

            // Passing through None makes the binding see a change even when the mode was already
            // RadialGradient.
            CurrentMaskMode = NavigationToViewEnum.None;
            CurrentMaskMode = NavigationToViewEnum.RadialGradient;

            _eventTokenCurrentLayoutChanged = _eventAggregator.GetEvent<CurrentLayoutChanged>().Subscribe(OnLayoutChanged);
            _eventTokenShowMask = _eventAggregator.GetEvent<ShowMask>().Subscribe(ShowMask);
            // The parameters are ignored; any layer or filter mask change just refreshes command
            // enablement.
            _eventTokenLayerMaskChanged = _eventAggregator.GetEvent<LayerMaskChanged>().Subscribe(parameters => UpdateBrushMenuAvalaibility());
            _eventTokenFilterMaskChanged = _eventAggregator.GetEvent<FilterMaskChanged>().Subscribe(parameters => UpdateBrushMenuAvalaibility());

            // Shows the current layout's name at once instead of waiting for the next change
            // event.
            OnLayoutChanged(_document?.CurrentLayout);

            // Visibility survives leaving the module, so a mask shown before is streamed again on
            // return.
            if (_isMaskVisible)
            {
                _gradientModel.StartReceiveMask();
            }

            UpdateBrushMenuAvalaibility();
        }

        private void ShowMask(bool isShow)
        {
            // Going through the property makes an aggregator request take the same path as the
            // toggle.
            IsMaskVisible = isShow;
        }

        internal void OnNavigateFrom()
        {
            _eventAggregator.GetEvent<CurrentLayoutChanged>().Unsubscribe(_eventTokenCurrentLayoutChanged);
            _eventAggregator.GetEvent<ShowMask>().Unsubscribe(_eventTokenShowMask);
            _eventAggregator.GetEvent<LayerMaskChanged>().Unsubscribe(_eventTokenLayerMaskChanged);
            _eventAggregator.GetEvent<FilterMaskChanged>().Unsubscribe(_eventTokenFilterMaskChanged);
        }

        private void UpdateBrushMenuAvalaibility()
        {
            // Re-queries enablement of every mask command after a layer or filter mask change.
            FillMaskCommand.RaiseCanExecuteChanged();
            ClearMaskCommand.RaiseCanExecuteChanged();
            CopyMaskCommand.RaiseCanExecuteChanged();
            PasteMaskCommand.RaiseCanExecuteChanged();
            InvertMaskCommand.RaiseCanExecuteChanged();
        }

        private void InvertMaskVisibility() { IsMaskVisible = !IsMaskVisible; }
    }
}
