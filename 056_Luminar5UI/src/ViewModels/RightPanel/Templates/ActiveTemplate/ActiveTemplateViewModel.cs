/*
 * Presents the currently selected template in the right panel as bindable properties and commands.
 * The selected-template getter decides which template that is: the view model attaches to that
 * template's name, amount, favorite and edit events, and moves every change onto the dispatcher
 * before setting properties. OnNavigateTo attaches to the getter's change event and to the current
 * template, and OnNavigateFrom detaches them again and disposes the menu items, so the two calls
 * must be paired. Every refresh goes through UpdateUI, which queues UpdateUIAsync; each run takes
 * a new number from _updateVersion and abandons itself after any await once a newer run has
 * started. Commands are created on first access and act on whatever Model is when they execute,
 * calling the template itself or ActiveTemplateModel for the header name, the image and saving as
 * new.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.PresetsList.Models.Interfaces;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.ActiveTemplate;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ActiveTemplate
{
    internal abstract class ActiveTemplateViewModel : BaseTemplateActionsViewModel, IActiveTemplateViewModel
    {
        /// <summary>
        /// Amount shown when no template is selected; UpdateUIAsync applies it together with
        /// _defaultName in its null branch.
        /// </summary>
        private const int DefaultAmount = 80;
        /// <summary>
        /// Static readonly, so the text is translated once when the class is first used and is not
        /// looked up again.
        /// </summary>
        private static readonly string _defaultName = "Your Template".Translate();
        private readonly ISelectedTemplateGetter _selectedTemplateGetter;
        private readonly IDispatcher _dispatcher;
        private readonly ITemplatesNavigator _templatesNavigator;
        private readonly ITemplateCommandValidator _templateCommandValidator;
        private readonly ITemplateAnalyticsHelper _templateAnalyticsHelper;

        private ICommand _amountCommand;
        private int _amount;

        private DelegateCommandBase _resetCommand;
        private ICommand _previewAmountCommand;

        private IImageControl _image;

        private DelegateCommand<object> _favoriteCommand;
        private bool _isFavorite;
        private Common.MVVM.Commands.AsyncCommand _renameCommand;
        private ICommand _showTemplateLocationCommand;

        private IReadOnlyCollection<ICommonMenuItem> _contextMenuItems;
        private bool _isMenuVisible;
        private bool _isFavoriteEnabled;
        private DelegateCommandBase _saveCommand;
        private DelegateCommandBase _editCommand;
        /// <summary>
        /// Shared by overlapping UpdateUIAsync runs: each run increments it with Interlocked at its
        /// start, and IsStale compares against it. Example: run A takes 1, run B starts and takes 2
        /// while A awaits, then A sees 2 != 1 and returns without writing.
        /// </summary>
        private int _updateVersion;

        /// <summary>
        /// The command parameter must be a boxed bool; OnSetFavorite ignores anything else, null
        /// included.
        /// </summary>
        public ICommand FavoriteCommand => _favoriteCommand ?? (_favoriteCommand = new DelegateCommand<object>(OnSetFavorite));

        public DelegateCommandBase RenameCommand => _renameCommand ?? (_renameCommand = new Common.MVVM.Commands.AsyncCommand(OnRenameAsync, ErrorHandlersFactory.GetLogErrorHandler()));

        protected IActiveTemplateModel ActiveTemplateModel { get; }
        protected IActiveTemplateContextMenuFactory ContextMenuFactory { get; }

        public IImageControl Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        /// <summary>
        /// Computed from the getter on every read, so the UI only learns of a change through the
        /// explicit notification at the end of UpdateUIAsync.
        /// </summary>
        public bool IsEnabled => Model != null;

        public bool IsFavoriteEnabled
        {
            // Combined with IsEnabled, so this reads false with no template selected even when the
            // backing field is still true.
            get => IsEnabled && _isFavoriteEnabled;
            private set => SetProperty(ref _isFavoriteEnabled, value);
        }

        /// <summary>
        /// Not cached: each access asks the getter, so a command acts on the template selected when
        /// it runs and may see null when none is.
        /// </summary>
        public ITemplateModel Model => _selectedTemplateGetter.GetSelectedTemplate();

        /// <summary>
        /// Commits the current Amount to the template; PreviewAmountCommand sends the same value
        /// only as a preview.
        /// </summary>
        public ICommand AmountCommand => _amountCommand ?? (_amountCommand = new Common.MVVM.Commands.AsyncCommand(OnAmountAsync));

        public DelegateCommandBase ResetCommand => _resetCommand ?? (_resetCommand = new Common.MVVM.Commands.AsyncCommand(OnResetAsync));

        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public ICommand PreviewAmountCommand => _previewAmountCommand ?? (_previewAmountCommand = new Common.MVVM.Commands.AsyncCommand(OnPreviewAmountAsync));

        /// <summary>
        /// Whether the command can run is decided by the validator for the Model current at
        /// evaluation time; errors are logged.
        /// </summary>
        public ICommand ShowTemplateLocationCommand => _showTemplateLocationCommand ??
                                                       (_showTemplateLocationCommand = new Common.MVVM.Commands.AsyncCommand(
                                                                                           OnShowTemplateAsync,
                                                                                           () => _templateCommandValidator.CanReviewAsync(Model),
                                                                                           ErrorHandlersFactory.GetLogErrorHandler()));

        public bool IsFavorite
        {
            get => _isFavorite;
            private set
            {
                // IsFavoriteEnabled is notified as well whenever the favorite flag actually
                // changes value.
                if (SetProperty(ref _isFavorite, value))
                {
                    RaisePropertyChanged(nameof(IsFavoriteEnabled));
                }
            }
        }

        public IReadOnlyCollection<ICommonMenuItem> ContextMenuItems
        {
            get => _contextMenuItems;
            private set => SetProperty(ref _contextMenuItems, value);
        }

        /// <summary>
        /// CanExecuteSaveAsync, which by default asks whether the template has unsaved changes,
        /// gates the command; exceptions go to the log error handler.
        /// </summary>
        public DelegateCommandBase SaveCommand => _saveCommand ?? (_saveCommand = new Common.MVVM.Commands.AsyncCommand(OnSaveCommandAsync, CanExecuteSaveAsync, ErrorHandlersFactory.GetLogErrorHandler()));

        /// <summary>
        /// Availability comes from CanExecuteEdit, which the develop variant overrides to false.
        /// </summary>
        public DelegateCommandBase EditCommand => _editCommand ?? (_editCommand = new Common.MVVM.Commands.AsyncCommand(OnEditCommandAsync, CanExecuteEdit, ErrorHandlersFactory.GetLogErrorHandler()));

        public bool IsMenuVisible
        {
            get => _isMenuVisible;
            set => SetProperty(ref _isMenuVisible, value);
        }

        /// <summary>
        /// Only stores dependencies; no event subscription happens until OnNavigateTo.
        /// </summary>
        protected ActiveTemplateViewModel(IActiveTemplateModel activeTemplateModel, 
            ISelectedTemplateGetter selectedTemplateGetter,
            IDispatcher dispatcher,
            IActiveTemplateContextMenuFactory contextMenuFactory,
            ITemplatesNavigator templatesNavigator,
            ITemplateDialog templateDialog,
            ITemplateCommandValidator templateCommandValidator,
            ITemplateAnalyticsHelper templateAnalyticsHelper)
            : base(templateDialog)
        {
            ActiveTemplateModel = activeTemplateModel;
            ContextMenuFactory = contextMenuFactory;
            _selectedTemplateGetter = selectedTemplateGetter;
            _dispatcher = dispatcher;
            _templatesNavigator = templatesNavigator;
            _templateCommandValidator = templateCommandValidator;
            _templateAnalyticsHelper = templateAnalyticsHelper;
        }

        /// <summary>
        /// The menu is built around this view model's own Save, Edit and Reset commands, so menu
        /// entries and panel buttons share their state.
        /// </summary>
        private async Task<IReadOnlyCollection<ICommonMenuItem>> CreateMenuItemsAsync(ITemplateModel templateModel) =>
            await ContextMenuFactory.GetActiveTemplateMenuAsync(templateModel, SaveCommand, EditCommand, ResetCommand).FreeContext();

        /// <summary>
        /// Each call adds another set of handlers, so it has to be balanced by OnNavigateFrom;
        /// subscribing before the refresh lets events raised during it be handled.
        /// </summary>
        public void OnNavigateTo()
        {
            _selectedTemplateGetter.SelectedTemplateChanged += OnSelectedTemplateChanged;
            Subscribe(Model);
            UpdateUI();
        }

        public void OnNavigateFrom()
        {
            // Menu items are rebuilt on every refresh, so the current ones are disposed when
            // leaving.
            ContextMenuItems.ForEachNullSafe(x => x.Dispose());
            _selectedTemplateGetter.SelectedTemplateChanged -= OnSelectedTemplateChanged;
            Unsubscribe(Model);
        }

        private async Task OnSaveCommandAsync()
        {
            // UpdateUI runs and the analytics event is sent whether or not the save succeeded.
            await SaveTemplateAsync(Model.Name).FreeContext();
            UpdateUI();
            Analytics.Send(AnalyticsEventsEnum.TemplateSaveAsNewBtn, Model.AnalyticsName, "");
        }

        private async Task OnEditCommandAsync()
        {
            // The template is selected before Edit is called on it.
            await Model.SelectAsync().FreeContext();
            Model.Edit();
        }

#region Model events

        private void OnSelectedTemplateChanged(TemplateChangedEventArgs args)
        {
            // A notification for the same instance is ignored, so handlers are not detached and
            // reattached and no refresh is queued.
            if (!ReferenceEquals(args.OldTemplate, args.NewTemplate))
            {
                Unsubscribe(args.OldTemplate);
                Subscribe(args.NewTemplate);
                UpdateUI();
            }
        }

        /// <summary>
        /// Null means no template, so a first selection or a deselection passes through Subscribe
        /// and Unsubscribe without extra checks.
        /// </summary>
        private void Subscribe(ITemplateModel newTemplate)
        {
            if (newTemplate != null)
            {
                newTemplate.NameChanged += OnNameChanged;
                newTemplate.AmountChanged += OnAmountChanged;
                newTemplate.IsFavoriteChanged += OnIsFavoriteChanged;
                newTemplate.Edited += OnEdited;
            }
        }

        private void Unsubscribe(ITemplateModel oldTemplate)
        {
            if (oldTemplate != null)
            {
                oldTemplate.NameChanged -= OnNameChanged;
                oldTemplate.AmountChanged -= OnAmountChanged;
                oldTemplate.IsFavoriteChanged -= OnIsFavoriteChanged;
                oldTemplate.Edited -= OnEdited;
            }
        }
        private Task OnShowTemplateAsync()
        {
            return _templatesNavigator.NavigateToTemplateAsync(Model);
        }
        /// <summary>
        /// The flag is not used; the refresh asks the template for its changed state itself.
        /// </summary>
        private void OnEdited(bool isChanged)
        {
            UpdateUI();
        }

        /// <summary>
        /// Template events may be raised off the UI thread; each handler here posts its property
        /// write to the dispatcher.
        /// </summary>
        private void OnIsFavoriteChanged(bool isFavorite)
        {
            _dispatcher.BeginInvoke(() =>
            {
                IsFavorite = isFavorite;
            });
        }

        private void OnAmountChanged(int amount)
        {
            _dispatcher.BeginInvoke(() =>
            {
                Amount = amount;
            });
        }

        private void OnNameChanged(string newName)
        {
            _dispatcher.BeginInvoke(() =>
            {
                Name = newName;
            });
        }

        /// <summary>
        /// Reads Model once so every step works on the same template even if the selection changes
        /// mid-run. It then loads the header name, amount, image, changed state and menu in that
        /// order, checking IsStale after each await so that a superseded run writes nothing
        /// further.
        /// </summary>
        private protected virtual async Task UpdateUIAsync()
        {
            var template = Model;
            // The version is taken before the first await, so any run started later makes this one
            // stale.
            int version = Interlocked.Increment(ref _updateVersion);
            if (template != null)
            {
                string name = await ActiveTemplateModel.GetHeaderNameAsync().FreeContext();
                if (IsStale(version)) return;
                Name = name;

                int amount = await template.GetCurrentLayerAmountAsync().FreeContext();
                if (IsStale(version)) return;
                Amount = amount;

                IImageControl image = await ActiveTemplateModel.GetImageAsync().FreeContext();
                if (IsStale(version)) return;
                Image = image;

                bool isChanged = await template.GetIsChangedAsync().FreeContext();
                if (IsStale(version)) return;

                IsFavorite = template.IsFavorite;
                // Favoriting is offered only while the template has no unsaved changes.
                IsFavoriteEnabled = !isChanged;

                IReadOnlyCollection<ICommonMenuItem> menuItems = await CreateMenuItemsAsync(template).FreeContext();
                // A stale run still owns the menu items it built, so it disposes them instead of
                // publishing them; the newer run sets its own.
                if (IsStale(version))
                {
                    menuItems.ForEachNullSafe(x => x.Dispose());
                    return;
                }
                ContextMenuItems = menuItems;
            }
            else
            {
                IsFavorite = false;
                IsFavoriteEnabled = false;
                Name = _defaultName;
                Amount = DefaultAmount;
            }

            // Name editing is kept only while a template is selected. IsEnabled is computed, so
            // its change has to be announced by hand.
            IsNameEditing = IsNameEditing && IsEnabled;
            RaisePropertyChanged(nameof(IsNameEditing));
            RaisePropertyChanged(nameof(IsEnabled));
            IsMenuVisible = false;
        }

#endregion

        private Task OnAmountAsync()
        {
            // Analytics are sent with the amount before the template is updated.
            _templateAnalyticsHelper.SendAnalytics(AnalyticsEventsEnum.TemplateSaveAmount, Amount);
            return Model.UpdateAmountAsync(Amount);
        }

        private Task OnResetAsync()
        {
            _templateAnalyticsHelper.SendAnalytics(AnalyticsEventsEnum.TemplateReset, null);
            return Model.ResetAsync();
        }

        private async Task OnRenameAsync()
        {
            await RenameAsync(Model).FreeContext();
            UpdateUI();
        }

        /// <summary>
        /// Unlike AmountCommand, the preview sends no analytics.
        /// </summary>
        private Task OnPreviewAmountAsync() => Model.UpdatePreviewAmountAsync(Amount);

        /// <summary>
        /// Fire-and-forget. Failures in the refresh are logged, not thrown to the caller, and
        /// overlapping calls can finish in any order; only the latest one applies its results.
        /// </summary>
        protected void UpdateUI()
        {
            _dispatcher.InvokeAsync(() => UpdateUIAsync().DontAwait(ErrorHandlersFactory.GetLogErrorHandler()));
        }

        /// <summary>
        /// True once a newer run has incremented the counter past the version this run took.
        /// </summary>
        private bool IsStale(int version) => version != Volatile.Read(ref _updateVersion);

        private void OnSetFavorite(object param)
        {
            if (param is bool isFavorite)
            {
                Model.SetFavorite(isFavorite);
            }
        }

        /// <summary>
        /// A name with no text skips saving and returns false without any dialog; the error dialog
        /// appears only when the model reports that the save failed.
        /// </summary>
        private async Task<bool> SaveTemplateAsync(string name)
        {
            bool saved = false;
            if (name.HasText())
            {
                saved = await ActiveTemplateModel.SaveCurrentTemplateAsNewAsync(name).FreeContext();
                if (!saved)
                {
                    TemplateDialog.SomethingWentWrongDialog();
                }
            }

            return saved;
        }

        /// <summary>
        /// Default rule: saving as new is allowed only while the template reports unsaved changes.
        /// </summary>
        protected virtual Task<bool> CanExecuteSaveAsync() => Model.GetIsChangedAsync();

        /// <summary>
        /// Default rule: editing is always allowed; derived classes can override it.
        /// </summary>
        protected virtual bool CanExecuteEdit() => true;
    }
}
