/*
 * Backs the orientation toolbar. It holds horizontal shift, vertical shift, blend distance,
 * rotation and the current filter name as bindable properties. It copies these in from the shared
 * SetOrientationModel's events and sends them back through the preview and update commands. Reset
 * and Done hand off to the model and to module navigation. Event handlers are attached only
 * between OnNavigateTo and OnNavigateFrom, which the owning orientation view model calls when it
 * activates and when it leaves.
 */
using System;
using System.Linq.Expressions;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.SetOrientation.Models;
using Prism.Commands;

namespace Common.SetOrientation.ViewModels
{
    public class ToolBarSetOrientationViewModel : ObservableItem
    {
        #region Properties

        /// <summary>
        /// Goes to the model as the first coordinate, the same slot the main view model fills with
        /// CenterPoint.X.
        /// </summary>
        public double HorizontalShift
        {
            get => _horizontalShift;
            set
            {
                if (_horizontalShift != value)
                {
                    _horizontalShift = value;
                    RaisePropertyChanged(() => HorizontalShift);
                }
            }
        }

        public double VerticalShift
        {
            get => _verticalShift;
            set
            {
                if (_verticalShift != value)
                {
                    _verticalShift = value;
                    RaisePropertyChanged(() => VerticalShift);
                }
            }
        }

        public double Rotation
        {
            get => _rotation;
            set
            {
                if (_rotation != value)
                {
                    _rotation = value;
                    RaisePropertyChanged(() => Rotation);
                }
            }
        }

        public double BlendDistance
        {
            get => _blendDistance;
            set
            {
                if (_blendDistance != value)
                {
                    _blendDistance = value;
                    RaisePropertyChanged(() => BlendDistance);
                }
            }
        }

        /// <summary>
        /// Set only from the model's FilterNameChanged event.
        /// </summary>
        public string CurrentFilterName
        {
            get => _currentFilterName;
            set
            {
                if (_currentFilterName != value)
                {
                    _currentFilterName = value;
                    RaisePropertyChanged(() => CurrentFilterName);
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Both update commands read the backing fields when they run and pass identical arguments;
        /// this one calls PreviewUpdateOrientation, and the next calls UpdateOrientation.
        /// </summary>
        public DelegateCommand SetOrientationPreviewUpdatedCommand => 
            _setOrientationPreviewUpdatedCommand ?? (_setOrientationPreviewUpdatedCommand = new DelegateCommand(SetOrientationPreviewUpdatedCommandExecute));

        public DelegateCommand SetOrientationUpdatedCommand =>
            _setOrientationUpdatedCommand ??(_setOrientationUpdatedCommand = new DelegateCommand(SetOrientationUpdatedCommandExecute));

        /// <summary>
        /// Leaves this screen for the algorithms module through the global navigation manager.
        /// </summary>
        public DelegateCommand DoneCommand => 
            _doneCommand ?? (_doneCommand = new DelegateCommand(DoneCommandExecute));

        public DelegateCommand ResetCommand => 
            _resetCommand ?? (_resetCommand = new DelegateCommand(ResetCommandExecute));

        #endregion

        #region Fields

        private readonly SetOrientationModel _setOrientationModel;

        private string _currentFilterName;

        private double _horizontalShift;
        private double _verticalShift;
        private double _rotation;
        private double _blendDistance;

        private DelegateCommand _setOrientationPreviewUpdatedCommand;
        private DelegateCommand _setOrientationUpdatedCommand;
        private DelegateCommand _doneCommand;
        private DelegateCommand _resetCommand;

        #endregion

        #region Methods

        /// <summary>
        /// Each call attaches every handler once, so calling this twice without OnNavigateFrom in
        /// between would deliver every event twice.
        /// </summary>
        public void OnNavigateTo()
        {
            _setOrientationModel.OrientationFromCoreSet += OnOrientationFromCoreSet;
            _setOrientationModel.HorShiftFromCoreSet += OnHorShiftFromCoreSet;
            _setOrientationModel.VertShiftFromCoreSet += OnVertShiftFromCoreSet;
            _setOrientationModel.BlendFromCoreSet += OnBlendFromCoreSet;
            _setOrientationModel.RotationFromCoreSet += OnRotationFromCoreSet;

            _setOrientationModel.FilterNameChanged += OnFilterNameChanged;
        }

        public void OnNavigateFrom()
        {
            _setOrientationModel.OrientationFromCoreSet -= OnOrientationFromCoreSet;
            _setOrientationModel.HorShiftFromCoreSet -= OnHorShiftFromCoreSet;
            _setOrientationModel.VertShiftFromCoreSet -= OnVertShiftFromCoreSet;
            _setOrientationModel.BlendFromCoreSet -= OnBlendFromCoreSet;
            _setOrientationModel.RotationFromCoreSet -= OnRotationFromCoreSet;
            _setOrientationModel.FilterNameChanged -= OnFilterNameChanged;
        }

        /// <summary>
        /// Handlers only set properties and do not call the model themselves.
        /// </summary>
        private void OnOrientationFromCoreSet(double hShift, double vShift, double blend, double angle)
        {
            HorizontalShift = hShift;
            VerticalShift = vShift;
            BlendDistance = blend;
            Rotation = angle;
        }

        private void OnHorShiftFromCoreSet(double hShift)
        {
            HorizontalShift = hShift;
        }

        private void OnVertShiftFromCoreSet(double vShift)
        {
            VerticalShift = vShift;
        }

        private void OnBlendFromCoreSet(double blend)
        {
            BlendDistance = blend;
        }

        private void OnRotationFromCoreSet(double angle)
        {
            Rotation = angle;
        }

        /// <summary>
        /// A null model throws at construction, so the other members use the field without checks.
        /// </summary>
        public ToolBarSetOrientationViewModel(SetOrientationModel setOrientationModel)
        {
            _setOrientationModel = setOrientationModel ?? throw new NullReferenceException();
        }

        private void OnFilterNameChanged(string filterName)
        {
            CurrentFilterName = filterName;
        }

        private void DoneCommandExecute()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Algorithms);
        }

        /// <summary>
        /// This class takes new values only from the model's events, not from this call.
        /// </summary>
        private void ResetCommandExecute()
        {
            _setOrientationModel.Reset();
        }

        private void SetOrientationPreviewUpdatedCommandExecute()
        {
            _setOrientationModel.PreviewUpdateOrientation(_horizontalShift, _verticalShift, _blendDistance, _rotation);
        }

        private void SetOrientationUpdatedCommandExecute()
        {
            _setOrientationModel.UpdateOrientation(_horizontalShift, _verticalShift, _blendDistance, _rotation);
        }

        #endregion
    }
}
