/*
 * Supplies the JSON that groups effects in the edit panel. It is returned as text read from this
 * assembly under the file name below.
 */
using System.Reflection;
using Common.Infrastructure.Extensions;
using Luminar5.Core.Effects.EffectsGroups;

namespace Luminar5.Core.Providers
{
    internal class EffectsGroupsProvider : IEffectsGroupsProvider
    {
        /// <summary>
        /// Resource name that ReadFileFromAssembly looks up in the executing assembly.
        /// </summary>
        private const string EffectsGroupsJsonFileName = "MPEditPanelLayoutConfig.json";

        public string GetEffectsGroupsJson()
        {
            return Assembly.GetExecutingAssembly().ReadFileFromAssembly(EffectsGroupsJsonFileName);
        }
    }
}
