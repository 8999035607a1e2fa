namespace Common.UI
{
    /// <summary>
    /// How an inline text edit ended: confirmed, or cancelled.
    /// </summary>
    public enum TextChangeReason
    {
        Confirm,
        Cancel
    }
}
