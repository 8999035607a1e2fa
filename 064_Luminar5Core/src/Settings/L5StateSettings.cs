/*
 * Application state settings that extend the DAM base class and are kept as an indented XML file.
 * Save serializes this instance with XmlSerializer to the path held by the base class. Load
 * deserializes a new instance from that path and hands it to base.Load to copy its values in. Both
 * methods log failures as warnings instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar5.Core.Settings
{
    [Serializable]
    public class L5StateSettings : DAMStateSettings
    {
        /// <summary>
        /// A static lock shared by all instances, so two Save calls never write the settings file
        /// at the same time. Load does not take this lock.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Parameterless constructor used when XmlSerializer creates the instance during Load.
        /// </summary>
        public L5StateSettings()
        {
        }

        public L5StateSettings(IDAMPathsProvider pathsProvider) : base(pathsProvider)
        {
            // Instances built with a paths provider start with the histogram hidden; values copied
            // in by Load replace this.
            IsHistogramVisible = false;
        }

        public override void Save()
        {
            lock (_lock)
            {
                try
                {
                    // Creates the folder first, because StreamWriter cannot create a file in a
                    // folder that does not exist.
                    if (!Directory.Exists(_stateSettingsDirectory))
                    {
                        Directory.CreateDirectory(_stateSettingsDirectory);
                    }

                    using (var writer = new StreamWriter(_stateSettingsPath))
                    {
                        using (var stream = XmlWriter.Create(writer, new XmlWriterSettings { Indent = true }))
                        {
                            var serializer = new XmlSerializer(typeof(L5StateSettings));
                            serializer.Serialize(stream, this);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and swallowed, so the caller cannot tell whether the
                    // settings were written.
                    Log.Warning(ex);
                }
            }
        }

        public override bool Load()
        {
            if (!IsExist())
            {
                return false;
            }

            try
            {
                using (var reader = new StreamReader(_stateSettingsPath))
                {
                    var xmlSerializer = new XmlSerializer(typeof(L5StateSettings));
                    var settingsRecord = xmlSerializer.Deserialize(reader);
                    // Returns true as soon as base.Load returns without throwing.
                    base.Load(settingsRecord as L5StateSettings);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }

            // Reached only when reading or deserializing threw; the exception has already been
            // logged.
            return false;
        }
    }
}
