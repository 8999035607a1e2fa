/*
 * Acts as a central event hub for templates and collections. Models call the Raise methods, and
 * subscribers hear about selection, favorite, name, deletion, preset addition, category loads and
 * item changes. Each Raise method forwards its argument unchanged to exactly one event, and does
 * nothing when no handler is attached because of the null-conditional invoke. The class keeps no
 * state beyond the handler lists, so event order follows only the order of the Raise calls.
 */
using System;
using System.Collections.Generic;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Factories
{
    /// <summary>
    /// Implements two interfaces so that a single instance serves both roles.
    /// NewTemplateModelFactory passes this same instance to every template model it creates.
    /// </summary>
    internal class TemplateNotifier: ITemplateNotifier, ITemplateReporter
    {
        public event Action<INewTemplateModel> SelectionChanged;
        public event Action<INewTemplateModel> IsFavoriteChanged;
        public event Action<INewTemplateModel> NameChanged;
        public event Action<INewTemplateCollectionModel> IsFavoriteCollectionChanged;
        public event Action<INewTemplateModel> TemplateDeleted;
        public event Action<INewTemplateCollectionModel> TemplateCollectionDeleted;
        
        
        public void RaiseSelectionChanged(INewTemplateModel templateModel)
        {
            // Handlers run synchronously, in subscription order, on the caller's thread. An
            // exception from one handler stops the later handlers and propagates to the caller.
            SelectionChanged?.Invoke(templateModel);
        }

        public void RaiseIsFavoriteCollectionChanged(INewTemplateCollectionModel templateModel)
        {
            IsFavoriteCollectionChanged?.Invoke(templateModel);
        }

        public void RaiseIsFavoriteChanged(INewTemplateModel templateModel)
        {
            IsFavoriteChanged?.Invoke(templateModel);
        }

        public void RaiseNameChanged(INewTemplateModel templateModel)
        {
            NameChanged?.Invoke(templateModel);
        }

        public event Action PresetAdded;
        public void RaisePresetAdded()
        {
            PresetAdded?.Invoke();
        }

        public void RaiseDeleted(INewTemplateModel templateModel)
        {
            TemplateDeleted?.Invoke(templateModel);
        }

        public void RaiseCollectionDeleted(INewTemplateCollectionModel collectionModel)
        {
            TemplateCollectionDeleted?.Invoke(collectionModel);
        }

        public event Action<IReadOnlyCollection<INewTemplateCollectionModel>> PurchasedCategoryLoaded;
        public event Action<IReadOnlyCollection<INewTemplateCollectionModel>> XMembershipCategoryLoaded;
        /// <summary>
        /// The array is passed as IReadOnlyCollection, so handlers receive the same array instance
        /// that the caller supplied.
        /// </summary>
        public void RaisePurchasedCategoryLoaded(INewTemplateCollectionModel[] templateCollections)
        {
            PurchasedCategoryLoaded?.Invoke(templateCollections);
        }
        public void RaiseXMembershipCategoryLoaded(INewTemplateCollectionModel[] templateCollections)
        {
            XMembershipCategoryLoaded?.Invoke(templateCollections);
        }

        public event Action<INewTemplateCollectionModel> TemplateCollectionsItemChanged;
        public void RaiseTemplateCollectionsItemChanged(INewTemplateCollectionModel templateCollection)
        {
            TemplateCollectionsItemChanged?.Invoke(templateCollection);
        }
        public event Action<INewTemplateModel> FavoriteTempalatesItemChanged;
        public void RaiseFavoriteTemplatesItemChanged(INewTemplateModel templateModel)
        {
            FavoriteTempalatesItemChanged?.Invoke(templateModel);
        }
    }
}
