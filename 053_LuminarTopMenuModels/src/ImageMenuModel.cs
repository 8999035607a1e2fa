/*
 * Backs the Image menu by forwarding each rotate, flip and lens-correction action, and its
 * can-execute query, straight to the shared command mediator's image commands. It keeps no
 * availability state of its own. On each navigation event, delivered on the UI thread, it invokes
 * the four rotate and flip callbacks so the view asks the mediator again. The three
 * lens-correction actions take a nullable check state and pass it on as a number.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Mediators;
using Prism.Events;

namespace Luminar.TopMenu.Models
{
    public class ImageMenuModel
    {
        protected readonly IEventAggregator _eventAggregator;
        
        /// <summary>
        /// Assigned once in Init from the mediator singleton; every action and query goes through
        /// it.
        /// </summary>
        private ICommonCommandMediatorContainer _mediatorContainer;

        public ImageMenuModel()
        {
            _eventAggregator = EventInstance.EventAggregator;
            Init();
        }

        /// <summary>
        /// Callback properties that the view sets; only rotate and flip have one here, so the
        /// lens-correction items get no change notification from this class.
        /// </summary>
        public Action CanRotateCWChanged { get; set; }
        public Action CanRotateCCWChanged { get; set; }
        public Action CanFlipHorizontalChanged { get; set; }
        public Action CanFlipVerticalChanged { get; set; }

        public void RotateCW()
        {
            _mediatorContainer.ImageCommands.RotateRight.Execute();
        }

        public void RotateCCW()
        {
            _mediatorContainer.ImageCommands.RotateLeft.Execute();
        }

        public void FlipVertical()
        {
            _mediatorContainer.ImageCommands.FlipVertical.Execute();
        }

        public Boolean GetCanFlipVertical()
        {
            return _mediatorContainer.ImageCommands.FlipVertical.CanExecute();
        }

        public void FlipHorizontal()
        {
            _mediatorContainer.ImageCommands.FlipHorizontal.Execute();
        }

        public Boolean GetCanFlipHorizontal()
        {
            return _mediatorContainer.ImageCommands.FlipHorizontal.CanExecute();
        }

        public Boolean GetCanRotateCW()
        {
            return _mediatorContainer.ImageCommands.RotateRight.CanExecute();
        }

        public Boolean GetCanRotateCCW()
        {
            return _mediatorContainer.ImageCommands.RotateLeft.CanExecute();
        }

        public void FixLensDistortion(Boolean? isChecked)
        {
            if (isChecked.HasValue)
            {
                var value = Convert.ToDouble(isChecked);
                _mediatorContainer.ImageCommands.FixLensDistortion.Execute(value);
            }
        }

        public Boolean GetCanFixLensDistortion()
        {
            return _mediatorContainer.ImageCommands.FixLensDistortion.CanExecute();
        }

        /// <summary>
        /// Uses the same null guard and bool-to-double conversion as FixLensDistortion.
        /// </summary>
        public void RemoveChromaticAberration(Boolean? isChecked)
        {
            if (isChecked.HasValue)
            {
                var value = Convert.ToDouble(isChecked);
                _mediatorContainer.ImageCommands.RemoveChromaticAberration.Execute(value);
            }
        }

        public Boolean GetCanRemoveChromaticAberration()
        {
            return _mediatorContainer.ImageCommands.RemoveChromaticAberration.CanExecute();
        }

        /// <summary>
        /// Uses the same null guard and bool-to-double conversion as FixLensDistortion.
        /// </summary>
        public void Defringe(Boolean? isChecked)
        {
            if (isChecked.HasValue)
            {
                var value = Convert.ToDouble(isChecked);
                _mediatorContainer.ImageCommands.Defringe.Execute(value);
            }
        }

        public Boolean GetCanDefringe()
        {
            return _mediatorContainer.ImageCommands.Defringe.CanExecute();
        }

        private void Init()
        {
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
        }

        /// <summary>
        /// The module value is ignored; every navigation refreshes all four rotate and flip items.
        /// </summary>
        private void OnNavigationToModuleChanged(NavigationToViewEnum module)
        {
            CanRotateCWChanged?.Invoke();
            CanRotateCCWChanged?.Invoke();
            CanFlipHorizontalChanged?.Invoke();
            CanFlipVerticalChanged?.Invoke();
        }
    }
}
