/*
 * Supplies the effects info JSON as raw bytes read from this assembly, not as text, so decoding is
 * left to callers.
 */
using System.Reflection;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Extensions;

namespace Luminar5.Core.Providers
{
    public class L5FiltersInfoProvider : IFiltersInfoProvider
    {
        private const string JsonFileName = "EffectsInfo.json";

        public byte[] GetFiltersInfo()
        {
            return Assembly.GetExecutingAssembly().ReadFileBytesFromAssembly(JsonFileName);
        }
    }
}
