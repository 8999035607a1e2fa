using Common.Core.DataModels;

namespace Common.BatchProcessing.DataModels
{
    /// <summary>
    /// Every section of the batch settings; this is what a saved settings file holds.
    /// </summary>
    public class BatchSettings
    {
        public ResizeSettings ResizeSettings { get; set; } = new ResizeSettings();

        public HDRSettings HDRSettings { get; set; } = new HDRSettings();

        public SharpenSettings SharpenSettings { get; set; } = new SharpenSettings();

        public PresetsSettings PresetsSettings { get; set; } = new PresetsSettings();

        public ExportSettings ExportSettings { get; set; } = new ExportSettings();

        public NamingSettings NamingSettings { get; set; } = new NamingSettings();
    }
}
