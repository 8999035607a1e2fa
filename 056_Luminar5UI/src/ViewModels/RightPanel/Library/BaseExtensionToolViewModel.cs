/*
 * Drives a collapsible extension panel in the library's right panel. Collapse state follows the
 * view's animation started and finished commands, is saved to common settings under the
 * untranslated extension name, and is restored through SetIsCollapsed without animation. The class
 * also follows the active catalog's node navigator: it disables the extension while the current
 * node is the trash, lost edits or a mobile node, and it moves that subscription whenever the main
 * container switches catalogs. Derived classes supply the icon, the shadow colour, drop handling
 * and the discovered-state logic. The description info is fetched from the provider by extension
 * type once and then cached.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.Settings;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models.Nodes;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Windows;
using LocalizeTranslatorExtension = Common.Localizer.Helpers.TranslatorExtension;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    public abstract class BaseExtensionToolViewModel : ObservableItem
    {
        private readonly ICommonSettings _commonSettings;
        private readonly MainContainer _mainContainer;

        protected readonly IPathsProvider _pathsProvider;
        private readonly IDescriptionInfoProvider _descriptionInfoProvider;

        private bool _isCollapsed;
        /// <summary>
        /// True only once a collapse animation has ended while no expand was in progress; cleared
        /// when an expand starts, or when the view loads with the panel expanded.
        /// </summary>
        private bool _isCollapsedWithAnimationCompleted;

        private DelegateCommand _collapseFinishedCommand;
        private DelegateCommand _expandFinishedCommand;
        private DelegateCommand _expandStartedCommand;
        private DelegateCommand _collapseStartedCommand;
        private DelegateCommand<DragEventArgs> _dropCommand;
        private DelegateCommand _loadedCommand;
        private DelegateCommand _expandHeaderMouseDownCommand;
        private DelegateCommand _openLinkCommand;
        protected string _extensionName;
        protected ExtensionType _extensionType;
        private bool _isExtensionDisabled;
        private bool _isAnimationNotNeeded;
        private IDescriptionInfo _descriptionInfo;
        private bool _isShowLearnMore;
        /// <summary>
        /// Starts true so a collapse that finishes before any expand has begun still counts as
        /// complete; ExpandStarted sets it false until ExpandFinished arrives.
        /// </summary>
        private bool _isExpandFinished = true;

        public abstract string IconPath { get; }

        public abstract string ShadowColor { get; }

        public string ExtensionName => LocalizeTranslatorExtension.Translate(_extensionName);

        /// <summary>
        /// Fetched from the provider on first read and then cached, so the _extensionType held at
        /// that moment decides the result; later changes to _extensionType are not picked up.
        /// </summary>
        public IDescriptionInfo DescriptionInfo => _descriptionInfo ?? (_descriptionInfo = GetDescriptionInfo());

        public bool IsShowLearnMore
        {
            get => _isShowLearnMore;
            set => SetProperty(ref _isShowLearnMore, value);
        }

        /// <summary>
        /// True only when the description has both a non-empty hint and a non-empty link; a null
        /// description gives false.
        /// </summary>
        public bool HasInfo => GetHasInfo();

        public bool IsCollapsed
        {
            get => _isCollapsed;
            set => SetProperty(ref _isCollapsed, value);
        }

        public bool IsAnimationNotNeeded
        {
            get => _isAnimationNotNeeded;
            set => SetProperty(ref _isAnimationNotNeeded, value);
        }

        public bool IsCollapsedWithAnimationCompleted
        {
            get => _isCollapsedWithAnimationCompleted;
            private set => SetProperty(ref _isCollapsedWithAnimationCompleted, value);
        }

        public bool IsExtensionDisabled
        {
            get => _isExtensionDisabled;
            set => SetProperty(ref _isExtensionDisabled, value);
        }

        public DelegateCommand ExpandStartedCommand => _expandStartedCommand ?? (_expandStartedCommand = new DelegateCommand(OnExpandStartedCommand));

        public DelegateCommand CollapseStartedCommand => _collapseStartedCommand ?? (_collapseStartedCommand = new DelegateCommand(OnCollapseStartedCommand));

        public DelegateCommand LoadedCommand => _loadedCommand ?? (_loadedCommand = new DelegateCommand(OnLoadedCommand));

        public DelegateCommand ExpandHeaderMouseDownCommand => _expandHeaderMouseDownCommand ?? (_expandHeaderMouseDownCommand = new DelegateCommand(OnMouseDownCommand));

        public DelegateCommand ExpandFinishedCommand => _expandFinishedCommand ?? (_expandFinishedCommand = new DelegateCommand(OnExpandFinishedCommand));

        public DelegateCommand CollapseFinishedCommand => _collapseFinishedCommand ?? (_collapseFinishedCommand = new DelegateCommand(OnCollapseFinishedCommand));

        public DelegateCommand<DragEventArgs> DropCommand => _dropCommand ?? (_dropCommand = new DelegateCommand<DragEventArgs>(OnDropCommand));

        public DelegateCommand OpenLinkCommand => _openLinkCommand ?? (_openLinkCommand = new DelegateCommand(OnOpenLinkExecute));

        protected BaseExtensionToolViewModel(ICommonSettings commonSettings, MainContainer mainContainer, IPathsProvider pathsProvider,
            IApplicationInfo applicationInfo, IDescriptionInfoProvider descriptionInfoProvider)
        {
            _commonSettings = commonSettings;
            _mainContainer = mainContainer;
            _pathsProvider = pathsProvider;
            _descriptionInfoProvider = descriptionInfoProvider;
            // The learn-more option is hidden in the Chinese edition.
            IsShowLearnMore = !applicationInfo.IsChineseVersion;

            // Catalog switches move the node-navigator handler: it is dropped when a change starts
            // and attached to the new catalog once the change ends.
            mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
            mainContainer.CatalogChanged += OnCatalogChanged;
            // Attaches to whichever catalog is current at construction; if there is none, the
            // handler is attached only after a later CatalogChanged.
            SubscribeContainerEvents();
        }

        public abstract void UpdateIsDiscovered();

        public abstract void OnDropCommand(DragEventArgs e);

        public abstract void SetIsDiscovered();

        /// <summary>
        /// Reflecting forces the panel open with animation enabled; passing false leaves the
        /// current state untouched.
        /// </summary>
        public virtual void SetIsReflecting(bool isReflecting)
        {
            if (isReflecting)
            {
                IsAnimationNotNeeded = false;
                IsCollapsed = false;
            }
        }

        private bool GetHasInfo()
        {
            if (!string.IsNullOrEmpty(DescriptionInfo?.Hint))
            {
                return !string.IsNullOrEmpty(DescriptionInfo?.Link);
            }

            return false;
        }

        public IDescriptionInfo GetDescriptionInfo()
        {
            return _descriptionInfoProvider.GetDescriptionInfo(_extensionType);
        }

        private void OnCollapseFinishedCommand()
        {
            // A collapse that ends while an expand has started but not finished is not reported as
            // complete, so the panel isn't marked collapsed in the middle of expanding.
            if (_isExpandFinished)
            {
                IsCollapsedWithAnimationCompleted = true;
            }

            // Saved after the animation so the stored entry matches IsCollapsed at that moment.
            SaveExtensionExpandedStates();
        }

        private void OnExpandFinishedCommand()
        {
            _isExpandFinished = true;
        }

        /// <summary>
        /// Clears every collapse flag and marks the extension discovered before saving, so the
        /// persisted state is expanded.
        /// </summary>
        protected virtual void OnExpandStartedCommand()
        {
            _isExpandFinished = false;
            IsAnimationNotNeeded = false;
            IsCollapsed = false;
            IsCollapsedWithAnimationCompleted = false;
            SetIsDiscovered();
            SaveExtensionExpandedStates();
        }

        private void OnCollapseStartedCommand()
        {
            IsCollapsed = true;
        }

        private void OnLoadedCommand()
        {
            ResetIsCollapsedWithAnimationCompleted();
        }

        private void ResetIsCollapsedWithAnimationCompleted()
        {
            // Only an expanded panel clears the flag; a collapsed panel keeps its completed state
            // across reloads.
            if (!_isCollapsed)
            {
                IsCollapsedWithAnimationCompleted = false;
            }
        }

        private void OnMouseDownCommand()
        {
            // Toggling only flips IsCollapsed; saving happens in the animation start and finish
            // handlers, not here.
            IsCollapsed = !IsCollapsed;
        }

        /// <summary>
        /// Keyed by the raw _extensionName, not the translated ExtensionName, so the saved state
        /// does not depend on the UI language.
        /// </summary>
        public void SaveExtensionExpandedStates()
        {
            if (IsCollapsed)
            {
                _commonSettings.AddCollapsedExtension(_extensionName);
            }
            else
            {
                _commonSettings.DeleteCollapsedExtension(_extensionName);
            }
        }

        public void SetIsCollapsed(IReadOnlySet<string> collapsedExtensions)
        {
            // Restoring from settings skips the animation; a set that contains this extension's
            // name leaves it collapsed, and any other set leaves it expanded.
            IsAnimationNotNeeded = true;
            IsCollapsed = collapsedExtensions.Contains(_extensionName);
        }

        private void NodeNavigatorOnCurrentNodeChanged(CatalogNodeModel node)
        {
            // Disabled when the navigator reports trash or lost edits as current, or when the new
            // node is a mobile node; the node argument is used only for that type check.
            IsExtensionDisabled = _mainContainer.Current.NodeManager.NodeNavigator.IsCurrentNodeTrash
                || _mainContainer.Current.NodeManager.NodeNavigator.IsCurrentNodeLostEdits
                || node is LuminarMobileNodeModel;
        }

        private void OnCatalogChangingStarted()
        {
            UnsubscribeContainerEvents();
        }

        private void OnCatalogChanged()
        {
            // Unsubscribing first keeps a single handler even when Current did not change or the
            // changing-started event was not seen.
            UnsubscribeContainerEvents();
            SubscribeContainerEvents();
        }

        private void UnsubscribeContainerEvents()
        {
            // With no catalog loaded there is nothing to detach.
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged -= NodeNavigatorOnCurrentNodeChanged;
            }
        }

        private void SubscribeContainerEvents()
        {
            if (_mainContainer.Current != null)
            {
                _mainContainer.Current.NodeManager.NodeNavigator.CurrentNodeChanged += NodeNavigatorOnCurrentNodeChanged;
            }
        }

        private void OnOpenLinkExecute()
        {
            // Opens the description link; without a description, a null link is passed on.
            UrlManager.OpenUrl(DescriptionInfo?.Link, false, true);
        }
    }
}
