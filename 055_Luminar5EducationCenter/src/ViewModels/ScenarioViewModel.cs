/*
 * Builds the view model of one tutorial scenario from its loaded Scenario data, creating a
 * HintViewModel with a matching element step for each hint. A scenario without a hint list instead
 * becomes a show-me-edits scenario, with its state file, its state resources and one synthetic
 * hint. HookInterfaceElements subscribes the steps of unfinished hints. UnHookInterfaceElements
 * unsubscribes all of them and clears their executed flags, so the next hook starts fresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar5.EducationCenter.Models;

namespace Luminar5.EducationCenter.ViewModels
{
    public class ScenarioViewModel : ObservableItem, IScenarioViewModel
    {
        #region Constructor

        public ScenarioViewModel(Scenario scenario, ElementStepFactory elementStepFactory, IRenderManager renderManager, IApplicationInfo applicationInfo) 
        {
            _renderManager = renderManager;
            _elementStepFactory = elementStepFactory;
            _applicationInfo = applicationInfo;
            // A null scenario leaves every property at its default, Hints included.
            if (scenario != null)
            {
                Name = scenario.Name;
                ImageFileName = scenario.ImageFileName;
                OriginalFileName = scenario.OriginalFileName;
                Id = scenario.Id;
                Hints = new ObservableCollection<IHintViewModel>();
                if (scenario.Hints != null)
                {
                    foreach (var hint in scenario.Hints)
                    {
                        // Hints of type generase are left out entirely in the Chinese version, so
                        // they get no step and are never hooked.
                        if(_applicationInfo.IsChineseVersion && hint.HintType == _generaseStep)
                            continue;
                        Hints.Add(CreateHintViewModel(hint));
                    }
                }
                else
                {
                    // ImageFileState and StateResources are copied only in this branch; scenarios
                    // that have hints leave them null.
                    ImageFileState = scenario.ImageFileState;
                    StateResources = scenario.StateResources;
                    Hints.Add(CreateShowMeEditsHintViewModel());
                }
            }
        }

        private HintViewModel CreateHintViewModel(Hint hint)
        {
            // Each hint gets its own new step from the factory.
            return new HintViewModel(hint, _elementStepFactory.Create(hint), _renderManager);
        }
        private HintViewModel CreateShowMeEditsHintViewModel()
        {
            // The synthetic hint has no name and a zero position. ShowMeEditsHintViewModel ignores
            // that position and computes its own, and the type showEdits gives a ShowEditsStep
            // whose hook methods do nothing.
            Hint hint = new Hint
            {
                HelpInfo = "Show Me Edits".Translate(),
                HintPositionInPixel = new Point(),
                HintType = "showEdits"
            };
            return new ShowMeEditsHintViewModel(hint, _elementStepFactory.Create(hint), _renderManager);
        }

        #endregion

        #region IScenarioViewModel props

        /// <inheritdoc cref="IScenarioViewModel.Name"/>
        public string Name { get; set; }

        /// <inheritdoc cref="IScenarioViewModel.ImageFileName"/>
        public string ImageFileName { get; set; }

        /// <inheritdoc cref="IScenarioViewModel.OriginalFileName"/>
        public string OriginalFileName { get; set; }

        /// <inheritdoc cref="IScenarioViewModel.Hints"/>
        public ObservableCollection<IHintViewModel> Hints
        {
            get => _hints;
            set => SetProperty(ref _hints, value);
        }

        /// <inheritdoc cref="IScenarioViewModel.ImageFileState"/>
        public string ImageFileState { get; set; }

        /// <inheritdoc cref="IScenarioViewModel.Id"/>
        public int Id { get; set; }

        public IEnumerable<string> StateResources { get; set; }
        #endregion

        #region IScenarioViewModel methods

        /// <summary>
        /// Subscribing hints to events
        /// </summary>
        public void HookInterfaceElements()
        {
            foreach (var hint in Hints)
            {
                // Executed hints are skipped, so a finished step is not hooked again.
                if (hint.ElementStep != null && !hint.IsExecuted)
                {
                    hint.ElementStep.HookElement();
                }
            }
        }

        /// <summary>
        /// Unsubscribing hints to events
        /// </summary>
        public void UnHookInterfaceElements()
        {
            foreach (var hint in Hints)
            {                
                if(hint.ElementStep != null)
                    hint.ElementStep.UnHookElement();

                // Resetting IsExecuted here lets every hint be hooked and shown again on the next
                // HookInterfaceElements call.
                hint.IsExecuted = false;
            }
        }

        #endregion

        #region private members

        private readonly IRenderManager _renderManager;
        private readonly ElementStepFactory _elementStepFactory;
        private readonly IApplicationInfo _applicationInfo;
        private ObservableCollection<IHintViewModel> _hints;
        private readonly string _generaseStep = "generase";

        #endregion
    }
}
