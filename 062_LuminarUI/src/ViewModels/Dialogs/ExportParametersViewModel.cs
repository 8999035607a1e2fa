/*
 * Builds the export dialog's parameter sections from defaults, which are derived from the saved
 * export settings and the image's width and height. GetFinalParameters later gathers the user's
 * choices back into a fresh ExportParameters object.
 */
using Common.Files.Analytics;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels.Export.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.MVVM;
using Common.Settings;
using Luminar.UI.Interfaces;
using Luminar.UI.ViewModels.Dialogs.Export.ExportModules;
using System.Diagnostics.CodeAnalysis;

namespace Luminar.UI.ViewModels.Dialogs
{
	public class ExportParametersViewModel : ObservableItem
	{
		public FormatSectionViewModel Formats { get; }
		public ResizeSectionViewModel Resize { get; }
		public SignatureSectionViewModel Signature { get; }
		public FrameSectionViewModel Frame { get; }

		[SuppressMessage("critLint", "CRIT040:Parameter cannot be the unit itself", Justification = "Unknown reason, should be better analysed.")]
		public ExportParametersViewModel(int width, int height, bool isMultiExport, IDialogCreator dialogCreator, ISignatureImagesService signatureImagesService)
		{
			// The defaults combine the saved settings with the image size, so the resize section
			// starts from values that fit this image.
			var parameters = ExportParameters.GetDefaultParameters(CommonSettings.Instance.ExportParameters, new IntSize(width, height));

			// Formats and Resize are each created and then restored from the same defaults.
			// Signature is built only from the defaults' Signature part.
			Formats = new FormatSectionViewModel(parameters.FileFormat);
			Formats.RestoreFrom(parameters);

			Resize = new ResizeSectionViewModel(parameters, width, height, isMultiExport);
			Resize.RestoreFrom(parameters);

			Signature = new SignatureSectionViewModel(parameters.Signature, dialogCreator, signatureImagesService)
			{
				IsAnalyticsEnabled = true
			};

			Frame = new FrameSectionViewModel();
		}

		public ExportParameters GetFinalParameters()
		{
			// A new object is filled rather than editing the defaults. Formats, Resize and
			// Signature write into it through ApplyTo, in that order.
			var parameters = new ExportParameters();

			Formats.ApplyTo(parameters);
			Resize.ApplyTo(parameters);
			Signature.ApplyTo(parameters);

			return parameters;
		}

	}

}
