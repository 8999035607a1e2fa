namespace Common.Web.Enums
{
    /// <summary>
    /// Where a banner's link leads: into the program, into its shop, or to any page.
    /// </summary>
    public enum LinkType
    {
        InAppRelativeUrl,
        InAppAbsoluteUrl,
        AnyUrl
    }
}
