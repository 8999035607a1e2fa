using Common.Infrastructure.ApplicationEnvironment;
using Unity;

namespace Luminar.DAM.Core.Settings
{
    /// <summary>
    /// The program's catalogue settings, as the program's container holds them.
    /// </summary>
    public static class SettingsProvider
    {
        public static IDAMSettings DAMSettings => IOContainer.Instance.Resolve<IDAMSettings>();
    }
}
