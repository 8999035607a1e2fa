/*
 * Shows one template category as a list of template collection view models, with the category's
 * name as the tab title and a cover image that loads lazily.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Models;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
	public class TemplateCategoryListViewModel : BaseTemplatesTab
	{
		private IImageControl _image;

		private readonly IDispatcher _dispatcher;

		public TemplateCategoryListModel Model { get; }

		public List<ITemplateCollectionViewModel> TemplateGroups { get; }

		public IImageControl Image
		{
			get => _image;
			private set => SetProperty(ref _image, value);
		}

		public TemplateCategoryListViewModel(TemplateCategoryListModel model,
			List<ITemplateCollectionViewModel> templateGroups, IDispatcher dispatcher)
			: base(TemplatesButtonType.Presets, model.Name)
		{
			Model = model;
			_dispatcher = dispatcher;
			TemplateGroups = templateGroups;
			// Fire-and-forget, so the constructor returns before loading finishes and Image stays
			// null until then.
			InitAsync().DontAwait();
		}

		private async Task InitAsync()
		{
			var loadImage = await Model.LazyImage.GetAsync().FreeContext();
			// The property is set through the dispatcher, so the change notification for Image is
			// raised there whatever thread resumes after the await.
			_dispatcher.BeginInvoke(() => Image = loadImage);
		}
	}
}
