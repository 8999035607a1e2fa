/*
 * Shows the user's own templates as one list and handles drag-and-drop reordering, live additions,
 * and selection after a preset is saved. Templates come from the templates provider and are turned
 * into child view models by the user collection factory. New items arrive from two events.
 * UserTemplateCreated is subscribed only while the tab is navigated to and adds a child through
 * the dispatcher. PresetCreated on the composer storage is subscribed for the object's whole life;
 * it builds a template model from the preset's folder under the user templates path, then adds,
 * sorts, previews, and selects. Dropping one template onto another reorders Children and switches
 * the sort preset to custom order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Core.Interfaces;
using Common.ImageProcessing.Base.Edits;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Settings;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Library.DragAndDrop;
using Luminar.DAM.Library.Interfaces;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Comparators;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
    public class UserCollectionViewModel : BaseUserCollectionViewModel, IDroppingContainerElement
    {
        private readonly ITemplatesProvider _templatesProvider;
        private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;
        private readonly IFileSystem _fileSystemApi;
        private readonly IPathsProvider _pathsProvider;
        private readonly ITemplateImageCreator _templateImageCreator;
        private readonly IDispatcher _dispatcher;
        private DelegateCommand<DropData> _itemsDroppedCommand;

        public override PresetCollectionType CollectionType
            => PresetCollectionType.User;

        public DelegateCommand<DropData> ItemDroppedCommand
            => _itemsDroppedCommand ?? new DelegateCommand<DropData>(ItemDroppedExecute);

        public override RangeObservableCollection<BaseTemplateViewModel> Children { get; protected set; }
            = new RangeObservableCollection<BaseTemplateViewModel>(new TemplateCreationTimeComparer());

        public UserCollectionViewModel(
            UserTemplateCollectionModel model,
            ITemplatesProvider templatesProvider,
            ITemplateNotifier templateNotifier,
            IDispatcher dispatcher,
            IUserCollectionTemplateFactory userCollectionTemplateFactory,
            ITemplatesTabNavigator tabNavigator,
            IImageComposerStorage composerStorage,
            IFileSystem fileSystemApi,
            IPathsProvider pathsProvider,
            ITemplateImageCreator templateImageCreator,
            IRenderManager renderManager,
            ICommonSettings settings)
            : base(templateNotifier, dispatcher, tabNavigator, model, templateImageCreator, renderManager, settings)
        {
            _templatesProvider = templatesProvider;
            _userCollectionTemplateFactory = userCollectionTemplateFactory;

            _fileSystemApi = fileSystemApi;
            _pathsProvider = pathsProvider;
            _templateImageCreator = templateImageCreator;

            // Unlike UserTemplateCreated, this subscription is made once here and is not tied to
            // navigation. Presets saved while the tab is not navigated to still reach AddTemplate.
            composerStorage.PresetCreated += OnPresetCreated;

            _dispatcher = dispatcher;
        }

        private void ItemDroppedExecute(DropData dropData)
        {
            // Drops whose sender is not a FrameworkElement are ignored, because the reorder needs
            // the element's coordinates and ActualHeight.
            if (dropData.Sender is not FrameworkElement sender)
            {
                return;
            }

            Point mousePosition = dropData.Args.GetPosition(sender);

            // Only drops that land on an element whose DataContext is a UserTemplateViewModel
            // reorder anything. Drops anywhere else do nothing.
            if (sender.DataContext is UserTemplateViewModel targetTemplate)
            {
                HandleTemplateReorder(sender, dropData.Args, mousePosition, targetTemplate);
            }
        }

        private void HandleTemplateReorder(FrameworkElement sender, DragEventArgs dragArgs, Point mousePosition, UserTemplateViewModel targetTemplate)
        {
            // Returns when the drag data holds no UserTemplateViewModel, or when a template is
            // dropped onto itself (same Guid).
            if (!dragArgs.Data.TryGetData(out UserTemplateViewModel? draggedTemplate) || targetTemplate.Model.Guid == draggedTemplate?.Model?.Guid)
            {
                return;
            }

            // A drop in the upper half of the target inserts before it. With an ActualHeight of
            // 80, a drop at Y 30 gives true and a drop at Y 50 gives false.
            bool insertBefore = mousePosition.Y < sender.ActualHeight / 2d;

            Children.Reorder(draggedTemplate, targetTemplate, insertBefore);
            UpdatePresetsOrder(false);
            SelectCustomOrderSortPreset();
        }

        protected override bool GetIsTemplatesTabVisible()
        {
            // The tab's visibility depends on whether the provider reports any user templates.
            return _templatesProvider.GetIsAnyUserTemplates();
        }

        protected override BaseCollectionTemplateViewModel CreateChild(INewTemplateModel templateModel)
        {
            return _userCollectionTemplateFactory.CreateViewModel(templateModel);
        }

        protected override IEnumerable<INewTemplateModel> GetTemplates()
        {
            return _templatesProvider.GetUserTemplates();
        }

        public override BaseTemplateViewModel? GetSelectedTemplate()
        {
            // Returns the first selected child, or null when none is selected or Children is null.
            return Children?.FirstOrDefault(i => i.IsSelected);
        }

        public override void OnNavigateTo()
        {
            // Attached here and detached in OnNavigateFrom, so templates created while the tab is
            // not navigated to are not added by this handler.
            _templatesProvider.UserTemplateCreated += OnUserTemplateCreated;

            base.OnNavigateTo();
        }

        public override void OnNavigateFrom()
        {
            _templatesProvider.UserTemplateCreated -= OnUserTemplateCreated;

            base.OnNavigateFrom();
        }

        private void OnUserTemplateCreated(INewTemplateModel templateModel)
        {
            // The add is queued on the dispatcher rather than run directly inside the event
            // handler, so Children is changed on the dispatcher's thread.
            _dispatcher.BeginInvoke(() => { Children.Add(CreateChild(templateModel)); });
        }

        private void OnPresetCreated(PresetInfo info)
        {
            // AddTemplate is async and runs through the dispatcher. This handler does not await
            // the task it returns.
            _dispatcher.InvokeAsync(() => AddTemplate(info));
        }

        private async Task AddTemplate(PresetInfo info)
        {
            // Presets whose Uuid the provider already knows are skipped, so the same template is
            // not added twice.
            if (_templatesProvider.GetTemplateByGuid(info.Uuid) == null)
            {
                // The folder is info.Folder combined under the user templates root. Because
                // Path.Combine is used, a rooted info.Folder would replace the root entirely.
                INewTemplateModel templateModel = await _templatesProvider.CreateUserTemplateModel(new DirectoryInfoWrapper(
                    _fileSystemApi,
                    new DirectoryInfo(Path.Combine(_pathsProvider.GetUserTemplatesFolderPath(),
                    info.Folder))));

                templateModel.AddUserPresetToStorage();
                BaseCollectionTemplateViewModel child = CreateChild(templateModel);

                Children.Add(child);
                SortChildren();
                // The preview is requested only after the child is in Children and the list has
                // been sorted.
                _templateImageCreator.GenerateTemplatePreview(child.Model);

                // First every user template is deselected, then the provider's first template is
                // selected and asked to start a rename.
                DeselectPreviousTemplates();
                SetCurrentSelection();
            }
        }

        private void DeselectPreviousTemplates()
        {
            foreach (INewTemplateModel? templateModel in _templatesProvider.GetUserTemplates())
            {
                // Null entries in the provider's list are skipped.
                if (templateModel != null && templateModel.IsSelected)
                {
                    templateModel.IsSelected = false;
                }
            }
        }

        private void SetCurrentSelection()
        {
            // This selects whichever template the provider lists first. If the list is empty,
            // nothing is selected and no rename is raised.
            INewTemplateModel? template = _templatesProvider.GetUserTemplates().FirstOrDefault();

            if (template != null)
            {
                template.IsSelected = true;
                template.RaiseRenameRequested();
            }
        }
    }
}
