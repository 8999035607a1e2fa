namespace Common.Settings.Freemium
{
    /// <summary>
    /// The tools that a free account may use a limited number of times.
    /// </summary>
    public enum FreemiumTools
    {
        Undefined
    }
}
