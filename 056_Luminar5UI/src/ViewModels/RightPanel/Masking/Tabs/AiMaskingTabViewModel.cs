/*
 * Shows the objects that AI detection finds on the current image as a list of checkable item view
 * models. When the tab is opened while work is still in progress, it asks the current image
 * composer for AI masking and listens for the result. The result handler builds one
 * AIMaskObjectViewModel per detected object, raises change notification and then passes the same
 * objects to the base class. Brush history step changes re-sync each item's checked state with the
 * objects recorded for this tab's masking type. The composer event is detached again when the tab
 * is left.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Core;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.ImageProcessing.Primitives;
using Luminar5.UI.Models.RightPanel;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;
using Prism.Events;
using Common.Infrastructure.Extensions;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public class AiMaskingTabViewModel : BaseAiTabViewModel
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly IUIController _uiController;
        private readonly IBrushHistoryManager _brushHistoryManager;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IPerformanceLogger _performanceLogger;

        /// <summary>
        /// Replaced as a whole rather than edited in place, so every assignment is followed by
        /// RaisePropertyChanged; it is null before the first result and after CleanPreviousResults.
        /// </summary>
        public ObservableCollection<AIMaskObjectViewModel> MaskObjects { get; private set; }

        public string NoObjectsText => "No objects were found on this photo. Try another one.".Translate();

        public AiMaskingTabViewModel(IImageComposerStorage composerStorage, INavigationManager navigationManager, IUIController uiController, IEventAggregator eventAggregator,
            ICurrentInstrumentStorage instrumentStorage, IBrushHistoryManager brushHistoryManager)
                : base(MaskingType.AiMask, composerStorage, navigationManager, eventAggregator, instrumentStorage)
        {
            _composerStorage = composerStorage;
            _uiController = uiController;
            _instrumentStorage = instrumentStorage;
            _brushHistoryManager = brushHistoryManager;
            // Subscribed once here rather than on navigation, so history steps update the items
            // whether or not the tab is currently shown.
            _brushHistoryManager.LocalHistoryStepChanged += OnLocalHistoryStepChanged;
            _performanceLogger = LoggersFactory.CreatePerformanceLogger();
        }

        public override void OnNavigateTo()
        {
            // Opens a timing entry that OnAiMaskingReceived closes, so the measured span runs from
            // entering the tab to the arrival of the detection results.
            _performanceLogger.WriteLogStart(TypeName, true);

            base.OnNavigateTo();

            // Detection is requested only while IsInProgress reports outstanding work and a
            // composer exists; the handler attached here is removed in OnNavigateFrom.
            if (IsInProgress && _composerStorage.CurrentImageComposer != null)
            {
                _composerStorage.CurrentImageComposer.ObtainAiMasking();
                _composerStorage.CurrentImageComposer.AiMaskingObtained += OnAiMaskingReceived;

                RaisePropertyChanged(nameof(IsInProgress));
            }

            // A mask that already exists on the current edit or layer is made visible as soon as
            // the tab opens.
            if (CurrentEditOrLayerHasMask())
            {
                _composerStorage.CurrentImageComposer?.SetShowMask(showMask: true);
            }
        }

        public override void OnNavigateFrom()
        {
            if (_composerStorage.CurrentImageComposer != null)
            {
                _composerStorage.CurrentImageComposer.AiMaskingObtained -= OnAiMaskingReceived;
            }
            
            base.OnNavigateFrom();
        }

        protected override void OnAiMaskingReceived(IReadOnlyCollection<AIMaskingObject> maskingObjects)
        {
            // An empty input gives an empty collection rather than null, so the list stays
            // bindable when nothing was detected.
            MaskObjects = maskingObjects.Select(x => CreateMaskObject(x)).ToObservableCollection();
            RaisePropertyChanged(nameof(MaskObjects));

            // The base class handles the same results only after MaskObjects is populated.
            base.OnAiMaskingReceived(maskingObjects);

            _performanceLogger.WriteLogEnd(TypeName);
        }

        private AIMaskObjectViewModel CreateMaskObject(AIMaskingObject maskingObject)
        {
            return new AIMaskObjectViewModel(_composerStorage, _instrumentStorage, _uiController, _brushHistoryManager, maskingObject);
        }

        protected override void ResetTabState()
        {
            // Only the items' flags change; the collection instance stays the same.
            MaskObjects.ForEachNullSafe(x => x.IsChecked = false);
            RaisePropertyChanged(nameof(MaskObjects));
        }

        private void OnLocalHistoryStepChanged(LocalHistoryStepEventArgs e)
        {
            // Stays null unless the args are masking history args that hold an entry for this
            // tab's Type.
            IReadOnlyList<AIMaskingObject> actualObjects = null;

            (e as MaskingLocalHistoryStepEventArgs)?.MaskingObjects?.TryGetValue(Type, out actualObjects);

            // Each item is checked exactly when its object is in the step's list. For example,
            // with items A, B and C and a step that lists only B, B ends up checked and A and C
            // unchecked; with no matching entry, all three are unchecked.
            MaskObjects?.ForEachNullSafe(x => x.IsChecked = actualObjects?.Contains(x.MaskingObject) ?? false);
        }

        protected override void CleanPreviousResults()
        {
            // Cleared to null rather than emptied, so code reading MaskObjects has to allow for
            // null, as the history handler does with ?.
            MaskObjects = null;
            RaisePropertyChanged(nameof(MaskObjects));

            base.CleanPreviousResults();
        }
    }
}
