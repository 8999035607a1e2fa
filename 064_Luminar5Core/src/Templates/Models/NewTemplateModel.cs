/*
 * Wraps one preset item model as a template entry. It keeps the display name, which is translated
 * from the template's localizations folder, along with favorite and order values, and it forwards
 * apply, preview, storage and ordering calls to the wrapped model. Selection, favorite, rename and
 * delete changes go out through this object's own events and through the shared template reporter.
 * Preview results are raised on the dispatcher as PreviewExistsChanged, and an image-cache clear
 * raises the same event with no preview. The constructor subscribes to the extensions manager and
 * image creator, and Dispose unsubscribes. Dispose also runs after a successful TryDelete and
 * nulls the wrapped model, so members that dereference it directly must not be called afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.EventsExtensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Models;
using Common.PresetsList.Models;
using Common.PresetsList.Models.Interfaces;
using Common.Web.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Interfaces;
using Luminar5.Core.Templates.Models.Interfaces;
using Luminar5.Core.Templates.Translator;
using Common.ImageProcessing.Primitives;

namespace Luminar5.Core.Templates.Models
{
    /// <summary>
    /// Class provides shared data for templates.
    /// </summary>
    internal class NewTemplateModel : INewTemplateModel, IDisposable, ISuggestedItem, IFavoriteItem, ISortedItem
    {
        #region Fields constants

        /// <summary>
        /// Full-strength amount of 1, used by Select, ResetAmount and the default of
        /// GetPresetSettings.
        /// </summary>
        private const int DefaultAmount = 1;

        #endregion Fields constants

        #region Fields

        /// <summary>
        /// Not readonly because Dispose sets it to null, which is why many members reach it through
        /// null-conditional calls.
        /// </summary>
        private INewPresetItemModel _presetItemModel;
        private readonly ITemplateReporter _templateReporter;
        private readonly ITemplateTranslator _templateTranslator;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IDirectoryInfo _directory;
        private readonly ITemplateDialog _templateDialog;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        private readonly IDispatcher _dispatcher;
        private readonly IPresetPreviewComposerCreator _presetPreviewComposerCreater;
        private readonly ITemplateImageCreator _templateImageCreator;

        /// <summary>
        /// Makes Dispose idempotent, so a second call, or the finalizer after an explicit Dispose,
        /// does nothing.
        /// </summary>
        private bool _disposed;

        #endregion Fields

        #region Public event

        public event Action<bool> SelectionChanged;
        public event Action<bool> IsFavoriteChanged;
        public event Action<bool> Edited;
        public event Action<string> NameChanged;
        public event Action<float> AmountChanged;
        public event Action RenameRequested;
        public event Action UpdateTemplates;

        /// <summary>
        /// Arguments are the settings the preview belongs to, whether a preview now exists, and
        /// whether an amount change caused it.
        /// </summary>
        public event Action<PresetSettings, bool, bool> PreviewExistsChanged;

        #endregion Public event

        #region Public attributes

        public TemplateType TemplateType { get; }
        public int Order { get; }

        public string Name { get; private set; }
        public string AnalyticsName { get; private set; }

        public DateTime CreationDate { get; }
        public DateTime AddToFavoritesDate { get; private set; }
        public double FavoritesOrder { get; private set; }
        public double PresetOrder { get; private set; }

        public LazyImageControl LazyImage { get; private set; }
        public bool IsPromo { get; set; }
        public string TemplateCollectionGuid { get; set; }

        /// <summary>
        /// Reads false once the wrapped model is gone. The setter acts only on a real change: it
        /// stores the flag, refreshes the preview with default settings and raises
        /// SelectionChanged.
        /// </summary>
        public virtual bool IsSelected
        {
            get => _presetItemModel?.IsSelected ?? false;
            set
            {
                if (_presetItemModel.IsSelected != value)
                {
                    _presetItemModel.IsSelected = value;
                    _presetItemModel.UpdatePreview(GetPresetSettings(), false);
                    RaiseSelectionChanged(value);
                }
            }
        }

        public IReadOnlyCollection<string> Tags { get; }

        public bool IsFavorite => _presetItemModel.IsFavorite;

        /// <summary>
        /// Only a real change stamps AddToFavoritesDate (now, or MinValue when removed) and pushes
        /// it to the model. The model receives isFavorite by ref and may alter it, and the event
        /// carries that value. Both notifications fire even when nothing changed.
        /// </summary>
        public void SetFavorite(bool isFavorite)
        {
            if (IsFavorite != isFavorite)
            {
                AddToFavoritesDate = isFavorite ? DateTime.Now : DateTime.MinValue;
                _presetItemModel.UpdateFavorite(ref isFavorite, AddToFavoritesDate, FavoritesOrder);
            }

            IsFavoriteChanged?.Invoke(isFavorite);

            _templateReporter.RaiseIsFavoriteChanged(this);
        }

        /// <summary>
        /// Upper-cased model uuid, or null after disposal.
        /// </summary>
        string INewTemplateModel.Guid => _presetItemModel?.Uuid.ToUpperInvariant();

        IDirectoryInfo INewTemplateModel.Directory => _directory;

        public bool GetIs(TemplateType templateType) => TemplateType == templateType;

        public Task<bool> GetIsChangedAsync() => _presetItemModel.GetIsChangedAsync();

        #endregion Public attributes

        #region Ctors

        /// <summary>
        /// UpdateName reads the preset model, translator and directory, so those three fields must
        /// be assigned before it runs. CreationDate comes from the directory's UTC creation time.
        /// </summary>
        public NewTemplateModel(
            INewPresetItemModel presetItemModel,
            LazyImageControl image,
            ITemplateReporter templateReporter,
            IDirectoryInfo directory,
            ITemplateDialog templateDialog,
            int order,
            TemplateType templateType,
            IRightPanelNavigationModel rightPanelNavigationModel,
            ITemplateTranslator templateTranslator,
            IExtensionsManager extensionsManager,
            IDispatcher dispatcher,
            ITemplateImageCreator templateImageCreator,
            IPresetPreviewComposerCreator presetPreviewComposerCreater)
        {
            _presetItemModel = presetItemModel;
            Tags = Enumerable.Empty<string>().ToList();
            _templateReporter = templateReporter;
            _templateTranslator = templateTranslator;
            _extensionsManager = extensionsManager;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            _presetPreviewComposerCreater = presetPreviewComposerCreater;
            _dispatcher = dispatcher;
            _directory = directory;

            UpdateName();
            
            LazyImage = image;
            CreationDate = directory.CreationTimeUtc;
            AddToFavoritesDate = presetItemModel.AddToFavoritesDate;
            FavoritesOrder = presetItemModel.FavoritesOrder;
            PresetOrder = presetItemModel.PresetOrder;
            
            Order = order;
            _templateDialog = templateDialog;
            TemplateType = templateType;

            // Both subscriptions are removed in Dispose(true), so this object stays reachable from
            // these publishers until disposed.
            extensionsManager.UpdateAssetsLocks += OnUpdateAssetsLocks;
            _templateImageCreator = templateImageCreator;
            templateImageCreator.CachedCleared += OnCacheCleared;
        }

        #endregion Ctors

         #region Public methods

        /// <summary>
        /// Returns the selection state after applying at DefaultAmount. It returns true without
        /// reapplying if the template is already selected.
        /// </summary>
        public bool Select()
        {
            ApplyTemplateWithSelection(DefaultAmount);
            return IsSelected;
        }

        public bool SelectWithSetAmount(float amount)
        {
            ApplyTemplateWithSelection(amount);
            return IsSelected;
        }
        
        /// <summary>
        /// When not selected, the reporter is told first. IsSelected is then set true, which
        /// refreshes the preview and raises SelectionChanged. It is then overwritten with
        /// ApplyTemplate's result. A false result reverts the flag and raises the event again. A
        /// cancellation leaves the template selected.
        /// </summary>
        private void ApplyTemplateWithSelection(float amount)
        {
            if (!IsSelected)
            {
                _templateReporter.RaiseSelectionChanged(this);
                IsSelected = true;
                try
                {
                    IsSelected = _presetItemModel.ApplyTemplate(amount);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Open template in PresetEditor.
        /// </summary>
        public void Edit() => _rightPanelNavigationModel.ShowEditsView();

        /// <summary>
        /// Check that template is open in PresetEditor.
        /// </summary>
        /// <returns>Return true if template is open in PresetEditor and otherwise - false.</returns>
        public bool IsEditing() => _rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.PresetEditor);

        #endregion Public methods

        #region Protected methods

        protected void RaiseSelectionChanged(bool value)
        {
            SelectionChanged?.Invoke(value);
        }

        #endregion Protected methods Public methods

        #region Public methods

        /// <summary>
        /// Nothing happens unless the dialog confirms. Storage removal, when requested, happens
        /// before the folder is deleted. A missing folder also makes TryDelete return false and
        /// shows the error dialog.
        /// </summary>
        public void DeleteWithDialog(bool removeFromStorage = false)
        {
            if (_templateDialog.DeleteDialog(Name))
            {
                if (removeFromStorage)
                {
                    RemoveUserPresetFromStorage();
                }

                if (!TryDelete())
                {
                    _templateDialog.SomethingWentWrongDialog();
                }
            }
        }

        public void ShowInExplorer()
        {
            CommonHelper.ShowInExplorer(_directory.FullName);
        }

        public void GoToShop()
        {
            _extensionsManager.GoToShop();
        }

        public void GoToMarketplaceShop()
        {
            _extensionsManager.GoToMarketplaceShop(TemplateCollectionGuid);
        }

        #endregion Public methods

        /// <summary>
        /// Asset lock updates are re-raised as a request to refresh templates.
        /// </summary>
        private void OnUpdateAssetsLocks()
        {
            UpdateTemplates?.Invoke();
        }

        #region INewTemplateModel implementation

        public void ExitLookPreviewMode()
        {
            _presetItemModel?.StopShowSinglePreview();
        }

        public void EnterPreviewMode()
        {
            _presetItemModel?.ShowSinglePreview(GetPresetSettings());
        }

        public void SetAmountFromState(float amount)
        {
            AmountChanged?.Invoke(amount);
        }

        /// <summary>
        /// The ready flag is stored either way, but the preview is refreshed only when it became
        /// ready.
        /// </summary>
        public void SetIsPreviewReady(PresetSettings presetSettings, bool isPreviewReady)
        {
            if (_presetItemModel == null) return;

            _presetItemModel.IsPreviewReady = isPreviewReady;

            if (isPreviewReady)
            {
                _presetItemModel.UpdatePreview(presetSettings, true);
            }
        }

        public IPreviewImage GetPresetPreviewImage(PresetSettings presetSettings) =>
            _presetItemModel?.GetPresetPreviewImage(presetSettings);

        public void ResetAmount()
        {
            UpdateAmount(DefaultAmount);
        }

        public void AddUserPresetToStorage()
        {
            _presetItemModel?.AddUserPresetToStorage();
        }

        public void RemoveUserPresetFromStorage()
        {
            _presetItemModel?.RemoveUserPresetFromStorage();
        }

        /// <summary>
        /// The local copy is updated even when the model is already gone.
        /// </summary>
        public void UpdateFavoriteOrder(double order)
        {
            _presetItemModel?.UpdatePresetFavoriteOrder(order);
            
            FavoritesOrder = order;
        }

        /// <summary>
        /// Same pattern as the favorite order: model first, then the local value used for sorting.
        /// </summary>
        public void UpdateUserPresetOrder(double order)
        {
            _presetItemModel?.UpdateUserPresetOrder(order);
            
            PresetOrder = order;
        }

        /// <summary>
        /// Path and directory name become null after disposal, because they come from the wrapped
        /// model.
        /// </summary>
        public PresetSettings GetPresetSettings(float amount = DefaultAmount)
        {
            return new PresetSettings(_presetItemModel?.Path, _presetItemModel?.DirectoryName, amount);
        }

        /// <summary>
        /// Generation runs synchronously on the calling thread. Afterwards the dispatcher raises
        /// PreviewExistsChanged with previewExists true, unless the token was cancelled by then.
        /// </summary>
        public void GeneratePreview(
            IPresetPreviewGenerator presetPreviewGenerator,
            CancellationToken cancellationToken)
        {
            PresetSettings presetSettings = GetPresetSettings();
            
            _presetItemModel?.GeneratePreview(
                       presetPreviewGenerator,
                       presetSettings,
                       cancellationToken,
                       false);

            _dispatcher.Invoke(() =>
            {
                if (!cancellationToken.IsCancellationRequested)
                {
                    RaisePreviewGenerated(presetSettings, true);
                }
            });
        }

        /// <summary>
        /// Returns false when the folder no longer exists or deletion throws; the exception is
        /// logged. For purchased templates, an emptied parent folder is removed too. The
        /// grandparent is then removed if none of its subfolders has a GUID name. Example: deleting
        /// the last template in a collection folder removes that folder. Its parent goes as well if
        /// no other GUID-named collection folder remains. The reporter and Dispose run only on
        /// success.
        /// </summary>
        public bool TryDelete()
        {
            if (_directory.Exists)
            {
                try
                {
                    _directory.Delete(true);
                    if (TemplateType == TemplateType.Purchased)
                    {
                        IDirectoryInfo parent = _directory.Parent;
                        if (parent.GetDirectories().Length == 0)
                        {
                            parent.Delete(true);
                            IDirectoryInfo grandparent = parent.Parent;
                            if (!grandparent.GetDirectories().Any(x => x.Name.IsGuid()))
                            {
                                grandparent.Delete(true);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(exception);
                    return false;
                }

                _templateReporter.RaiseDeleted(this);
                Dispose();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The new name is stored as given, not translated. AnalyticsName is re-read from the model
        /// after the model renames itself.
        /// </summary>
        public void UpdateName(string name)
        {
            _presetItemModel.UpdateName(name);
            Name = name;
            NameChanged?.Invoke(name);
            _templateReporter.RaiseNameChanged(this);
            AnalyticsName = _presetItemModel.Name;
        }

        /// <summary>
        /// AnalyticsName keeps the model's raw name. Name is translated using the "localizations"
        /// subfolder, whose path is built with a backslash separator.
        /// </summary>
        private void UpdateName()
        {
            AnalyticsName = _presetItemModel.Name;
            string localizationsPath = _directory.FullName + "\\localizations";
            Name = _templateTranslator.Translate(_presetItemModel.Name, localizationsPath);
        }

        void INewTemplateModel.SetImage(LazyImageControl lazyImage)
        {
            LazyImage = lazyImage;
        }

        /// <summary>
        /// Edited receives the model's current changed flag, so listeners can mark the template as
        /// modified.
        /// </summary>
        async Task INewTemplateModel.UpdateIsChangedAsync()
        {
            var isChanged = await GetIsChangedAsync().FreeContext();
            Edited?.Invoke(isChanged);
        }

        #endregion INewTemplateModel implementation

        /// <summary>
        /// Update amount of preset template.
        /// </summary>
        /// <param name="amount">new amount to set (adjust value).</param>
        public void UpdateAmount(float amount)
        {
            // The return value of ApplyTemplate is ignored here, so IsSelected is not touched.
            _presetItemModel.ApplyTemplate(amount);
        }

        /// <summary>
        /// Returns at once, and the work runs on the thread pool. If the token is already
        /// cancelled, Task.Run does not start the work. The completion callback goes through the
        /// dispatcher and raises PreviewExistsChanged with isAmountChange true.
        /// </summary>
        public void UpdatePreviewAmount(string imageGuid, CancellationToken cancellationToken, float amount)
        {
            Task.Run(() =>
            {
                PresetSettings presetSettings = GetPresetSettings(amount: amount);

                _presetPreviewComposerCreater.GeneratePreviewAsync(
                           imageGuid,
                           _presetItemModel,
                           presetSettings,
                           () =>
                           {
                               _dispatcher.Invoke(() =>
                               {
                                   RaisePreviewGenerated(presetSettings, true, true);
                               });
                           },
                           cancellationToken)
                       .FreeContext();
            }, cancellationToken);
        }

        public void RaiseRenameRequested()
        {
            RenameRequested?.Invoke();
        }

        private void RaisePreviewGenerated(PresetSettings presetSettings, bool previewExists, bool isAmountChange = false)
        {
            PreviewExistsChanged?.Invoke(presetSettings, previewExists, isAmountChange);
        }

        /// <summary>
        /// Raised with default settings and previewExists false, so listeners drop previews that
        /// the cleared cache held.
        /// </summary>
        private void OnCacheCleared()
        {
            _dispatcher.Invoke(() =>
            {
                RaisePreviewGenerated(default(PresetSettings), false);
            });
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed cleanup runs only from Dispose(); the finalizer path just marks the object
        /// disposed. Only SelectionChanged is cleared; the other events keep their handlers.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                SelectionChanged = null;

                _extensionsManager.UpdateAssetsLocks -= OnUpdateAssetsLocks;
                _templateImageCreator.CachedCleared -= OnCacheCleared;

                _presetItemModel.Dispose();
                _presetItemModel = null;

                LazyImage = null;
            }

            _disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~NewTemplateModel()
        {
            Dispose(false);
        }

        #endregion IDisposable implementation
    }
}
