using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using Common.Infrastructure.Logics.Loggers;
using Luminar.UI.DataModels.Print;

namespace Luminar.UI.Services
{
    /// <summary>
    /// Reads the recommended ICC profile catalog embedded from Resources/Print and resolves
    /// printer names to catalog printer models.
    /// </summary>
    public class RecommendedProfileCatalog
    {
        /// <summary>
        /// Suffix of the embedded catalog resource name.
        /// </summary>
        private const string CatalogResourceSuffix = "Resources.Print.profiles.json";

        /// <summary>
        /// Targets sorted by the descending target length (most specific match first).
        /// </summary>
        private readonly IReadOnlyList<KeyValuePair<string, PrintProfileCatalogPrinter>> _matches;

        /// <summary>
        /// The catalog base url. May be null if the catalog did not load.
        /// </summary>
        public string BaseUrl { get; }

        /// <summary>
        /// A null catalog gives a null BaseUrl and an empty match list, so FindPrinter then always
        /// returns null.
        /// </summary>
        public RecommendedProfileCatalog(PrintProfileCatalog catalog)
        {
            BaseUrl = catalog?.BaseUrl;

            // One entry per match string, each pointing at its printer. Longest key first means
            // the first hit in FindPrinter is the most specific. OrderByDescending is stable, so
            // keys of equal length keep catalog order. Keys are compared with normalized names, so
            // only lowercase ASCII letters and digits in a key can ever match.
            _matches = (catalog?.Printers ?? new List<PrintProfileCatalogPrinter>())
                .Where(printer => printer?.Match != null)
                .SelectMany(printer => printer.Match.Where(match => !string.IsNullOrEmpty(match))
                    .Select(match => KeyValuePair.Create(match, printer)))
                .OrderByDescending(pair => pair.Key.Length)
                .ToList();
        }

        /// <summary>
        /// Loads the catalog embedded into the assembly. Any error yields an empty catalog.
        /// </summary>
        public static RecommendedProfileCatalog Load()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                // The resource name is matched by suffix because the embedded name carries a
                // namespace prefix in front of the folder path.
                var resourceName = assembly.GetManifestResourceNames()
                    .FirstOrDefault(name => name.EndsWith(CatalogResourceSuffix, StringComparison.OrdinalIgnoreCase));

                if (resourceName == null)
                {
                    Log.Error("Print: the recommended ICC profile catalog is not embedded");
                    return new RecommendedProfileCatalog(null);
                }

                // A null stream makes Deserialize throw, which the catch below turns into an empty
                // catalog.
                using var stream = assembly.GetManifestResourceStream(resourceName);

                return new RecommendedProfileCatalog(JsonSerializer.Deserialize<PrintProfileCatalog>(stream));
            }
            catch (Exception ex)
            {
                Log.Error("Print: failed to read the recommended ICC profile catalog", ex);

                return new RecommendedProfileCatalog(null);
            }
        }

        /// <summary>
        /// Finds the printer model covering one of the os names. The longest matching target wins.
        /// </summary>
        /// <param name="osNames">Printer names as the OS reports them.</param>
        /// <returns>The printer model, or null when no target matches.</returns>
        public PrintProfileCatalogPrinter FindPrinter(params string[] osNames)
        {
            // Names that normalize to nothing are dropped, so null or punctuation-only names never
            // match every key.
            var targets = osNames.Select(Normalize).Where(name => name.Length > 0).ToList();

            if (targets.Count == 0)
            {
                return null;
            }

            // Containment, not equality: "epsonscp900series" matches the key "scp900". With no
            // hit, the default pair's Value is null.
            return _matches.FirstOrDefault(pair => targets.Any(target => target.Contains(pair.Key, StringComparison.Ordinal))).Value;
        }

        /// <summary>
        /// Lowercases and strips everything but ASCII letters and digits.
        /// </summary>
        public static string Normalize(string value) =>
            string.IsNullOrEmpty(value) ? string.Empty : NonAlphanumericRegex.Replace(value.ToLowerInvariant(), string.Empty);

        /// <summary>
        /// Profile url relative to the catalog base url. Profiles are sharded by the first two
        /// hash symbols.
        /// </summary>
        public static string GetProfileRelativeUrl(string hash) =>
            hash.Substring(0, 2) + "/" + hash + ".icc";

        /// <summary>
        /// Local name of a cached profile.
        /// </summary>
        public static string GetProfileFileName(string hash) => hash + ".icc";

        /// <summary>
        /// Applied after ToLowerInvariant, so uppercase ASCII survives and every other character,
        /// including non-ASCII letters, is removed. "EPSON SC-P900 Series" becomes
        /// "epsonscp900series".
        /// </summary>
        private static readonly Regex NonAlphanumericRegex = new Regex("[^a-z0-9]", RegexOptions.Compiled);
    }
}
