/*
 * Names the preset groups, numbered from All = 1 to More = 4.
 */
namespace Common.Infrastructure.Enums
{
    public enum GroupPresets
    {
        All = 1,
        User,
        Favorite,
        More,
    }
}
