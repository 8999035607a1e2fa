/*
 * Holds the print dialog's advanced options: fit flags, output resolution, sharpening and 16-bit
 * output. The resolution list is an Auto entry followed by six fixed ppi values, grouped in the
 * default collection view by each item's Group. RestoreFrom reads saved parameters and uses
 * defaults for a null object. ApplyTo writes the current choices back into a parameters object.
 */
using Common.ImageProcessing.Primitives;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Settings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Files.Print;

namespace Luminar.UI.ViewModels.Dialogs.Print.PrintModules
{
	public class AdvancedSectionViewModel : ObservableItem
	{
		/// <summary>
		/// Fixed ppi choices, listed after the Auto entry in ascending order.
		/// </summary>
		private static readonly IReadOnlyList<int> ResolutionValues = new[]
			{ 150, 240, 300, 360, 600, 720 };

		public ObservableCollection<PrintResolutionItemViewModel> Resolutions { get; } = new ObservableCollection<PrintResolutionItemViewModel>();

		public ObservableCollection<KeyValuePair<SharpenTypes, string>> SharpeningLevels { get; }

		private bool _isZoomToFillEnabled;
		public bool IsZoomToFillEnabled
		{
			get => _isZoomToFillEnabled;
			set => SetProperty(ref _isZoomToFillEnabled, value);
		}

		/// <summary>
		/// Starts true, which is the same default RestoreFrom uses when no parameters are given.
		/// </summary>
		private bool _isRotateToFillEnabled = true;
		public bool IsRotateToFillEnabled
		{
			get => _isRotateToFillEnabled;
			set => SetProperty(ref _isRotateToFillEnabled, value);
		}

		private PrintResolutionItemViewModel _selectedResolution;
		public PrintResolutionItemViewModel SelectedResolution
		{
			get => _selectedResolution;
			set => SetProperty(ref _selectedResolution, value);
		}

		private SharpenTypes _selectedSharpening;
		public SharpenTypes SelectedSharpening
		{
			get => _selectedSharpening;
			set => SetProperty(ref _selectedSharpening, value);
		}

		private bool _is16BitOutputEnabled;
		public bool Is16BitOutputEnabled
		{
			get => _is16BitOutputEnabled;
			set => SetProperty(ref _is16BitOutputEnabled, value);
		}

		/// <summary>
		/// Starts true, and the owning print view model changes it from outside according to the
		/// selected destination.
		/// </summary>
		private bool _is16BitOutputAvailable = true;
		public bool Is16BitOutputAvailable
		{
			get => _is16BitOutputAvailable;
			set => SetProperty(ref _is16BitOutputAvailable, value);
		}

		public AdvancedSectionViewModel()
		{
			// Grouping is set up on the default view before any items are added. The null checks
			// skip grouping when no view is available.
			System.Windows.Data.CollectionViewSource.GetDefaultView(Resolutions)?.GroupDescriptions?.Add(
				new System.Windows.Data.PropertyGroupDescription(nameof(PrintResolutionItemViewModel.Group)));

			Resolutions.Add(PrintResolutionItemViewModel.CreateAuto());
			foreach (var value in ResolutionValues)
				Resolutions.Add(PrintResolutionItemViewModel.CreateValue(value));

			SharpeningLevels = new ObservableCollection<KeyValuePair<SharpenTypes, string>>
			{
				new(SharpenTypes.None, "None".Translate()),
				new(SharpenTypes.Low, "Low".Translate()),
				new(SharpenTypes.Medium, "Medium".Translate()),
				new(SharpenTypes.High, "High".Translate())
			};

			// The first item is the Auto entry added above.
			SelectedResolution = Resolutions.FirstOrDefault();
			SelectedSharpening = SharpenTypes.None;
		}

		public void RestoreFrom(PrintParameters parameters)
		{
			IsZoomToFillEnabled = parameters?.IsZoomToFillEnabled ?? false;
			IsRotateToFillEnabled = parameters?.IsRotateToFillEnabled ?? true;
			// With null parameters this searches for ppi 0 and then falls back to the first item.
			SelectedResolution = FindResolution(parameters?.ResolutionPpi ?? 0);
			SelectedSharpening = parameters?.Sharpening ?? SharpenTypes.None;
			Is16BitOutputEnabled = parameters?.Is16BitOutputEnabled ?? false;
		}

		public void ApplyTo(PrintParameters parameters)
		{
			if (parameters == null)
				return;

			parameters.IsZoomToFillEnabled = IsZoomToFillEnabled;
			parameters.IsRotateToFillEnabled = IsRotateToFillEnabled;
			// Writes 0 when nothing is selected.
			parameters.ResolutionPpi = SelectedResolution?.Ppi ?? 0;
			parameters.Sharpening = SelectedSharpening;
			parameters.Is16BitOutputEnabled = Is16BitOutputEnabled;
		}

		/// <summary>
		/// Example: a saved 300 selects the 300 entry, while a saved 200 has no match and falls
		/// back to the first item, the Auto entry. The result is null only when the list is empty.
		/// </summary>
		private PrintResolutionItemViewModel FindResolution(int ppi)
		{
			return Resolutions.FirstOrDefault(resolution => resolution.Ppi == ppi) ??
				Resolutions.FirstOrDefault();
		}
	}
}
