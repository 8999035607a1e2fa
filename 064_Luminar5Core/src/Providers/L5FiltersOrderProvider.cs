/*
 * Supplies the default effects order as the raw bytes of a plist resource in this assembly.
 * Parsing is left to the caller.
 */
using System.Reflection;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Extensions;

namespace Luminar5.Core.Providers
{
    public class L5FiltersOrderProvider : IFiltersOrderProvider
    {
        private const string EffectsOrderFileName = "MPDefaultEffectsOrder.plist";

        public byte[] GetFiltersOrder()
        {
            return Assembly.GetExecutingAssembly().ReadFileBytesFromAssembly(EffectsOrderFileName);
        }
    }
}
