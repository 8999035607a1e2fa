/*
 * Builds the preview view: it checks two of its dependencies, creates PreviewImageViewModel from
 * all four services and makes it the DataContext.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Services;
using Luminar.PreviewImage.ViewModels;

namespace Luminar.PreviewImage.Views
{
    public partial class PreviewImageView
    {
        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "Reviewed.")]
        public PreviewImageView(IPreviewManager previewManager, PreviewPredictionService previewPredictionService, IContextMenuItemsFactory contextMenuItemsFactory, Common.Core.Interfaces.IRenderManager renderManager)
        {
            // Only previewManager and contextMenuItemsFactory are checked; the other two go to the
            // view model as given.
            if (previewManager == null)
            {
                throw new ArgumentNullException(nameof(previewManager));
            }

            if (contextMenuItemsFactory == null)
            {
                throw new ArgumentNullException(nameof(contextMenuItemsFactory));
            }

            var viewModel = new PreviewImageViewModel(previewManager, previewPredictionService, contextMenuItemsFactory, renderManager);
            // DataContext is set before InitializeComponent, so bindings in the loaded markup
            // resolve against the view model from the start.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
