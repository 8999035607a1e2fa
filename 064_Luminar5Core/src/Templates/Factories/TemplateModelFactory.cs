/*
 * Builds template models for the templates UI. Each model gets a preset item from the preset
 * factory, a template type resolved from its directory, and a translator chosen by that type. It
 * also receives the shared resetter, notifier, dialog and navigation services held by this
 * factory. The same path serves regular templates and the temporary template. The temporary
 * template uses a translated default name, the temporary directory, no image and order zero.
 */
using System.IO.Abstractions;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Localizer.Helpers;
using Common.PresetsList.Models.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Translator;

namespace Luminar5.Core.Templates.Factories
{
	internal class TemplateModelFactory : ITemplateModelFactory
	{
		public TemplateModelFactory(IPresetItemModelFactory presetItemModelFactory, IAdjustmentsResetter adjustmentsResetter, TemplateNotifier templateNotifier,
			IFileSystem fileSystemApi, ITemplateDialog templateDialog, IRightPanelNavigationModel rightPanelNavigationModel, ITemplateTypeResolver templateTypeResolver)
		{
			_presetItemModelFactory = presetItemModelFactory;
			_adjustmentsResetter = adjustmentsResetter;
			_templateNotifier = templateNotifier;
			_templateDialog = templateDialog;
			_rightPanelNavigationModel = rightPanelNavigationModel;
			_templateTypeResolver = templateTypeResolver;
			// The temporary directory is made from the enum member's name alone, so it is a
			// relative path rather than one under any template root.
			_temporaryDirectory = fileSystemApi.DirectoryInfo.FromDirectoryName(TemplateType.Temporary.ToString());
		}

		public ITemplateModel CreateTemplate(IFiltersGroupDTO filtersGroup, LazyImageControl image,
			IDirectoryInfo directoryInfo, int order)
		{
			var preset = _presetItemModelFactory.CreatePresetItem(filtersGroup);
			return CreateTemplateModel(preset, image, directoryInfo, order);
		}

		/// <summary>
		/// Explicit interface implementation, so this method can be called only through an
		/// ITemplateModelFactory reference.
		/// </summary>
		ITemplateModel ITemplateModelFactory.CreateTemporaryTemplate()
        {
            var preset = _presetItemModelFactory.CreateTemporaryPreset(_temporaryTemplateName);
			return CreateTemplateModel(preset, null, _temporaryDirectory, 0);
        }

        private TemplateModel CreateTemplateModel(IPresetItemModel preset, LazyImageControl image, IDirectoryInfo directoryInfo, int order)
		{
			// The type comes from the directory rather than from the caller, so a directory's
			// location decides how the model is classed and translated.
			var type = _templateTypeResolver.GetTypeByDirectory(directoryInfo);
			var translator = GetTranslator(type);
			return new TemplateModel(preset, image, _adjustmentsResetter, _templateNotifier, directoryInfo, _templateDialog, order, type, _rightPanelNavigationModel, translator);
		}

		/// <summary>
		/// User and Purchased templates get the template translator, and every other type,
		/// Temporary included, gets the other one. Each translator is a single instance shared by
		/// all models this factory creates.
		/// </summary>
		private ITemplateTranslator GetTranslator(TemplateType templateType)
		{
			if (templateType == TemplateType.User || templateType == TemplateType.Purchased)
			{
				return _templateTranslator;
			}

			return _originalTranslator;
		}

		/// <summary>
		/// Translated once, when the factory is constructed, not on each temporary template.
		/// </summary>
		private readonly string _temporaryTemplateName = "My Template".Translate();
		private readonly IPresetItemModelFactory _presetItemModelFactory;
		private readonly IAdjustmentsResetter _adjustmentsResetter;
		private readonly TemplateNotifier _templateNotifier;
		private readonly IDirectoryInfo _temporaryDirectory;
		private readonly ITemplateDialog _templateDialog;
		private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
		private readonly ITemplateTypeResolver _templateTypeResolver;
		private readonly TemplateTranslator _templateTranslator = new TemplateTranslator();
		private readonly OriginalStringToOriginalTranslator _originalTranslator = new OriginalStringToOriginalTranslator();
	}
}
