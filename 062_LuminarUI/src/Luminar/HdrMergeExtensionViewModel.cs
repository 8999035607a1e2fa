/*
 * Drives the HDR merge extension panel for a fixed list of image paths. InitItems computes an
 * exposure value for each image and builds one preselected item per image, ordered by EV.
 * ValidateItems checks the paths against a limit of ten and closes the application if the check
 * reports an error. Selection changes re-evaluate the Apply command. Applying sends the selected
 * items, in EV order, to the merge model on a background task, together with settings taken from
 * the panel options, and then raises MergeExecuted or MergeCancel.
 */
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.UI.Interfaces;
using MiplWrapper;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Localizer.Helpers;
using System.IO;
using Common.Core.Interfaces;
using Common.MVVM.Helper;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Common.Infrastructure.Common.Extensions;
using IExifLoader = Common.Infrastructure.Interfaces.IExifLoader;
using Luminar.UI.Models;

namespace Luminar
{
    namespace UI.ViewModels
    {
        namespace Plugin.Extensions
        {
            public class HdrMergeExtensionViewModel : BasePluginExtensionsViewModel<IHdrMergeExtensionItem>, IExtensionViewModel
            {
                private readonly List<string> _paths;
                private readonly HdrMergeModel _hdrMergeModel;
                private readonly EvModel _evModel;
                private readonly IExtensionsManager _extensionsManager;
                private readonly Common.Infrastructure.Interfaces.IExifLoader _exifLoader;

                public event EventHandler MergeExecuted;
                public event EventHandler MergeCancel;

                public Action SelectResult =>
                    _hdrMergeModel.SelectAddedImage;

                /// <summary>
                /// Builds a new list on every read, ordered by ascending Ev; a null Items yields an
                /// empty list instead of throwing.
                /// </summary>
                public override List<IHdrMergeExtensionItem> SortedItems =>
                    Items?.OrderBy(x => x.Ev).ToList() ?? new List<IHdrMergeExtensionItem>();

                public string ExtensionName =>
                    TranslatorExtension.Translate(ExtensionType.GetDescription());

                public override bool IsExtensionAvailable
                {
                    get
                    {
                        // `&&` binds tighter than `||`. A freemium user needs only remaining
                        // attempts, whatever IsHDRMergeAvailable reports, while a non-freemium
                        // user needs the component to be available.
                        if (_extensionsManager.IsHDRMergeAvailable && !IsFreemium ||
                            IsFreemium && RemainingAttemptsCount > 0) return true;
                        return false;
                    }
                }

                public override ExtensionType ExtensionType => ExtensionType.HdrMerge;
                public string ExtensionIconPath => "pack://application:,,,/LuminarAI.UI;component/Resources/hdrMerge.png";
                protected override FreemiumFeatures FreemiumType { get; } = FreemiumFeatures.HDRMerge;

                public HdrMergeExtensionViewModel(List<string> paths,
                                                  IExtensionsManager extensionsManager,
                                                  HdrMergeModel hdrMergeModel,
                                                  IPreviewGetter previewGetter,
                                                  IExifLoader exifLoader,
                                                  IFreemiumFeatureHelper freemiumFeatureHelper,
                                                  IApplicationInfo applicationInfo,
                                                  IDescriptionInfoProvider descriptionInfoProvider)
                    : base(previewGetter, exifLoader, freemiumFeatureHelper, applicationInfo, descriptionInfoProvider)
                {
                    _paths = paths;
                    _hdrMergeModel = hdrMergeModel;
                    _exifLoader = exifLoader;
                    _evModel = new EvModel();
                    // This field is declared in the base class; ValidateItems passes it to the
                    // merge model as the path limit.
                    _maxCount = 10;
                    _extensionsManager = extensionsManager;
                    // When the merge component finishes installing, the handler re-raises
                    // availability and runs ValidateItems again.
                    _extensionsManager.HDRMergeInstalled += OnHDRMergeInstalled;
                }

                protected override bool ApplyExtensionCanExecute()
                {
                    // Apply is enabled only when at least one item is selected, no operation is
                    // running and the extension is available.
                    return (Items?.Count(x => x.IsSelected) ?? 0) > 0 &&
                           !OperationInProgress && IsExtensionAvailable;
                }

                protected override async Task ApplyExtensionCommandExecute()
                {
                    // Attempts are re-checked at execution time because they may have been used up
                    // after the command was enabled; in that case the user sees the upgrade prompt
                    // instead of a merge.
                    if (_freemiumFeatureHelper.IsFreemium && _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType) <= 0)
                    {
                        _freemiumFeatureHelper.ShowUpgrade();
                        return;
                    }

                    if (SelectedImage == null) return;

                    // Setting OperationInProgress and raising CanExecuteChanged disables Apply for
                    // the whole merge.
                    IsApplying = true;
                    OperationInProgress = true;
                    ApplyExtension.RaiseCanExecuteChanged();
                    // The reference item's file name and directory are handed to the merge call
                    // together with the selected items.
                    var item = GetReferenceItem();
                    // Task.Run keeps the merge off the UI thread. Only selected items are sent, in
                    // ascending EV order.
                    var result = await Task.Run(() => _hdrMergeModel
                        .
                        MakeInPluginAsync(SortedItems.Where(x => x.IsSelected).ToList(),
                                              GetHdrSettings(),
                                              Path.GetFileName(item.ImagePath),
                                              Path.GetDirectoryName(item.ImagePath)));
                    // Only the failure branch clears OperationInProgress, so after a successful
                    // merge Apply stays disabled. A freemium attempt is consumed only on success.
                    if (result)
                    {
                        IsApplying = false;
                        MergeExecuted?.Invoke(this, EventArgs.Empty);
                        if (_freemiumFeatureHelper.IsFreemium)
                        {
                            _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
                        }
                    }
                    else
                    {
                        IsApplying = false;
                        MergeCancel?.Invoke(this, EventArgs.Empty);
                        OperationInProgress = false;
                        ApplyExtension.RaiseCanExecuteChanged();
                    }
                }

                public void ValidateItems(CancellationTokenSource cancellationTokenSource = null)
                {
                    // OperationInProgress doubles as a re-entry guard, so a validation started
                    // during a merge or another validation returns at once.
                    if (OperationInProgress) return;

                    OperationInProgress = true;
                    var errorText = _hdrMergeModel.GetPathsErrorInPlugin(_paths, _maxCount);
                    if (!string.IsNullOrEmpty(errorText))
                    {
                        // If an error is reported, it is shown, the caller's token is cancelled
                        // and the application is shut down; the flag reset and the file list
                        // refresh below still run afterwards.
                        ShowError(errorText);
                        cancellationTokenSource?.Cancel();
                        DisplayApplicationHelper.ShutdownApplication();
                    }

                    OperationInProgress = false;
                    ApplyExtension.RaiseCanExecuteChanged();
                    UpdateFilesList();
                }

                public void InitItems()
                {
                    // Existing items are kept and the new ones are appended to them; a new
                    // collection is created only when Items is null.
                    var result = Items ?? new ObservableCollection<IHdrMergeExtensionItem>();
                    // Tuples are ordered by the raw EV in Item2, and each item stores the value
                    // after ConvertToVisualValueEv.
                    foreach (var i in _evModel.CalculateImagesEv(GetImagesFromPaths(_paths)).OrderBy(x => x.Item2).ToList())
                    {
                        result.Add(CreateHdrMergeItemViewModel(i.Item1.GetImagePath(), i.Item2));
                    }

                    Items = result;
                }

                public void ShowError(string error)
                {
                    _hdrMergeModel.ShowError(error);
                }

                private HdrMergeExtensionItemViewModel CreateHdrMergeItemViewModel(string image, double ev)
                {
                    // IsSelected is set before SelectionUpdated is subscribed, so building an item
                    // does not trigger OnSelectionUpdated.
                    var item = new HdrMergeExtensionItemViewModel
                    {
                        ImagePath = image,
                        Ev = _evModel.ConvertToVisualValueEv(ev),
                        Preview = GetBitmap(image),
                        IsSelected = true
                    };
                    item.SelectionUpdated += OnSelectionUpdated;
                    return item;
                }

                private void OnSelectionUpdated()
                {
                    // A selection change can alter Apply's state, whether settings are enabled and
                    // the visible sorted list, so all three are refreshed.
                    ApplyExtension?.RaiseCanExecuteChanged();
                    RaisePropertyChanged(nameof(IsSettingsEnabled));
                    RaisePropertyChanged(nameof(SortedItems));
                    UpdateFilesList();
                }

                private HDRSettingWrapper GetHdrSettings()
                {
                    // Single-image HDR and denoise are always on. Chromatic aberration follows its
                    // option, and the multi-image options stay off unless there is more than one
                    // item.
                    var settings = new HDRSettingWrapper
                    {
                        Alignment = false,
                        Deghost = false,
                        LensCorrection = false,
                        ChromaticAberrations = false,
                        SingleImageHDR = true,
                        Denoise = true,
                        DeghostReferenceImageIndex = 0,
                        DeghostAmount = 0
                    };
                    settings.ChromaticAberrations = ChromaticAberrationReduction;

                    // The count covers all items, not just the selected ones.
                    if (Items?.Count > 1)
                    {
                        settings.Alignment = AutoAlignment;
                        settings.Deghost = GhostReduction;
                        settings.LensCorrection = LensCorrection;
                        // The deghost reference is the position of SelectedImage among the
                        // selected items in EV order. For example, with selected items at EV -2, 0
                        // and +2 and the 0 EV image chosen, the index is 1.
                        settings.DeghostReferenceImageIndex = SelectedImage != null ? SortedItems.Where(x => x.IsSelected).ToList().IndexOf(SelectedImage) : 0;
                        // The deghost amount is sent as the position of SelectedAmount in
                        // AmountList, not as the value itself.
                        settings.DeghostAmount = AmountList.IndexOf(SelectedAmount);
                    }

                    return settings;
                }

                private void OnHDRMergeInstalled()
                {
                    RaisePropertyChanged(nameof(IsExtensionAvailable));
                    ValidateItems();
                }
            }
        }
    }
}
