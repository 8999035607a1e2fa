// Part of the stand-in for the engine wrapper's composer factory (the image engine is not rebuilt):
// the generative erase and expand processors. They load no ML framework and render no view: a
// request carries the photo as its file holds it and the mask the tool prepared (the strokes painted,
// or the frame grown around the photo), as 8-bit grey PNG; an answer is the generated image, put
// into the photo where the mask is. The processors answer from the engine's thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using ImageProcessing;

namespace MiplWrapper
{
    public sealed partial class MiplComposerFactory
    {
        public IGenEraseWrapper CreateGenEraseProcessor(string imagePath, StateSettings stateSetting, string colorProfile, string presetPath) =>
            new MiplGenErase(imagePath);

        /// <summary>
        /// Over the photo the composer opened.
        /// </summary>
        public IGenEraseWrapper CreateGenEraseProcessor(IBaseImageComposer composer, string colorProfile) =>
            new MiplGenErase((composer?.GetComposer() as MiplComposer)?.ImagePath);

        public IGenExpandWrapper CreateGenExpandProcessor(string imagePath, StateSettings stateSetting, string colorProfile, string presetPath) =>
            new MiplGenExpand(imagePath);

        public IGenExpandWrapper CreateGenExpandProcessor(IBaseImageComposer composer, string colorProfile) =>
            new MiplGenExpand((composer?.GetComposer() as MiplComposer)?.ImagePath);
    }

    /// <summary>
    /// What the erase and expand processors share: the photo, the image made so far and its stored
    /// states, the last request's mask, and the answers.
    /// </summary>
    public abstract class MiplGenerativeProcessor : IGenerativeProcessorWrapper
    {
        private sealed record State(MiplImageData Image, string Prompt);

        private readonly MiplEngineThread _engineThread = new();
        private readonly Dictionary<string, State> _states = new();
        private MiplImageData _photo;
        private bool _isPhotoRead;

        protected MiplGenerativeProcessor(string imagePath)
        {
            ImagePath = imagePath;
            CanvasSize = imagePath != null && File.Exists(imagePath) ? MiplComposer.ReadImageSize(imagePath) : default;
        }

        public event Action<OutState> StateRestored;
        public event Action<GenerativeData> DataChanged;
        public event Action<GenerativeData> UnderlayDataChanged;
        public event Action<RequestInput> RequestGenerated;
        public event Action<IExportImageInfo> ExportRequested;

        public string ImagePath { get; }
        public IntSize CanvasSize { get; }
        public ImageContext RenderContext { get; private set; }
        public string ColorProfile { get; private set; }
        public bool IsCompareBlind { get; private set; }

        /// <summary>
        /// The image the answers made; null while none was applied.
        /// </summary>
        public MiplImageData Result { get; private set; }

        public string Prompt { get; private set; }

        /// <summary>
        /// The last request's mask, one byte a pixel (255 where it is generated), and its size.
        /// </summary>
        protected byte[] RequestMask { get; private set; }
        protected IntSize RequestMaskSize { get; private set; }

        /// <summary>
        /// The photo's pixels as the engine reads them; null when they can't be read.
        /// </summary>
        protected MiplImageData Photo
        {
            get
            {
                if (!_isPhotoRead)
                {
                    _isPhotoRead = true;
                    _photo = ReadImage(ImagePath);
                }
                return _photo;
            }
        }

        public IntSize GetCanvasSize() => CanvasSize;

        public void InitRender(ImageContext context) => RenderContext = context;

        /// <summary>
        /// The underlay (the photo under the view) is ready once the engine has read the photo.
        /// </summary>
        public void InitUnderlayRender(int maxSide) => Answer(() => UnderlayDataChanged?.Invoke(new GenerativeData()));

        public void SetRenderContext(ImageContext context) => RenderContext = context;

        public string StoreState()
        {
            string id = Guid.NewGuid().ToString();
            _states[id] = new State(Result, Prompt);
            return id;
        }

        public void RestoreState(string stateId)
        {
            if (stateId == null || !_states.TryGetValue(stateId, out State state)) return;
            Result = state.Image;
            Prompt = state.Prompt;
            Answer(() =>
            {
                StateRestored?.Invoke(new OutState { Prompt = state.Prompt });
                DataChanged?.Invoke(new GenerativeData());
            });
        }

        public void BeginCompareBlindMode() => IsCompareBlind = true;
        public void FinishCompareBlindMode() => IsCompareBlind = false;

        /// <summary>
        /// The response is the generated image itself, base64 encoded.
        /// </summary>
        public void ApplyGeneratedResponse(string response, IntSize inferenceSize)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".img");
            try
            {
                File.WriteAllBytes(path, Convert.FromBase64String(response ?? string.Empty));
                ApplyGeneratedResponseByPath(path, inferenceSize);
            }
            catch (FormatException)
            {
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The generated image is fitted to the last request's mask and put in where the mask is;
        /// an image that can't be read changes nothing.
        /// </summary>
        public void ApplyGeneratedResponseByPath(string imagePath, IntSize inferenceSize)
        {
            MiplImageData generated = ReadImage(imagePath);
            if (generated == null || RequestMask == null) return;
            var size = new System.Drawing.Size(RequestMaskSize.Width, RequestMaskSize.Height);
            generated = MiplImageProcessor.Scale(generated, new System.Drawing.Rectangle(0, 0, generated.Width, generated.Height), size);
            MiplImageData under = Underlay();
            var pixels = new byte[size.Width * size.Height * 4];
            for (int i = 0; i < RequestMask.Length; i++)
            {
                byte[] source = RequestMask[i] != 0 || under == null ? generated.Pixels : under.Pixels;
                Array.Copy(source, i * 4, pixels, i * 4, 4);
            }

            Result = new MiplImageData(size.Width, size.Height, pixels);
            Prompt = LastPrompt;
            Answer(() => DataChanged?.Invoke(new GenerativeData()));
        }

        /// <summary>
        /// The image made so far, else the photo; a render error when neither can be read.
        /// </summary>
        public void GenerateDataForExport()
        {
            MiplImageData image = Result ?? Photo;
            Answer(() => ExportRequested?.Invoke(image == null
                ? new ExportImageInfo(null, WrapRenderResultStatusEnum.RENDER_ERROR, string.Empty)
                : new ExportImageInfo(new CreatedImageInfo(image), WrapRenderResultStatusEnum.Success, string.Empty)));
        }

        public void SetColorProfile(string profile) => ColorProfile = profile;

        public bool IsInInitialState() => Result == null;

        public void Dispose()
        {
        }

        protected string LastPrompt { get; private set; }

        /// <summary>
        /// The pixels under the generated area, at the mask's size, where the photo is (null: none).
        /// </summary>
        protected abstract MiplImageData Underlay();

        /// <summary>
        /// Sends the photo's file and the mask (a mask with nothing to generate makes an invalid request).
        /// </summary>
        protected void Request(string prompt, byte[] mask, IntSize maskSize)
        {
            RequestMask = mask;
            RequestMaskSize = maskSize;
            LastPrompt = prompt;
            byte[] data = ImagePath != null && File.Exists(ImagePath) ? File.ReadAllBytes(ImagePath) : Array.Empty<byte>();
            var request = new RequestInput(data, EncodeMask(mask, maskSize), prompt, Math.Max(maskSize.Width, maskSize.Height),
                data.Length > 0 && mask.Any(value => value != 0));
            Answer(() => RequestGenerated?.Invoke(request));
        }

        protected void Answer(Action raise) => _engineThread.Answer(raise);

        private static byte[] EncodeMask(byte[] mask, IntSize size)
        {
            if (size.Width <= 0 || size.Height <= 0) return Array.Empty<byte>();
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(mask, size.Width, size.Height, StbImageWriteSharp.ColorComponents.Grey, stream);
            return stream.ToArray();
        }

        private static MiplImageData ReadImage(string path)
        {
            if (path == null || !File.Exists(path)) return null;
            using var reader = new MiplImageReader(new ResultFactory(), null);
            var result = reader.OpenImage(path, -1).GetData();
            if (result.LoadResult != MiplReaderErrorCode.IR_OK) return null;
            using (result.Image) return result.Image.GetImageData();
        }
    }

    /// <summary>
    /// The generative erase (and swap): the brush paints the area to generate, in image pixels, with a
    /// radius that is a share of the photo's longer side.
    /// </summary>
    public sealed class MiplGenErase : MiplGenerativeProcessor, IGenEraseWrapper
    {
        private readonly Dictionary<string, MiplMask> _storedMasks = new();
        private List<MiplStrokePoint> _stroke;

        public MiplGenErase(string imagePath) : base(imagePath)
        {
        }

        public MiplMask Mask { get; private set; } = new MiplMask();
        public BrushModesEnum DrawingMode { get; private set; } = BrushModesEnum.Remove;
        public bool IsDrawing { get; private set; }
        public bool IsMaskShown { get; private set; }

        public void BeginDrawing() => IsDrawing = true;
        public void FinishDrawing() => IsDrawing = false;
        public void StartStroke() => _stroke = new List<MiplStrokePoint>();

        public void Stroke(Offset point, RoundBrushSettings brushSetting) =>
            (_stroke ??= new List<MiplStrokePoint>()).Add(new MiplStrokePoint(point, brushSetting));

        public void FinishStroke()
        {
            if (_stroke?.Count > 0) Mask.Add(new MiplStroke(DrawingMode, _stroke.ToList()));
            _stroke = null;
        }

        public void SetShowMask(bool showMask) => IsMaskShown = showMask;
        public void SetDrawingMode(BrushModesEnum mode) => DrawingMode = mode;
        public void ClearMask() => Mask = new MiplMask();

        public string StoreMask()
        {
            string id = Guid.NewGuid().ToString();
            _storedMasks[id] = Mask.Copy();
            return id;
        }

        public void RestoreMask(string maskId)
        {
            if (maskId != null && _storedMasks.TryGetValue(maskId, out MiplMask mask)) Mask = mask.Copy();
        }

        /// <summary>
        /// The strokes painted, a disc at each point: an erasing stroke takes its discs out again.
        /// </summary>
        public void GenerateRequest(string prompt, IntSize inferenceSize)
        {
            IntSize size = CanvasSize;
            var mask = new byte[Math.Max(0, size.Width * size.Height)];
            double longSide = Math.Max(size.Width, size.Height);
            foreach (MiplStroke stroke in Mask.Operations.OfType<MiplStroke>())
            {
                byte value = stroke.Mode is BrushModesEnum.Erase or BrushModesEnum.PartialErase ? (byte)0 : (byte)255;
                foreach (MiplStrokePoint point in stroke.Points)
                    FillDisc(mask, size, point.Point, Math.Max(1, point.Brush.Radius * longSide), value);
            }

            Request(prompt, mask, size);
        }

        protected override MiplImageData Underlay() => Result ?? Photo;

        private static void FillDisc(byte[] mask, IntSize size, Offset center, double radius, byte value)
        {
            int top = Math.Max(0, (int)(center.Y - radius)), bottom = Math.Min(size.Height - 1, (int)(center.Y + radius));
            int left = Math.Max(0, (int)(center.X - radius)), right = Math.Min(size.Width - 1, (int)(center.X + radius));
            for (int y = top; y <= bottom; y++)
                for (int x = left; x <= right; x++)
                    if ((x - center.X) * (x - center.X) + (y - center.Y) * (y - center.Y) <= radius * radius)
                        mask[y * size.Width + x] = value;
        }
    }

    /// <summary>
    /// The generative expand: the frame is the photo grown on its sides (the crop's location is the
    /// photo's corner in it, negated); what lies outside the photo is generated.
    /// </summary>
    public sealed class MiplGenExpand : MiplGenerativeProcessor, IGenExpandWrapper
    {
        private IntPoint _photoOffset;

        public MiplGenExpand(string imagePath) : base(imagePath)
        {
        }

        public void GenerateRequest(string prompt, CropAdjustment cropAdjustment, IntSize inferenceSize)
        {
            IntSize frame = cropAdjustment?.CropSize ?? CanvasSize;
            _photoOffset = new IntPoint(-(cropAdjustment?.CropLocation.X ?? 0), -(cropAdjustment?.CropLocation.Y ?? 0));
            var mask = new byte[Math.Max(0, frame.Width * frame.Height)];
            for (int y = 0; y < frame.Height; y++)
                for (int x = 0; x < frame.Width; x++)
                {
                    int px = x - _photoOffset.X, py = y - _photoOffset.Y;
                    if (px < 0 || py < 0 || px >= CanvasSize.Width || py >= CanvasSize.Height)
                        mask[y * frame.Width + x] = 255;
                }

            Request(prompt, mask, frame);
        }

        /// <summary>
        /// The photo set in the frame at its place.
        /// </summary>
        protected override MiplImageData Underlay()
        {
            MiplImageData photo = Photo;
            if (photo == null) return null;
            IntSize frame = RequestMaskSize;
            var pixels = new byte[frame.Width * frame.Height * 4];
            for (int y = 0; y < photo.Height; y++)
            {
                int fy = y + _photoOffset.Y;
                if (fy < 0 || fy >= frame.Height) continue;
                for (int x = 0; x < photo.Width; x++)
                {
                    int fx = x + _photoOffset.X;
                    if (fx >= 0 && fx < frame.Width)
                        Array.Copy(photo.Pixels, (y * photo.Width + x) * 4, pixels, (fy * frame.Width + fx) * 4, 4);
                }
            }
            return new MiplImageData(frame.Width, frame.Height, pixels);
        }
    }
}
