/*
 * Hands out operation IDs as long values.
 */
namespace Common.Core.Interfaces
{
    public interface IOpreationIdGenerator
    {
        long GetId();
    }
}
