/*
 * Keeps the running program's settings and shares part of them through the static
 * AppStorages.AppSettings. The constructor publishes the processing settings there. The
 * raw-develop flag and the icon read and write the static values, so this object and the static
 * class always agree.
 */
using System;
using Common.Core.Containers;
using Common.Core.DataModels;
using Common.Infrastructure.Interfaces;

namespace Common.Core.Containers.Models
{
    /// <summary>
    /// The running program's settings, made at start: the processing settings and the values the
    /// editor core reads through AppStorages, and the names under which presets and templates are kept.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        private const string DefaultPresetFileName = "preset";

        /// <summary>
        /// A later instance replaces the static processing settings, so AppStorages gives those of
        /// the last one made.
        /// </summary>
        public AppSettings(ProcessingSettings processingSettings)
        {
            ProcessingSettings = processingSettings;
            AppStorages.AppSettings.ProcessingSettings = processingSettings;
        }

        public ProcessingSettings ProcessingSettings { get; }

        public bool IsRawDevelopApplyInLoadImage
        {
            get => AppStorages.AppSettings.IsRawDevelopApplyInLoadImage;
            set => AppStorages.AppSettings.IsRawDevelopApplyInLoadImage = value;
        }

        public Uri AppIconUri
        {
            get => AppStorages.AppSettings.AppIconUri;
            set => AppStorages.AppSettings.AppIconUri = value;
        }

        public bool IsRightPanelNavigationExtended { get; set; }

        public bool IsBackgroundSelectionDisabled { get; set; }

        /// <summary>
        /// Every other extension builds on this one. With ".lmp", the default preset is
        /// "preset.lmp", templates use ".lmpt", template collections use ".lmptc" and asset
        /// collections use ".lmpac".
        /// </summary>
        public string PresetExtensionWithDot => ProcessingSettings.PresetFileExtension;

        public string DefaultPresetName => DefaultPresetFileName + PresetExtensionWithDot;

        public string TemplateExtension => PresetExtensionWithDot + "t";

        public string TemplateCollectionExtension => PresetExtensionWithDot + "tc";

        public string AssetsCollectionExtension => PresetExtensionWithDot + "ac";
    }
}
