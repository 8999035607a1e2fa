// Stand-in for the program's export analytics (Common.Web.Helpers.ExportModeAnalytics), whose
// statistics server is not to be had here: each event is written to the log instead of being sent.
using Common.Enums.Analytics;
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
    }
}
