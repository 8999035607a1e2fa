namespace Common.Infrastructure.Extensions
{
    /// <summary>
    /// Extensions of the common types; a menu file names it through an alias and calls none of
    /// them.
    /// </summary>
    public static class CommonTypesExtensions
    {
    }
}
