using System;
using System.Collections.ObjectModel;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Prism.Commands;
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Converters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Common.Settings;
using Common.Settings.Freemium;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Common.Settings.FeaturesDiscoverability;
using Common.MVVM;
using Common.Web.Interfaces;
using Newtonsoft.Json;
using Common.Infrastructure.Attributes;
using Common.Infrastructure.Helpers;

using static Common.Infrastructure.Logics.Special.AnalyticsEventsEnum;
using static Common.Localizer.Helpers.TranslatorExtension;

namespace Luminar.Filters.ViewModels.Base
{
    /// <summary>
    /// Base for every tool panel. Combines collapse and expand behaviour with tab switching,
    /// favourites, shortcuts, discoverability badges and freemium attempt counts. Subclasses supply
    /// the filter state and the analytics sending.
    /// </summary>
    public abstract class BaseInstrumentViewModel : CollapsibleViewModel, IInstrument
    {
        /// <summary>
        /// Masking Tab index
        /// </summary>
        protected const int MaskTabIndex = 2;

        /// <summary>
        /// Starts at 0, so the first tab change always reports 0 as the previous index.
        /// </summary>
        private int _currentTabIndex;

        /// <summary>
        /// Instrument model
        /// </summary>
        protected readonly IInstrumentModel cr;

        /// <summary>
        /// Stores the favourite tools by the FilterType name, so renaming an enum member drops it
        /// from saved favourites.
        /// </summary>
        private readonly ICommonSettings _commonSettings;
        private readonly IFeaturesDiscoverabilityHelper _featuresDiscoverabilityHelper;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private IDescriptionInfo _descriptionInfo;

        /// <summary>
        /// Displayed name
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// If filter is available
        /// </summary>
        public abstract bool IsAccessible { get; }
        /// <summary>
        /// If filter is applicable to selected image
        /// </summary>
        public abstract bool IsFilterApplicable { get; }

        /// <summary>
        /// If filter is Changed
        /// </summary>
        public abstract bool IsFilterChanged { get; }
        /// <summary>
        /// If Filter Efftects are Changed
        /// </summary>
        public abstract bool IsFilterEfftectsChanged { get; }

        /// <summary>
        /// If filter is enabled
        /// </summary>
        public abstract bool IsFilterEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// If Masking is visible
        /// </summary>
        public abstract bool IsMaskingVisible { get; }

        /// <summary>
        /// If menu is visible
        /// </summary>
        public abstract bool IsMenuVisible { get; }

        /// <summary>
        /// Mask always enabled
        /// </summary>
        public virtual bool IsMaskingAlwaysEnabled => false;

        /// <summary>
        /// If Remove Edit is visible
        /// </summary>
        public abstract bool IsRemoveEditVisible { get; }

        /// <summary>
        /// Filter items
        /// </summary>
        public abstract ObservableCollection<IFilterItem> Items { get; }

        /// <summary>
        /// Group Identifier
        /// </summary>
        public string GroupIdentifier
        {
            get;
            set;
        }

        /// <summary>
        /// Filter added to Favorites
        /// </summary>
        public bool IsFavorite
        {
            get;
            set;
        }

        /// <summary>
        /// Filter has shortcut
        /// </summary>
        public bool HasShortcut
        {
            get;
            private set;
        }

        /// <summary>
        /// Filter's shortcut key
        /// </summary>
        public string ShortcutKey
        {
            get;
            private set;
        }

        /// <summary>
        /// Filter's shortcut modifier
        /// </summary>
        public string ShortcutModifier
        {
            get;
            private set;
        }

        /// <summary>
        /// If filter is in Lite Version
        /// </summary>
        public virtual bool IsFilterInLiteVersion => false;

        /// <summary>
        /// If lock edit is visible
        /// </summary>
        public virtual bool IsLockEditVisible => false;

        /// <summary>
        /// If filter is not visible
        /// </summary>
        public virtual bool IsFilterNotVisible => false;
        
        /// <summary>
        /// If quick compare button is visible
        /// </summary>
        public virtual bool IsQuickCompareVisible => true;

        /// <summary>
        /// If Quick Compare is active
        /// </summary>
        public virtual bool IsQuickCompare { get; set; }

        /// <summary>
        /// Not raised by its setter; callers change it and then call RaiseIconColorChanged.
        /// </summary>
        public string IconColor { get; set; }

        /// <summary>
        /// If tool is paid
        /// </summary>
        public bool IsPaidTool { get; set; }

        /// <summary>
        /// Additional filter info like link and hint
        /// </summary>
        public bool HasInfo => GetHasInfo();

        /// <summary>
        /// Adjustments tab header
        /// </summary>
        public virtual string AdjustmentsTabHeader => Translate("Adjustments");

        /// <summary>
        /// Identifies if mask tool should display indicator that we are in Raw mode
        /// </summary>
        public virtual bool IsIndicateRawMode => false;

        /// <summary>
        /// Identifies if mask tool should display indicator that we are in Pro mode
        /// </summary>
        public virtual bool IsIndicateProMode => false;

        /// <summary>
        /// Identifies if mask tool should display indicator that we are in Raw edit
        /// </summary>
        public virtual bool IsIndicateRawEdit => false;

        /// <summary>
        /// Returns value indicates if copy/paste mask should be displayed
        /// </summary>
        public bool IsCopyPasteMaskVisible => cr.FilterType != FilterType.Composite;

        /// <summary>
        /// Title to show in debugger
        /// </summary>
        public string DebugDisplay => FilterType.ToString();

        public FilterType FilterType { get { return cr.FilterType; } }
        /// <summary>
        /// Looked up once, on first access, and cached. A null result is not cached, so the lookup
        /// runs again on every later access until it returns a value.
        /// </summary>
        public IDescriptionInfo DescriptionInfo => _descriptionInfo ?? (_descriptionInfo = cr.GetDescriptionInfo(this.FilterType));

        /// <summary>
        /// Extra Filter Tab ViewModel
        /// </summary>
        public virtual ExtraFilterTabViewModel ExtraFilterTab => null;

        /// <summary>
        /// Tool identifier
        /// </summary>
        public virtual FreemiumTools FreemiumIdentifier { get; }

        /// <summary>
        /// Filter tab changed
        /// </summary>
        public event Action<int> OnTabChanged;

        /// <summary>
        /// Favorites changed
        /// </summary>
        public event Action<FilterType, bool> FavoritesChanged;

        #region Commands
        /// <summary>
        /// Use command
        /// </summary>
        public DelegateCommand<bool?> IsUseCommand => _isUseCommand ?? (_isUseCommand = new DelegateCommand<bool?>(IsUseCommandExecute));

        /// <summary>
        /// Delete command
        /// </summary>
        public DelegateCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new DelegateCommand(DeleteCommandExecute));

        /// <summary>
        /// Remove edit command
        /// </summary>
        public DelegateCommand RemoveEditCommand => _removeEditCommand ?? (_removeEditCommand = new DelegateCommand(RemoveEditCommandExecute));

        /// <summary>
        /// Checkout command
        /// </summary>
        public DelegateCommand CheckoutCommand => _checkoutCommand ?? (_checkoutCommand = new DelegateCommand(CheckoutCommandExecute));

        /// <summary>
        /// Quick compare command
        /// </summary>
        public DelegateCommand<bool?> FilterQuickCompareCommand => _filterQuickCompareCommand ??
                                                                   (_filterQuickCompareCommand =
                                                                       new DelegateCommand<bool?>(
                                                                           QuickCompareCommandExecute));

        /// <summary>
        /// Context menu items
        /// </summary>
        public ObservableCollection<ICommonMenuItem> ContextMenuItems => GetContextMenu();

        /// <summary>
        /// Add filter to favorites
        /// </summary>
        public DelegateCommand AddToFavoritesCommand => _addToFavoritesCommand ?? (_addToFavoritesCommand = new DelegateCommand(AddToFavoritesCommandExecute));

        /// <summary>
        /// Remove filter from favorites
        /// </summary>
        public DelegateCommand RemoveFromFavoritesCommand => _removeFromFavoritesCommand ?? (_removeFromFavoritesCommand = new DelegateCommand(RemoveFromFavoritesCommandExecute));

        /// <summary>
        /// Open link command
        /// </summary>
        public DelegateCommand OpenLinkCommand => _openLinkCommand ?? (_openLinkCommand = new DelegateCommand(OpenLinkCommandExecute));

        /// <summary>
        /// Info button command
        /// </summary>
        public DelegateCommand InfoButtonCommand => _infoButtonCommand ?? (_infoButtonCommand = new DelegateCommand(InfoButtonCommandExecute));

        /// <summary>
        /// Upgrade command
        /// </summary>
        public DelegateCommand UpgradeCommand => _upgradeCommand ?? (_upgradeCommand = new DelegateCommand(UpgradeCommandExecute));
        #endregion

        /// <summary>
        /// Current tab index
        /// </summary>
        public int CurrentTabIndex
        {
            // Setting the same index still raises OnTabChanged, because OnTabChanged is not
            // guarded by the return value of SetProperty. The tab checks and analytics therefore
            // run again.
            get => _currentTabIndex;
            set
            {
                // Captured before SetProperty overwrites the field, so handlers receive the index
                // being left. Switching from 0 to 2 passes 0 while CurrentTabIndex already reads
                // 2.
                int previousTabIndex = _currentTabIndex;
                SetProperty(ref _currentTabIndex, value);
                // Invoked without a null check. This is safe only because the constructor always
                // subscribes OnCurrentTabChanged.
                OnTabChanged(previousTabIndex);
            }
        }

        /// <summary>
        /// If filter has New Mask Features
        /// </summary>
        public virtual bool HasNewMaskFeatures
        {
            get => _hasNewMaskFeatures;
            protected set => SetProperty(ref _hasNewMaskFeatures, value);
        }

        /// <summary>
        /// Filter has been discovered
        /// </summary>
        public bool IsFilterDiscovered
        {
            // Computed lazily on first read and then cached. A feature still reported as new reads
            // as not discovered. StartExpand later flips the cached value to true.
            get => _isFilterDiscovered ??
                   (bool) (_isFilterDiscovered = !_featuresDiscoverabilityHelper.IsNew(this.GetDiscoverableFeature()));

            protected set => SetProperty(ref _isFilterDiscovered, value);
        }

        /// <summary>
        /// Identifies chinese version
        /// </summary>
        public bool IsChineseVersion
        {
            get => _isChineseVersion;
            set => SetProperty(ref _isChineseVersion, value);
        }

        /// <summary>
        /// Display learn more info
        /// </summary>
        public bool IsShowLearnMore
        {
            get => _isShowLearnMore;
            set => SetProperty(ref _isShowLearnMore, value);
        }

        /// <summary>
        /// Identifies if tool is freemium
        /// </summary>
        public bool IsFreemiumTool
        {
            // Cached after the first query, so later changes in the freemium helper's answer are
            // not seen unless the protected setter is used.
            get => _isFreemiumTool ?? (bool)(_isFreemiumTool = _freemiumFeatureHelper.IsFreemiumTool(FreemiumIdentifier));

            protected set => SetProperty(ref _isFreemiumTool, value);
        }

        /// <summary>
        /// Remaining tool attempts count
        /// </summary>
        public int RemainingAttemptsCount
        {
            get => _remainingAttemptsCount;
            set => SetProperty(ref _remainingAttemptsCount, value);
        }

        /// <summary>
        /// The helper events are subscribed here and never unsubscribed in this class, so the
        /// helper keeps every panel alive.
        /// </summary>
        protected BaseInstrumentViewModel(IInstrumentCollapser collapser, IInstrumentModel model, ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo)
            : base(collapser, model)
        {
            cr = model;
            _commonSettings = commonSettings;
            _featuresDiscoverabilityHelper = featuresDiscoverabilityHelper;
            _freemiumFeatureHelper = freemiumFeatureHelper;

            // The two flags are always opposites after construction. Learn-more is hidden exactly
            // when the Chinese version is running.
            IsChineseVersion = applicationInfo.IsChineseVersion;
            IsShowLearnMore = !applicationInfo.IsChineseVersion;

            _freemiumFeatureHelper.ToolsAttemptsCountChanged += OnAttemptsCountChanged;
            _freemiumFeatureHelper.UpdateFreemiumInfoForUser += OnUpdateFreemiumInfoForUser;

            // Must be subscribed before anything sets CurrentTabIndex, because the setter invokes
            // the event directly.
            OnTabChanged += OnCurrentTabChanged;

            // Runs in the base constructor, so it reads FilterType from the model passed in here.
            // It does not depend on any subclass field.
            InitShortcuts();
        }

        /// <summary>
        /// Get filter model
        /// </summary>
        /// <returns>Filter model</returns>
        public FilterModel GetModel() => cr as FilterModel;

        /// <summary>
        /// Set instrument default values
        /// </summary>
        public virtual void SetDefaults()
        {
        }

        /// <summary>
        /// Send event for analytics
        /// </summary>
        /// <param name="analyticsEvent">Event</param>
        public abstract void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent);

        #region Commands
        /// <summary>
        /// Execute "Delete" command
        /// </summary>
        protected abstract void DeleteCommandExecute();

        /// <summary>
        /// Process current tab index change
        /// </summary>
        protected abstract void CurrentTabChangedExecute();

        protected virtual void IsUseCommandExecute(bool? isUse)
        {
        }

        /// <summary>
        /// Execute "Remove Edit" command
        /// </summary>
        protected abstract void RemoveEditCommandExecute();

        /// <summary>
        /// Execute "Checkout" command
        /// </summary>
        protected virtual void CheckoutCommandExecute()
        {
        }

        /// <summary>
        /// Execute "Upgrade" command
        /// </summary>
        protected virtual void UpgradeCommandExecute()
        {
        }

        /// <summary>
        /// Execute "Quick Compare" command
        /// </summary>
        protected abstract void QuickCompareCommandExecute(bool? isQuickCompare);
        #endregion

        /// <summary>
        /// Returns Context menu's item collection
        /// </summary>
        /// <returns>Context menu's item collection</returns>
        public virtual ObservableCollection<ICommonMenuItem> GetContextMenu()
        {
            // A fresh collection is built on every read. This is why SetIsFavorite only raises a
            // change notification to refresh it.
            if (!IsFavorite)
            {
                return new ObservableCollection<ICommonMenuItem>
                {
                    new SelectableMenuItem(Translate("Add to Favorites"), AddToFavoritesCommand)
                };
            }

            return new ObservableCollection<ICommonMenuItem>
            {
                new SelectableMenuItem(Translate("Remove from Favorites"), RemoveFromFavoritesCommand)
            };
        }

        /// <summary>
        /// Execute Open Link command
        /// </summary>
        private void OpenLinkCommandExecute()
        {
            // A null DescriptionInfo passes a null link on to UrlManager.
            UrlManager.OpenUrl(this.DescriptionInfo?.Link, false, true);
            SendAnalyticsEvent(SendManual);
        }

        private void InfoButtonCommandExecute()
        {
            SendAnalyticsEvent(InfoShown);
        }

        /// <summary>
        /// Execute Add To Favorites command
        /// </summary>
        private void AddToFavoritesCommandExecute()
        {
            // Persists first, then updates the in-memory flag and notifies listeners.
            _commonSettings.AddFavoriteTool(this.FilterType.ToString());

            this.SetIsFavorite(true);
            // The bool passed is the previous favourite state. Adding passes false and removing
            // passes true.
            this.FavoritesChanged?.Invoke(this.FilterType, false);
        }

        /// <summary>
        /// Execute Remove From Favorites command
        /// </summary>
        private void RemoveFromFavoritesCommandExecute()
        {
            _commonSettings.DeleteFavoriteTool(this.FilterType.ToString());

            this.SetIsFavorite(false);
            // true means the tool was a favourite before this call.
            this.FavoritesChanged?.Invoke(this.FilterType, true);
        }

        private bool GetHasInfo()
        {
            // Both hint and link must be non-empty; either one missing hides the info button.
            return !string.IsNullOrEmpty(DescriptionInfo?.Hint) && !string.IsNullOrEmpty(DescriptionInfo?.Link);
        }

        public void SetIsFavorite(bool isFavorite)
        {
            this.IsFavorite = isFavorite;
            RaisePropertyChanged(nameof(this.ContextMenuItems));
        }

        public void RaiseIconColorChanged()
        {
            RaisePropertyChanged(nameof(this.IconColor));
        }

        /// <summary>
        /// Requires the model to implement IAnalyticsSender. Any other model throws an
        /// InvalidCastException here.
        /// </summary>
        protected void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData)
        {
            ((IAnalyticsSender)this.cr).SendAnalyticsEvent(analyticsEvent, additionalData);
        }

        #region Overrides
        protected override void StartExpand()
        {
            // Re-applies the current tab's navigation before the panel opens, passing 0 as the
            // previous index.
            this.CheckTabs(0);

            this.HasNewMaskFeatures = _featuresDiscoverabilityHelper.IsNew(DiscoverableFeatures.MaskingIndicator);

            // Refreshed on every expand because the attempts may have been used elsewhere while
            // the panel was collapsed.
            this.RemainingAttemptsCount = _freemiumFeatureHelper.GetToolRemainingAttemptsCount(this.FreemiumIdentifier);

            // The badge is cleared on the first expand. Marking it as seen persists this across
            // sessions, and setting the property updates the UI now.
            if (!IsFilterDiscovered)
            {
                _featuresDiscoverabilityHelper.MarkAsSeen(this.GetDiscoverableFeature());
                IsFilterDiscovered = true;
            }

            // Base is called last so that all state is ready before the collapse flag changes.
            base.StartExpand();
        }

        protected virtual DiscoverableFeatures GetDiscoverableFeature()
        {
            return DiscoverableFeatures.Undefined;
        }

        protected virtual FreemiumTools GetFreemiumTool()
        {
            return FreemiumTools.Undefined;
        }
        #endregion

        private void OnCurrentTabChanged(int previousTabIndex)
        {
            this.CheckTabs(previousTabIndex);

            this.CurrentTabChangedExecute();

            // The mask badge is cleared only when the user actually lands on the mask tab.
            if (this.HasNewMaskFeatures && this.CurrentTabIndex == MaskTabIndex)
            {
                _featuresDiscoverabilityHelper.MarkAsSeen(DiscoverableFeatures.MaskingIndicator);
                this.HasNewMaskFeatures = false;
            }
        }

        private void CheckTabs(int previousTabIndex)
        {
            // Only index 2 counts as the mask tab. Every other index is treated as an adjustments
            // tab and receives the old and new index.
            if (this.CurrentTabIndex == MaskTabIndex)
            {
                cr.NavigateToMask();
            }
            else
            {
                cr.NavigateToAdjustments(previousTabIndex, this.CurrentTabIndex);
            }
        }

        private void OnAttemptsCountChanged()
        {
            RemainingAttemptsCount = _freemiumFeatureHelper.GetToolRemainingAttemptsCount(this.FreemiumIdentifier);
        }

        /// <summary>
        /// A user change is handled by simply re-reading the attempts count for this tool.
        /// </summary>
        private void OnUpdateFreemiumInfoForUser()
        {
            OnAttemptsCountChanged();
        }

        /// <summary>
        /// Initialize filter shortcut
        /// </summary>
        private void InitShortcuts()
        {
            var type = FilterType.GetType();
            string memberInfo = FilterType.ToString();

            // Reads the ShortcutAttribute placed on the FilterType enum member. A member without
            // the attribute leaves the key and modifier null.
            var attribute = AttributeHelper.GetAttribute<ShortcutAttribute>(type.GetMember(memberInfo));
            HasShortcut = attribute != null;
            if (HasShortcut)
            {
                ShortcutKey = attribute.Key;
                ShortcutModifier = attribute.Modifier;
            }
        }

        private DelegateCommand _deleteCommand;
        private DelegateCommand _removeEditCommand;
        private DelegateCommand _checkoutCommand;
        private DelegateCommand<bool?> _filterQuickCompareCommand;
        private DelegateCommand<bool?> _isUseCommand;
        private DelegateCommand _addToFavoritesCommand;
        private DelegateCommand _removeFromFavoritesCommand;
        private DelegateCommand _openLinkCommand;
        private DelegateCommand _infoButtonCommand;
        private bool _hasNewMaskFeatures;
        private bool? _isFilterDiscovered;
        private bool? _isFreemiumTool;
        private int _remainingAttemptsCount;
        private DelegateCommand _upgradeCommand;
        private bool _isChineseVersion;
        private bool _isShowLearnMore;
    }
}
