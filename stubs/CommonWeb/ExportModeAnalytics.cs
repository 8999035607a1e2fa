// Stand-in for the program's export analytics (Common.Web.Helpers.ExportModeAnalytics), whose
// statistics server is not to be had here: each event is written to the log instead of being sent.
using Common.Enums.Analytics;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Web.Helpers
{
    public static class ExportModeAnalytics
    {
        public static void SendQueueRemove(ExportQueueRemoveSourceEnum source, int queueSize, string imageGuid)
        {
            Log.Info($"Analytics: export queue remove {source} {queueSize} {imageGuid}");
        }

        public static void SendPostAction(ExportPostActionEnum action)
        {
            Log.Info($"Analytics: export post action {action}");
        }

        public static void SendWatermarkEnable(SignatureTypes type)
        {
            Log.Info($"Analytics: export watermark enable {type}");
        }

        public static void SendWatermarkPosition(SignatureAlignments alignment)
        {
            Log.Info($"Analytics: export watermark position {alignment}");
        }

        public static void SendWatermarkAdjust(SignatureBlendModes blendMode)
        {
            Log.Info($"Analytics: export watermark blend mode {blendMode}");
        }

        public static void SendWatermarkAdjust(SignatureColors color)
        {
            Log.Info($"Analytics: export watermark colour {color}");
        }

        public static void SendWatermarkAdjust(string fontFamilyName)
        {
            Log.Info($"Analytics: export watermark font {fontFamilyName}");
        }

        public static void SendWatermarkAdjust(ExportWatermarkControlEnum control, double value)
        {
            Log.Info($"Analytics: export watermark {control} {value}");
        }

        public static void SendWatermarkImport()
        {
            Log.Info("Analytics: export watermark import");
        }

        /// <summary>
        /// The watermark label of an export: none, or the signature's type.
        /// </summary>
        public static string GetWatermarkValue(Common.Infrastructure.DataModels.Export.Enums.FileFormats format, bool isEnabled, SignatureTypes type)
        {
            return isEnabled && format != Common.Infrastructure.DataModels.Export.Enums.FileFormats.Dng ? type.ToString() : "None";
        }

        public static void SendStarted(int count, Common.Infrastructure.DataModels.Export.Enums.FileFormats format, string watermark)
        {
            Log.Info($"Analytics: export started {count} {format} {watermark}");
        }

        public static void SendSuccess(string imageGuid, Common.Infrastructure.DataModels.Export.Enums.FileFormats format, ResizeTypes resize,
            Common.ImageProcessing.Primitives.SharpenTypes sharpen, ColorSpaces colorSpace)
        {
            Log.Info($"Analytics: export success {imageGuid} {format} {resize} {sharpen} {colorSpace}");
        }

        public static void SendFailed(string imageGuid, ExportFailReasonEnum reason, Common.Infrastructure.DataModels.Export.Enums.FileFormats format)
        {
            Log.Info($"Analytics: export failed {imageGuid} {reason} {format}");
        }

        public static void SendCancelExporting(int count, int savedCount)
        {
            Log.Info($"Analytics: export cancelled {savedCount}/{count}");
        }

        public static void SendComplete(int count, int failedCount, int durationSec, Common.Infrastructure.DataModels.Export.Enums.FileFormats format)
        {
            Log.Info($"Analytics: export complete {count} failed {failedCount} {durationSec}s {format}");
        }
    }
}
