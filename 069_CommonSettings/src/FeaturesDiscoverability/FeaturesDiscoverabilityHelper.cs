using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Common.Settings.FeaturesDiscoverability
{
    /// <summary>
    /// Keeps the features already opened in a file beside the common settings, so a feature's
    /// "new" badge shows until its first opening, in this run and the next ones.
    /// </summary>
    public class FeaturesDiscoverabilityHelper : IFeaturesDiscoverabilityHelper
    {
        private readonly object _sync = new object();
        private readonly string _filePath;
        private readonly HashSet<DiscoverableFeatures> _seen;

        public FeaturesDiscoverabilityHelper()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                AppDomain.CurrentDomain.FriendlyName, "SeenFeatures.json"))
        {
        }

        internal FeaturesDiscoverabilityHelper(string filePath)
        {
            _filePath = filePath;
            try
            {
                _seen = File.Exists(filePath)
                    ? JsonSerializer.Deserialize<HashSet<DiscoverableFeatures>>(File.ReadAllText(filePath))
                    : null;
            }
            catch (Exception)
            {
                // A damaged file shows every badge again.
            }

            _seen ??= new HashSet<DiscoverableFeatures>();
        }

        public bool IsNew(DiscoverableFeatures feature)
        {
            lock (_sync)
            {
                return !_seen.Contains(feature);
            }
        }

        public void MarkAsSeen(DiscoverableFeatures feature)
        {
            lock (_sync)
            {
                if (!_seen.Add(feature))
                {
                    return;
                }

                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                    File.WriteAllText(_filePath, JsonSerializer.Serialize(_seen));
                }
                catch (Exception)
                {
                    // Unsaved, the feature counts as seen for this run only.
                }
            }
        }
    }
}
