/*
 * Backs one template tile in the right panel. It mirrors the template model's selection, favorite,
 * name, preview and amount into bindable properties, and turns the tile's commands into calls on
 * that model. The constructor copies the model's state and subscribes to six model events and two
 * aggregator events. It then starts two loads without awaiting them: the template thumbnail and
 * the original-image preview, whose results reach the UI through the dispatcher. Amount is kept as
 * a whole number from 1 to 100 in the UI and is converted to a 0–1 float whenever it is passed to
 * the model. Derived classes supply the apply and favorite analytics.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Core.Images.Base;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Tasks;
using Common.Infrastructure.Tasks.Events.EventArgs;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Settings.Freemium;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Constants;
using Luminar5.UI.Helpers;
using Luminar5.UI.Helpers.Export;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Prism.Commands;
using Prism.Events;
using Unity;
using Common.Infrastructure.ImageProcessing;
using Luminar.DAM.Core.Enums;
using Luminar.UI.Events;
using Common.ImageProcessing;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Base
{
    public abstract class BaseTemplateViewModel : BaseTemplateActionsViewModel, ITemplateViewModel, IDisposable
    {
        /// <summary>
        /// Full strength on the UI scale. Selecting a template resets Amount to this value, and
        /// typed input is clamped to it.
        /// </summary>
        public const int DefaultAmount = 100;

        /// <summary>
        /// Full strength on the model's 0–1 scale. Reset uses it to preview, and rename uses it to
        /// build the preset settings.
        /// </summary>
        public const float MiplDefaultAmount = 1f;
        
        private bool _isSelected;

        #region Commands

        private DelegateCommand? _applyCommand;
        private DelegateCommand? _amountCommand;
        private DelegateCommand? _previewAmountCommand;
        private DelegateCommand? _amountTextBoxChangedCommand;
        private ICommand? _favoriteCommand;
        private DelegateCommand? _resetCommand;
        private ICommand? _mouseEnterCommand;
        private ICommand? _mouseLeaveCommand;
        private ICommand? _mouseClickCommand;

        #endregion

        private bool _isFavorite;
        private int _amount;
        private string? _valueStr;
        private bool _isPreviewExist;
        private IImageControl? _image;
        private IImageControl? _originalImage;

        private readonly IDispatcher _dispatcher;
        private readonly ITemplatesCreator _templatesCreator;
        private readonly ITemplateAnalyticsHelper _templateAnalyticsHelper;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IPresetsHandler _presetHandler;
        private readonly ILicenseChecker _licenseChecker;
        private readonly ITemplateDialog _templateDialog;
        private readonly IPreviewImageFactory _previewImageFactory;
        private readonly IPreviewManager _previewManager;
        private readonly IPerformanceLogger _logger;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        
        /// <summary>
        /// Supplies the token for the original-preview request. It is replaced on every
        /// selected-image change, so a request started for the previous image gets a cancelled
        /// token.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private DateTime _creationDate;
        private DateTime _addToFavoritesDate;
        private double _favoritesOrder;
        private double _presetOrder;

        protected abstract void SendApplyAnalytics();
        protected abstract void SendFavoriteAnalytics(bool isFavorite);
        
        public INewTemplateModel Model { get; }

        public IImageControl? Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        public IImageControl? OriginalImage
        {
            get => _originalImage;
            private set => SetProperty(ref _originalImage, value);
        }

        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public DateTime CreationDate
        {
            get => _creationDate;
            set => SetProperty(ref _creationDate, value);
        }

        public DateTime AddToFavoritesDate
        {
            get => _addToFavoritesDate;
            set => SetProperty(ref _addToFavoritesDate, value);
        }

        public double FavoritesOrder
        {
            get => _favoritesOrder;
            set => SetProperty(ref _favoritesOrder, value);
        }

        public double PresetOrder
        {
            get => _presetOrder;
            set => SetProperty(ref _presetOrder, value);
        }

        public string? ValueAmountStr
        {
            get => _valueStr;
            set => SetProperty(ref _valueStr, value);
        }

        public bool IsPreviewExist
        {
            get => _isPreviewExist;
            set => SetProperty(ref _isPreviewExist, value);
        }
        
        public ICommand ApplyCommand => _applyCommand ?? (_applyCommand = new DelegateCommand(ApplyCommandExecute));
        
        public ICommand FavoriteCommand => _favoriteCommand ??= new DelegateCommand<object>(OnSetFavorite);
        
        public DelegateCommand ResetCommand => _resetCommand ?? (_resetCommand = new DelegateCommand(OnResetCommandExecute));
        
        public DelegateCommand AmountCommand => _amountCommand ?? (_amountCommand = new DelegateCommand(OnAmount));
        
        public DelegateCommand AmountTextBoxChangedCommand => _amountTextBoxChangedCommand ??= new DelegateCommand(OnAmountTextBoxChanged);
        
        public DelegateCommand PreviewAmountCommand => _previewAmountCommand ?? (_previewAmountCommand = new DelegateCommand(OnPreviewAmount));

        public ICommand MouseEnterCommand => _mouseEnterCommand ??= new DelegateCommand(OnEnterPreviewMode);
        
        public ICommand MouseClickCommand => _mouseClickCommand ??= new DelegateCommand(OnTemplateTextMouseClick);

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            private set => SetProperty(ref _isFavorite, value);
        }

        public event Action<BaseTemplateViewModel>? IsFavoriteChanged;

        /// <summary>
        /// True only for XMembership templates when the license checker reports no membership.
        /// OnUpdateTemplates re-raises its change notification, so bindings read it again.
        /// </summary>
        public bool IsLocked => Model.TemplateType == TemplateType.XMembership && (!_licenseChecker.IsMembership);

        protected BaseTemplateViewModel(
            INewTemplateModel model, 
            IDispatcher dispatcher, 
            ITemplateDialog templateDialog,
            ITemplatesCreator templatesCreator,
            ITemplateAnalyticsHelper templateAnalyticsHelper,
            IImageComposerStorage composerStorage,
            IPresetsHandler presetHandler,
            ILicenseChecker licenseChecker,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IPreviewImageFactory previewImageFactory,
            IPreviewManager previewManager)
            : base(templateDialog)
        {
            Model = model;
            _dispatcher = dispatcher;
            _templatesCreator = templatesCreator;
            _templateAnalyticsHelper = templateAnalyticsHelper;
            _composerStorage = composerStorage;
            _presetHandler = presetHandler;
            _licenseChecker = licenseChecker;
            _templateDialog = templateDialog;
            _previewImageFactory = previewImageFactory;
            _previewManager = previewManager;
            _logger = LoggersFactory.CreatePerformanceLogger();

            IsSelected = model.IsSelected;
            IsFavorite = model.IsFavorite;

            model.SelectionChanged += OnSelectionChanged;
            model.IsFavoriteChanged += OnIsFavoriteChanged;
            model.NameChanged += OnNameChanged;
            model.UpdateTemplates += OnUpdateTemplates;
            model.PreviewExistsChanged += OnPreviewExistsChanged;
            model.AmountChanged += OnAmountChanged;

            CreationDate = model.CreationDate;
            AddToFavoritesDate = model.AddToFavoritesDate;
            FavoritesOrder = model.FavoritesOrder;
            PresetOrder = model.PresetOrder;

            // This must be created before UpdateOriginalImage runs, because that method reads the
            // token at the moment it is called.
            _cancellationTokenSource = new CancellationTokenSource();
            // The call is not awaited. The fetched preview is assigned later on the dispatcher.
            UpdateOriginalImage().FreeContext();

            EventContainer.EventInstance.EventAggregator
                .GetEvent<SelectedImageModelChanged>()
                .Subscribe(OnSelectedImageModelChanged);
            
            EventContainer.EventInstance.EventAggregator
                .GetEvent<Common.Core.Events.DocumentEvents.EditingEnabledChanged>()
                .Subscribe(OnEditingEnabledChanged, ThreadOption.UIThread, false);

            _freemiumFeatureHelper = freemiumFeatureHelper;

            // The thumbnail is fetched in the background, so Image stays null until the dispatcher
            // assigns it.
            InitAsync().DontAwait();
        }

        protected virtual void OnTemplateTextMouseClick()
        {
            ApplyCommandExecute();
        }

        /// <summary>
        /// The gates are checked in a fixed order. A locked template opens the shop and a promo
        /// template opens the marketplace shop, and neither is applied. Only after both checks does
        /// the freemium gate run, followed by selection of the model.
        /// </summary>
        private void ApplyCommandExecute()
        {
            if (IsLocked)
            {
                Model.GoToShop();
                return;
            }

            if (Model.IsPromo)
            {
                Model.GoToMarketplaceShop();
                return;
            }

            // The freemium gate applies only when the template is not already selected, so
            // re-applying the selected template uses no attempt. A missing composer makes the
            // comparison false and skips the gate, as does a tutorial image.
            if (_freemiumFeatureHelper.IsFreemium && !Model.IsSelected)
            {
                if (_composerStorage.CurrentImageComposer?.IsImageTutorial == false)
                {
                    var availableCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumFeatures.Template);
                    // With no attempts left, accepting the upgrade dialog shows the upgrade and
                    // still goes on to apply the template, while declining it stops here.
                    // Otherwise one attempt is consumed before the template is applied.
                    if (availableCount <= 0)
                    {
                        if (_templateDialog.UpgradeDialog())
                        {
                            _freemiumFeatureHelper.ShowUpgrade();
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumFeatures.Template);
                    }
                }
            }

            // Both render timers start before Model.Select, so they measure the rendering that
            // selection triggers.
            _logger.WriteRenderLowLogStart("ApplyPresetLowRes", true);
            _logger.WriteRenderHighLogStart("ApplyPresetHiRes", true);

            Model.Select();

            SendApplyAnalytics();
        }

        /// <summary>
        /// A name rejected by HasText returns false without showing any dialog. A failed save shows
        /// the generic error dialog and also returns false.
        /// </summary>
        protected async Task<bool> SaveTemplateAsync(string name)
        {
            var result = false;

            if (name.HasText())
            {
                result = await SaveCurrentTemplateAsNewAsync(name).FreeContext();

                if (!result)
                {
                    TemplateDialog.SomethingWentWrongDialog();
                }
            }

            return result;
        }

        protected void SendAnalytics(AnalyticsEventsEnum analyticEvent, string name)
        {
            _templateAnalyticsHelper.SendAnalytics(analyticEvent, name);
        }

        public void UpdateUserPresetOrder(double order)
        {
            Model.UpdateUserPresetOrder(order);
            PresetOrder = order;
        }

        public void UpdateFavoriteOrder(double order)
        {
            Model.UpdateFavoriteOrder(order);
            FavoritesOrder = order;
        }

        /// <summary>
        /// A null result from the creator counts as failure. Exceptions are logged and also
        /// reported as false, so callers only ever see a bool.
        /// </summary>
        private async Task<bool> SaveCurrentTemplateAsNewAsync(string name)
        {
            try
            {
                return await _templatesCreator.CreateNewTemplateAsync(name, Model.LazyImage).FreeContext() != null;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Waits for the model's lazy thumbnail without keeping the context, then posts the
        /// assignment to the dispatcher.
        /// </summary>
        private async System.Threading.Tasks.Task InitAsync()
        {
            var image = await Model.LazyImage.GetAsync().FreeContext();
            
            _dispatcher.BeginInvoke(()=> Image = image);
        }

        private void OnIsFavoriteChanged(bool isFavorite)
        {
            IsFavorite = isFavorite;
            IsFavoriteChanged?.Invoke(this);
        }

        /// <summary>
        /// Selection updates always go through the dispatcher before they touch the bound
        /// properties.
        /// </summary>
        private void OnSelectionChanged(bool isSelected)
        {
            _dispatcher.BeginInvoke(() => Update(isSelected));
        }

        /// <summary>
        /// Selecting resets the strength to 100 and the text to "100". Deselecting leaves the last
        /// amount as it was.
        /// </summary>
        private void Update(bool isSelected)
        {
            IsSelected = isSelected;

            if (IsSelected && Model != null)
            {
                Amount = DefaultAmount;
                ValueAmountStr = Amount.ToString();
            }
        }

        private void OnNameChanged(string newName)
        { 
            _dispatcher.BeginInvoke(() => Name = newName);
        }

        private void OnSetFavorite(object param)
        {
            if (param is bool bFavorite)
            {
                Model.SetFavorite(bFavorite);
                SendFavoriteAnalytics(bFavorite);
            }
        }

        private void OnUpdateTemplates()
        {
            RaisePropertyChanged(nameof(IsLocked));
        }

        /// <summary>
        /// The preview-ready flag is always forwarded to the model. The thumbnail is replaced only
        /// for a fresh preview, not for a change of amount. If the model returns no preview image,
        /// Image becomes null.
        /// </summary>
        private void OnPreviewExistsChanged(PresetSettings? presetSettings, bool previewExists, bool isAmountChange)
        {
            IsPreviewExist = previewExists;
            Model.SetIsPreviewReady(presetSettings, IsPreviewExist);

            if (IsPreviewExist && !isAmountChange)
            {
                var image = Model.GetPresetPreviewImage(presetSettings)?.UniformImage;
                
                _dispatcher.BeginInvoke(() => Image = image);
            }
        }

        /// <summary>
        /// The order is: reset the composer's preset, preview this template at full strength for
        /// the current image, then deselect the model. A missing composer passes a null image id.
        /// </summary>
        private void OnResetCommandExecute()
        {
            _composerStorage.CurrentImageComposer?.ResetPreset();
            Model.UpdatePreviewAmount(_composerStorage.CurrentImageComposer?.ImageGuid, CancellationToken.None, MiplDefaultAmount);
            Model.IsSelected = false;
        }

        /// <summary>
        /// Commits the slider value to the model. For example, Amount 45 sends 0.45f and sets the
        /// text to "45".
        /// </summary>
        private void OnAmount()
        {
            ValueAmountStr = Amount.ToString();
            Model.UpdateAmount(GetConvertedToMiplAmount());
        }
        
        /// <summary>
        /// Out-of-range or unparsable text is corrected both in the text box and in Amount. For
        /// example, "abc" fails to parse and leaves value at 0, so it becomes 1. "0" and "-5"
        /// become 1, and "150" becomes 100.
        /// </summary>
        private void OnAmountTextBoxChanged()
        {
            if (!int.TryParse(ValueAmountStr, out var value) || value <= 0 || value > DefaultAmount)
            {
                value = value <= 1 ? 1 : DefaultAmount;
                ValueAmountStr = value.ToString();
            }

            Amount = value;
            Model.UpdateAmount(GetConvertedToMiplAmount());
        }

        /// <summary>
        /// Unlike OnAmount, this only previews the strength for the current image and commits
        /// nothing.
        /// </summary>
        private void OnPreviewAmount()
        {
            ValueAmountStr = Amount.ToString();
            Model.UpdatePreviewAmount(_composerStorage.CurrentImageComposer?.ImageGuid, CancellationToken.None, GetConvertedToMiplAmount());
        }

        protected virtual void OnEnterPreviewMode()
        {
            Model.EnterPreviewMode();
        }

        /// <summary>
        /// The preset is identified by its settings at full strength. The model's name is updated
        /// only when the handler reports success.
        /// </summary>
        public override bool RenameTemplate(string newName)
        {
            var result = _presetHandler.RenamePreset(Model.GetPresetSettings(MiplDefaultAmount), newName);
            if (result)
            {
                Model.UpdateName(newName);
            }

            return result;
        }

        /// <summary>
        /// For example, Amount 75 becomes 0.75f.
        /// </summary>
        private float GetConvertedToMiplAmount()
        {
            return Amount / 100.0f;
        }

        /// <summary>
        /// The cast truncates toward zero. For example, 0.555f gives 55.5, which becomes 55.
        /// </summary>
        private int GetConvertedFromMiplAmount(float amount)
        {
            return (int)(amount * 100);
        }

        /// <summary>
        /// Called when the model reports a new 0–1 amount. It keeps both Amount and its text in
        /// step, for example 0.3f gives 30 and "30".
        /// </summary>
        public void OnAmountChanged(float scaledAmount)
        {
            Amount = GetConvertedFromMiplAmount(scaledAmount);
            ValueAmountStr = Amount.ToString();
        }

        /// <summary>
        /// Subscribed on the UI thread. Enabling editing reloads the original preview, and
        /// disabling it clears the preview.
        /// </summary>
        private async void OnEditingEnabledChanged(bool isEnabled)
        {
            if (isEnabled)
            {
                await UpdateOriginalImage();
            }
            else
            {
                ResetOriginal();
            }
        }

        /// <summary>
        /// Clears the shown original and cancels any pending request. It does not start a new load;
        /// that happens when editing is enabled again.
        /// </summary>
        private void OnSelectedImageModelChanged(SelectedImageChangedParameters parameters)
        {
            ResetOriginal();

            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Requests the 120-size original preview with the current token. A null result or a
        /// missing preview sets OriginalImage to null.
        /// </summary>
        private async Task UpdateOriginalImage()
        {
            var image = await _previewManager
                .GetOriginalPreviewAsync(PreviewSizeEnum.Preview_120, _cancellationTokenSource.Token);

            _dispatcher.BeginInvoke(SetOriginalImage);
            
            void SetOriginalImage()
            {
                OriginalImage = image?.Preview?.UniformImage;
            }
        }

        private void ResetOriginal()
        {
            _dispatcher.BeginInvoke(() => OriginalImage = null);
        }

        /// <summary>
        /// Detaches the selection and favorite handlers from the model and drops every subscriber
        /// of IsFavoriteChanged.
        /// </summary>
        public virtual void Dispose()
        {
            Model.SelectionChanged -= OnSelectionChanged;
            Model.IsFavoriteChanged -= OnIsFavoriteChanged;
            IsFavoriteChanged = null;

            GC.SuppressFinalize(this);
        }
    }
}
