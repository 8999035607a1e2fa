/*
 * Lists the program's own file types; MAUPACK is the only one, 0.
 */
namespace Common.Infrastructure.Enums
{
    public enum InternalFileTypeEnum
    {
        MAUPACK,
    }
}
