/*
 * A popup control that shows cloud storage use and photo import progress through dependency
 * properties that a parent binds, plus three composed texts. A change to UsedGb recolours the
 * used-storage figure: red once it passes 90 percent of StorageSizeGb, white otherwise.
 * ImportingText, ImportedText and NotImportedText are plain computed properties, so the control
 * raises INotifyPropertyChanged for them itself. ImportingText is raised when ImportProgress
 * changes. The imported and not-imported counts and texts are raised only when IsImporting turns
 * from true to false.
 */
using Common.Localizer.Helpers;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Luminar5.UI.Views.TopToolBar
{
    public partial class CloudPopupContent : INotifyPropertyChanged
    {
        #region Dependency properties info
        /// <summary>
        /// Defaults to true, so the popup shows the connected state until a binding sets it.
        /// </summary>
        public static readonly DependencyProperty IsConnectedToInternetProperty =
            DependencyProperty.Register(nameof(IsConnectedToInternet), typeof(bool), typeof(CloudPopupContent),
            new PropertyMetadata(true));
        public static readonly DependencyProperty IsMobileToDesktopBannerShowedProperty =
            DependencyProperty.Register(nameof(IsMobileToDesktopBannerShowed), typeof(bool), typeof(CloudPopupContent),
            new PropertyMetadata(true));
        public static readonly DependencyProperty StorageSizeGbProperty =
            DependencyProperty.Register(nameof(StorageSizeGb), typeof(double), typeof(CloudPopupContent),
            new PropertyMetadata(0.0));
        /// <summary>
        /// Of the storage properties, only this one has a change callback, so a change to
        /// StorageSizeGb alone does not recolour the figure until UsedGb changes.
        /// </summary>
        public static readonly DependencyProperty UsedGbProperty =
            DependencyProperty.Register(nameof(UsedGb), typeof(double), typeof(CloudPopupContent),
            new PropertyMetadata(0.0, OnUsedGbChanged));
        /// <summary>
        /// Starts gray and stays gray until UsedGb first changes, since only UpdateUsedGbColor
        /// replaces it; setting UsedGb to its default 0.0 raises no change.
        /// </summary>
        public static readonly DependencyProperty UsedGbColorProperty =
            DependencyProperty.Register(nameof(UsedGbColor), typeof(Brush), typeof(CloudPopupContent),
             new PropertyMetadata(Brushes.Gray));
        /// <summary>
        /// Set only from outside; UpdateUsedGbColor does not touch it.
        /// </summary>
        public static readonly DependencyProperty IsCloudThresholdWarningVisibleProperty =
            DependencyProperty.Register(nameof(IsCloudThresholdWarningVisible), typeof(bool), typeof(CloudPopupContent),
            new PropertyMetadata(false));
        public static readonly DependencyProperty ProgressCurrentProperty =
            DependencyProperty.Register(nameof(ProgressCurrent), typeof(int), typeof(CloudPopupContent),
             new PropertyMetadata(0));
        public static readonly DependencyProperty ProgressTotalProperty =
            DependencyProperty.Register(nameof(ProgressTotal), typeof(int), typeof(CloudPopupContent),
             new PropertyMetadata(0));
        public static readonly DependencyProperty ImportedCountProperty =
            DependencyProperty.Register(nameof(ImportedCount), typeof(int), typeof(CloudPopupContent),
             new PropertyMetadata(0));
        /// <summary>
        /// The callback refreshes ImportingText, which prints this value as the number of photos
        /// being imported.
        /// </summary>
        public static readonly DependencyProperty ImportProgressProperty =
            DependencyProperty.Register(nameof(ImportProgress), typeof(int), typeof(CloudPopupContent),
             new PropertyMetadata(0, OnImportProgressChanged));
        /// <summary>
        /// The callback acts only when this goes from true to false, that is, when an import ends.
        /// </summary>
        public static readonly DependencyProperty IsImportingProperty =
            DependencyProperty.Register(nameof(IsImporting), typeof(bool), typeof(CloudPopupContent),
             new PropertyMetadata(false, OnIsImportingChanged));
        public static readonly DependencyProperty NotImportedCountProperty =
            DependencyProperty.Register(nameof(NotImportedCount), typeof(int), typeof(CloudPopupContent),
             new PropertyMetadata(0));
        public static readonly DependencyProperty ShowLuminarMobileCommandProperty =
            DependencyProperty.Register(nameof(ShowLuminarMobileCommand), typeof(ICommand), typeof(CloudPopupContent),
            new PropertyMetadata(null));
        public static readonly DependencyProperty ShowCloudImportFolderCommandProperty =
            DependencyProperty.Register(nameof(ShowCloudImportFolderCommand), typeof(ICommand), typeof(CloudPopupContent),
            new PropertyMetadata(null));
        /// <summary>
        /// Registered under the name StopImportCommand, which is the name bindings use.
        /// </summary>
        public static readonly DependencyProperty StopImportCommandCommandProperty =
            DependencyProperty.Register(nameof(StopImportCommand), typeof(ICommand), typeof(CloudPopupContent),
            new PropertyMetadata(null));
        public static readonly DependencyProperty ShowUpgradeStorageCommandProperty =
            DependencyProperty.Register(nameof(ShowUpgradeStorageCommand), typeof(ICommand), typeof(CloudPopupContent),
            new PropertyMetadata(null));
        public static readonly DependencyProperty IsImportedInCurrentSessionProperty =
            DependencyProperty.Register(nameof(IsImportedInCurrentSession), typeof(bool), typeof(CloudPopupContent),
            new PropertyMetadata(false));
        #endregion

        /// <summary>
        /// Percentage of StorageSizeGb above which UsedGb is drawn in red.
        /// </summary>
        private const double StorageWarningThresholdPercent = 90.0;
        /// <summary>
        /// Static, so one pair of brushes is shared by every instance.
        /// </summary>
        private static readonly Brush RedBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EB5757"));
        private static readonly Brush WhiteBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
        /// <summary>
        /// Translated once per instance at construction, so these words follow the language in
        /// effect when the popup was created.
        /// </summary>
        private readonly string _singlePhotoText = TranslatorExtension.Translate("Photo");
        private readonly string _multiplePhotosText = TranslatorExtension.Translate("Photos");

        public CloudPopupContent()
        {
            InitializeComponent();
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// Needed because the three composed texts are not dependency properties, and bindings
        /// would otherwise never learn that they changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// The singular word is used for 0 and 1 and the plural only above 1: ImportProgress 1
        /// picks _singlePhotoText, 5 picks _multiplePhotosText, and 0 or a negative value also
        /// picks the singular.
        /// </summary>
        public string ImportingText =>
            string.Format(TranslatorExtension.Translate("Importing {0} {1}"), ImportProgress,
                ImportProgress > 1 ? _multiplePhotosText : _singlePhotoText);

        /// <summary>
        /// Raised only from OnIsImportingChanged, not when ImportedCount itself changes, so bound
        /// text refreshes when an import ends.
        /// </summary>
        public string ImportedText =>
            string.Format(TranslatorExtension.Translate("{0} {1} Imported"), ImportedCount,
                ImportedCount > 1 ? _multiplePhotosText : _singlePhotoText);

        /// <summary>
        /// Like ImportedText, this is refreshed only at the end of an import.
        /// </summary>
        public string NotImportedText =>
            string.Format(TranslatorExtension.Translate("{0} {1} Not Imported"), NotImportedCount,
                NotImportedCount > 1 ? _multiplePhotosText : _singlePhotoText);

        #region Mutated properties
        public bool IsConnectedToInternet
        {
            get => (bool)GetValue(IsConnectedToInternetProperty);
            set => SetValue(IsConnectedToInternetProperty, value);
        }

        public bool IsMobileToDesktopBannerShowed
        {
            get => (bool)GetValue(IsMobileToDesktopBannerShowedProperty);
            set => SetValue(IsMobileToDesktopBannerShowedProperty, value);
        }

        public double StorageSizeGb
        {
            get => (double)GetValue(StorageSizeGbProperty);
            set => SetValue(StorageSizeGbProperty, value);
        }

        public double UsedGb
        {
            get => (double)GetValue(UsedGbProperty);
            set => SetValue(UsedGbProperty, value);
        }

        /// <summary>
        /// The static callback that PropertyMetadata needs; it hands the change to the instance
        /// whose value changed.
        /// </summary>
        private static void OnUsedGbChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CloudPopupContent control)
            {
                control.UpdateUsedGbColor();
            }
        }

        public Brush UsedGbColor
        {
            get => (Brush)GetValue(UsedGbColorProperty);
            set => SetValue(UsedGbColorProperty, value);
        }

        public bool IsCloudThresholdWarningVisible
        {
            get => (bool)GetValue(IsCloudThresholdWarningVisibleProperty);
            set => SetValue(IsCloudThresholdWarningVisibleProperty, value);
        }

        public int ProgressCurrent
        {
            get => (int)GetValue(ProgressCurrentProperty);
            set => SetValue(ProgressCurrentProperty, value);
        }

        public int ProgressTotal
        {
            get => (int)GetValue(ProgressTotalProperty);
            set => SetValue(ProgressTotalProperty, value);
        }

        public int ImportedCount
        {
            get => (int)GetValue(ImportedCountProperty);
            set => SetValue(ImportedCountProperty, value);
        }

        public int ImportProgress
        {
            get => (int)GetValue(ImportProgressProperty);
            set => SetValue(ImportProgressProperty, value);
        }

        /// <summary>
        /// Keeps ImportingText in step with every ImportProgress change.
        /// </summary>
        private static void OnImportProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CloudPopupContent control)
            {
                control.OnPropertyChanged(nameof(ImportingText));
            }
        }

        public bool IsImporting
        {
            get => (bool)GetValue(IsImportingProperty);
            set => SetValue(IsImportingProperty, value);
        }

        /// <summary>
        /// Acts only when the old value is true and the new one false; a change from false to true
        /// raises nothing.
        /// </summary>
        private static void OnIsImportingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CloudPopupContent control && e.OldValue is bool oldValue && oldValue && e.NewValue is bool newValue && !newValue)
            {
                control.OnPropertyChanged(nameof(CloudPopupContent.NotImportedCount));
                control.OnPropertyChanged(nameof(CloudPopupContent.NotImportedText));
                control.OnPropertyChanged(nameof(CloudPopupContent.ImportedCount));
                control.OnPropertyChanged(nameof(CloudPopupContent.ImportedText));
            }
        }

        public int NotImportedCount
        {
            get => (int)GetValue(NotImportedCountProperty);
            set => SetValue(NotImportedCountProperty, value);
        }

        public ICommand ShowLuminarMobileCommand
        {
            get => (ICommand)GetValue(ShowLuminarMobileCommandProperty);
            set => SetValue(ShowLuminarMobileCommandProperty, value);
        }

        public ICommand ShowCloudImportFolderCommand
        {
            get => (ICommand)GetValue(ShowCloudImportFolderCommandProperty);
            set => SetValue(ShowCloudImportFolderCommandProperty, value);
        }
        public ICommand StopImportCommand
        {
            get => (ICommand)GetValue(StopImportCommandCommandProperty);
            set => SetValue(StopImportCommandCommandProperty, value);
        }
        public ICommand ShowUpgradeStorageCommand
        {
            get => (ICommand)GetValue(ShowUpgradeStorageCommandProperty);
            set => SetValue(ShowUpgradeStorageCommandProperty, value);
        }

        public bool IsImportedInCurrentSession
        {
            get => (bool)GetValue(IsImportedInCurrentSessionProperty);
            set => SetValue(IsImportedInCurrentSessionProperty, value);
        }

        /// <summary>
        /// Compares UsedGb with 90 percent of StorageSizeGb, using a strict greater-than. For 100
        /// GB the threshold is 90, so 90.0 stays white and 90.5 turns red. With StorageSizeGb 0 the
        /// threshold is 0, so any positive usage is red.
        /// </summary>
        private void UpdateUsedGbColor()
        {
            var storageWarningThresholdValue = StorageSizeGb * StorageWarningThresholdPercent / 100.0;
            UsedGbColor = UsedGb > storageWarningThresholdValue ? RedBrush : WhiteBrush;
        }
        #endregion
    }
}
