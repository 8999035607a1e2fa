/*
 * Ghost reduction strength levels, from Low (0) up to Highest (3).
 */
namespace Common.Infrastructure.Enums
{
    public enum GhostReductionAmount
    {
        Low,
        Medium,
        High,
        Highest
    }
}
