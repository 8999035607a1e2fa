/*
 * Returns a hardware identifier as a string, computed by each implementation.
 */
namespace Common.Infrastructure.Interfaces
{
    public interface IHardwareIDGenerator
    {
        string GetHardwareId();
    }
}
