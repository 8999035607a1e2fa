/*
 * Mutable per-export values: a photo identifier string, a boolean flag and two long values.
 */
namespace Luminar.UI.Enums
{
    public class ExportMetrics
    {
        public string PhotoGuid { get; set; }
        public bool IsCurrentExportingImageComposerExists { get; set; }
        public long MiplProcessingTime { get; set; }
        public long MiplCreateComposerTime { get; set; }
    }
}
