// Stand-in for the native image-processing engine: it keeps what the wrapper sets and reads back,
// decodes images through StbImageSharp and renders nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using StbImageSharp;

namespace mipl
{
    /// <summary>
    /// What a composer keeps: its mode, layer order, masks and settings.
    /// </summary>
    public class ComposerState
    {
        public ComposerProcessingMode ProcessingMode;
        public readonly List<object> Layers = new List<object>();
        public HashSet<AIMaskingObject> Mask = new HashSet<AIMaskingObject>();
        public HashSet<AIMaskingObject> MaskClipboard;
        public LuminositySettings? Luminosity;
        public float ColorSelectionRange;
        public bool HasColorSelection;
        public RefinementMode Refinement;
        public bool CompareBlind;
        public bool HighResolution;
        public bool InSetup;
        public bool IsShutDown;
        public string Mode;
        public CropDescription Crop;
    }

    public static unsafe class Engine
    {
        private static readonly HashSet<int> RunningLoads = new HashSet<int>();
        private static readonly HashSet<int> CancelledLoads = new HashSet<int>();
        private static ImageLoader _loader;

        public static ImageLoader* Loader
        {
            get { fixed (ImageLoader* loader = &_loader) return loader; }
        }

        /// <summary>
        /// Decodes the file at its own size into 8-bit BGRA engine memory. A load whose id is
        /// cancelled while it runs gives IR_FALSE and no image.
        /// </summary>
        public static ImageReaderErrorCode ReadImage(string path, int id, Image** image)
        {
            *image = null;
            if (!File.Exists(path))
                return ImageReaderErrorCode.IR_FILE_NOT_EXIST;
            lock (RunningLoads) RunningLoads.Add(id);
            ImageResult decoded = null;
            try
            {
                using (FileStream stream = File.OpenRead(path))
                    decoded = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
            }
            lock (RunningLoads)
            {
                RunningLoads.Remove(id);
                if (CancelledLoads.Remove(id))
                    return ImageReaderErrorCode.IR_FALSE;
            }
            if (decoded == null)
                return ImageReaderErrorCode.IR_NOT_SUPPORTED_FORMAT;
            Image* result = (Image*)NativeMemory.AllocZeroed((nuint)sizeof(Image));
            result->Width = decoded.Width;
            result->Height = decoded.Height;
            result->Pixels = (byte*)NativeMemory.Alloc((nuint)decoded.Data.Length);
            for (int i = 0; i < decoded.Data.Length; i += 4)
            {
                result->Pixels[i] = decoded.Data[i + 2];
                result->Pixels[i + 1] = decoded.Data[i + 1];
                result->Pixels[i + 2] = decoded.Data[i];
                result->Pixels[i + 3] = decoded.Data[i + 3];
            }
            result->LoadState = 1;
            *image = result;
            return ImageReaderErrorCode.IR_OK;
        }

        /// <summary>
        /// Makes a loaded image from 8-bit BGRA pixels, row after row.
        /// </summary>
        public static Image* CreateImage(int width, int height, byte[] pixels)
        {
            Image* result = (Image*)NativeMemory.AllocZeroed((nuint)sizeof(Image));
            result->Width = width;
            result->Height = height;
            result->Pixels = (byte*)NativeMemory.Alloc((nuint)pixels.Length);
            Marshal.Copy(pixels, 0, (IntPtr)result->Pixels, pixels.Length);
            result->LoadState = 1;
            return result;
        }

        public static void DestroyImage(Image* image)
        {
            NativeMemory.Free(image->Pixels);
            NativeMemory.Free(image);
        }

        /// <summary>
        /// Cancels the load with this id if it is running.
        /// </summary>
        public static void CancelLoad(int id)
        {
            lock (RunningLoads)
                if (RunningLoads.Contains(id))
                    CancelledLoads.Add(id);
        }

        public static void CancelAllLoads()
        {
            lock (RunningLoads)
                CancelledLoads.UnionWith(RunningLoads);
        }

        public static Composer* CreateComposer()
        {
            Composer* composer = (Composer*)NativeMemory.AllocZeroed(16);
            composer->State = GCHandle.ToIntPtr(GCHandle.Alloc(new ComposerState()));
            return composer;
        }

        public static ComposerState State(Composer* composer)
        {
            return (ComposerState)GCHandle.FromIntPtr(composer->State).Target;
        }

        public static void DestroyComposer(Composer* composer)
        {
            GCHandle.FromIntPtr(composer->State).Free();
            composer->State = 0;
        }
    }
}
