namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The answers to a tool's feedback prompt, sent by name to analytics.
    /// </summary>
    public enum FeedbackType
    {
        Like,
        Dislike
    }
}
