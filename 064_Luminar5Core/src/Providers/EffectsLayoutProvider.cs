/*
 * Supplies the Windows effects layout JSON as text. The text is read from this assembly under the
 * resource name below.
 */
using System.Reflection;
using Common.Infrastructure.Extensions;
using Luminar5.Core.Effects.EffectsLayout;

namespace Luminar5.Core.Providers
{
    internal class EffectsLayoutProvider : IEffectsLayoutProvider
    {
        private const string JsonFileName = "EffectsLayoutWin.json";

        public string GetEffectsLayoutJson()
        {
            return Assembly.GetExecutingAssembly().ReadFileFromAssembly(JsonFileName);
        }
    }
}
