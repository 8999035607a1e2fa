// Stand-in for the program's print analytics (Common.Web.Helpers.PrintAnalytics), whose
// statistics server is not to be had here: each event is written to the log instead of being sent.
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.DataModels.Print.Enums;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Web.Helpers
{
    public static class PrintAnalytics
    {
        public static void SendSignature(bool isEnabled, SignatureTypes type)
        {
            Log.Info($"Analytics: print signature {isEnabled} {type}");
        }

        public static void SendSoftProofingToggle(bool isEnabled)
        {
            Log.Info($"Analytics: print soft proofing {isEnabled}");
        }

        public static string GetProfileSource(bool isWorkingSpace, bool isCustom, bool isRecommended)
        {
            return isWorkingSpace ? "working_space" : isCustom ? "custom" : isRecommended ? "recommended" : "printer";
        }

        public static void SendIccProfileSelect(string source, string profileName, PrintDestinations destination, string printerModel)
        {
            Log.Info($"Analytics: print ICC profile {source} {profileName} {destination} {printerModel}");
        }
    }
}
