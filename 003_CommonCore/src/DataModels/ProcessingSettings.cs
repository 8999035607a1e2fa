/*
 * Holds processing-wide settings: histogram and view background colours, the main preset and
 * preset-pack file extensions, and lists of all accepted extensions. Each list starts with its
 * main extension, and the longer constructor appends extra ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Common.Core.Constants;
using Common.Core.Interfaces;

namespace Common.Core.DataModels
{
    public class ProcessingSettings
    {
        public ProcessingSettings(Color histogramBackground, string presetFileExtension,
            string presetGroupFileExtension)
        {
            // Null and empty extensions both throw, with a plain Exception whose message mentions
            // only null.
            if (string.IsNullOrEmpty(presetFileExtension))
                throw new Exception("PresetFileExtension is null");

            if (string.IsNullOrEmpty(presetGroupFileExtension))
                throw new Exception("PresetGroupFileExtension is null");

            HistogramBackground = histogramBackground;
            PresetFileExtension = presetFileExtension;
            PresetGroupFileExtension = presetGroupFileExtension;

            // The lists are new for each instance and stay mutable through their getters;
            // duplicates are not removed.
            SupportedPresetFileExtensions = new List<string> {presetFileExtension};
            SupportedPresetPackExtentsions = new List<string> {presetGroupFileExtension};
        }

        /// <summary>
        /// The extra arrays are appended after the main extension. For example, main "a" with
        /// extras ["b","a"] gives [a, b, a], and a null array makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public ProcessingSettings(Color histogramBackground, string presetFileExtension,
            string presetGroupFileExtension, string[] additionalPresetFileExtensions,
            string[] additionalPresetPackExtentsions) : this(histogramBackground, presetFileExtension,
            presetGroupFileExtension)
        {
            SupportedPresetFileExtensions.AddRange(additionalPresetFileExtensions);
            SupportedPresetPackExtentsions.AddRange(additionalPresetPackExtentsions);
        }

        /// <summary>
        /// The program's form: the histogram's and the image view's backgrounds as WPF colours.
        /// </summary>
        public ProcessingSettings(System.Windows.Media.Color histogramBackground, string presetFileExtension,
            string presetGroupFileExtension, System.Windows.Media.Color viewBackground) : this(
            Color.FromArgb(histogramBackground.A, histogramBackground.R, histogramBackground.G, histogramBackground.B),
            presetFileExtension, presetGroupFileExtension)
        {
            // Converts the WPF colour channel by channel; for example, A 255, R 32, G 32, B 32
            // becomes the same ARGB value in System.Drawing.
            ViewBackground = Color.FromArgb(viewBackground.A, viewBackground.R, viewBackground.G, viewBackground.B);
        }

        public List<string> SupportedPresetFileExtensions { get; }
        public List<string> SupportedPresetPackExtentsions { get; }
        public Color HistogramBackground { get; }
        /// <summary>
        /// Set only by the WPF-colour constructor; otherwise it keeps default(Color), which is
        /// Color.Empty.
        /// </summary>
        public Color ViewBackground { get; }
        public string PresetFileExtension { get; }
        public string PresetGroupFileExtension { get; }
    }
}
