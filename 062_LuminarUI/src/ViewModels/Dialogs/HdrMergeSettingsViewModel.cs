/*
 * Holds the HDR merge options shown in a dialog. The constructor copies flags from a
 * HdrMergeSettings object and picks list entries by the stored indices, and the Get methods turn
 * the selected strings back into indices. The amount and reference-EV lists show translated names,
 * so selections are held as display strings and mapped to positions. InitFilesList fills the image
 * list once file names are known and prefers a saved reference name; OnDataLoaded drops that name
 * so later fills use the middle image. The four commands only report the current option values to
 * analytics.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Luminar.UI.Models;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    public class HdrMergeSettingsViewModel : ObservableItem
    {
        #region Fields

        private ObservableCollection<string> _amountList;
        private string _selectedAmount;
        private bool _autoAlignment;
        private bool _lensCorrection;
        private bool _ghostReduction;
        private bool _chromaticAberrationReduction;
        private ObservableCollection<string> _referenceImagesEvList;
        private ObservableCollection<string> _imagesNameList;
        private string _selectedReferenceImagesEv;
        private string _selectedImage;
        private List<string> _amountListNotTranslated;
        private bool _isHdrSettingsEnabled;
        private bool _isNotSingleBracket;
        private string _savedDeghostReferenceImageName;

        #endregion

        #region Commands

        private DelegateCommand _chromaticAberrationReductionCommand;

        public DelegateCommand ChromaticAberrationReductionCommand 
            => _chromaticAberrationReductionCommand ?? (_chromaticAberrationReductionCommand = new DelegateCommand(ChromaticAberrationReductionCommandExecute));

        private DelegateCommand _autoAlignmentCommand;

        public DelegateCommand AutoAlignmentCommand 
            => _autoAlignmentCommand ?? (_autoAlignmentCommand = new DelegateCommand(AutoAlignmentCommandExecute));
        
        private DelegateCommand _ghostReductionCommand;

        public DelegateCommand GhostReductionCommand 
            => _ghostReductionCommand ?? (_ghostReductionCommand = new DelegateCommand(GhostReductionCommandExecute));

        private DelegateCommand _amountChangedCommand;

        public DelegateCommand AmountChangedCommand 
            => _amountChangedCommand ?? (_amountChangedCommand = new DelegateCommand(AmountChangedCommandExecute));

        #endregion

        #region Constructor

        /// <summary>
        /// Both lists must be built before the indices below are applied. A DeghostCommonReference
        /// or DeghostAmount outside the enum's range makes the collection indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public HdrMergeSettingsViewModel(HdrMergeSettings navigationParamHdrSettings)
        {
            InitAmountList();

            InitReferenceImagesEvList();
            
            AutoAlignment = navigationParamHdrSettings.AutoAlignment;
            ChromaticAberrationReduction = navigationParamHdrSettings.ChromaticAberrations;
            GhostReduction = navigationParamHdrSettings.Deghost;
            LensCorrection = navigationParamHdrSettings.LensCorrection;
            // Kept only until InitFilesList runs, because the image names are not known at
            // construction.
            _savedDeghostReferenceImageName = navigationParamHdrSettings.DeghostReferenceImageName;
            SelectedReferenceImagesEv = ReferenceImagesEvList[navigationParamHdrSettings.DeghostCommonReference];
            SelectedAmount = AmountList[navigationParamHdrSettings.DeghostAmount];
        }

        #endregion

        #region Properties

        public bool IsHdrSettingsEnabled
        {
            get => _isHdrSettingsEnabled;
            set => SetProperty(ref _isHdrSettingsEnabled, value);
        }

        public bool IsNotSingleBracket
        {
            get => _isNotSingleBracket;
            set => SetProperty(ref _isNotSingleBracket, value);
        }

        public ObservableCollection<string> AmountList
        {
            get => _amountList;
            set => SetProperty(ref _amountList, value);
        }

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

        public bool LensCorrection
        {
            get => _lensCorrection;
            set => SetProperty(ref _lensCorrection, value);
        }

        public bool ChromaticAberrationReduction
        {
            get => _chromaticAberrationReduction;
            set => SetProperty(ref _chromaticAberrationReduction, value);
        }

        public ObservableCollection<string> ReferenceImagesEvList
        {
            get => _referenceImagesEvList;
            set => SetProperty(ref _referenceImagesEvList, value);
        }

        public string SelectedReferenceImagesEv
        {
            get => _selectedReferenceImagesEv;
            set => SetProperty(ref _selectedReferenceImagesEv, value);
        }

        public ObservableCollection<string> ImagesNameList
        {
            get => _imagesNameList;
            set => SetProperty(ref _imagesNameList, value);
        }

        public string SelectedImage
        {
            get => _selectedImage;
            set => SetProperty(ref _selectedImage, value);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The untranslated enum names are kept in the same order as the translated list. This lets
        /// GetSelectAmountForAnalytics map a display string back to its enum name by position.
        /// </summary>
        private void InitAmountList()
        {
            _amountListNotTranslated = new List<string>(Enum.GetNames(typeof(GhostReductionAmount)));
            var amoutList = _amountListNotTranslated.ConvertAll(amount => amount.Translate());
            AmountList = new ObservableCollection<string>(amoutList);
        }

        /// <summary>
        /// Entries follow the enum's value order, which is what lets the constructor select one by
        /// using DeghostCommonReference as an index.
        /// </summary>
        private void InitReferenceImagesEvList() =>
            ReferenceImagesEvList = new ObservableCollection<string>(
                Enum.GetValues(typeof(ReferenceImageEv)).Cast<ReferenceImageEv>().Select(x => x.GetDescription().Translate()));

        #endregion

        #region Public methods

        /// <summary>
        /// An empty selection counts as index 0, and a selection not in the list gives IndexOf's
        /// -1. The two methods below follow the same rule.
        /// </summary>
        public int GetReferenceItemIndex() =>
            string.IsNullOrEmpty(SelectedImage) ? 0 : ImagesNameList.IndexOf(SelectedImage);

        public int GetAmount() =>
            string.IsNullOrEmpty(SelectedAmount) ? 0 : AmountList.IndexOf(SelectedAmount);

        public int GetSelectedReferenceImagesEv() =>
            string.IsNullOrEmpty(SelectedReferenceImagesEv) ? 0 : ReferenceImagesEvList.IndexOf(SelectedReferenceImagesEv);
        
        /// <summary>
        /// Each call replaces the list; when there are no names, the previous selection is left as
        /// it was.
        /// </summary>
        public void InitFilesList(IEnumerable<string> list)
        {
            var imagesNameList = list.ToList();
            ImagesNameList = new ObservableCollection<string>(imagesNameList);

            if (!imagesNameList.Any())
                return;

            // If the saved name is not among the files, FirstOrDefault gives null and
            // SelectedImage becomes null, so GetReferenceItemIndex then reports 0.
            if (!string.IsNullOrEmpty(_savedDeghostReferenceImageName))
            {
                SelectedImage = ImagesNameList.FirstOrDefault(x => x == _savedDeghostReferenceImageName);
                return;
            }

            // Picks the middle image, or the lower-indexed of the two middles for even counts: 5
            // names give ceil(2.5) - 1 = 2, 4 names give ceil(2.0) - 1 = 1, and one name gives 0.
            var centerIndex = (int) Math.Ceiling(ImagesNameList.Count / 2.0) - 1;

            if (centerIndex <= -1 || centerIndex >= ImagesNameList.Count)
                return;

            SelectedImage = ImagesNameList[centerIndex];
        }
        /// <summary>
        /// Called once loading is done, so the next InitFilesList ignores the saved name and falls
        /// back to the middle image.
        /// </summary>
        public void OnDataLoaded()
        {
            _savedDeghostReferenceImageName = null;
        }
        #endregion

        #region Commands methods 
        /// <summary>
        /// Sends the current toggle value as "On" or "Off"; the setting itself lives in the bound
        /// property and is not changed here.
        /// </summary>
        private void AutoAlignmentCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.Luminar_HDR_AutoAlign, AutoAlignment ? "On" : "Off");
        }

        private void GhostReductionCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.Luminar_HDR_GhostReduction, GhostReduction ? "On" : "Off");
        }

        private void ChromaticAberrationReductionCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.Luminar_HDR_ChromaticAberr, ChromaticAberrationReduction ? "On" : "Off");
        }

        private void AmountChangedCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.Luminar_HDR_Amount, GetSelectAmountForAnalytics());
        }

        /// <summary>
        /// Finds the position of the translated selection and returns the untranslated enum name at
        /// that position, so the second translated entry maps to the second enum name. A selection
        /// that is not found gives an empty string.
        /// </summary>
        private string GetSelectAmountForAnalytics()
        {
            var selectedIndex = AmountList.IndexOf(SelectedAmount);
            if (selectedIndex < 0 || selectedIndex >= _amountListNotTranslated.Count)
                return string.Empty;

            return _amountListNotTranslated[selectedIndex];
        }

        #endregion

    }
}
