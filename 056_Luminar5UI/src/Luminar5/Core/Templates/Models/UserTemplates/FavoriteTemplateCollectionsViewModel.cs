/*
 * Keeps Children, the view models of the favorite template collections, in step with notifications
 * from the template notifier. The constructor subscribes to three notifier events and then fills
 * Children from the templates provider. When a collection becomes a favorite, it is looked up in
 * the provider again, while edits and deletions are matched to existing children by Guid. Two
 * events tell listeners when favorites are added or removed and when the contents of one favorite
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Common.Collections;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;

namespace Luminar5.Core.Templates.Models.UserTemplates
{
    public class FavoriteTemplateCollectionsViewModel
    {
        private readonly ITemplatesProvider _templatesProvider;
        private readonly ITemplatesViewModelsFactory _templatesViewModelsFactory;
        private readonly ITemplateNotifier _templateNotifier;
        public RangeObservableCollection<ITemplateCollectionViewModel> Children { get; } = new();
        public event Action<INewTemplateCollectionModel>? FavoriteCollectionsChanged;
        public event Action<ITemplateCollectionViewModel>? FavoriteCollectionsComponentChanged;

        public FavoriteTemplateCollectionsViewModel(ITemplatesProvider templatesProvider,
            ITemplatesViewModelsFactory templatesViewModelsFactory, ITemplateNotifier templateNotifier)
        {
            _templatesProvider = templatesProvider;
            _templatesViewModelsFactory = templatesViewModelsFactory;
            _templateNotifier = templateNotifier;
            _templateNotifier.TemplateCollectionsItemChanged += OnFavoriteCollectionComponentChanged;
            _templateNotifier.IsFavoriteCollectionChanged += OnIsFavoriteCollectionChanged;
            _templateNotifier.TemplateCollectionDeleted += OnTemplateCollectionDeleted;
            var childs = GetTemplates().Select(CreateChild);
            Children.AddRange(childs);
        }

        /// <summary>
        /// Changes to collections that are not shown here or are no longer favorite are ignored.
        /// Otherwise a fresh child replaces the old one at the same index, so its list position is
        /// kept.
        /// </summary>
        private void OnFavoriteCollectionComponentChanged(INewTemplateCollectionModel template)
        {
            var item = Children.FirstOrDefault(x => x.TemplateCollectionModel.Guid == template.Guid);

            if (item is not null && template.IsFavorite)
            {
                // Copies the existing FavoritesOrder onto the incoming model before the new child
                // is built from it.
                template.UpdateFavoriteOrder(item.TemplateCollectionModel.FavoritesOrder);
                var cachedIndex = Children.IndexOf(item);
                var child = CreateChild(template);
                Children[cachedIndex] = child;
                FavoriteCollectionsComponentChanged?.Invoke(child);
            }
        }

        private void OnTemplateCollectionDeleted(INewTemplateCollectionModel model)
        {
            // Matches by Guid, so a new model instance for the same collection is still removed.
            var item = Children.FirstOrDefault(x => x.TemplateCollectionModel.Guid == model.Guid);
            if (item is not null)
            {
                Children.Remove(item);
            }
        }

        /// <summary>
        /// Unfavoriting removes and disposes the matching child. Favoriting builds a new child from
        /// the provider's copy of the model, not from source, and appends it at the end.
        /// </summary>
        private void OnIsFavoriteCollectionChanged(INewTemplateCollectionModel source)
        {
            if (!source.IsFavorite)
            {
                var child = Children.FirstOrDefault(x => x.TemplateCollectionModel.Guid == source.Guid);
                Children.Remove(child);
                child.Dispose();
            }
            else
            {
                var templateGroupModel = GetTemplates().FirstOrDefault(x => x.Guid == source.Guid);
                var templateCollectionViewModel = CreateChild(templateGroupModel);
                Children.Add(templateCollectionViewModel);
            }

            // Raised for both additions and removals.
            FavoriteCollectionsChanged?.Invoke(source);
        }

        private ITemplateCollectionViewModel CreateChild(INewTemplateCollectionModel source)
        {
            return _templatesViewModelsFactory.CreateTemplateGroup(source);
        }

        /// <summary>
        /// Used both at construction and when a collection becomes a favorite, so the provider
        /// decides which models appear.
        /// </summary>
        protected IEnumerable<INewTemplateCollectionModel> GetTemplates()
        {
            return _templatesProvider.GetFavoriteTemplateCollections();
        }
    }
}
