/*
 * Backs one AI masking object toggle. The bound command receives a nullable checked state. True
 * adds the object's mask to the current image composer, records a history operation and sends
 * analytics. False removes the mask and records a removal operation. Both cases write a
 * performance log entry first and then copy the state into IsChecked. Null skips all of that, but
 * the filter-mask-changed notification is raised for every call. Content holds the translated
 * description of the masking object.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Interfaces.Masking;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Prism.Commands;

namespace Luminar5.UI.Models.RightPanel
{
    public abstract class BaseMaskObjectViewModel : ObservableItem
    {
        /// <summary>
        /// Effect name handed to the performance logger for every add or remove.
        /// </summary>
        private const string MaskName = "AIMask";

        private readonly MaskingType _maskingType;
        private readonly IImageComposerStorage _composerStorage;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IUIController _uiController;
        private readonly IBrushHistoryManager _brushHistoryManager;

        private DelegateCommand<bool?> _maskCommand;
        
        private bool _isChecked;

        public AIMaskingObject MaskingObject { get; }
        public string Content { get; }

        /// <summary>
        /// Created on first access and reused on later reads.
        /// </summary>
        public DelegateCommand<bool?> Command => _maskCommand ??= new DelegateCommand<bool?>(MaskCommandExecute);

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        public BaseMaskObjectViewModel(MaskingType type, IImageComposerStorage composerStorage, ICurrentInstrumentStorage instrumentStorage, IUIController uiController,
                                       IBrushHistoryManager brushHistoryManager, AIMaskingObject maskingObject)
        {
            _maskingType = type;
            _composerStorage = composerStorage;
            _instrumentStorage = instrumentStorage;
            _uiController = uiController;
            _brushHistoryManager = brushHistoryManager;
            MaskingObject = maskingObject;
            // Translated once here, so Content keeps the text chosen at construction.
            Content = MaskingObject.GetDescription().Translate();
        }

        /// <summary>
        /// Order is composer, then history, then analytics; when no composer is current, the
        /// history operation and analytics event are still produced.
        /// </summary>
        protected virtual void AddObjectMask()
        {
            _composerStorage.CurrentImageComposer?.AddObjectMask(MaskingObject);
            _brushHistoryManager.AddMaskingObjectOperation(_maskingType, MaskingObject);
            SendAnalytics();
        }

        protected virtual void SendAnalytics()
        {
            // Sends the untranslated description, unlike Content, which holds the translated one.
            _instrumentStorage.CurrentInstrument.SendAnalyticsEvent(AnalyticsEventsEnum.used_mask_type, MaskingObject.GetDescription());
        }

        private void TakeAwayObjectMask()
        {
            // Mirrors AddObjectMask for removal, but sends no analytics.
            _composerStorage.CurrentImageComposer?.TakeAwayObjectMask(MaskingObject);
            _brushHistoryManager.AddRemoveMaskingObjectOperation(_maskingType, MaskingObject);
        }

        /// <summary>
        /// Example: true adds the mask and sets IsChecked to true, false removes it and sets
        /// IsChecked to false, and null only raises the mask-changed notification.
        /// </summary>
        private void MaskCommandExecute(bool? isChecked)
        {
            if (isChecked != null)
            {
                WriteLog();
                if (isChecked.Value)
                {
                    AddObjectMask();
                }
                else
                {
                    TakeAwayObjectMask();
                }
                // Set after the add or remove, from the argument, so it follows the command even
                // when no composer was current.
                IsChecked = isChecked.Value;
            }
            // Outside the null check, so a null argument still notifies listeners.
            _uiController.RaiseFilterMaskChanged();
        }

        private void WriteLog()
        {
            // If the factory returns null, nothing is logged and no error occurs.
            LoggersFactory.CreatePerformanceLogger()?.WriteEffectLog(MaskName, MaskingObject.ToString());
        }
    }
}
