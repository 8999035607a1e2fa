/*
 * View model for the focus-stacking dialog, built from a list of file paths. `InitItems` makes one
 * preselected item per path, and every selection change refreshes the apply command, `SortedItems`
 * and the middle `SelectedImage`. `ValidateItems` asks the model to check the paths and, on an
 * error, shows it and shuts the application down. Applying checks freemium attempts, then runs the
 * model's stacking off the UI thread with the selected items, settings built from the option
 * flags, and the reference item's file name and folder. Success or failure is reported through
 * `StackExecuted` or `StackCancel`.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.MVVM.Helper;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using MiplWrapper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Luminar.UI.Interfaces;
using Common.Infrastructure.Common.Extensions;

namespace Luminar.UI.ViewModels.Plugin.Extensions
{
    public class FocusStackingExtensionViewModel : BasePluginExtensionsViewModel<IFocusStackingExtensionItem>, IExtensionViewModel
    {
        private readonly FocusStackingModel _focusStackingModel;
        private readonly List<string> _paths;
        private readonly IExtensionsManager _extensionsManager;

        public string ExtensionName => ExtensionType.Focus.GetDescription().Translate();

        /// <summary>
        /// Read as (installed and not freemium) or (freemium with attempts left); freemium use does
        /// not check installation, and a null count compares as false.
        /// </summary>
        public override bool IsExtensionAvailable =>
            _extensionsManager.IsFocusStackingAvailable && !IsFreemium ||
            (IsFreemium && RemainingAttemptsCount > 0);

        public override ExtensionType ExtensionType => ExtensionType.Focus;

        public string ExtensionIconPath => "pack://application:,,,/LuminarAI.UI;component/Resources/focusStacking.png";

        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.FocusStackingPluginUses;

        /// <summary>
        /// Not sorted: a copy of `Items` in their current order, or an empty list when `Items` is
        /// null.
        /// </summary>
        public override List<IFocusStackingExtensionItem> SortedItems => Items?.ToList() ?? new List<IFocusStackingExtensionItem>();

        public Action SelectResult => _focusStackingModel.SelectAddedImage;

        public FocusStackingExtensionViewModel(
            List<string> paths, 
            IExtensionsManager extensionsManager, 
            FocusStackingModel focusStackingModel, 
            IPreviewGetter previewGetter, 
            IExifLoader exifLoader, 
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo,
            IDescriptionInfoProvider descriptionInfoProvider) :
            base(previewGetter, exifLoader, freemiumFeatureHelper, applicationInfo, descriptionInfoProvider)
        {
            _paths = paths;
            _extensionsManager = extensionsManager;

            _focusStackingModel = focusStackingModel;
            // Upper bound handed to the model's path validation in `ValidateItems`.
            _maxCount = 100;
            AutoAlignment = true;
            // When the extension is installed, availability and the command are refreshed and the
            // paths revalidated.
            _extensionsManager.FocusStackingInstalled += OnFocusStackingInstalled;
        }

        public event EventHandler StackExecuted;

        public event EventHandler StackCancel;

        protected override bool ApplyExtensionCanExecute()
        {
            // Needs at least two selected items; a null `Items` makes the comparison false.
            return Items?.Where(x => x.IsSelected).Count() > 1 && !OperationInProgress && IsExtensionAvailable;
        }

        protected override async Task ApplyExtensionCommandExecute()
        {
            // Checked again at execution time, since the count may have changed after can-execute
            // last ran; with no attempts left it shows the upgrade prompt instead.
            if (_freemiumFeatureHelper.IsFreemium && _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType) <= 0)
            {
                _freemiumFeatureHelper.ShowUpgrade();
                return;
            }

            if (SelectedImage == null)
            {
                return;
            }

            IsApplying = true;
            // Set before raising can-execute so the apply command disables itself while stacking
            // runs.
            OperationInProgress = true;

            ApplyExtension.RaiseCanExecuteChanged();

            // The reference item's file name and directory are passed to the stacking call;
            // `SelectedImage` is not null here, so by default neither is `item`.
            var item = GetReferenceItem();

            // Runs on a worker thread so the UI stays responsive. Selected items go in `Items`
            // order, which `GetFocusStackingSettings` also uses for its index.
            bool isSuccess = await System.Threading.Tasks.Task.Run(() => _focusStackingModel.MakeFocusStackInPluginAsync(
                    SortedItems.Where(x => x.IsSelected).ToList(),
                    GetFocusStackingSettings(),
                    Path.GetFileName(item.ImagePath),
                    Path.GetDirectoryName(item.ImagePath)));

            // On success `OperationInProgress` stays true, so the command stays disabled after the
            // stack is produced.
            if (isSuccess)
            {
                IsApplying = false;
                StackExecuted?.Invoke(this, EventArgs.Empty);
                if (_freemiumFeatureHelper.IsFreemium)
                {
                    // An attempt is consumed only after a successful stack.
                    _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
                }
            }
            else
            {
                IsApplying = false;
                StackCancel?.Invoke(this, EventArgs.Empty);
                OperationInProgress = false;
                ApplyExtension.RaiseCanExecuteChanged();
            }
        }

        public void ShowError(string error)
        {
            _focusStackingModel.ShowError(error);
        }

        /// <summary>
        /// Skipped while another operation is in progress. A non-empty error is shown, cancels the
        /// optional token and shuts the application down.
        /// </summary>
        public void ValidateItems(CancellationTokenSource cancellationTokenSource = null)
        {

            if (!OperationInProgress)
            {
                OperationInProgress = true;

                var error = _focusStackingModel.GetPathsErrorInPlugin(_paths, _maxCount);
                if (!string.IsNullOrEmpty(error))
                {
                    ShowError(error);
                    cancellationTokenSource?.Cancel();
                    DisplayApplicationHelper.ShutdownApplication();
                }

                OperationInProgress = false;

                // Runs only after validation, to pick the middle selected item as reference.
                UpdateFilesList();
            }
        }

        public void InitItems()
        {
            var itemsViewModels = new ObservableCollection<IFocusStackingExtensionItem>();

            // Items are numbered from 1 in path order; that number becomes their `Description`.
            for (int i = 0; i < _paths.Count; i++)
            {
                string path = _paths[i];
                itemsViewModels.Add(CreateItemViewModel(path, i + 1));
            }

            Items = itemsViewModels;
        }

        private IFocusStackingExtensionItem CreateItemViewModel(string path, int index)
        {
            var itemViewModel = new FocusStackingExtensionItemViewModel
            {
                ImagePath = path,
                Index = index,
                Preview = GetBitmap(path),
                IsSelected = true
            };

            // Each item reports selection changes here so command state and `SelectedImage` follow
            // the user's choices.
            itemViewModel.SelectionUpdated += OnSelectionUpdated;

            return itemViewModel;
        }

        private void OnSelectionUpdated()
        {
            ApplyExtension?.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(SortedItems));
            UpdateFilesList();
        }

        /// <summary>
        /// Starts from fixed defaults, then copies the user's options over them.
        /// </summary>
        private FocusStackingSettingsWrapper GetFocusStackingSettings()
        {
            var settings = new FocusStackingSettingsWrapper()
            {
                Alignment = true,
                Deghost = false,
                ChromaticAberrations = false,
                DeghostReferenceImageIndex = 0,
                DeghostAmount = 0,
                AlignmentReferenceImageIndex = 0,
                LensCorrection = false
            };

            settings.ChromaticAberrations = ChromaticAberrationReduction;

            // With one item or none, alignment stays true and deghosting stays off whatever the
            // flags say.
            if (Items?.Count > 1)
            {
                settings.Alignment = AutoAlignment;
                settings.Deghost = GhostReduction;

                // Position among the selected items in `Items` order; -1 if `SelectedImage` is not
                // currently selected.
                settings.DeghostReferenceImageIndex = SelectedImage != null ? SortedItems.Where(x => x.IsSelected).ToList().IndexOf(SelectedImage) : 0;

                // The position in `AmountList` matches `GhostReductionAmount` declaration order,
                // so the default second entry gives 1.
                settings.DeghostAmount = AmountList.IndexOf(SelectedAmount);
            }

            return settings;
        }

        private void OnFocusStackingInstalled()
        {
            // Called when the extension reports it is installed; revalidation may show an error
            // and shut the application down.
            RaisePropertyChanged(nameof(IsExtensionAvailable));
            ApplyExtension?.RaiseCanExecuteChanged();
            ValidateItems();
        }
    }
}
