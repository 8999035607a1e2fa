/*
 * Loads images through the native loader and carries the results. MiplReaderErrorCode wraps a
 * native reader code with value comparison and implicit conversions both ways. MiplImageLoadResult
 * pairs that code with the loaded image. Every OpenImage overload funnels into the five-argument
 * one, which asks the shared loader to read the file by id and wraps a successful native image in
 * MiplImage. Each result is then handed out through the injected IResultFactory. The cancel
 * methods forward to the same loader by id or for all loads, and return the reader itself.
 */
using MiplWrapper;
using Microsoft.Win32.SafeHandles;
using Common.ImageProcessing.Primitives;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System;

namespace MiplWrapper
{
    public struct MiplReaderErrorCode
    {
        /// <summary>
        /// The only state; equality and both conversions depend on it alone.
        /// </summary>
        private readonly mipl.ImageReaderErrorCode _code;

        public static MiplReaderErrorCode IR_OK
        {
          get
          {
            // Each accessor builds a fresh value, which compares equal to any other value holding
            // the same native code.
            return new MiplReaderErrorCode(mipl.ImageReaderErrorCode.IR_OK);
          }
        }

        public static MiplReaderErrorCode IR_NOT_SUPPORTED_FORMAT
        {
          get
          {
            return new MiplReaderErrorCode(mipl.ImageReaderErrorCode.IR_NOT_SUPPORTED_FORMAT);
          }
        }

        public static MiplReaderErrorCode IR_FILE_NOT_EXIST
        {
          get
          {
            return new MiplReaderErrorCode(mipl.ImageReaderErrorCode.IR_FILE_NOT_EXIST);
          }
        }

        public static MiplReaderErrorCode IR_NOT_SUPPORTED_IMAGE_SIZE
        {
          get
          {
            return new MiplReaderErrorCode(mipl.ImageReaderErrorCode.IR_NOT_SUPPORTED_IMAGE_SIZE);
          }
        }

        /// <summary>
        /// The same codes under the names the editor core uses.
        /// </summary>
        public static MiplReaderErrorCode OK => IR_OK;

        public static MiplReaderErrorCode ERROR_CODE_SUCCESS => IR_OK;

        public static MiplReaderErrorCode SIZE_ERROR => IR_NOT_SUPPORTED_IMAGE_SIZE;

        public static MiplReaderErrorCode FORMAT_ERROR => IR_NOT_SUPPORTED_FORMAT;

        public static MiplReaderErrorCode FILE_NOT_FOUND => IR_FILE_NOT_EXIST;

        public static MiplReaderErrorCode IR_FALSE
        {
          get
          {
            return new MiplReaderErrorCode(mipl.ImageReaderErrorCode.IR_FALSE);
          }
        }

        /// <summary>
        /// Lets native codes returned by Module1 be assigned directly to a MiplReaderErrorCode.
        /// </summary>
        public static implicit operator MiplReaderErrorCode(mipl.ImageReaderErrorCode code)
        {
          return new MiplReaderErrorCode(code);
        }

        public static implicit operator mipl.ImageReaderErrorCode(MiplReaderErrorCode code)
        {
          return code._code;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=(MiplReaderErrorCode first, MiplReaderErrorCode second)
        {
          // Two values are equal exactly when their native codes are equal.
          return first._code != second._code;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(MiplReaderErrorCode first, MiplReaderErrorCode second)
        {
          return first._code == second._code;
        }

        private MiplReaderErrorCode(mipl.ImageReaderErrorCode code)
        {
          _code = code;
        }
    }

    public class MiplExportParameters
    {
        public string FileName;

        public string OriginalFileName;

        public ColorProfileEnum Profile;

        public ExportFileTypeEnum Ext;

        public int ColorDepth;

        public double Quality;

        public int Resolution;

        public ResolutionUnitsEnum ResolutionUnits;

        public ExportCompressionTypeEnum Compression;

        public bool IsPluginMode;

        public float RotateAngle;

        public bool FlipHorizontal;

        public bool FlipVertical;

        public bool IsSaveTransparency;
    }

    public class BatchExifData
    {
        public Nullable<double> ApertureValue;

        public Nullable<double> FNumber;

        public Nullable<int> ExposureProgram;

        public Nullable<double> FocalLength;

        public Nullable<double> ShutterSpeedValue;

        public Nullable<double> ExposureBiasValue;

        public Nullable<int> ISOSpeedRatings;

        public Nullable<double> ExposureTime;

        public Nullable<int> Orientation;

        public Nullable<DateTime> DateTimeOriginal;

        public Nullable<DateTime> Timestamp;
    }

    public class MiplImageLoadResult
    {
        private MiplReaderErrorCode _LoadResult;

        private IMiplImage _image;

        public MiplImageLoadResult()
        {
        }

        public MiplReaderErrorCode LoadResult
        {
          get
          {
            return this._LoadResult;
          }
          set
          {
            this._LoadResult = value;
          }
        }

        public IMiplImage Image
        {
          get
          {
            return this._image;
          }
          set
          {
            this._image = value;
          }
        }
    }

    public partial class MiplImageReader : IImageReader, System.IDisposable
    {
        private IResultFactory _factory;

        private IConvertImageHelper _helper;

        public MiplImageReader(IResultFactory factory, IConvertImageHelper helper)
        {
          this._factory = factory;
          this._helper = helper;
        }

        private void _InitializeInstanceFields()
        {
          this._factory = null;
          this._helper = null;
        }

        public virtual IResult<MiplImageLoadResult> OpenImage(string fileName, IntSize sizeResult, long id)
        {
          // The default flags are NEW_RAW_READ combined with APPLY_RAW_DEVELOP, and the colour
          // profile is empty.
          return this.OpenImage(fileName, sizeResult, ImageOpenFlagWrapper.NEW_RAW_READ | ImageOpenFlagWrapper.APPLY_RAW_DEVELOP, id, "");
        }

        public virtual IResult<MiplImageLoadResult> OpenImage(string fileName, long id)
        {
          return this.OpenImage(fileName, ImageOpenFlagWrapper.NEW_RAW_READ | ImageOpenFlagWrapper.APPLY_RAW_DEVELOP, id);
        }

        public virtual IResult<MiplImageLoadResult> OpenImage(string fileName, ImageOpenFlagWrapper flags, long id)
        {
          // A default IntSize is passed when no target size is given.
          return this.OpenImage(fileName, default(IntSize), flags, id, "");
        }

        /// <summary>
        /// Reads the file through the engine. The result is empty only when the factory makes no
        /// result; a failed read gives a load result with the engine's error code and no image.
        /// </summary>
        unsafe public virtual IResult<MiplImageLoadResult> OpenImage(string fileName, IntSize sizeResult, ImageOpenFlagWrapper flags, long id, string colorProfile)
        {
          MiplImageLoadResult loadResult = new MiplImageLoadResult();
          mipl.Image* image = null;
          // The id is narrowed to int, so it must fit that range; for example 4294967297 arrives
          // as 1. ReadImage fills image through its address.
          loadResult.LoadResult = Module1.ReadImage(Module1.GetImageLoader(), fileName, (int)id, &image);
          if (loadResult.LoadResult == MiplReaderErrorCode.IR_OK)
          {
            // Only an IR_OK read wraps the native image; any other code leaves Image null.
            loadResult.Image = new MiplImage(new NativeMiplImage(image), this._factory, this._helper);
          }
          System.GC.KeepAlive(this);
          return this._factory.CreateResult<MiplImageLoadResult>().SetResult(loadResult);
        }

        unsafe public virtual IResult<IImageReader> CancelLoad(long id)
        {
          // Cancels by the same int-narrowed id that OpenImage used.
          Module1.CancelImageLoad(Module1.GetImageLoader(), (int)id);
          System.GC.KeepAlive(this);
          // Returns this reader so that calls can be chained.
          return this._factory.CreateResult<IImageReader>().SetResult(this);
        }

        unsafe public virtual IResult<IImageReader> CancelAllTasks()
        {
          Module1.CancelAllImageLoads(Module1.GetImageLoader());
          System.GC.KeepAlive(this);
          return this._factory.CreateResult<IImageReader>().SetResult(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
          if (disposing)
          {
            // Only managed references are dropped; this reader holds no native resource of its
            // own.
            this._factory = null;
            this._helper = null;
          }
        }

        public void Dispose()
        {
          Dispose(true);
          System.GC.SuppressFinalize(this);
          System.GC.KeepAlive(this);
        }
    }
}
