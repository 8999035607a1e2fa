/*
 * Builds preconfigured Windows Forms OpenFileDialog and SaveFileDialog objects, and the filter
 * strings they use, without showing them. Every open dialog here sets AddExtension and
 * CheckFileExists, with an empty initial directory and file name. The methods differ in their
 * filter and in whether several files may be picked. Filter strings follow the
 * "label|pattern|label|pattern" pairing, with ';' separating patterns inside one entry, and
 * extension lists come from ImageFileTypes and VideoFileTypes.
 */
#region Usings

using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Common.Files.Constants;
using Common.Files.Helpers;

#endregion Usings

namespace Luminar.UI.Dialogs
{
	public static class FileDialogHelper
	{
		/// <summary>
		/// Takes a ready-made filter string from the caller and allows one file.
		/// </summary>
		public static OpenFileDialog CreateLoadDialog(string extensionFilter)
		{
			var dialog = new OpenFileDialog
			{
				AddExtension = true,
				Filter = extensionFilter,
				InitialDirectory = string.Empty,
				FileName = string.Empty,
				CheckFileExists = true,
				Multiselect = false
			};

			return dialog;
		}

		/// <summary>
		/// Create OpenFileDialog for import image from file
		/// </summary>
		public static OpenFileDialog CreateOpenFileDialog(bool isTexture = false)
		{
			// isTexture is forwarded to ImageFileTypes to choose the image filter; only one file
			// may be picked.
			var dialog = new OpenFileDialog
			{
				AddExtension = true,
				Filter = ImageFileTypes.GetExtensionFilterForOpenFileDialog(isTexture),
				InitialDirectory = string.Empty,
				FileName = string.Empty,
				CheckFileExists = true,
				Multiselect = false,
			};
			return dialog;
		}

		public static OpenFileDialog CreateOpenFileDialogWithAdditionalExtensions()
		{
			// Uses the combined image-and-video filter from GetAllExtensions, whose first entry
			// lists every supported extension at once.
			var dialog = new OpenFileDialog
			{
				AddExtension = true,
				Filter = GetAllExtensions(),
				InitialDirectory = string.Empty,
				FileName = string.Empty,
				CheckFileExists = true,
				Multiselect = false,
			};
			return dialog;
		}

		/// <summary>
		/// Create OpenFileDialog for LUTs
		/// </summary>
		public static OpenFileDialog CreateLutFileDialog()
		{
			// The first filter entry matches all four LUT extensions and each later entry matches
			// one; several files may be picked.
			var dialog = new OpenFileDialog
			{
				AddExtension = true,
				Filter = "All |*.cube;*.look;*.3dl;*.csp|cube |*.cube|look|*.look|3dl|*.3dl|csp|*.csp",
				InitialDirectory = string.Empty,
				FileName = string.Empty,
				CheckFileExists = true,
				Multiselect = true,
			};
			return dialog;
		}

		public static OpenFileDialog CreateGroupPresetOpenFileDialog(string packExtension)
		{
			// Forwards to CreateOpenFileDialog(string), so the pack extension goes through
			// ImageFileTypes to become the filter.
			return CreateOpenFileDialog(packExtension);
		}

		public static OpenFileDialog CreateOpenFileDialog(string fileExtension)
		{
			var dialog = new OpenFileDialog
			{
				AddExtension = true,
				Filter = ImageFileTypes.GetExtensionFilterForOpenFileDialog(fileExtension),
				InitialDirectory = string.Empty,
				FileName = string.Empty,
				CheckFileExists = true,
				Multiselect = false,
			};
			return dialog;
		}

		public static OpenFileDialog CreateMultiFileDialog(string fileExtension)
		{
			// Same filter as CreateOpenFileDialog(string), but with Multiselect on.
			var dialog = new OpenFileDialog
			{
				AddExtension = true,
				Filter = ImageFileTypes.GetExtensionFilterForOpenFileDialog(fileExtension),
				InitialDirectory = string.Empty,
				FileName = string.Empty,
				CheckFileExists = true,
				Multiselect = true,
			};
			return dialog;
		}

		public static OpenFileDialog CreateMultiOpenFileDialog(string extensionFilter)
		{
			var dialog = new OpenFileDialog
			{
				AddExtension = true,
				Filter = extensionFilter,
				InitialDirectory = string.Empty,
				FileName = string.Empty,
				CheckFileExists = true,
				Multiselect = true,
			};
			return dialog;
		}

		public static string GetMultiExtensionsFilter(string filterName, IEnumerable<string> extensions)
		{
			// Yields one filter entry: the label, a '|', then "*" followed by the extensions
			// joined with ';'.
			return string.Format("{0}|*{1}", filterName, string.Join(';', extensions));
		}

		public static SaveFileDialog CreateSaveFileDialog(string filter, string initialFileName = "", string initialDirectory = "")
		{
			// Only the filter, directory and file name are set; OverwritePrompt keeps the
			// SaveFileDialog default of true unless a caller changes it.
			return new SaveFileDialog
			{
				Filter = filter,
				InitialDirectory = initialDirectory,
				FileName = initialFileName
			};
		}

		public static string GetAllExtensions(bool isTexture = false)
		{
			var extensions = new StringBuilder();
			var filters = new StringBuilder();
			// isTexture reaches only the image extension list used in the "all supported" entry.
			extensions.Append(ImageFileTypes.GetAllExtensions(isTexture));
			extensions.Append(VideoFileTypes.GetAllExtensions());
			// If neither source yields extensions, both builders stay empty and the method returns
			// an empty string.
			if (extensions.Length > 0)
			{
				// Inserting at index 0 of an empty builder puts the "all supported" entry first;
				// the trailing '|' joins it to the image and video entries appended next.
				filters.Insert(0, $"{OpenFileDialogConsts.AllSupportExtensionsText}|{extensions}|");
				filters.Append($"{ImageFileTypes.GetExtensionFilterForOpenFileDialog()}|{VideoFileTypes.GetVideoExtensionFilterForOpenFileDialog()}");
			}

			return filters.ToString();
		}
	}
}
