/*
 * Collection node in the template tree, built from a collection config and the directory it was
 * loaded from. Its name and descriptions are translated using a localizations folder inside that
 * directory, while AnalyticsName uses the default translation. The favourite state is read from
 * the presets storage at construction and written back by SetFavorite and UpdateFavoriteOrder.
 * SetFavorite also notifies the reporter and IsFavoriteChanged subscribers. Removing the last
 * child tries to delete the collection directory if it is empty, and RemoveFromDisk deletes the
 * parent directory instead.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Common.Core.Interfaces;
using Common.Files.FileSystem;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Common.Localizer.Helpers;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Navigation;
using Luminar5.Core.Templates.Translator;
using Luminar5.Core.Templates.Factories;

namespace Luminar5.Core.Templates.Models
{
    internal class NewTemplateCollectionModel : INewTemplateCollectionModel, IVisualItem
    {
        private readonly List<INewTemplateModel> _children;
        private readonly IDirectoryInfo _directory;
        private readonly Luminar5.Core.Templates.Deserializing.Configs.DataModels.ICollectionConfig _config;
        private readonly INavigationManager _navigationManager;
        private readonly IPresetsStorage _presetsStorage;
        private readonly ITemplateReporter _templateReporter;

        public IReadOnlyCollection<INewTemplateModel> Children => _children;
        public LazyImageControl BigLazyImage { get; }
        public LazyImageControl SmallLazyImage { get; }
        public string LongDescription { get; }
        public string Guid { get; }
        public string ShortDescription { get; }
        public IReadOnlyCollection<string> Tags => _config.Tags;
        public string PurchaseLink => _config.PurchaseLink;
        public bool IsPromoVersion => _config.IsPromoVersion;

        public event Action<bool> IsFavoriteChanged;
        public bool IsFavorite { get; set; }
        public int Order { get; }
        public string Name { get; }
        public string AnalyticsName { get; }
        public DateTime CreationDate { get; }
        public DateTime AddToFavoritesDate { get; private set; }
        public double FavoritesOrder { get; private set; }
        public double PresetOrder { get; private set; }

        public NewTemplateCollectionModel(List<INewTemplateModel> children, IDirectoryInfo directory,
            Luminar5.Core.Templates.Deserializing.Configs.DataModels.ICollectionConfig config, 
            LazyImageControl bigImage,
            LazyImageControl smallImage, INavigationManager navigationManager, ITemplateTranslator templateTranslator,
            IPresetsStorage presetsStorage, ITemplateReporter templateReporter)
        {
            _children = children;
            _directory = directory;
            _config = config;
            _navigationManager = navigationManager;
            _presetsStorage = presetsStorage;
            _templateReporter = templateReporter;
            CreationDate = config.FileCreationTime;
            Guid = config.Identifier;
            BigLazyImage = bigImage;
            SmallLazyImage = smallImage;
            // The localizations folder is expected directly inside the collection directory, and
            // the path is joined with a backslash.
            var localizationDirectory = directory.FullName + @"\localizations";
            AnalyticsName = templateTranslator.DefaultTranslate(config.Name, localizationDirectory);
            Name = templateTranslator.Translate(config.Name, localizationDirectory);
            LongDescription = templateTranslator.Translate(config.LongDescription, localizationDirectory);
            ShortDescription = templateTranslator.Translate(config.Description, localizationDirectory);
            // A non-empty Item1 marks a stored favourite, with Item2 as its add date and Item3 as
            // its order. Without one, IsFavorite stays false and the date and order keep their
            // defaults.
            var isFavoriteCollection = _presetsStorage.GetIsFavoriteCollection(Guid);

            if (!string.IsNullOrEmpty(isFavoriteCollection.Item1))
            {
                IsFavorite = true;
                AddToFavoritesDate = isFavoriteCollection.Item2;
                FavoritesOrder = isFavoriteCollection.Item3;
            }
        }

        public void OnNavigateTo() { }
        public void OnNavigateFrom() { }

        /// <summary>
        /// Null input counts as empty and null entries are skipped. Unlike in the category model
        /// nothing is sorted, so new templates go at the end in the order given.
        /// </summary>
        public void AddChildren(IEnumerable<INewTemplateModel> children) =>
            _children.AddRange(children.OrEmptyIfNull().WhereNotNull().ToArray());

        /// <summary>
        /// All returns true for an empty sequence, so a collection with no templates matches every
        /// template type.
        /// </summary>
        public bool GetIs(TemplateType templateType) => Children.All(x => x.GetIs(templateType));
        /// <summary>
        /// The parent directory's name is used as the parent identifier; the result is null when
        /// there is no directory or no parent.
        /// </summary>
        public string GetParentGuid() => _directory?.Parent?.Name;
        /// <summary>
        /// Full paths are compared as exact strings, so paths that differ only in case or in a
        /// trailing separator count as different.
        /// </summary>
        public bool GetIsSameDirectory(IDirectoryInfo directory) => (_directory.FullName == directory?.FullName);

        public void RemoveFromDisk()
        {
            // This targets the parent of the collection directory, not the directory itself, and
            // nothing happens when there is no parent.
            _directory.Parent?.SafeDelete();
        }

        public void RemoveChild(INewTemplateModel child)
        {
            if (child == null) return;
            _children.Remove(child);
            // The collection directory is considered for deletion only once its last child is
            // gone.
            if (IsEmpty()) _directory.SafeDeleteIfEmpty();
        }

        private bool IsEmpty() => _children.Count == 0;

        public void UpdateFavoriteOrder(double order)
        {
            // Storage is updated before the in-memory value, and no event is raised for an order
            // change.
            _presetsStorage.UpdatePresetCollectionFavoriteOrder(Guid, order);
            FavoritesOrder = order;
        }

        public void SetFavorite(bool isFavorite)
        {
            // Storage and the reporter are touched only on a real change. Leaving favourites
            // resets the date to MinValue but keeps FavoritesOrder as it was.
            if (IsFavorite != isFavorite)
            {
                IsFavorite = isFavorite;
                AddToFavoritesDate = IsFavorite ? DateTime.Now : DateTime.MinValue;
                _presetsStorage.UpdatePresetCollectionFavorite(Guid, isFavorite, AddToFavoritesDate, FavoritesOrder);
                _templateReporter.RaiseIsFavoriteCollectionChanged(this);
            }

            // This is outside the check, so it fires on every call even when the state did not
            // change.
            IsFavoriteChanged?.Invoke(isFavorite);
        }
    }
}
