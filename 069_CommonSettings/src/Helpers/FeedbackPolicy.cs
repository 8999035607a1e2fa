namespace Common.Settings.Helpers
{
    public static class FeedbackPolicy
    {
        /// <summary>
        /// The use of a tool at which feedback about it is asked.
        /// </summary>
        private const int FeedbackUsage = 3;

        /// <summary>
        /// Feedback is asked once, at the tool's third use.
        /// </summary>
        public static bool ShouldShowFeedback(this int usageCount)
        {
            return usageCount == FeedbackUsage;
        }
    }
}
