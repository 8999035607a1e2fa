// Stand-in for the engine wrapper's preset preview composer (part of the image engine's wrapper, not
// rebuilt). The engine would rewrite a preset's image reference to the image it was made on; the
// stand-in engine keeps presets as they are, so the preset's files are copied unchanged.
using System.IO;

namespace ImageProcessing
{
    public static class PresetPreviewComposer
    {
        public static bool AdjustPresetToInternalReference(string initialPresetFile, string adjustedPresetFile, string imageId)
        {
            if (!Directory.Exists(initialPresetFile))
                return false;

            Directory.CreateDirectory(adjustedPresetFile);
            foreach (var file in Directory.GetFiles(initialPresetFile))
                File.Copy(file, Path.Combine(adjustedPresetFile, Path.GetFileName(file)), true);
            return true;
        }
    }
}
