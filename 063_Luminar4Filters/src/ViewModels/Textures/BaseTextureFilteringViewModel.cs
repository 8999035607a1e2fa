/*
 * Builds the texture category drop-down: a reused "show all" item, a separator, one selectable
 * item per category found in the texture collection, another separator and a reused "show custom"
 * action. Categories come from the collection's items, are sorted with TextureCategoryComparer,
 * and are rebuilt when their set changes; the previous selection is then restored by name and its
 * command run again so the collection's filter matches the menu. Picking a category filters the
 * collection, "show all" shows every texture, and "show custom" sends an analytics event and asks
 * the model to show custom items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.DataModels;
using Common.Web.Helpers;
using Luminar4.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;
using Common.Infrastructure.MenuItems;

namespace Luminar4.Filters.ViewModels.Textures
{
    public abstract class BaseTextureFilteringViewModel : ObservableItem, IPopupItem
    {
        private readonly ITexturesModel _model;
        private ICommonMenuItem _selectedCategory;
        private ICommonMenuItem _showCustomTexturesMenuItem;
        private ICommonMenuItem _showAllMenuItem;
        private IReadOnlyCollection<ICommonMenuItem> _filteringItems;

        protected abstract string ShowCustomText { get; }

        protected abstract string ShowAllText { get; }

        protected BaseTextureItemsCollectionViewModel TexturesCollection { get; }

        public IReadOnlyCollection<ICommonMenuItem> FilteringItems
        {
            get => _filteringItems;
            private set => SetProperty(ref _filteringItems, value);
        }

        public ICommonMenuItem SelectedCategory
        {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value);
        }

        protected BaseTextureFilteringViewModel(ITexturesModel model,
            BaseTextureItemsCollectionViewModel texturesCollection)
        {
            _model = model;
            TexturesCollection = texturesCollection;
            // Calls the virtual GetTextureCategories from the constructor, so TexturesCollection
            // must already be assigned, as it is on the previous line.
            var textureCategories = GetTextureCategories().ToArray();
            FilteringItems = GetFilteringItems(textureCategories);
        }

        public void UpdateTextureCategories()
        {
            var categories = GetTextureCategories().ToArray();
            // Keeps only entries whose ItemData is a string, the category items. Both sides are
            // sorted before comparing, so a different order alone is not a change: {"B","A"} on
            // disk against {"A","B"} in the menu leaves the menu alone.
            var currentCategories = FilteringItems.Select(x => x.ItemData).OfType<string>().OrderBy(x => x);
            var categoriesChanged = !categories.OrderBy(x => x).SequenceEqual(currentCategories);
            if (categoriesChanged)
            {
                SetFilteringItems(categories);
            }
        }

        protected virtual AnalyticsEventsEnum GetShowCustomTextureAnalyticsEvent()
        {
            return AnalyticsEventsEnum.Luminar4CustomTextureMenuUsed1;
        }

        internal void ResetSelectedCategory()
        {
            // FilteringItems always starts with the "show all" item, so this selects it.
            SelectedCategory = FilteringItems.First();
        }

        internal void ResetFilteringItems()
        {
            var filteringItems = GetTextureCategories().ToArray();
            SetFilteringItems(filteringItems);
        }

        private void SetFilteringItems(string[] categoriesFromDisk)
        {
            // The name is captured before the rebuild because category items are recreated;
            // matching by Name then finds the new instance, otherwise the first item ("show all")
            // is chosen, and running its command reapplies the filter.
            var currentCategoryName = SelectedCategory.Name;
            FilteringItems = GetFilteringItems(categoriesFromDisk);
            var category = FindCategoryByName(currentCategoryName) ?? FilteringItems.FirstOrDefault();
            SelectedCategory = category;
            ExecuteCommand(category);
        }

        protected virtual IEnumerable<string> GetTextureCategories()
        {
            // Built-in groups keep first-appearance order; custom groups are sorted with every
            // name other than "Custom" first alphabetically and "Custom" last, since false orders
            // before true. A name used by both built-in and custom textures is yielded twice.
            var builtInTextures = TexturesCollection.AllTextureItems
                .Where(texture => !texture.IsCustom)
                .GroupBy(texture => texture.Category);
            var customTextures = TexturesCollection
                .AllTextureItems.Where(texture => texture.IsCustom)
                .GroupBy(texture => texture.Category)
                .OrderBy(x => x.Key.Equals("Custom"))
                .ThenBy(x => x.Key);

            return builtInTextures.Concat(customTextures).Select(x => x.Key);
        }

        private IReadOnlyCollection<ICommonMenuItem> GetFilteringItems(IEnumerable<string> textureCategories)
        {
            var items = new List<ICommonMenuItem>();
            // Created once and reused across rebuilds, so these two items keep their identity
            // while category items are new each time.
            _showAllMenuItem ??= new SelectableMenuItem(ShowAllText, ShowAll);
            _showCustomTexturesMenuItem ??= new NotSelectableMenuItem(ShowCustomText, ShowCustom);
            items.Add(_showAllMenuItem);
            items.Add(new MenuSeparator());
            var comparer = new TextureCategoryComparer();
            // A null category sequence yields a menu with only the fixed items and separators.
            var orderedCategories =
                textureCategories.OrEmptyIfNull().OrderBy(x => x, comparer).ToArray();
            foreach (var category in orderedCategories)
            {
                // Each item carries the raw category name, which FilterTextures reads back from
                // ItemData, plus its translated text.
                items.Add(new SelectableMenuItem(category, category.Translate(), FilterTextures));
            }

            items.Add(new MenuSeparator());
            items.Add(_showCustomTexturesMenuItem);
            return items;
        }

        private void FilterTextures(ICommonMenuItem item)
        {
            // Items without a string ItemData are ignored.
            if (item.ItemData is string category)
            {
                TexturesCollection.FilterTextures(category);
            }
        }

        private void ShowCustom()
        {
            Analytics.Send(GetShowCustomTextureAnalyticsEvent());
            _model.ShowCustomItems();
        }

        private void ShowAll(ICommonMenuItem menuItem)
        {
            TexturesCollection.ShowAllTextures();
        }

        private ICommonMenuItem FindCategoryByName(string currentCategory)
        {
            var category = FilteringItems.FirstOrDefault(x => currentCategory.Equals(x.Name));
            return category;
        }

        private static void ExecuteCommand(ICommonMenuItem menuItem)
        {
            // A null item or command does nothing; the item passes itself as the parameter that
            // FilterTextures and ShowAll expect.
            menuItem?.Command?.Execute(menuItem);
        }
    }
}
