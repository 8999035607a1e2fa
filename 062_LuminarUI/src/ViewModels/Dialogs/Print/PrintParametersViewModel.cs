/*
 * Assembles the print dialog from destination, colour-profile, signature and advanced sections,
 * all seeded from the saved print parameters. The constructor wires the sections together.
 * Destination selection changes update 16-bit availability and reload colour profiles. Media types
 * flow both ways between destination and colour profile. Signature toggles and type changes are
 * sent to analytics. RestoreAsync must finish before GetFinalParameters returns anything other
 * than null.
 */
using Common.Files.Export;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.MVVM;
using Common.Settings;
using Common.Web.Helpers;
using Luminar.UI.Interfaces;
using Luminar.UI.ViewModels.Dialogs.Export.ExportModules;
using Luminar.UI.ViewModels.Dialogs.Print.PrintModules;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Luminar.UI.ViewModels.Dialogs.Print
{
	public class PrintParametersViewModel : ObservableItem
	{
		/// <summary>
		/// Saved parameters, or a new default object when the settings or their print parameters
		/// are missing. They are read only by RestoreAsync.
		/// </summary>
		private readonly Common.Files.Print.PrintParameters _parameters;
		public DestinationSectionViewModel Destination { get; }
		public ColorProfileSectionViewModel ColorProfile { get; }
		public SignatureSectionViewModel Signature { get; }
		public AdvancedSectionViewModel Advanced { get; }

		private bool _isRestored;
		public bool IsRestored
		{
			get => _isRestored;
			private set => SetProperty(ref _isRestored, value);
		}

		[SuppressMessage("critLint", "CRIT040:Parameter cannot be the unit itself", Justification = "Unknown reason, should be better analysed.")]
		public PrintParametersViewModel(IPrinterService printerService, IColorProfileService colorProfileService, Common.Infrastructure.ApplicationEnvironment.IDispatcher dispatcher, IDialogCreator dialogCreator, ISignatureImagesService signatureImagesService)
		{
			_parameters = CommonSettings.Instance?.PrintParameters ?? new Common.Files.Print.PrintParameters();

			Destination = new DestinationSectionViewModel(printerService, dispatcher);
			ColorProfile = new ColorProfileSectionViewModel(colorProfileService, printerService, dispatcher, dialogCreator);
			Signature = new SignatureSectionViewModel(CommonSettings.Instance?.SignatureSettings, dialogCreator, signatureImagesService);
			Advanced = new AdvancedSectionViewModel();

			// Media type edits in the destination section are offered to the colour-profile
			// section. That section's effective media type is written back through
			// OnColorProfilePropertyChanged.
			Destination.PropertyChanged += OnDestinationPropertyChanged;
			Destination.MediaTypeEdited += ColorProfile.TrySelectMediaType;
			ColorProfile.PropertyChanged += OnColorProfilePropertyChanged;
			Signature.PropertyChanged += OnSignaturePropertyChanged;
		}

		public SignatureSettings GetSignatureSettings()
		{
			return Signature.GetSettings();
		}

		/// <summary>
		/// The order matters. Destination is restored before the availability update and before the
		/// colour-profile restore, because both read its selected destination. IsRestored is set
		/// last, so destination changes made during the restore do not start a separate profile
		/// reload.
		/// </summary>
		public async Task RestoreAsync()
		{
			Advanced.RestoreFrom(_parameters);
			await Destination.RestoreFromAsync(_parameters).KeepContext();
			UpdateAdvancedAvailability();
			await ColorProfile.RestoreFromAsync(_parameters, Destination.SelectedDestination).KeepContext();
			IsRestored = true;
		}

		public Common.Files.Print.PrintParameters GetFinalParameters()
		{
			// Returns null until RestoreAsync has completed.
			if (!IsRestored)
				return null;

			var parameters = new Common.Files.Print.PrintParameters();
			// Signature settings are not written here. Callers read them separately through
			// GetSignatureSettings.
			Destination.ApplyTo(parameters);
			ColorProfile.ApplyTo(parameters);
			Advanced.ApplyTo(parameters);
			return parameters;
		}

		private void OnDestinationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != nameof(DestinationSectionViewModel.SelectedDestination))
				return;

			UpdateAdvancedAvailability();
			if (IsRestored)
			{
				// Runs without being awaited, so this handler returns before the profiles finish
				// reloading.
				ColorProfile.ReloadAsync(Destination.SelectedDestination).DontAwaitLogError();
			}
		}

		private void OnColorProfilePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ColorProfileSectionViewModel.EffectiveMediaType))
				Destination.MediaType = ColorProfile.EffectiveMediaType;
		}

		private void OnSignaturePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(SignatureSectionViewModel.IsEnabled))
			{
				PrintAnalytics.SendSignature(Signature.IsEnabled, Signature.SelectedType);
				return;
			}

			// A type change is reported only while the signature is enabled, always with true.
			// Toggling reports the new state together with the current type.
			if (e.PropertyName == nameof(SignatureSectionViewModel.SelectedType) && Signature.IsEnabled)
			{
				PrintAnalytics.SendSignature(true, Signature.SelectedType);
			}
		}

		private void UpdateAdvancedAvailability()
		{
			// A JPEG destination makes 16-bit output unavailable. Any other destination makes it
			// available again.
			Advanced.Is16BitOutputAvailable = !Destination.IsJpegSelected;
		}
	}

}
