using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Luminar.Core.Containers;
using Luminar.DAM.Core.Mediators;
using Luminar.TopMenu.Models;
using Prism.Commands;

namespace Luminar.DAM.TopMenu.ViewModels
{
    /// <summary>
    /// The view model of the top menu (TopMenuView), which the top toolbar shows. It gathers the
    /// program's menus: the catalogue's file menu and the account menu, and the editor's menu models,
    /// each item a command over its model's method, enabled as the model says and asked again when
    /// the model reports a change. Where a model reads the older container's document, which this
    /// version never sets (undo and redo, the filters' checks, export and print), its item runs the
    /// shared command that does the job in this version.
    /// </summary>
    public class TopMenuViewModel : MenuViewModelBase
    {
        private readonly List<DelegateCommand> _commands = new List<DelegateCommand>();

        /// <summary>
        /// Kept, since the events hold their subscribers weakly and no item runs this model's methods.
        /// </summary>
        private readonly EditMenuModel _editMenu;

        public TopMenuViewModel(FileMenuViewModel fileMenuViewModel, EvderiaAccountMenuViewModel accountMenuViewModel, LuminarContainer container)
        {
            FileMenuViewModel = fileMenuViewModel;
            AccountMenuViewModel = accountMenuViewModel;

            var commands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            var damCommands = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

            // The file menu's model takes the shared Export and Print for itself. The export's handler
            // (054's DialogMediatorCommandManager) is made after it, since it takes the panels manager,
            // which takes the top toolbar and so this menu: the handler's rule is the one in force.
            var fileMenu = new FileMenuModel();
            OpenCommand = Add(fileMenu.OpenFiles, fileMenu.GetCanOpenFiles);
            fileMenu.CanOpenFilesChanged = OpenCommand.RaiseCanExecuteChanged;
            AddImagesCommand = Add(damCommands.DamFilesCommands.OpenImages.Execute, damCommands.DamFilesCommands.OpenImages.CanExecute);
            AddFolderCommand = Add(() => damCommands.NodeCommands.AddRefFolder.Execute(null), damCommands.NodeCommands.AddRefFolder.CanExecute);
            ImportCommand = Add(() => damCommands.NodeCommands.ImportImages.Execute(null), damCommands.NodeCommands.ImportImages.CanExecute);
            damCommands.NodeCommands.ImportImages.CanExecuteChanged += (_, _) => ImportCommand.RaiseCanExecuteChanged();
            ExportCommand = Add(commands.FilesCommands.Export.Execute, commands.FilesCommands.Export.CanExecute);
            PrintCommand = Add(commands.FilesCommands.Print.Execute, commands.FilesCommands.Print.CanExecute);
            fileMenu.CanExecuteDocumentCommand += ExportCommand.RaiseCanExecuteChanged;
            fileMenu.CanExecuteDocumentCommand += PrintCommand.RaiseCanExecuteChanged;
            BatchProcessingCommand = Add(fileMenu.BatchProcessing, fileMenu.GetCanBatchProcessing);
            InstallPluginsCommand = Add(fileMenu.ShowPluginInstallView, fileMenu.GetCanShowPluginInstallView);
            fileMenu.CanShowPluginInstallViewChanged = InstallPluginsCommand.RaiseCanExecuteChanged;
            PreferencesCommand = Add(damCommands.DamFilesCommands.ShowPreferences.Execute, damCommands.DamFilesCommands.ShowPreferences.CanExecute);
            ExitCommand = Add(fileMenu.Exit, () => true);

            var edit = _editMenu = new EditMenuModel(container);
            UndoCommand = Add(damCommands.DamHistoryCommands.Undo.Execute, damCommands.DamHistoryCommands.Undo.CanExecute);
            RedoCommand = Add(damCommands.DamHistoryCommands.Redo.Execute, damCommands.DamHistoryCommands.Redo.CanExecute);
            edit.CanCanUndoInHistoryChanged = UndoCommand.RaiseCanExecuteChanged;
            edit.CanCanRedoInHistoryChanged = RedoCommand.RaiseCanExecuteChanged;

            var image = new ImageMenuModel();
            RotateLeftCommand = Add(image.RotateCCW, image.GetCanRotateCCW);
            RotateRightCommand = Add(image.RotateCW, image.GetCanRotateCW);
            FlipHorizontalCommand = Add(image.FlipHorizontal, image.GetCanFlipHorizontal);
            FlipVerticalCommand = Add(image.FlipVertical, image.GetCanFlipVertical);
            image.CanRotateCCWChanged = RotateLeftCommand.RaiseCanExecuteChanged;
            image.CanRotateCWChanged = RotateRightCommand.RaiseCanExecuteChanged;
            image.CanFlipHorizontalChanged = FlipHorizontalCommand.RaiseCanExecuteChanged;
            image.CanFlipVerticalChanged = FlipVerticalCommand.RaiseCanExecuteChanged;
            // The panels' commands are reached when the item runs.
            ShowHistogramCommand = Add(() => commands.PanelsVisibilityCommands.HistogramPanelVisibilityChange.Execute(),
                () => commands.PanelsVisibilityCommands.HistogramPanelVisibilityChange.CanExecute());

            var layers = new LayersMenuModel();
            AddAdjustmentLayerCommand = Add(layers.AddAdjustmentLayer, layers.GetCanAddAdjustmentLayer);
            AddStampedLayerCommand = Add(layers.AddStampedLayer, layers.GetCanAddStampedLayer);
            MergeAllLayersCommand = Add(layers.AddMergeAllLayer, layers.GetCanAddMergeAllLayer);
            MergeVisibleLayersCommand = Add(layers.AddMergeVisibleLayer, layers.GetCanAddMergeVisibleLayer);
            layers.EnabledAddLayersChanged = RaiseCommandsCanExecute;

            var mask = new MaskMenuModel();
            FillMaskCommand = Add(mask.FillMask, mask.GetCanFillMask);
            CopyMaskCommand = Add(mask.CopyMask, mask.GetCanCopyMask);
            PasteMaskCommand = Add(mask.PasteMask, mask.GetCanPasteMask);
            mask.EnabledMaskChanged = RaiseCommandsCanExecute;

            var filters = new FiltersMenuModel(container);
            CreatePresetCommand = Add(filters.CreatePreset, filters.GetCanExecuteFiltersCommand);
            CollapseAllCommand = Add(filters.CollapseAll, filters.GetCanCollapseAll);
            ExpandAllCommand = Add(filters.ExpandAll, filters.GetCanExpandeAll);
            ResetAllCommand = Add(filters.ResetAll, filters.GetCanExecuteFiltersCommand);
            filters.CanExecuteCreatePresetCommand = CreatePresetCommand.RaiseCanExecuteChanged;
            filters.CanExecuteCollapseAllCommand = CollapseAllCommand.RaiseCanExecuteChanged;
            filters.CanExecuteExpandAllCommand = ExpandAllCommand.RaiseCanExecuteChanged;
            filters.CanExecuteResetAllCommand = ResetAllCommand.RaiseCanExecuteChanged;

            var help = new HelpMenuModel();
            CheckForUpdatesCommand = Add(help.CheckForUpdates, () => true);
            UserGuideCommand = Add(help.OpenUserGuide, () => true);
            VideoTutorialsCommand = Add(help.OpenVideoTutorials, () => true);
            BlogCommand = Add(help.OpenTelmeniaBlog, () => true);
            AboutCommand = Add(help.OpenAboutWindow, () => true);
            // The guided tutorials' and the learning pages, the modules the catalogue's Tutorials and
            // Learn Photography sections name.
            GuidedTutorialsCommand = Add(() => NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.VideoTutorials), () => true);
            LearnPhotographyCommand = Add(() => NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.SharePortfolio), () => true);
        }

        public FileMenuViewModel FileMenuViewModel { get; }

        public EvderiaAccountMenuViewModel AccountMenuViewModel { get; }

        public DelegateCommand OpenCommand { get; }
        public DelegateCommand AddImagesCommand { get; }
        public DelegateCommand AddFolderCommand { get; }
        public DelegateCommand ImportCommand { get; }
        public DelegateCommand ExportCommand { get; }
        public DelegateCommand PrintCommand { get; }
        public DelegateCommand BatchProcessingCommand { get; }
        public DelegateCommand InstallPluginsCommand { get; }
        public DelegateCommand GuidedTutorialsCommand { get; }
        public DelegateCommand LearnPhotographyCommand { get; }
        public DelegateCommand PreferencesCommand { get; }
        public DelegateCommand ExitCommand { get; }

        public DelegateCommand UndoCommand { get; }
        public DelegateCommand RedoCommand { get; }

        public DelegateCommand RotateLeftCommand { get; }
        public DelegateCommand RotateRightCommand { get; }
        public DelegateCommand FlipHorizontalCommand { get; }
        public DelegateCommand FlipVerticalCommand { get; }
        public DelegateCommand ShowHistogramCommand { get; }

        public DelegateCommand AddAdjustmentLayerCommand { get; }
        public DelegateCommand AddStampedLayerCommand { get; }
        public DelegateCommand MergeAllLayersCommand { get; }
        public DelegateCommand MergeVisibleLayersCommand { get; }

        public DelegateCommand FillMaskCommand { get; }
        public DelegateCommand CopyMaskCommand { get; }
        public DelegateCommand PasteMaskCommand { get; }

        public DelegateCommand CreatePresetCommand { get; }
        public DelegateCommand CollapseAllCommand { get; }
        public DelegateCommand ExpandAllCommand { get; }
        public DelegateCommand ResetAllCommand { get; }

        public DelegateCommand CheckForUpdatesCommand { get; }
        public DelegateCommand UserGuideCommand { get; }
        public DelegateCommand VideoTutorialsCommand { get; }
        public DelegateCommand BlogCommand { get; }
        public DelegateCommand AboutCommand { get; }

        /// <summary>
        /// The file and account menus' items, which this menu shows, ask again too.
        /// </summary>
        public override void RefreshCommands()
        {
            base.RefreshCommands();
            FileMenuViewModel.RefreshCommands();
            AccountMenuViewModel.RefreshCommands();
        }

        protected override void RaiseCommandsCanExecute()
        {
            _commands?.ForEach(command => command.RaiseCanExecuteChanged());
        }

        private DelegateCommand Add(Action execute, Func<bool> canExecute)
        {
            var command = new DelegateCommand(execute, canExecute);
            _commands.Add(command);
            return command;
        }
    }
}
