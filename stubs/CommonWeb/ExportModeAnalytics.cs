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
    }
}
