using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.ImageProcessing.Primitives;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class StartUpSettingsTests
    {
        /// <summary>
        /// The start-up analytics are sent again only when the frameworks differ from those saved
        /// after the last sending, so the saved list must read back equal after a restart.
        /// </summary>
        [Fact]
        public void TheSavedFrameworks_ReadBackEqual_InTheNextStartsSettings()
        {
            var file = Path.Combine(Path.GetTempPath(), "state-" + Guid.NewGuid().ToString("N"), "state.xml");
            var paths = Mock.Of<IDAMPathsProvider>(p => p.GetStateSettingsFilePath() == file);
            var current = new List<FrameworkVersion> { new("CUDA", "12.1", FrameworkCategory.MLFramework), new("DirectML", "1.13.1", FrameworkCategory.Platform) };
            try
            {
                new DAMSettings(new DAMStateSettings(paths)).FrameworkVersions = current;

                var saved = new DAMSettings(new DAMStateSettings(paths)).FrameworkVersions;

                Assert.True(saved.SequenceEqual(current));
                Assert.False(saved.SequenceEqual(current.Take(1)));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }
    }
}
