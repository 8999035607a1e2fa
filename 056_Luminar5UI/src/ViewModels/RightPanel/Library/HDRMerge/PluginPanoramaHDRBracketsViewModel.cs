/*
 * Configures a combined HDR and panorama merge inside a plugin. It shows the bracketed images and
 * lets the user pick a deghost reference image, a ghost reduction amount, and lens and alignment
 * toggles, then passes all of this to the projection step. On a new navigation that carries
 * NavigationParams, it fills the amount list from the GhostReductionAmount enum and the image name
 * list from the selected images. Going next bundles panorama settings, HDR settings and EV-sorted
 * brackets into NavigationParams and stores the reference image path on the plugin adapter.
 * Skipping HDR sends only the selected images, in capture order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Navigation;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Enums;
using Common.ImageProcessing.Primitives;
using Common.Localizer.Enums;
using Common.Localizer.Helpers;
using Common.OpticalCorrections.Interfaces;
using Common.Settings;
using Luminar.DAM.Core.Actions;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Panorama;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.RightPanel.Library.Tools.Panorama;
using Luminar.UI.Views.Dialogs.Tools.Panorama;
using Luminar5.UI.Models.Navigation;
using Luminar5.UI.Models.Panorama.HDRPanorama;
using Luminar5.UI.Models.Utils;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge
{
    public class PluginPanoramaHDRBracketsViewModel : PanoramaHDRBracketsViewModel
    {
        /// <summary>
        /// Receives the path of the chosen reference image before the view moves to projection.
        /// </summary>
        private readonly IPanoramaPluginAdapter _panoramaPluginAdapter;

        private bool _distortionCorrection;
        private bool _devignette;
        private ObservableCollection<string> _amountList;
        private ObservableCollection<string> _imagesNameList;
        /// <summary>
        /// Enum names before translation, kept in the same order as AmountList.
        /// </summary>
        private List<string> _amountListNotTranslated;
        private string _selectedAmount;
        private string _selectedImage;
        private bool _chromaticAberrationReduction;
        private bool _ghostReduction;
        private bool _autoAlignment;
        private bool _isHDRSettingsEnabled;

        private DelegateCommand _chromaticAberrationReductionCommand;
        private DelegateCommand _autoAlignmentCommmand;
        private DelegateCommand _ghostReductionCommand;
        private DelegateCommand _amountChangedCommand;
        private DelegateCommand _distortionCorrectionCommand;
        private DelegateCommand _devignetteCommand;


        public bool DistortionCorrection
        {
            get => _distortionCorrection;
            set => SetProperty(ref _distortionCorrection, value);
        }

        public bool Devignette
        {
            get => _devignette;
            set => SetProperty(ref _devignette, value);
        }

        public ObservableCollection<string> AmountList
        {
            get => _amountList;
            set => SetProperty(ref _amountList, value);
        }

        /// <summary>
        /// Holds a translated name, which GetHDRSettings turns back into its index in AmountList.
        /// </summary>
        public string SelectedAmount
        {
            get => _selectedAmount;
            set => SetProperty(ref _selectedAmount, value);
        }

        public bool AutoAlignment
        {
            get => _autoAlignment;
            set => SetProperty(ref _autoAlignment, value);
        }

        public bool GhostReduction
        {
            get => _ghostReduction;
            set => SetProperty(ref _ghostReduction, value);
        }

        public bool ChromaticAberrationReduction
        {
            get => _chromaticAberrationReduction;
            set => SetProperty(ref _chromaticAberrationReduction, value);
        }


        /// <summary>
        /// File name, without extension, of the deghost reference image; it is matched against
        /// image names by substring.
        /// </summary>
        public string SelectedImage
        {
            get => _selectedImage;
            set => SetProperty(ref _selectedImage, value);
        }

        public ObservableCollection<string> ImagesNameList
        {
            get => _imagesNameList;
            set => SetProperty(ref _imagesNameList, value);
        }

        public bool IsHDRSettingsEnabled
        {
            get => _isHDRSettingsEnabled;
            set => SetProperty(ref _isHDRSettingsEnabled, value);
        }

        public DelegateCommand ChromaticAberrationReductionCommand
        {
            get
            {
                return _chromaticAberrationReductionCommand ??
                       (_chromaticAberrationReductionCommand =
                           new DelegateCommand(ChromaticAberrationReductionCommandExecute));
            }
        }
        public DelegateCommand AutoAlignmentCommand
        {
            get
            {
                return _autoAlignmentCommmand ??
                       (_autoAlignmentCommmand =
                           new DelegateCommand(AutoAlignmentCommandExecute));
            }
        }

        public DelegateCommand GhostReductionCommand
        {
            get
            {
                return _ghostReductionCommand ??
                       (_ghostReductionCommand =
                           new DelegateCommand(GhostReductionCommandExecute));
            }
        }

        public DelegateCommand DistortionCorrectionCommand
        {
            get
            {
                return _distortionCorrectionCommand ??
                       (_distortionCorrectionCommand = new DelegateCommand(DistortionCorrectionCommandExecute));
            }
        }

        public DelegateCommand DevignetteCommand
        {
            get
            {
                return _devignetteCommand ??
                       (_devignetteCommand = new DelegateCommand(DevignetteCommandExecute));
            }
        }

        public DelegateCommand AmountChangedCommand
        {
            get
            {
                return _amountChangedCommand ??
                       (_amountChangedCommand =
                           new DelegateCommand(AmountChangedCommandExecute));
            }
        }

        public PluginPanoramaHDRBracketsViewModel(IPanoramaNavigationService navigationService, IPanoramaComposerStorage composerStorage, IPanoramaPluginAdapter panoramaPluginAdapter) : base(navigationService, composerStorage)
        {
           _panoramaPluginAdapter = panoramaPluginAdapter;
           // The HDR settings start enabled.
           IsHDRSettingsEnabled = true;
        }

        public override Task OnNavigatedTo(NavigationMode mode, object parameter = null)
        {
            base.OnNavigatedTo(mode, parameter);
           
            // The lists are built only for a new navigation that carries NavigationParams, so
            // going back keeps the user's current choices.
            if (parameter is NavigationParams && mode == NavigationMode.New)
            {
                InitAmountList();
                UpdateFilesList(GetImagesNames());
            }

            return Task.CompletedTask;
        }

        protected override void GoNextCommandExecute()
        {
            // The three lens toggles make up the panorama settings; ghost reduction, amount,
            // reference index and alignment go into the HDR settings.
            var panoramaSettings = new PanoramaSettings(DistortionCorrection,Devignette, ChromaticAberrationReduction);
           var hdrSettings = GetHDRSettings();
           var param = new NavigationParams(GetActualBrackets(), panoramaSettings, hdrSettings);
           // The adapter gets the reference path before the projection view opens. The path is
           // empty when no image is chosen and null when no name matches.
           _panoramaPluginAdapter.ReferenceImagePath = GetSelectedImagePath();
            _navigationService.Navigate(PanoramaViews.Projection, param);
        }

        /// <summary>
        /// Rebuilding the name list also moves SelectedImage back to the middle image, so changing
        /// the selection discards the earlier reference choice.
        /// </summary>
        public override void UpdateSelectionExecute()
        {
            UpdateFilesList(GetImagesNames());
            ValidateHintsAndButtons(GetActualBrackets());
            IsCanReset = true;
            OnDataUpdated();
        }

        public override void SkipHDRCommandExecute()
        {
            // Flattens the selected images of every bracket and orders them by capture time; the
            // HDR settings are left out of the parameters.
            var images = Brackets.SelectMany(bracket => bracket.Images)
                .Where(x => x.IsSelected)
                .Select(image => image.ImageModel)
                .OrderBy(imageModel => imageModel.CaptureTime).ToList();

            var panoramaSettings = new PanoramaSettings(DistortionCorrection,Devignette, ChromaticAberrationReduction);

            var param = new NavigationParams(images, panoramaSettings);
            _navigationService.Navigate(PanoramaViews.Projection, param);
        }

        public override void Reset()
        {
            // The base reset runs first, and then the local settings are cleared.
            base.Reset();
            ResetSettings();
        }

        private void ResetSettings()
        {
            DistortionCorrection = false;
            Devignette = false;
            ChromaticAberrationReduction = false;
            GhostReduction = false;
            AutoAlignment = false;
            // Uses the second entry of the amount list. This requires that InitAmountList has run,
            // which happens on a new navigation, and that the enum has at least two names.
            SelectedAmount = AmountList[1];
            UpdateFilesList(GetImagesNames());
        }

        private List<IBracketViewModel> GetActualBrackets()
        {
            // Brackets are copied with their images sorted by EV, and brackets with no images are
            // dropped. Images are kept whether or not they are selected.
            return Brackets.Select(b => CreateBracketViewModel(b)).Where(x => x.Images.Any()).ToList();
        }

        private IBracketViewModel CreateBracketViewModel(IBracketViewModel bracketView)
        {
            // Builds a separate bracket whose image collection is ordered by ItemEVComparer and
            // which keeps the bracket name.
            var bracket = new PanoramaBracketViewModel()
            {
                Images = new SortedObservableCollection<IBracketExtensionItem>(bracketView.Images,
                    new ItemEVComparer()),
                BracketName = bracketView.BracketName
            };

            return bracket;
        }
        /// <summary>
        /// Selected images across all brackets, ordered by name. This order drives the name list
        /// and therefore which image starts as the reference.
        /// </summary>
        private List<IBracketExtensionItem> GetActualSortedList()
        {
            return Brackets.SelectMany(bracket => bracket.Images)
                .Where(x => x.IsSelected)
                .OrderBy(x => x.Name)
                .ToList();
        }

        private ExtensionHDRSettings GetHDRSettings()
        {
            // The reference position inside its own bracket's EV-sorted images, not across all
            // images.
            var deghostPhotoIndex = GetDeghostReferenceImageIndex(SelectedImage);
            // Maps the translated name back to its position. For example, selecting the second
            // entry gives 1, and a name missing from the list gives -1.
            var amountState = AmountList.IndexOf(SelectedAmount);

            return new ExtensionHDRSettings(GhostReduction, deghostPhotoIndex, amountState, AutoAlignment);
        }

        private int GetDeghostReferenceImageIndex(string selectImage)
        {
            // No selection, or no brackets, falls back to index 0.
            if (string.IsNullOrEmpty(selectImage) || Brackets == null)
                return 0;

            // Takes the first bracket, in bracket order, that holds an image whose name contains
            // the selected text. The match is by substring, so a selection of "A1" also matches
            // "A10".
            var imagesIndex = GetActualBrackets()
                .Select(bracket => new
                {
                    bracket,
                    index = bracket.Images.ToList().FindIndex(image => image.Name.Contains(selectImage))
                }).FirstOrDefault(x => x.index != -1);

            // When no bracket has a match, the result is 0, the same as for the first image.
            return imagesIndex?.index ?? 0;
        }

        /// <summary>
        /// Unlike the index lookup above, this searches the brackets in their own order, without EV
        /// sorting.
        /// </summary>
        private string GetSelectedImagePath()
        {
            if (string.IsNullOrEmpty(SelectedImage) || Brackets == null)
                return string.Empty;

            var selected = Brackets.SelectMany(bracket => bracket.Images
                .Where(x => x.Name.Contains(SelectedImage)));
            // Returns null when no image name contains the selection, while an empty selection
            // returns an empty string.
            return selected?.FirstOrDefault()?.ImagePath;
        }

        private void InitAmountList()
        {
            // Enum.GetNames lists the names in the order of their values, so list positions follow
            // that order.
            _amountListNotTranslated = new List<string>(Enum.GetNames(typeof(GhostReductionAmount)));

            // Each name is translated for display, and the untranslated list keeps the same
            // positions.
            var listTranslated = _amountListNotTranslated.ConvertAll(amount => amount.Translate());

            AmountList = new ObservableCollection<string>(listTranslated);

            // The second amount is the default, matching ResetSettings.
            SelectedAmount = AmountList[1];
        }

        /// <summary>
        /// Replaces the list and, when it is not empty, selects the middle name.
        /// </summary>
        private void UpdateFilesList(IEnumerable<string> list)
        {
            var names = list.ToList();
            ImagesNameList = new ObservableCollection<string>(names);

            if (names.Any())
            {
                // Picks the middle name, or the lower middle one for an even count: 5 names give
                // ceil(2.5)-1 = 2, 4 names give 2-1 = 1, and 1 name gives 0.
                var index = (int)Math.Ceiling(ImagesNameList.Count / 2.0) - 1;
                // With at least one name, the index is always in range. An empty list leaves
                // SelectedImage as it was.
                if (index > -1 && index < ImagesNameList.Count)
                {
                    SelectedImage = ImagesNameList[index];
                }
            }
        }

        private IEnumerable<string> GetImagesNames()
        {
            var names = new List<string>();
            // Uses each selected image's file name from its path, without the extension, in name
            // order.
            GetActualSortedList().ForEach(x => names.Add(Path.GetFileNameWithoutExtension(x.ImagePath)));
            return names;
        }

        protected void GhostReductionCommandExecute()
        {
        }
        protected void ChromaticAberrationReductionCommandExecute()
        {
        }

        protected void AmountChangedCommandExecute()
        {
        }
       
        protected void AutoAlignmentCommandExecute()
        {
        }

        private void DevignetteCommandExecute()
        {
        }

        private void DistortionCorrectionCommandExecute()
        {
        }

      
    }
}
