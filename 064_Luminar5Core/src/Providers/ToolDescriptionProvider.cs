/*
 * Reads the tools description JSON file from the profiles folder that the paths provider reports.
 */
using System.IO;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar5.Core.Effects.EffectsDescription;

namespace Luminar5.Core.Providers
{
    public class ToolDescriptionProvider : IToolDescriptionProvider
    {
        private const string ToolsDescriptionJsonFileName = "MiplToolsDescription.json";

        private readonly IPathsProvider _pathsProvider;

        public ToolDescriptionProvider(IPathsProvider pathsProvider)
        {
            _pathsProvider = pathsProvider;
        }

        public string GetDescriptionJson()
        {
            var descriptionPath = Path.Combine(_pathsProvider.GetProfilesFolderPath(), ToolsDescriptionJsonFileName);
            // A missing file gives an empty string, not an exception, so callers must treat empty
            // text as "no descriptions". Errors while reading a file that exists still propagate.
            if (!File.Exists(descriptionPath))
            {
                return string.Empty;
            }

            return File.ReadAllText(descriptionPath);
        }
    }
}
