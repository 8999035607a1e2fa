/*
 * Lets the user pick a texture file in a load dialog and works out where a copy of it should go in
 * the custom resources directory, leaving the copy itself to the caller. It also builds the
 * dialog's extension filters: the general image filter, or one limited to the texture extensions
 * the resources provider supports.
 */
using Common.Core.Interfaces;
using Common.Core.Storages.Files;
using Common.Files.Helpers;
using Common.Infrastructure.Interfaces.Dialogs;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Luminar4.Filters.Models.Textures
{
	public class TextureLoader
	{
		private readonly IDialogCreator _dialogCreator;
		private readonly IResourcesProvider _resourcesProvider;
		private readonly IPathValidator _pathValidator;

		public TextureLoader(IDialogCreator dialogCreator, IResourcesProvider resourcesProvider, IPathValidator pathValidator)
		{
			_dialogCreator = dialogCreator;
			_resourcesProvider = resourcesProvider;
			_pathValidator = pathValidator;
		}

		/// <summary>
		/// Both out values stay null when the dialog is cancelled. If a file is picked but its
		/// target path fails validation, the source path is still set while the result is false.
		/// </summary>
		public bool TryLoadCustomTexture(string extensions, out string pathToSourceFile, out string pathToOutputFile)
		{
			var dialog = _dialogCreator.CreateLoadDialog(extensions);
			pathToSourceFile = null;
			pathToOutputFile = null;
			var res = false;
			if (dialog.ShowDialog() == true)
			{
				pathToSourceFile = dialog.FileName;
				if (ValidateTextureSavePath(pathToSourceFile, out pathToOutputFile))
				{
					res = true;
				}
			}

			return res;
		}

		public string GetAllSupportExtensions()
		{
			return ImageFileTypes.GetExtensionFilterForOpenFileDialog(true);
		}

		public string GetTexturesExtensions()
		{
			var onlyTexturesExtensions = CreateFilesFilter(GetSupportedTextureExtensions());
			// Open-file filters take the form description|pattern, and here one string serves as
			// both; extensions .png and .jpg give *.png;*.jpg|*.png;*.jpg.
			return $"{onlyTexturesExtensions}|{onlyTexturesExtensions}";
		}

		private bool ValidateTextureSavePath(string pathToSourceFile, out string pathToOutputFile)
		{
			var directoryName = _resourcesProvider.GetCustomResourcesDirectoryPath();
			var fileName = Path.GetFileName(pathToSourceFile);
			// The proposed target is the custom resources directory joined with the picked file's
			// name, and the validator supplies the final output path.
			if (_pathValidator.ValidatePath(Path.Combine(directoryName, fileName), out pathToOutputFile, false))
			{
				return true;
			}

			return false;
		}

		private IEnumerable<string> GetSupportedTextureExtensions()
		{
			return _resourcesProvider.GetSupportedTextureExtensions();
		}

		private static string CreateFilesFilter(IEnumerable<string> filesExtensions)
		{
			var extensions = filesExtensions.Select(x => $"*{x}");
			return string.Join(";", extensions);
		}
	}
}
