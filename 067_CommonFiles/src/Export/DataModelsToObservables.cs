/*
 * Every list comes from GetValues, which takes an enum's values in ascending numeric order, drops
 * repeated values, and pairs each with the name from the given formatter. Each call builds a new
 * collection, so callers may change theirs without affecting others. Most lists use the member
 * name as is; depths, resize kinds and units get written-out labels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels.Export.Enums;

namespace Common.Files.Export
{
    /// <summary>
    /// The export choices as lists for the settings views: each value beside its English name,
    /// which the views translate.
    /// </summary>
    public static class DataModelsToObservables
    {
        public static ObservableCollection<KeyValuePair<FileFormats, string>> GetFileFormats()
        {
            return GetValues<FileFormats>(value => value.ToString());
        }

        public static ObservableCollection<KeyValuePair<SharpenTypes, string>> GetSharpenTypes()
        {
            return GetValues<SharpenTypes>(value => value.ToString());
        }

        public static ObservableCollection<KeyValuePair<ColorSpaces, string>> GetColorSpaces()
        {
            return GetValues<ColorSpaces>(value => value.ToString());
        }

        public static ObservableCollection<KeyValuePair<ColorDepths, string>> GetColorDepths()
        {
            // The label comes from the numeric value, not the member name, so a member whose value
            // is 16 shows as "16-bit".
            return GetValues<ColorDepths>(value => $"{(int)value}-bit");
        }

        public static ObservableCollection<KeyValuePair<CompressionTypes, string>> GetCompressionTypes()
        {
            return GetValues<CompressionTypes>(value => value.ToString());
        }

        public static ObservableCollection<KeyValuePair<ResizeTypes, string>> GetResizeTypes()
        {
            var names = new Dictionary<ResizeTypes, string>
            {
                { ResizeTypes.ActualSize, "Actual Size" },
                { ResizeTypes.LongEdge, "Long Edge" },
                { ResizeTypes.ShortEdge, "Short Edge" },
                { ResizeTypes.Dimensions, "Dimensions" }
            };
            // The indexer throws for a member missing from the dictionary, so a new ResizeTypes
            // value needs an entry here.
            return GetValues<ResizeTypes>(value => names[value]);
        }

        public static ObservableCollection<KeyValuePair<ResolutionUnits, string>> GetResolutionUnits()
        {
            // Every member other than PixelsPerInch is labelled pixels/cm.
            return GetValues<ResolutionUnits>(value => value == ResolutionUnits.PixelsPerInch ? "pixels/inch" : "pixels/cm");
        }

        public static ObservableCollection<KeyValuePair<SignatureColors, string>> GetSignatureColors()
        {
            return GetValues<SignatureColors>(value => value.ToString());
        }

        /// <summary>
        /// The English name of a blend mode, its words apart ("Color Dodge").
        /// </summary>
        public static string GetSignatureBlendModeName(SignatureBlendModes blendMode)
        {
            // Inserts a space only where a lowercase letter meets an uppercase one, so "SoftLight"
            // becomes "Soft Light" while a run of capitals such as "ABCDef" stays whole.
            return Regex.Replace(blendMode.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }

        private static ObservableCollection<KeyValuePair<T, string>> GetValues<T>(Func<T, string> name) where T : struct, Enum
        {
            // Two member names on the same number give one entry, labelled by the formatter from
            // that value.
            return new ObservableCollection<KeyValuePair<T, string>>(
                Enum.GetValues<T>().Distinct().Select(value => new KeyValuePair<T, string>(value, name(value))));
        }
    }
}
