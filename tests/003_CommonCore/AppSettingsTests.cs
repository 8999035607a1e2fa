/*
 * Builds an AppSettings and checks, through the static AppStorages.AppSettings, that its
 * processing settings and icon become the shared ones, and that the preset and template names
 * follow from the preset extension.
 */
using System;
using Common.Core.Containers;
using Common.Core.Containers.Models;
using Common.Core.DataModels;
using Xunit;

namespace Tests.CommonCore
{
    /// <summary>
    /// The settings the start makes are the ones the editor core reads, and the template and
    /// preset names follow the preset extension.
    /// </summary>
    public class AppSettingsTests
    {
        [Fact]
        public void StartSettingsReachTheEditorCore()
        {
            // Building AppSettings replaces the static processing settings, so the old ones are
            // saved here and restored in finally to keep them from leaking into other tests.
            var previous = AppStorages.AppSettings.ProcessingSettings;
            try
            {
                var settings = new AppSettings(new ProcessingSettings(System.Drawing.Color.Black, ".lmp", ".mplumpack"))
                {
                    IsRawDevelopApplyInLoadImage = false,
                    AppIconUri = new Uri("file:///luminar_icon.ico")
                };

                Assert.Same(settings.ProcessingSettings, AppStorages.AppSettings.ProcessingSettings);
                // With the extension .lmp, GetPresetExtension(false) returns lmp without the dot,
                // and the default preset name is preset.lmp.
                Assert.Equal("lmp", AppStorages.AppSettings.GetPresetExtension(false));
                Assert.Equal(settings.AppIconUri, AppStorages.AppSettings.AppIconUri);
                Assert.Equal("preset.lmp", settings.DefaultPresetName);
                Assert.StartsWith(".lmp", settings.TemplateExtension);
            }
            finally
            {
                AppStorages.AppSettings.ProcessingSettings = previous;
            }
        }
    }
}
