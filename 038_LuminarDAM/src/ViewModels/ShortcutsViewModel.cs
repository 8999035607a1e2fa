/*
 * Turns shared command-manager commands into bindable keyboard shortcuts and routes raw key
 * presses. The constructors subscribe to progress and licence-lock events and fetch the managers
 * from two mediator containers. InitShortcuts wraps the manager commands in new DelegateCommands,
 * builds its own brush commands, puts the layout's key bindings on the main window and notifies
 * every property. BlockShortcuts undoes this by nulling the settable command properties through
 * reflection and removing the bindings, and the event handlers move between the two states. Key
 * down and key up arrive through two commands that skip keys while a text box or menu item has
 * focus.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Ioc;
using Common.Infrastructure;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.MVVM;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Managers;
using Unity;
using Common.Native;
using Common.UI.Events.KeyDownEvents;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Events;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Logics;
using Luminar.DAM.Core;
using System.Windows.Controls;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;

namespace Luminar.DAM.ViewModels
{
    /// <summary>
    /// Exposes keyboard shortcuts as bindable commands and routes arrow, Home, End, Page Up, Page Down, space, backslash and Alt
    /// keys. Every command except CloseApp is null until InitShortcuts runs, and becomes null again
    /// whenever BlockShortcuts runs.
    /// </summary>
    public class ShortcutsViewModel : ObservableItem, IShortcutsViewModel
    {
        /// <summary>
        /// Command managers are fetched once in the constructor from the mediator containers.
        /// InitShortcuts wraps their commands, and the brush handlers call the mode commands
        /// directly, so these fields stay set even while the public command properties are null.
        /// </summary>
        private readonly PanelsVisibiltyCommandManager _panelsVisibilityCommandManager;
        private readonly ImageCommandManager _commonImageCommands;
        private readonly AttributesCommandManager _attributeCommands;
        private readonly GalleryCommandManager _galleryCommands;
        private readonly ContentCommandManager _contentCommands;
        private readonly FilesCommandManager _fileCommands;
        private readonly PresetsCommandManager _presetsCommandManager;
        private readonly DAMHistoryCommandManager _damHistoryCommands;
        private readonly DAMFilesCommandManager _damFilesCommandManager;
        private readonly BatchCommandManager _batchCommandManager;
        private readonly ToolsCommandManager _toolsCommandManager;
        private readonly ModesCommandManager _modesCommandManager;
        private readonly MaskCommandManager _maskCommandManager;
        /// <summary>
        /// Used both for the subscriptions made in the constructor and for publishing the space and
        /// Alt key events.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _dispatcher;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IInstrumentCollapser _collapser;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        private readonly INavigationManager _navigationManager;
        private readonly IPluginHelper _pluginHelper;
        private readonly IToolsFiltersTabStateNotifier _toolsFiltersTabStateNotifier;

        /// <summary>
        /// True only between a completed InitShortcuts and the next BlockShortcuts. The key
        /// handlers check it before touching any command property, since those properties are null
        /// while it is false. OnHideProgress and OnLicenseLockChanged use it so they don't rebuild
        /// commands that already exist.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Set once the shortcuts are asked for, so that they come back when the licence lets go.
        /// </summary>
        private bool _isRequested;

        /// <summary>
        /// The layout's key bindings that InitShortcuts put on the main window.
        /// </summary>
        private InputBindingCollection _localizableKeyBindings;

        #region Properties

        public DelegateCommand SetUnrated { get; private set; }
        public DelegateCommand SetOneStar { get; private set; }
        public DelegateCommand SetTwoStar { get; private set; }
        public DelegateCommand SetThreeStar { get; private set; }
        public DelegateCommand SetFourStar { get; private set; }
        public DelegateCommand SetFiveStar { get; private set; }
        public DelegateCommand SetRedLabel { get; private set; }
        public DelegateCommand SetYellowLabel { get; private set; }
        public DelegateCommand SetGreenLabel { get; private set; }
        public DelegateCommand SetBlueLabel { get; private set; }
        public DelegateCommand SetFlagged { get; private set; }
        public DelegateCommand SetRejected { get; private set; }
        public DelegateCommand SetUnflagged { get; private set; }
        /// <summary>
        /// Get-only, so BlockShortcuts, which clears only properties that have a setter, leaves it
        /// in place and closing stays bound while the other shortcuts are blocked.
        /// </summary>
        public DelegateCommand CloseApp { get; }
        public DelegateCommand SwitchView { get; private set; }
        public DelegateCommand NavigateToPrevImage { get; private set; }
        public DelegateCommand NavigateToNextImage { get; private set; }
        public DelegateCommand NavigateToUpperImage { get; private set; }
        public DelegateCommand NavigateToLowerImage { get; private set; }
        public DelegateCommand ZoomOut { get; private set; }
        public DelegateCommand ZoomIn { get; private set; }
        public DelegateCommand Undo { get; private set; }
        public DelegateCommand Redo { get; private set; }
        public DelegateCommand NavigateToNextLook { get; private set; }
        public DelegateCommand NavigateToPrevLook { get; private set; }
        public DelegateCommand SelectAll { get; private set; }
        public DelegateCommand DeselectAll { get; private set; }
        public DelegateCommand OpenImageCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand PrintImageCommand { get; private set; }
        public DelegateCommand SyncAdjustmentCommand { get; private set; }

        public DelegateCommand BatchProcessingCommand { get; private set; }
        public DelegateCommand BrushModeCommand { get; private set; }
        public DelegateCommand CropCommand { get; private set; }
        public DelegateCommand RadialModeCommand { get; private set; }
        public DelegateCommand TransformCommand { get; private set; }
        public DelegateCommand CloneCommand { get; private set; }
        public DelegateCommand EraseCommand { get; private set; }

        public DelegateCommand DecreaseBrushSizeCommand { get; private set; }
        public DelegateCommand IncreaseBrushSizeCommand { get; private set; }
        public DelegateCommand DecreaseBrushSoftnessCommand { get; private set; }
        public DelegateCommand IncreaseBrushSoftnessCommand { get; private set; }
        public DelegateCommand InvertMaskCommand { get; private set; }

        /// <summary>
        /// Step the current value (the brush size) up or down; each layout binds its own keys.
        /// </summary>
        public DelegateCommand IncreaseCommand { get; private set; }
        public DelegateCommand DecreaseCommand { get; private set; }

        /// <summary>
        /// These take the raw KeyEventArgs from the view's key events; the two Execute methods
        /// further down decide which keys they consume.
        /// </summary>
        public DelegateCommand<KeyEventArgs> LastKeyDownChangedCommand { get; private set; }
        public DelegateCommand<KeyEventArgs> LastKeyUpChangedCommand { get; private set; }

        public DelegateCommand CopyAdjustmentCommand { get; private set; }
        public DelegateCommand PasteAdjustmentCommand { get; private set; }
        public DelegateCommand ResetAdjustmentCommand { get; private set; }

        public DelegateCommand RotateRightCommand { get; private set; }
        public DelegateCommand RotateLeftCommand { get; private set; }

        public DelegateCommand Zoom100Command { get; private set; }
        public DelegateCommand FitToScreenCommand { get; private set; }

        public DelegateCommand ShowClippingCommand { get; private set; }

        public DelegateCommand ImageInfoCommand { get; private set; }
        public DelegateCommand LibraryCommand { get; private set; }
        public DelegateCommand EditCommand { get; private set; }
        public DelegateCommand FiltersCatalogCommand { get; private set; }
        public DelegateCommand CompareCommand { get; private set; }
        public DelegateCommand QuickCompareCommand { get; private set; }
        public DelegateCommand FullScreenCommand { get; private set; }
        public DelegateCommand ChangePanelsVisibilityCommand { get; private set; }

        #endregion

        /// <summary>
        /// The parameterless form takes the aggregator from the shared event container; the service
        /// fields assigned by the other public constructor stay null on this path.
        /// </summary>
        public ShortcutsViewModel() : this(EventContainer.EventInstance.EventAggregator)
        {
        }

        /// <summary>
        /// Shared setup for both public constructors: it subscribes to the events, fetches all
        /// command managers and builds CloseApp, the one command that exists before InitShortcuts.
        /// </summary>
        private ShortcutsViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            // Showing progress blocks every shortcut and hiding it restores them, so the command
            // properties are null for as long as progress is shown.
            _eventAggregator.GetEvent<ShowProgress>().Subscribe(OnShowProgress);
            _eventAggregator.GetEvent<HideProgress>().Subscribe(OnHideProgress);
            // While the licence holds the program at its licence screens, its keys are held too.
            _eventAggregator.GetEvent<LicenseLockChanged>().Subscribe(OnLicenseLockChanged, ThreadOption.UIThread);

            // Attribute, gallery, content, history, preset and file-opening commands come from
            // this container; image, file, batch, tool, mode, mask and panel commands come from
            // the common one below.
            var damCommandManager = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

            _attributeCommands = damCommandManager.AttributesCommands;
            _galleryCommands = damCommandManager.GalleryCommands;
            _contentCommands = damCommandManager.ContentCommands;
            _damHistoryCommands = damCommandManager.DamHistoryCommands;
            _presetsCommandManager = damCommandManager.PresetsCommands;
            _damFilesCommandManager = damCommandManager.DamFilesCommands;

            var commonCommandManager = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

            _commonImageCommands = commonCommandManager.ImageCommands;
            _fileCommands = commonCommandManager.FilesCommands;
            _batchCommandManager = commonCommandManager.BatchCommands;
            _toolsCommandManager = commonCommandManager.ToolsCommands;
            _modesCommandManager = commonCommandManager.ModesCommands;
            _maskCommandManager = commonCommandManager.MaskCommands;
            _panelsVisibilityCommandManager = commonCommandManager.PanelsVisibilityCommands;

            // Built here rather than in InitShortcuts, so it is never rebuilt and never cleared.
            CloseApp        = _fileCommands.Close.ToDelegateCommand();
        }

        /// <summary>
        /// The form the shortcuts factory creates for each keyboard layout: the events go through the
        /// aggregator given, the commands are reached through the command mediators as above, and the
        /// services given are kept.
        /// </summary>
        public ShortcutsViewModel(
            IEventAggregator eventAggregator,
            IDispatcher dispatcher,
            IImageComposerStorage composerStorage,
            IInstrumentCollapser collapser,
            IRightPanelNavigationModel rightPanelNavigationModel,
            INavigationManager navigationManager,
            IPluginHelper pluginHelper,
            IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier) : this(eventAggregator)
        {
            // Assigned after the chained constructor has run, so the event subscriptions and
            // command managers are already in place.
            _dispatcher = dispatcher;
            _composerStorage = composerStorage;
            _collapser = collapser;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            _navigationManager = navigationManager;
            _pluginHelper = pluginHelper;
            _toolsFiltersTabStateNotifier = toolsFiltersTabStateNotifier;
        }

        /// <summary>
        /// Each call creates new command instances. The flag is set and change notifications are
        /// raised only after every property is assigned, so bindings never pick up a partly built
        /// set. While the licence holds the program, the shortcuts wait for its release.
        /// </summary>
        public void InitShortcuts()
        {
            // Recorded before the lock check so that OnLicenseLockChanged knows to call back here
            // once the lock lifts. While the lock holds, the method leaves every command as it is.
            _isRequested = true;
            if (NavigationManager.Instance.IsLockedByLicense)
                return;

            // Each ToDelegateCommand call yields a fresh command bound to the argument given. The
            // six rating commands share one manager command and differ only in the value they
            // pass, from 0 for SetUnrated to 5 for SetFiveStar.
            SetUnrated      = _attributeCommands.SetRating.ToDelegateCommand(0);
            SetOneStar      = _attributeCommands.SetRating.ToDelegateCommand(1);
            SetTwoStar      = _attributeCommands.SetRating.ToDelegateCommand(2);
            SetThreeStar    = _attributeCommands.SetRating.ToDelegateCommand(3);
            SetFourStar     = _attributeCommands.SetRating.ToDelegateCommand(4);
            SetFiveStar     = _attributeCommands.SetRating.ToDelegateCommand(5);
            
            SetRedLabel     = _attributeCommands.SetColor.ToDelegateCommand(ImageColorType.Red);
            SetYellowLabel  = _attributeCommands.SetColor.ToDelegateCommand(ImageColorType.Yellow);
            SetGreenLabel   = _attributeCommands.SetColor.ToDelegateCommand(ImageColorType.Green);
            SetBlueLabel    = _attributeCommands.SetColor.ToDelegateCommand(ImageColorType.Blue);

            SetFlagged      = _attributeCommands.SetFlag.ToDelegateCommand(ImageFlagType.Flagged);
            SetRejected     = _attributeCommands.SetFlag.ToDelegateCommand(ImageFlagType.Rejected);
            // ImageFlagType.None clears the flag; the three flag commands share SetFlag as the
            // ratings share SetRating.
            SetUnflagged    = _attributeCommands.SetFlag.ToDelegateCommand(ImageFlagType.None);

            SwitchView              = _galleryCommands.SwitchView.ToDelegateCommand();
            NavigateToPrevImage     = _galleryCommands.NavigateToPreviousImage.ToDelegateCommand();
            NavigateToNextImage     = _galleryCommands.NavigateToNextImage.ToDelegateCommand();
            NavigateToUpperImage    = _galleryCommands.NavigateToUpperImage.ToDelegateCommand();
            NavigateToLowerImage    = _galleryCommands.NavigateToLowerImage.ToDelegateCommand();
            SelectAll               = _galleryCommands.SelectAll.ToDelegateCommand();
            DeselectAll             = _galleryCommands.DeselectAll.ToDelegateCommand();

            ZoomOut                 = _contentCommands.ZoomOut.ToDelegateCommand();
            ZoomIn                  = _contentCommands.ZoomIn.ToDelegateCommand();
            Zoom100Command          = _contentCommands.Zoom100.ToDelegateCommand();
            FitToScreenCommand = _contentCommands.FitToScreen.ToDelegateCommand();

            Undo                    = _damHistoryCommands.Undo.ToDelegateCommand();
            Redo                    = _damHistoryCommands.Redo.ToDelegateCommand();

            NavigateToNextLook      = _presetsCommandManager.SelectNext.ToDelegateCommand();
            NavigateToPrevLook      = _presetsCommandManager.SelectPrevious.ToDelegateCommand();

            OpenImageCommand        = _damFilesCommandManager.OpenImages.ToDelegateCommand();
            ExportCommand           = _fileCommands.Export.ToDelegateCommand();
            PrintImageCommand       = _fileCommands.Print.ToDelegateCommand();
            SyncAdjustmentCommand   = _galleryCommands.SyncAdjustment.ToDelegateCommand();

            BatchProcessingCommand  = _batchCommandManager.ShowBatch.ToDelegateCommand();

            BrushModeCommand        = _toolsCommandManager.Brush.ToDelegateCommand();
            CropCommand             = _toolsCommandManager.Crop.ToDelegateCommand();
            RadialModeCommand       = _toolsCommandManager.Radial.ToDelegateCommand();
            TransformCommand        = _toolsCommandManager.Transform.ToDelegateCommand();
            CloneCommand            = _toolsCommandManager.CloneNStamp.ToDelegateCommand();
            EraseCommand            = _toolsCommandManager.Erase.ToDelegateCommand();

            CopyAdjustmentCommand   = _galleryCommands.CopyAdjustment.ToDelegateCommand();
            PasteAdjustmentCommand  = _galleryCommands.PasteAdjustment.ToDelegateCommand();
            ResetAdjustmentCommand  = _galleryCommands.ResetAdjustment.ToDelegateCommand();

            RotateLeftCommand       = _commonImageCommands.RotateLeft.ToDelegateCommand();
            RotateRightCommand      = _commonImageCommands.RotateRight.ToDelegateCommand();

            // Built here instead of wrapped, because which manager command they run depends on the
            // current module; see DecreaseBrushSizeExecute.
            DecreaseBrushSizeCommand    = new DelegateCommand(DecreaseBrushSizeExecute, DecreaseBrushSizeCanExecute);
            IncreaseBrushSizeCommand    = new DelegateCommand(IncreaseBrushSizeExecute, IncreaseBrushSizeCanExecute);
            // The generic step commands are the very same instances as the brush size commands.
            // The layout bindings for IncreaseCommand and DecreaseCommand therefore step the brush
            // size and share its CanExecute, and BlockShortcuts nulls both names.
            DecreaseCommand             = DecreaseBrushSizeCommand;
            IncreaseCommand             = IncreaseBrushSizeCommand;

            // No CanExecute is given, so these are always enabled; outside the masking and
            // colour-and-skin views they run nothing.
            DecreaseBrushSoftnessCommand    = new DelegateCommand(DecreaseBrushSoftnessExecute);
            IncreaseBrushSoftnessCommand    = new DelegateCommand(IncreaseBrushSoftnessExecute);

            InvertMaskCommand                           = _maskCommandManager.InvertMask.ToDelegateCommand();
            ShowClippingCommand                         = _toolsCommandManager.ShowHideClipping.ToDelegateCommand();

            CompareCommand                              = _contentCommands.Compare.ToDelegateCommand();
            QuickCompareCommand                         = _contentCommands.QuickCompare.ToDelegateCommand();
            FullScreenCommand                           = _contentCommands.FullScreen.ToDelegateCommand();


            ImageInfoCommand                            = _panelsVisibilityCommandManager.InfoPanelVisibilityChange.ToDelegateCommand();
            LibraryCommand                              = _panelsVisibilityCommandManager.LibraryPanelVisibilityChange.ToDelegateCommand();
            EditCommand                                 = _panelsVisibilityCommandManager.EditPanelVisibilityChange.ToDelegateCommand();
            FiltersCatalogCommand                       = _panelsVisibilityCommandManager.FiltersPanelVisibilityChange.ToDelegateCommand();
            ChangePanelsVisibilityCommand               = _panelsVisibilityCommandManager.PanelsVisibilityChange.ToDelegateCommand();

            // Recreated on every call like the others, so a view bound to these must reread them
            // after the change notification.
            LastKeyDownChangedCommand                   = new DelegateCommand<KeyEventArgs>(LastKeyDownChangedCommandExecute);
            LastKeyUpChangedCommand                     = new DelegateCommand<KeyEventArgs>(LastKeyUpChangedCommandExecute);

            // Must follow every assignment above. Each KeyBinding takes the command object its
            // property holds when GetLocalizableKeyBindings runs, so calling it earlier would bind
            // the bracket keys to null or to the previous call's commands.
            SetLocalizableKeyBindings(GetLocalizableKeyBindings());

            // Set before the notifications, so anything reacting to them already finds the key
            // handlers' guard open.
            _isInitialized = true;
            RaiseCommandChanged();
        }

        /// <summary>
        /// Raises PropertyChanged for every public property of the runtime type, including any a
        /// derived layout class adds, so each binding rereads its command whether it was replaced
        /// or nulled.
        /// </summary>
        private void RaiseCommandChanged()
        {
            var properties = this.GetType().GetProperties();
            foreach (var property in properties)
            {
                RaisePropertyChanged(property.Name);
            }
        }

        /// <summary>
        /// Clears every public property whose type derives from DelegateCommandBase and that has a
        /// setter; a private setter counts. All commands except the get-only CloseApp are nulled,
        /// the two key commands included. Then the layout bindings come off the main window and the
        /// flag drops, which stops the key handlers even if a view still holds an old command.
        /// </summary>
        public void BlockShortcuts()
        {
            var properties = this.GetType().GetProperties();

            foreach (var property in properties)
            {
                // Both DelegateCommand and DelegateCommand<KeyEventArgs> pass this check, and
                // since the reflection runs on the runtime type, command properties of a derived
                // class are cleared as well.
                if (property.CanWrite && property.PropertyType.IsSubclassOf(typeof(DelegateCommandBase)))
                {
                    property.SetValue(this, null);
                }
            }

            // Passing null removes the bindings added by the last InitShortcuts and records none.
            SetLocalizableKeyBindings(null);
            _isInitialized = false;
            RaiseCommandChanged();
        }

        /// <summary>
        /// The keys that differ between keyboard layouts; these are the US layout's brackets.
        /// </summary>
        protected virtual InputBindingCollection GetLocalizableKeyBindings()
        {
            // Reads the command properties at call time, so the bindings are usable only after
            // InitShortcuts has assigned them. For example, ] alone steps the brush size up,
            // Ctrl+] rotates right and Shift+[ lowers the softness. A layout class overrides this
            // method to put the same commands on its own keys.
            return new InputBindingCollection
            {
                new KeyBinding { Command = IncreaseCommand, Key = Key.OemCloseBrackets },
                new KeyBinding { Command = DecreaseCommand, Key = Key.OemOpenBrackets },
                new KeyBinding { Command = RotateRightCommand, Key = Key.OemCloseBrackets, Modifiers = ModifierKeys.Control },
                new KeyBinding { Command = RotateLeftCommand, Key = Key.OemOpenBrackets, Modifiers = ModifierKeys.Control },
                new KeyBinding { Command = DecreaseBrushSoftnessCommand, Key = Key.OemOpenBrackets, Modifiers = ModifierKeys.Shift },
                new KeyBinding { Command = IncreaseBrushSoftnessCommand, Key = Key.OemCloseBrackets, Modifiers = ModifierKeys.Shift }
            };
        }

        /// <summary>
        /// Replaces the layout's key bindings on the main window (none when null).
        /// </summary>
        private void SetLocalizableKeyBindings(InputBindingCollection keyBindings)
        {
            // Without a main window nothing is removed, added or recorded, and the previously
            // recorded collection stays for the next call to remove.
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
                return;

            // Removal uses the binding objects recorded last time, so bindings added by anything
            // else stay on the window. The empty collection covers the first call, when nothing
            // has been recorded yet.
            foreach (InputBinding binding in _localizableKeyBindings ?? new InputBindingCollection())
                mainWindow.InputBindings.Remove(binding);

            // The same collection object is recorded and added, so the next call can remove
            // exactly these bindings by reference.
            _localizableKeyBindings = keyBindings;
            if (keyBindings != null)
                mainWindow.InputBindings.AddRange(keyBindings);
        }

        /// <summary>
        /// Runs on the UI thread, as subscribed. A lock always blocks. An unlock rebuilds only if
        /// InitShortcuts was asked for earlier and the shortcuts are not already up, as when
        /// InitShortcuts returned early because of the lock.
        /// </summary>
        private void OnLicenseLockChanged(bool isLocked)
        {
            if (isLocked)
                BlockShortcuts();
            else if (_isRequested && !_isInitialized)
                InitShortcuts();
        }

        /// <summary>
        /// Blocks regardless of the progress details; a second ShowProgress simply clears the
        /// already-null properties again.
        /// </summary>
        private void OnShowProgress(ProgressInfo progressInfo)
        {
            BlockShortcuts();
        }

        /// <summary>
        /// Rebuilds only while the shortcuts are down, so a HideProgress without a prior block does
        /// not replace live commands. This path does not check _isRequested, and InitShortcuts
        /// still returns early while the licence lock holds.
        /// </summary>
        private void OnHideProgress()
        {
            if (_isInitialized)
                return;
            InitShortcuts();
        }

        /// <summary>
        /// Picks the brush size command of the current module; in any other module the switch
        /// matches nothing and no command runs. DecreaseBrushSizeCanExecute reports false outside
        /// these same four modules.
        /// </summary>
        private void DecreaseBrushSizeExecute()
        {
            var currentView = NavigationManager.Instance.GetCurrentModule();

            switch (currentView)
            {     
                case NavigationToViewEnum.MaskingView:
                    _modesCommandManager.DecreaseBrushSize.Execute();
                    break;
                case NavigationToViewEnum.DnBView:
                    _modesCommandManager.DecreaseBrushSizeDnB.Execute();
                    break;
                case NavigationToViewEnum.ColorAndSkinView:
                    _modesCommandManager.DecreaseBrushSizeCnS.Execute();
                    break;
                case NavigationToViewEnum.RetouchView:
                    _modesCommandManager.DecreaseBrushSizeErase.Execute();
                    break;
            }
        }

        /// <summary>
        /// Requires one of the four brush modules and also the CanExecute of the masking-view
        /// DecreaseBrushSize command, which is consulted in all four modules.
        /// </summary>
        private bool DecreaseBrushSizeCanExecute()
        {
            return BrushCommandsCanExecute() && _modesCommandManager.DecreaseBrushSize.CanExecute();
        }

        /// <summary>
        /// Mirrors DecreaseBrushSizeExecute, using the increase commands of the same four modules.
        /// </summary>
        public void IncreaseBrushSizeExecute()
        {
            var currentView = NavigationManager.Instance.GetCurrentModule();

            switch (currentView)
            {
                case NavigationToViewEnum.MaskingView:
                    _modesCommandManager.IncreaseBrushSize.Execute();
                    break;
                case NavigationToViewEnum.DnBView:
                    _modesCommandManager.IncreaseBrushSizeDnB.Execute();
                    break;
                case NavigationToViewEnum.ColorAndSkinView:
                    _modesCommandManager.IncreaseBrushSizeCnS.Execute();
                    break;
                case NavigationToViewEnum.RetouchView:
                    _modesCommandManager.IncreaseBrushSizeErase.Execute();
                    break;
            }
        }

        /// <summary>
        /// Same gate as DecreaseBrushSizeCanExecute, consulting the masking-view IncreaseBrushSize
        /// command.
        /// </summary>
        private bool IncreaseBrushSizeCanExecute()
        {
            return BrushCommandsCanExecute() && _modesCommandManager.IncreaseBrushSize.CanExecute();
        }

        /// <summary>
        /// Only the masking and colour-and-skin modules have a softness command. In any other
        /// module, including DnB and retouch, the key runs nothing.
        /// </summary>
        public void DecreaseBrushSoftnessExecute()
        {
            var currentView = NavigationManager.Instance.GetCurrentModule();

            switch (currentView)
            {
                case NavigationToViewEnum.MaskingView:
                    _modesCommandManager.DecreaseBrushSoftness.Execute();
                    break;
                case NavigationToViewEnum.ColorAndSkinView:
                    _modesCommandManager.DecreaseBrushSoftnessCnS.Execute();
                    break;
            }
        }

        /// <summary>
        /// Same module split as DecreaseBrushSoftnessExecute, with the increase commands.
        /// </summary>
        public void IncreaseBrushSoftnessExecute()
        {
            var currentView = NavigationManager.Instance.GetCurrentModule();

            switch (currentView)
            {
                case NavigationToViewEnum.MaskingView:
                    _modesCommandManager.IncreaseBrushSoftness.Execute();
                    break;
                case NavigationToViewEnum.ColorAndSkinView:
                    _modesCommandManager.IncreaseBrushSoftnessCnS.Execute();
                    break;
            }
        }

        /// <summary>
        /// Lists the same four modules that the brush size switches handle, so a size command
        /// enabled by this check always reaches one of their cases.
        /// </summary>
        private bool BrushCommandsCanExecute()
        {
            var currentView = NavigationManager.Instance.GetCurrentModule();

            return currentView == NavigationToViewEnum.MaskingView ||
                   currentView == NavigationToViewEnum.DnBView ||
                   currentView == NavigationToViewEnum.ColorAndSkinView ||
                   currentView == NavigationToViewEnum.RetouchView;
        }

        /// <summary>
        /// The local IsHandled is true when the focused element is neither a text box nor a menu
        /// item, meaning this handler takes the key; otherwise the key is left to the focused
        /// control. Keys outside the cases below are never marked handled. A listed key is marked
        /// handled even when the call it routes to does nothing, as while the shortcuts are
        /// blocked.
        /// </summary>
        private void LastKeyDownChangedCommandExecute(KeyEventArgs e)
        {
            bool IsHandled = !IsHandledByFocusedElement();

            if (!IsHandled)
                return;

            switch (e.Key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                ArrowPressed(e.Key);
                e.Handled = IsHandled;
                break;

                case Key.Home:
                case Key.End:
                case Key.PageUp:
                case Key.PageDown:
                GalleryKeyPressed(e.Key);
                e.Handled = IsHandled;
                break;

                // Quick compare runs here on press and again from QuickCompareKeyUpExecute on
                // release, so one press and release of Oem5 executes QuickCompareCommand twice.
                case Key.Oem5:
                QuickCompare(e);
                e.Handled = IsHandled;
                break;

                // Space goes through here on the way down and through the key-up handler on the
                // way up; only the release switches the view.
                case Key.Space:
                SetSpacePressed(true, e);
                e.Handled = IsHandled;
                break;

                // WPF reports Alt, and keys pressed together with Alt, as Key.System with the real
                // key in SystemKey. The handlers below publish only for the Alt keys themselves,
                // yet every Key.System press is marked handled.
                case Key.System:
                SystemKeyDown(e);
                e.Handled = IsHandled;
                break;
            }
        }

        /// <summary>
        /// Uses the same focus test as key down. Only space and Alt are routed by name. Every other
        /// released key goes to QuickCompareKeyUpExecute, which a layout class can override to
        /// watch its own key, and is marked handled only there.
        /// </summary>
        private void LastKeyUpChangedCommandExecute(KeyEventArgs e)
        {
            bool IsHandled = !IsHandledByFocusedElement();

            if (!IsHandled)
                return;

            switch (e.Key)
            {
                case Key.Space:
                SetSpacePressed(false, e);
                e.Handled = IsHandled;
                break;

                case Key.System:
                SystemKeyUp(e);
                e.Handled = IsHandled;
                break;

                default:
                QuickCompareKeyUpExecute(e);
                break;
            }
        }

        /// <summary>
        /// Auto-repeat is ignored, so holding Alt publishes a single down event, and nothing is
        /// published while the shortcuts are blocked.
        /// </summary>
        private void SystemKeyDown(KeyEventArgs e)
        {
            if (!_isInitialized || e.IsRepeat)
                return;

            switch (e.SystemKey)
            {
                case Key.LeftAlt:
                case Key.RightAlt:
                    _eventAggregator.GetEvent<AltKeyDownEvent>().Publish(e);
                    break;
            }
        }

        /// <summary>
        /// Publishes AltKeyUpEvent for either Alt key, under the same guards as SystemKeyDown.
        /// </summary>
        private void SystemKeyUp(KeyEventArgs e)
        {
            if (!_isInitialized || e.IsRepeat)
                return;

            switch (e.SystemKey)
            {
                case Key.LeftAlt:
                case Key.RightAlt:
                    _eventAggregator.GetEvent<AltKeyUpEvent>().Publish(e);
                    break;
            }
        }

        /// <summary>
        /// Publishes the directional event, then SpaceKeyEvent with the state. A press and release
        /// of space gives SpaceKeyDownEvent, SpaceKeyEvent(true), SpaceKeyUpEvent,
        /// SpaceKeyEvent(false), and then SwitchView if it can execute. The _isInitialized guard
        /// keeps SwitchView from being null here, since BlockShortcuts clears it together with the
        /// flag.
        /// </summary>
        public void SetSpacePressed(bool isPressed, KeyEventArgs e)
        {
            if (!_isInitialized || e.IsRepeat)
                return;

            if (isPressed)
            {
                _eventAggregator.GetEvent<SpaceKeyDownEvent>().Publish();
            }
            else
            {
                _eventAggregator.GetEvent<SpaceKeyUpEvent>().Publish();
            }

            _eventAggregator.GetEvent<SpaceKeyEvent>().Publish(isPressed);

            if (!isPressed && SwitchView.CanExecute())
            {
                SwitchView.Execute();
            }
        }

        /// <summary>
        /// Ctrl must be the only modifier. Ctrl+Left steps to the previous look, while
        /// Ctrl+Shift+Left, or Ctrl+Left in the tool space view, steps to the previous image. Up
        /// and Down have no Ctrl variant.
        /// </summary>
        public void ArrowPressed(Key key)
        {
            if (!_isInitialized)
                return;

            DelegateCommand command = null;
            bool isToolSpaceShown = NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.ToolSpaceView);

            switch (key)
            {
                case Key.Left:
                    command = (Keyboard.Modifiers == ModifierKeys.Control && !isToolSpaceShown) ? NavigateToPrevLook : NavigateToPrevImage;
                    break;

                case Key.Right:
                    command = (Keyboard.Modifiers == ModifierKeys.Control && !isToolSpaceShown) ? NavigateToNextLook : NavigateToNextImage;
                    break;

                case Key.Up:
                    command = NavigateToUpperImage;
                    break;
                
                case Key.Down:
                    command = NavigateToLowerImage;
                    break;
            }

            // The command is null only for a key outside the four arrows; CanExecute lets the
            // gallery or preset command decline the step.
            if (command != null && command.CanExecute())
            {
                command.Execute();
            }
        }

        /// <summary>
        /// Home and End move to the first or last image of the gallery's row, with Ctrl of the
        /// gallery; Page Up and Page Down move a screen of rows.
        /// </summary>
        private void GalleryKeyPressed(Key key)
        {
            if (!_isInitialized)
                return;

            // Resolved from the container on every press instead of being kept in a field; these
            // calls go straight to the gallery manager without any command's CanExecute.
            var gallery = IOContainer.Instance.Resolve<GalleryManager>();
            // Exact comparison, so Ctrl+Shift+Home takes the row path like plain Home.
            bool isControl = Keyboard.Modifiers == ModifierKeys.Control;
            switch (key)
            {
                case Key.Home:
                    if (isControl) gallery.SelectFirstImage(); else gallery.SelectFirstInRowImage();
                    break;
                case Key.End:
                    if (isControl) gallery.SelectLastImage(); else gallery.SelectLastInRowImage();
                    break;
                case Key.PageUp:
                    gallery.SelectPageUpImage();
                    break;
                case Key.PageDown:
                    gallery.SelectPageDownImage();
                    break;
            }
        }

        /// <summary>
        /// The quick compare key's release; backslash (Oem5) on this layout.
        /// </summary>
        protected virtual void QuickCompareKeyUpExecute(KeyEventArgs e)
        {
            // Marks the release handled even when the shortcuts are blocked and QuickCompare
            // returns without running anything.
            if (e.Key == Key.Oem5)
            {
                QuickCompare(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Checks the command for null as well as the flag. Repeats are ignored, so holding the key
        /// runs one compare on press.
        /// </summary>
        protected void QuickCompare(KeyEventArgs e)
        {
            if (!_isInitialized || e.IsRepeat)
                return;

            if (QuickCompareCommand != null && QuickCompareCommand.CanExecute())
                QuickCompareCommand.Execute();
        }

        /// <summary>
        /// Checks both the logical focus in the main window's focus scope and the keyboard focus,
        /// since in WPF the two can differ. Either one being a TextBox, a subclass of it, or a
        /// MenuItem is enough to leave keys to that control.
        /// </summary>
        private bool IsHandledByFocusedElement()
        {
            var focusedElement = FocusManager.GetFocusedElement(Application.Current.MainWindow);
            var keyboardFocusedElement = Keyboard.FocusedElement;

            bool isTextBox = focusedElement is TextBox;
            bool isMenuItem = focusedElement is MenuItem;

            bool isKeyboardTextbox = keyboardFocusedElement is TextBox;
            bool isKeyboardMenuItem = keyboardFocusedElement is MenuItem;

            return isTextBox || isMenuItem || isKeyboardTextbox || isKeyboardMenuItem;
        }
    }
}
