using Common.Infrastructure.Interfaces;

namespace Common.Web.Helpers.Hardware
{
    /// <summary>
    /// Reads the machine's configuration; HardwareHelper implements it.
    /// </summary>
    public interface IHardwareHelper
    {
        IHardwareConfiguration GetHardwareConfiguration();
    }
}
