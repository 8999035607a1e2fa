/*
 * Contract for making template models, either from a filters group placed in a directory with an
 * order and image, or as a temporary template.
 */
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Models;
using Luminar5.Core.Templates.Dialogs;
using System.IO.Abstractions;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Factories
{
	public interface ITemplateModelFactory
	{
		ITemplateModel CreateTemplate(IFiltersGroupDTO filtersGroup, LazyImageControl image,
			IDirectoryInfo directoryInfo, int order);

		internal ITemplateModel CreateTemporaryTemplate();
	}
}
