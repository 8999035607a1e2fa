// Stand-in for the program's analytics client (Common.Web.Helpers.Analytics), whose statistics server
// is not to be had here: each event is written to the log instead of being sent.
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using System.Threading.Tasks;

namespace Common.Web.Helpers
{
    public static class Analytics
    {
        /// <summary>
        /// A technical report (performance logs, the start's data); it is written to the log, which
        /// counts as sent.
        /// </summary>
        public static Task<bool> SendTechnicalAsync(Common.Infrastructure.Enums.Analytics.TechnicalAnalyticsName name, object data)
        {
            Log.Info($"Analytics: {name} {data}");
            return Task.FromResult(true);
        }

        public static void Send(AnalyticsEventsEnum analyticsEvent)
        {
            Log.Info("Analytics: " + analyticsEvent);
        }

        public static void Send(AnalyticsEventsEnum analyticsEvent, string label)
        {
            Log.Info($"Analytics: {analyticsEvent} {label}");
        }

        /// <summary>
        /// An event with its action and label.
        /// </summary>
        public static void Send(AnalyticsEventsEnum analyticsEvent, string action, string label)
        {
            Log.Info($"Analytics: {analyticsEvent} {action} {label}");
        }

        /// <summary>
        /// An event of a category, with its label (a text, a count...).
        /// </summary>
        public static void Send(AnalyticsEventsEnum analyticsEvent, Common.Enums.Analytics.AnalyticsEventCategory category, object label = null)
        {
            Log.Info($"Analytics: {analyticsEvent} [{category}] {label}");
        }

        /// <summary>
        /// An event with a count.
        /// </summary>
        public static void Send(AnalyticsEventsEnum analyticsEvent, int value)
        {
            Send(analyticsEvent, value.ToString());
        }

        /// <summary>
        /// An event with one value (a setting's value, a score).
        /// </summary>
        public static void Send(AnalyticsEventsEnum analyticsEvent, object value)
        {
            Send(analyticsEvent, value?.ToString());
        }

        /// <summary>
        /// An event with named values.
        /// </summary>
        public static void Send<TValue>(AnalyticsEventsEnum analyticsEvent, System.Collections.Generic.IReadOnlyDictionary<string, TValue> values)
        {
            Send(analyticsEvent, string.Join(", ", System.Linq.Enumerable.Select(values ?? new System.Collections.Generic.Dictionary<string, TValue>(), x => $"{x.Key}={x.Value}")));
        }

        /// <summary>
        /// An event about images, with their ids.
        /// </summary>
        public static void Send<TId>(AnalyticsEventsEnum analyticsEvent, System.Collections.Generic.List<TId> imageIds)
        {
            Send(analyticsEvent, string.Join(", ", imageIds ?? new System.Collections.Generic.List<TId>()));
        }

        /// <summary>
        /// An event with several values.
        /// </summary>
        public static void Send<TTuple>(AnalyticsEventsEnum analyticsEvent, TTuple values) where TTuple : struct, System.Runtime.CompilerServices.ITuple
        {
            var items = new object[values.Length];
            for (var i = 0; i < items.Length; i++)
            {
                items[i] = values[i];
            }

            Send(analyticsEvent, string.Join(", ", items));
        }

        /// <summary>
        /// An event about a tool, with its label.
        /// </summary>
        public static void SendToolAnalytics(AnalyticsEventsEnum analyticsEvent, string label = null)
        {
            Send(analyticsEvent, label);
        }

        public static Task SendAsync(AnalyticsEventsEnum analyticsEvent, string label)
        {
            Send(analyticsEvent, label);
            return Task.CompletedTask;
        }
    }
}
