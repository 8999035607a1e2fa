/*
 * Converts enum values between the native mipl types and the editor's
 * Common.ImageProcessing.Primitives types, and copies managed rectangles, points, offsets and
 * sizes into native structs through helper calls that take the fields one by one. Most of the
 * remaining methods work on raw native memory: they read the first 8 bytes of a holder as an
 * address, sometimes adding 32 to it, or forward element construction, moves and appends for
 * native vectors to helpers. Storage for ParameterDefinition blocks is sized as count times 152
 * and taken from @new or, for requests of 4096 and up, from yun. The last group keeps a counted
 * scope and a Monitor lock around a shared object returned by ajrd(). The counter xiw is shared by
 * EnterHandleScope and ExitHandleScope, so the two calls must be made in matching pairs.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Collections.Immutable;
using System.Configuration.Internal;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using System.Resources;
using System.Security;
using System.Threading;
using Common.ImageProcessing;
using Common.ImageProcessing.Primitives;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using mipl;
using NativeLayouts;

internal partial class Module1
{
	/// <summary>
	/// Forwards both operands to adpy and returns its result unchanged.
	/// </summary>
	internal static unsafe CharBuffer* AddPointers(CharBuffer* left, CharBuffer* _Right)
	{
		return adpy(left, _Right);
	}

	/// <summary>
	/// Identity helper: gives back the same pointer it receives, with no copy made.
	/// </summary>
	internal static unsafe CharBuffer* PassThroughGr2(CharBuffer* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Reads the first 8 bytes of the holder as an address and returns it as a mipl_core pointer; a
	/// holder whose first word is 0 yields a null pointer.
	/// </summary>
	internal static unsafe mipl_core* GetCoreFromHce(hce* holder)
	{
		return (mipl_core*)(*(long*)holder);
	}

	/// <summary>
	/// Reinterprets the pointer only; no memory is read or copied.
	/// </summary>
	internal static unsafe int* AsIntPointer(aly* _Source)
	{
		return (int*)_Source;
	}

	/// <summary>
	/// Same first-word read as GetCoreFromHce, applied to a SizedBlock68 holder.
	/// </summary>
	internal static unsafe mipl_core* GetCoreFromHda(SizedBlock68* holder)
	{
		return (mipl_core*)(*(long*)holder);
	}

	/// <summary>
	/// The body is empty, so neither self nor memory is touched or freed here.
	/// </summary>
	internal static unsafe void DisposeHdi(boost.hdi* self, void* memory)
	{
	}

	/// <summary>
	/// Returns true for every pair, null pointers included, so any two ByteAllocator values compare
	/// as equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AlwaysEqualAby(ByteAllocator* _Lhs, ByteAllocator* _Rhs)
	{
		return true;
	}

	internal static unsafe ByteAllocator* PassThroughAby(ByteAllocator* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// RegisterExitHandlerA registers OnExitHandlerB, and RegisterExitHandlerB registers
	/// OnExitHandlerA; each call to _atexit_m adds one registration.
	/// </summary>
	internal static unsafe void RegisterExitHandlerA()
	{
		_atexit_m((delegate*<void>)(&OnExitHandlerB));
	}

	internal static unsafe void RegisterExitHandlerB()
	{
		_atexit_m((delegate*<void>)(&OnExitHandlerA));
	}

	/// <summary>
	/// Both exit handlers have empty bodies, so running them at exit has no effect.
	/// </summary>
	internal static void OnExitHandlerA()
	{
	}

	internal static void OnExitHandlerB()
	{
	}

	/// <summary>
	/// Returns self without reading it.
	/// </summary>
	internal static unsafe boost.asio.detail.hef* PassThroughHef(boost.asio.detail.hef* self)
	{
		return self;
	}

	/// <summary>
	/// Empty body: nothing is released for hef, hee or ExecutionContextId values.
	/// </summary>
	internal static unsafe void ReleaseHef(boost.asio.detail.hef* self)
	{
	}

	internal static unsafe void ReleaseContextId(boost.asio.execution_context.ExecutionContextId* self)
	{
	}

	internal static unsafe boost.asio.detail.hee* PassThroughHee(boost.asio.detail.hee* self)
	{
		return self;
	}

	internal static unsafe void ReleaseHee(boost.asio.detail.hee* self)
	{
	}

	/// <summary>
	/// Placement form: hands back _Where itself; size and tag are not used and the memory is not
	/// cleared or written.
	/// </summary>
	internal static unsafe void* PlacementNew(ulong size, void* _Where, Graphs.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Matching placement delete with an empty body; the storage at place is not freed.
	/// </summary>
	internal static unsafe void delete(void* pointer, void* place, Graphs.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Keeps the numeric value: the native blend mode is cast to MiplWrapper.MiplBlendMode, boxed,
	/// and then cast to the interface.
	/// </summary>
	internal static IMiplBlendMode ToPrimitiveBlendMode(mipl.BlendModeType blendMode)
	{
		return (IMiplBlendMode)(object)(MiplWrapper.MiplBlendMode)blendMode;
	}

	internal static ImageInpaintStatuses ToPrimitiveInpaintStatus(mipl.EImageInpaintStatus imageInpaintStatus)
	{
		// Only Ready counts as a finished inpaint (Ok); Unknown, Searching and any other native
		// status are reported as Canceled.
		ImageInpaintStatuses imageInpaintStatuses = ImageInpaintStatuses.Canceled;
		switch (imageInpaintStatus)
		{
			// Unknown and Searching are set explicitly to the same value as the default.
			case mipl.EImageInpaintStatus.Unknown:
			{
				imageInpaintStatuses = ImageInpaintStatuses.Canceled;
				break;
			}
			case mipl.EImageInpaintStatus.Searching:
			{
				imageInpaintStatuses = ImageInpaintStatuses.Canceled;
				break;
			}
			case mipl.EImageInpaintStatus.Ready:
			{
				imageInpaintStatuses = ImageInpaintStatuses.Ok;
				break;
			}
		}
		return imageInpaintStatuses;
	}

	internal static WrapRenderResultStatusEnum ToPrimitiveRenderResultStatus(mipl.RenderedDataResultStatus renderResult)
	{
		// A render whose cancellation is in progress gave no image and is reported as
		// RENDER_ERROR; every other native status is reported as OK.
		WrapRenderResultStatusEnum wrapRenderResultStatusEnum = WrapRenderResultStatusEnum.OK;
		// Only the exact value CancellationInProgress selects RENDER_ERROR; the extra local adds
		// no logic.
		WrapRenderResultStatusEnum wrapRenderResultStatusEnum1 = renderResult != mipl.RenderedDataResultStatus.CancellationInProgress ? wrapRenderResultStatusEnum : WrapRenderResultStatusEnum.RENDER_ERROR;
		wrapRenderResultStatusEnum = wrapRenderResultStatusEnum1;
		return wrapRenderResultStatusEnum;
	}

	internal static Common.ImageProcessing.Primitives.ScaleMode ToPrimitiveScaleMode(mipl.ComposerScaleMode mode)
	{
		// Both scale conversions map the twelve modes one to one in declaration order; an unlisted
		// value becomes ScaleToFill.
		Common.ImageProcessing.Primitives.ScaleMode scaleMode = Common.ImageProcessing.Primitives.ScaleMode.ScaleToFill;
		switch (mode)
		{
			// Example: native ScaleImage7 returns Center, and ConvertScaleMode sends Center back
			// as ScaleImage7.
			case mipl.ComposerScaleMode.ScaleImage0:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.ScaleToFill;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage1:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.AspectFit;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage2:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.AspectFill;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage3:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.Top;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage4:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.TopLeft;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage5:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.TopRight;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage6:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.Left;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage7:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.Center;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage8:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.Right;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage9:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.Bottom;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage10:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.BottomLeft;
				break;
			}
			case mipl.ComposerScaleMode.ScaleImage11:
			{
				scaleMode = Common.ImageProcessing.Primitives.ScaleMode.BottomRight;
				break;
			}
		}
		return scaleMode;
	}

	internal static Common.ImageProcessing.Primitives.AIMaskingObject ToPrimitiveMaskingObject(mipl.AIMaskingObject miplObject)
	{
		Common.ImageProcessing.Primitives.AIMaskingObject aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.None;
		// The native value is shifted down by one, so native 1 becomes case 0 (Background). Native
		// 0, and any value past the ten listed cases, keep the default None.
		switch ((int)miplObject - 1)
		{
			// Native value 1 lands here and is reported as Human; native value 10 reaches case 9
			// and becomes MainObject.
			case 0:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.Human;
				break;
			}
			case 1:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.Sky;
				break;
			}
			case 2:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.Flora;
				break;
			}
			case 3:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.Architecture;
				break;
			}
			case 4:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.Water;
				break;
			}
			case 5:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.Mountains;
				break;
			}
			case 6:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.Transport;
				break;
			}
			case 7:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.NaturalGround;
				break;
			}
			case 8:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.ManMadeGround;
				break;
			}
			case 9:
			{
				aIMaskingObject = Common.ImageProcessing.Primitives.AIMaskingObject.MainObject;
				break;
			}
		}
		return aIMaskingObject;
	}

	internal static Common.ImageProcessing.Primitives.FrameworkCategory ToPrimitiveFrameworkCategory(mipl.FrameworkCategory miplFrameworkCategory)
	{
		// Native AIModel is the MLFramework category; Gpu and any other native category are
		// reported as Platform.
		Common.ImageProcessing.Primitives.FrameworkCategory frameworkCategory = Common.ImageProcessing.Primitives.FrameworkCategory.Platform;
		if (miplFrameworkCategory != mipl.FrameworkCategory.AIModel)
		{
			if (miplFrameworkCategory == mipl.FrameworkCategory.Gpu)
			{
				frameworkCategory = Common.ImageProcessing.Primitives.FrameworkCategory.Platform;
			}
		}
		else
		{
			frameworkCategory = Common.ImageProcessing.Primitives.FrameworkCategory.MLFramework;
		}
		return frameworkCategory;
	}

	internal static Common.ImageProcessing.Primitives.FrameworkConfig ToPrimitiveFrameworkConfig(mipl.ModelRunConfig.Framework miplConfig)
	{
		// Framework values not listed below are reported as DirectML, as Rocm is.
		Common.ImageProcessing.Primitives.FrameworkConfig frameworkConfig = Common.ImageProcessing.Primitives.FrameworkConfig.DirectML;
		switch (miplConfig)
		{
			// Auto is the only native value that maps to AUTO; Cpu is reported as NONE and Trt as
			// OpenVINO.
			case mipl.ModelRunConfig.Framework.Auto:
			{
				frameworkConfig = Common.ImageProcessing.Primitives.FrameworkConfig.AUTO;
				break;
			}
			case mipl.ModelRunConfig.Framework.Cpu:
			{
				frameworkConfig = Common.ImageProcessing.Primitives.FrameworkConfig.NONE;
				break;
			}
			case mipl.ModelRunConfig.Framework.Trt:
			{
				frameworkConfig = Common.ImageProcessing.Primitives.FrameworkConfig.OpenVINO;
				break;
			}
			case mipl.ModelRunConfig.Framework.Rocm:
			{
				frameworkConfig = Common.ImageProcessing.Primitives.FrameworkConfig.DirectML;
				break;
			}
		}
		return frameworkConfig;
	}

	/// <summary>
	/// Thin alias that calls ConvertMaskingObject, so both names always give the same result.
	/// </summary>
	internal static mipl.AIMaskingObject ToNativeMaskingObject(Common.ImageProcessing.Primitives.AIMaskingObject maskingObject)
	{
		return ConvertMaskingObject(maskingObject);
	}

	/// <summary>
	/// Copies X, Y, Width and Height, in that order, into the native rect through ajtt and returns
	/// the same target pointer so the call can be used inline.
	/// </summary>
	internal static unsafe ia* WriteIntRect(ia* target, IntRect rect)
	{
		int y;
		int width;
		int height;
		int x = rect.X;
		y = rect.Y;
		width = rect.Width;
		height = rect.Height;
		ajtt(target, x, y, width, height);
		return target;
	}

	internal static unsafe aad* WriteOffset(aad* target, Offset point)
	{
		float num;
		// Both coordinates are cast to float before ajtu writes them into the target.
		float x = (float)point.X;
		num = (float)point.Y;
		ajtu(target, x, num);
		return target;
	}

	/// <summary>
	/// Writes X then Y through ajtv and returns target.
	/// </summary>
	internal static unsafe aae* WriteIntPoint(aae* target, IntPoint point)
	{
		int num;
		int x = point.X;
		num = point.Y;
		ajtv(target, x, num);
		return target;
	}

	internal static mipl.AIMaskingObject ConvertMaskingObject(Common.ImageProcessing.Primitives.AIMaskingObject maskingObject)
	{
		// Background is both the fallback and the result for case 0, so an unknown editor value
		// can't be told apart from editor value 1 after conversion.
		mipl.AIMaskingObject aIMaskingObject = mipl.AIMaskingObject.Background;
		// Uses the same shift by one as ToPrimitiveMaskingObject, so editor value 1 maps to
		// Background and editor MainObject to Eyes. Editor None and any other value fall back to
		// Background.
		switch ((int)maskingObject - 1)
		{
			// Example: editor value 5 becomes case 4 and is sent as Face.
			case 0:
			{
				aIMaskingObject = mipl.AIMaskingObject.Background;
				break;
			}
			case 1:
			{
				aIMaskingObject = mipl.AIMaskingObject.Foreground;
				break;
			}
			case 2:
			{
				aIMaskingObject = mipl.AIMaskingObject.Foreground1;
				break;
			}
			case 3:
			{
				aIMaskingObject = mipl.AIMaskingObject.Foreground2;
				break;
			}
			case 4:
			{
				aIMaskingObject = mipl.AIMaskingObject.Face;
				break;
			}
			case 5:
			{
				aIMaskingObject = mipl.AIMaskingObject.Glasses;
				break;
			}
			case 6:
			{
				aIMaskingObject = mipl.AIMaskingObject.Hair;
				break;
			}
			case 7:
			{
				aIMaskingObject = mipl.AIMaskingObject.Nails;
				break;
			}
			case 8:
			{
				aIMaskingObject = mipl.AIMaskingObject.Lips;
				break;
			}
			case 9:
			{
				aIMaskingObject = mipl.AIMaskingObject.Eyes;
				break;
			}
		}
		return aIMaskingObject;
	}

	internal static mipl.RefinementMode ConvertRefinementMode(Common.ImageProcessing.Primitives.RefinementMode mode)
	{
		// Object, and any value not listed below, map to the native
		// RefinementAgainstCurrentEditedLayer.
		mipl.RefinementMode refinementMode = mipl.RefinementMode.RefinementAgainstCurrentEditedLayer;
		// Background maps to RefinementAgainstClean and Transition to Both; None keeps its name on
		// both sides.
		switch (mode)
		{
			case Common.ImageProcessing.Primitives.RefinementMode.Background:
			{
				refinementMode = mipl.RefinementMode.RefinementAgainstClean;
				break;
			}
			case Common.ImageProcessing.Primitives.RefinementMode.Transition:
			{
				refinementMode = mipl.RefinementMode.Both;
				break;
			}
			case Common.ImageProcessing.Primitives.RefinementMode.None:
			{
				refinementMode = mipl.RefinementMode.None;
				break;
			}
		}
		return refinementMode;
	}

	internal static mipl.ComposerBrushMode ConvertBrushMode(Common.ImageProcessing.Primitives.BrushModesEnum mode)
	{
		// Brush and any unlisted mode both give BrushModeNormal.
		mipl.ComposerBrushMode composerBrushMode = mipl.ComposerBrushMode.BrushModeNormal;
		switch (mode)
		{
			case Common.ImageProcessing.Primitives.BrushModesEnum.Brush:
			{
				composerBrushMode = mipl.ComposerBrushMode.BrushModeNormal;
				break;
			}
			case Common.ImageProcessing.Primitives.BrushModesEnum.Erase:
			{
				composerBrushMode = mipl.ComposerBrushMode.Erasing;
				break;
			}
			// EraseDodgeNBurn is sent as Subtracting, which fits SubtractingBrushDrawing in
			// ConvertToDrawingMode.
			case Common.ImageProcessing.Primitives.BrushModesEnum.EraseDodgeNBurn:
			{
				composerBrushMode = mipl.ComposerBrushMode.Subtracting;
				break;
			}
			case Common.ImageProcessing.Primitives.BrushModesEnum.ExtendedBrush:
			{
				composerBrushMode = mipl.ComposerBrushMode.Revealing;
				break;
			}
		}
		return composerBrushMode;
	}

	internal static DrawingMode ConvertToDrawingMode(Common.ImageProcessing.Primitives.BrushModesEnum mode)
	{
		// ExtendedBrush has no case here, so it is drawn as BrushDrawing, unlike ConvertBrushMode,
		// which sends it as Revealing.
		DrawingMode drawingMode = DrawingMode.BrushDrawing;
		switch (mode)
		{
			case Common.ImageProcessing.Primitives.BrushModesEnum.Brush:
			{
				drawingMode = DrawingMode.BrushDrawing;
				break;
			}
			case Common.ImageProcessing.Primitives.BrushModesEnum.Erase:
			{
				drawingMode = DrawingMode.EraserDrawing;
				break;
			}
			case Common.ImageProcessing.Primitives.BrushModesEnum.EraseDodgeNBurn:
			{
				drawingMode = DrawingMode.SubtractingBrushDrawing;
				break;
			}
		}
		return drawingMode;
	}

	internal static mipl.UpscaleAISettings.UpscaleType ConvertUpscaleType(Common.ImageProcessing.Primitives.UpscaleType type)
	{
		mipl.UpscaleAISettings.UpscaleType upscaleType = mipl.UpscaleAISettings.UpscaleType.Leading4xUpscale;
		// The mapping is crossed. Editor value 0 (Gan) becomes native LocalUpscale, while editor
		// Universal, and anything else, becomes Leading4xUpscale.
		if (type != 0)
		{
			if (type == Common.ImageProcessing.Primitives.UpscaleType.Universal)
			{
				upscaleType = mipl.UpscaleAISettings.UpscaleType.Leading4xUpscale;
			}
		}
		else
		{
			upscaleType = mipl.UpscaleAISettings.UpscaleType.LocalUpscale;
		}
		return upscaleType;
	}

	internal static mipl.WarpType ConvertWarpType(WarpTypeEnum type)
	{
		// Skew is the fallback for any value without a case, so it is also the result for
		// Cylindrical.
		mipl.WarpType warpType = mipl.WarpType.Skew;
		switch (type)
		{
			// Each of the sixteen editor warp types has its own native value; for example Plane
			// becomes Perspective and TransverseMercator becomes UpperSag.
			case WarpTypeEnum.Plane:
			{
				warpType = mipl.WarpType.Perspective;
				break;
			}
			case WarpTypeEnum.Affine:
			{
				warpType = mipl.WarpType.Distort;
				break;
			}
			case WarpTypeEnum.Cylindrical:
			{
				warpType = mipl.WarpType.Skew;
				break;
			}
			case WarpTypeEnum.Spherical:
			{
				warpType = mipl.WarpType.Rotate;
				break;
			}
			case WarpTypeEnum.Fisheye:
			{
				warpType = mipl.WarpType.Scale;
				break;
			}
			case WarpTypeEnum.Stereographic:
			{
				warpType = mipl.WarpType.Flip;
				break;
			}
			case WarpTypeEnum.CompressedPlaneA2B1:
			{
				warpType = mipl.WarpType.Cage;
				break;
			}
			case WarpTypeEnum.CompressedPlaneA15B1:
			{
				warpType = mipl.WarpType.Pinch;
				break;
			}
			case WarpTypeEnum.CompressedPlanePortraitA2B1:
			{
				warpType = mipl.WarpType.Expand;
				break;
			}
			case WarpTypeEnum.CompressedPlanePortraitA15B1:
			{
				warpType = mipl.WarpType.Twist;
				break;
			}
			case WarpTypeEnum.PaniniA2B1:
			{
				warpType = mipl.WarpType.Vortex;
				break;
			}
			case WarpTypeEnum.PaniniA15B1:
			{
				warpType = mipl.WarpType.Reflect;
				break;
			}
			case WarpTypeEnum.PaniniPortraitA2B1:
			{
				warpType = mipl.WarpType.Smile;
				break;
			}
			case WarpTypeEnum.PaniniPortraitA15B1:
			{
				warpType = mipl.WarpType.Eye;
				break;
			}
			case WarpTypeEnum.Mercator:
			{
				warpType = mipl.WarpType.LowerSag;
				break;
			}
			case WarpTypeEnum.TransverseMercator:
			{
				warpType = mipl.WarpType.UpperSag;
				break;
			}
		}
		return warpType;
	}

	internal static mipl.ComposerScaleMode ConvertScaleMode(Common.ImageProcessing.Primitives.ScaleMode mode)
	{
		// ScaleToFill and any value outside the twelve cases become ScaleImage0, matching the
		// fallback of ToPrimitiveScaleMode.
		mipl.ComposerScaleMode composerScaleMode = mipl.ComposerScaleMode.ScaleImage0;
		switch (mode)
		{
			case Common.ImageProcessing.Primitives.ScaleMode.ScaleToFill:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage0;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.AspectFit:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage1;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.AspectFill:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage2;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.Top:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage3;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.TopLeft:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage4;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.TopRight:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage5;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.Left:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage6;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.Center:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage7;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.Right:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage8;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.Bottom:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage9;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.BottomLeft:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage10;
				break;
			}
			case Common.ImageProcessing.Primitives.ScaleMode.BottomRight:
			{
				composerScaleMode = mipl.ComposerScaleMode.ScaleImage11;
				break;
			}
		}
		return composerScaleMode;
	}

	/// <summary>
	/// Height is read before Width, but ajtw still gets width then height; target is returned for
	/// chaining.
	/// </summary>
	internal static unsafe im* WriteIntSize(im* target, IntSize size)
	{
		int width;
		int height = size.Height;
		width = size.Width;
		ajtw(target, width, height);
		return target;
	}

	/// <summary>
	/// Inverse of ToPrimitiveBlendMode: unboxes the interface value as MiplWrapper.MiplBlendMode
	/// and keeps its number.
	/// </summary>
	internal static mipl.BlendModeType ToNativeBlendMode(IMiplBlendMode blendMode)
	{
		return (mipl.BlendModeType)(MiplWrapper.MiplBlendMode)(object)blendMode;
	}

	/// <summary>
	/// Appends one ParameterDefinition to the native vector through ajlr.
	/// </summary>
	internal static unsafe void AppendParameter(dgy* vector, ParameterDefinition* _Val)
	{
		ajlr(vector, _Val);
	}

	/// <summary>
	/// Compares only the first 8 bytes of each value, so two ezn are equal when they hold the same
	/// address, whatever that address points to.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AreEqualEzn(ezn* left, ezn* _Right)
	{
		return *(long*)left == *(long*)_Right;
	}

	/// <summary>
	/// Passes self to afwg as a ks pointer and returns the same pointer.
	/// </summary>
	internal static unsafe ezn* ReleaseEzn(ezn* self)
	{
		afwg((ks*)self);
		return self;
	}

	/// <summary>
	/// Reads the stored address and adds 32; for a stored address of 4096 the result is 4128.
	/// </summary>
	internal static unsafe auu* GetEznData(ezn* self)
	{
		return (auu*)(*(long*)self + 32L);
	}

	/// <summary>
	/// Same offset rule as GetEznData: stored address plus 32, returned as aus.
	/// </summary>
	internal static unsafe aus* GetHhjData(hhj* self)
	{
		return (aus*)(*(long*)self + 32L);
	}

	/// <summary>
	/// Same address-only comparison as AreEqualEzn.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AreEqualHhk(hhk* left, hhk* _Right)
	{
		return *(long*)left == *(long*)_Right;
	}

	/// <summary>
	/// Hands self to ajlh as an hhq pointer and returns self.
	/// </summary>
	internal static unsafe hhk* ReleaseHhk(hhk* self)
	{
		ajlh((hhq*)self);
		return self;
	}

	/// <summary>
	/// Stored address plus 32, returned as ats.
	/// </summary>
	internal static unsafe ats* GetHhkData(hhk* self)
	{
		return (ats*)(*(long*)self + 32L);
	}

	/// <summary>
	/// First-word read: the address held in bgw is returned as a pointer to mipl.AIMaskingObject.
	/// </summary>
	internal static unsafe mipl.AIMaskingObject* GetBgwCore(bgw* self)
	{
		return (mipl.AIMaskingObject*)(*(long*)self);
	}

	/// <summary>
	/// First-word read that returns the address held in dgw as an EditInfo pointer.
	/// </summary>
	internal static unsafe EditInfo* GetEditInfo(dgw* self)
	{
		return (EditInfo*)(*(long*)self);
	}

	internal static unsafe void AppendCwm(djz* vector, cwm* _Val)
	{
		ajlw(vector, _Val);
	}

	internal static unsafe void AppendUlong(tt* vector, ulong* _Val)
	{
		ajly(vector, _Val);
	}

	/// <summary>
	/// Delegates to achs, which receives the target and the path holder as given.
	/// </summary>
	internal static unsafe void AssignPath(cwm* target, filesystem.PathHolder* _Val)
	{
		achs(target, _Val);
	}

	internal static unsafe yv* GetYvFromAca(aca* self)
	{
		return (yv*)(*(long*)self);
	}

	/// <summary>
	/// Both pointers are reinterpreted as ui for ajlj, and target is returned.
	/// </summary>
	internal static unsafe tj* AssignTj(tj* target, tj* _Right)
	{
		ajlj((ui*)target, (ui*)_Right);
		return target;
	}

	/// <summary>
	/// Copies only the first 8 bytes of source into target; nothing beyond that word is copied.
	/// </summary>
	internal static unsafe hhm* CopyUiToHhm(ui* source, hhm* target)
	{
		*(long*)target = *(long*)source;
		return target;
	}

	internal static unsafe void AppendGr(vd* vector, CharBuffer* _Val)
	{
		ajma(vector, _Val);
	}

	/// <summary>
	/// Same single-word copy as CopyUiToHhm, from vh into ezm.
	/// </summary>
	internal static unsafe ezm* CopyVhToEzm(vh* source, ezm* target)
	{
		*(long*)target = *(long*)source;
		return target;
	}

	/// <summary>
	/// First-word read that returns the held address as an AffineTransformation pointer.
	/// </summary>
	internal static unsafe AffineTransformation* GetAffineCore(SizedBlock06* self)
	{
		return (AffineTransformation*)(*(long*)self);
	}

	internal static unsafe void AppendIa(we* vector, ia* _Val)
	{
		ajmd(vector, _Val);
	}

	/// <summary>
	/// True only when the first 8 bytes are non-zero; no other field is checked.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasValueSz(sz* self)
	{
		int num;
		num = ((*(long*)self != 0) ? 1 : 0);
		return num != 0;
	}

	internal static unsafe void AppendFloat(pv* vector, float* _Val)
	{
		ajmf(vector, _Val);
	}

	/// <summary>
	/// Stores the node address as the first word of self; the list argument is not read.
	/// </summary>
	internal static unsafe hhm* InitHhmFromNode(hhm* self, ajx* node, adg* list)
	{
		*(long*)self = (long)node;
		return self;
	}

	internal static unsafe hhk* InitHhkFromNode(hhk* self, ajx* node, adg* list)
	{
		*(long*)self = (long)node;
		return self;
	}

	/// <summary>
	/// Stores _Pnode in the first word of self; _Plist is ignored, as in the other Init methods.
	/// </summary>
	internal static unsafe hhj* InitHhjFromNode(hhj* self, amg* _Pnode, adc* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	internal static unsafe hhq* InitHhqFromNode(hhq* self, ajx* _Pnode, adg* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	/// <summary>
	/// Overwrites the first word of self with the value yli returns for the same memory seen as
	/// adh.
	/// </summary>
	internal static unsafe void ResetUi(ui* self)
	{
		*(long*)self = yli((adh*)self);
	}

	internal static unsafe ulong* PassThroughUlong(ulong* _Arg)
	{
		return _Arg;
	}

	internal static unsafe tj* PassThroughTj(tj* _Arg)
	{
		return _Arg;
	}

	internal static unsafe dhn* PassThroughDhn(dhn* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Exchange: stores the pointer found at _New_val into _Val and returns the old pointer.
	/// Example: if _Val held A and _New_val held B, _Val now holds B and A is returned.
	/// </summary>
	internal static unsafe ParameterDefinition* ExchangeParameterPointer(ParameterDefinition** _Val, void** _New_val)
	{
		long result = *(long*)_Val;
		*(long*)_Val = (long)(*_New_val);
		return (ParameterDefinition*)result;
	}

	internal static unsafe ia* PassThroughIa(ia* _Arg)
	{
		return _Arg;
	}

	internal static unsafe adh* PassThroughAdh(adh* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Swaps the two node addresses through a temporary, so after the call each slot holds the
	/// other's old value.
	/// </summary>
	internal static unsafe void SwapNodePointers(ajx** _Left, ajx** _Right)
	{
		ajx* result = (ajx*)(*(long*)_Left);
		*(long*)_Left = (long)(*_Right);
		*(long*)_Right = (long)result;
	}

	internal static unsafe ulong* PassThroughUlongPtr(ulong* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Returns self unchanged; other is not read.
	/// </summary>
	[SpecialName]
	internal static unsafe dhn* AddDhn(dhn* self, dhn* other)
	{
		return self;
	}

	internal static unsafe dhn* PassThroughDhnOperator(dhn* self)
	{
		return self;
	}

	internal static unsafe dug* PassThroughDug(dug* self)
	{
		return self;
	}

	internal static unsafe acx* PassThroughAcx(acx* self)
	{
		return self;
	}

	internal static unsafe ads* PassThroughAds2(ads* self)
	{
		return self;
	}

	internal static unsafe aeg* PassThroughAeg(aeg* self)
	{
		return self;
	}

	internal static unsafe RoundBrushSettings* PassThroughRoundBrush(RoundBrushSettings* _Arg)
	{
		return _Arg;
	}

	internal static unsafe RoundBrushSettings* PassThroughRoundBrushValue(RoundBrushSettings* _Val)
	{
		return _Val;
	}

	internal static unsafe hhi* PassThroughHhi(hhi* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AffineTransformation* PassThroughAffine(AffineTransformation* _Val)
	{
		return _Val;
	}

	internal static unsafe ParameterDefinition* PassThroughParameter(ParameterDefinition* _Arg)
	{
		return _Arg;
	}

	internal static unsafe dhn* PassThroughDhnArg(dhn* _Arg)
	{
		return _Arg;
	}

	internal static unsafe ParameterDefinition** PassThroughParameterPointer(ParameterDefinition** _Arg)
	{
		return _Arg;
	}

	internal static unsafe cwm* PassThroughCwm(cwm* _Arg)
	{
		return _Arg;
	}

	internal static unsafe float* PassThroughFloat(float* _Arg)
	{
		return _Arg;
	}

	internal static unsafe ajx** PassThroughNodePointer(ajx** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// These pair methods have empty bodies, so the vector and the range they are given are left as
	/// they are.
	/// </summary>
	internal static unsafe void NoOpParameterPair(dgy* vector, ParameterDefinition* first, ParameterDefinition* last)
	{
	}

	/// <summary>
	/// Returns a fixed upper bound, the same constant AllocateParameterBlock and ComputeBlockSize
	/// test counts against.
	/// </summary>
	internal static unsafe ulong GetParameterMaxSize(dgy* vector)
	{
		return 121360158379668102uL;
	}

	internal static unsafe void NoOpCwmPair(djz* vector, cwm* first, cwm* last)
	{
	}

	internal static unsafe void NoOpUlongPair(tt* vector, ulong* first, ulong* last)
	{
	}

	internal static unsafe void NoOpGrPair(vd* vector, CharBuffer* first, CharBuffer* last)
	{
	}

	internal static unsafe void NoOpIaPair(we* vector, ia* first, ia* last)
	{
	}

	/// <summary>
	/// Reinterprets the vector pointer as its allocator type; no offset is applied.
	/// </summary>
	internal static unsafe dhn* CastToDhn(dgy* vector)
	{
		return (dhn*)vector;
	}

	/// <summary>
	/// The same fixed limit as GetParameterMaxSize, reported for the allocator instead of the
	/// vector.
	/// </summary>
	internal static unsafe ulong GetDhnMaxSize(dhn* allocator)
	{
		return 121360158379668102uL;
	}

	internal static unsafe dhn* CastDhrToDhn(dhr* self)
	{
		return (dhn*)self;
	}

	/// <summary>
	/// Builds the element at _Ptr from source through ajqs; the allocator is not used and ajqs's
	/// return value is dropped.
	/// </summary>
	internal static unsafe void ConstructParameterAt(dhn* allocator, ParameterDefinition* _Ptr, ParameterDefinition* source)
	{
		ajqs(_Ptr, source);
	}

	/// <summary>
	/// Reads the count through the pointer as a 64-bit value and forwards it to
	/// AllocateParameterBlock.
	/// </summary>
	internal static unsafe ParameterDefinition* AllocateParameters(dhn* _Al, ulong* _Count)
	{
		return AllocateParameterBlock(_Al, (ulong)(*(long*)_Count));
	}

	/// <summary>
	/// Dereferences the iterator: returns the address stored in the slot it points at.
	/// </summary>
	internal static unsafe ParameterDefinition* GetParameterValue(ParameterDefinition** _It)
	{
		return (ParameterDefinition*)(*(long*)_It);
	}

	/// <summary>
	/// Builds a cwm at _Ptr from source through achj; the allocator is not read.
	/// </summary>
	internal static unsafe void ConstructCwmAt(dug* allocator, cwm* _Ptr, cwm* source)
	{
		achj(_Ptr, source);
	}

	internal static unsafe cwm* GetCwmValue(cwm** _It)
	{
		return (cwm*)(*(long*)_It);
	}

	internal static unsafe void AssignUlong(ulong* _Obj, ulong* source)
	{
		*(long*)_Obj = *(long*)source;
	}

	/// <summary>
	/// Plain 8-byte copy; the allocator argument is not used.
	/// </summary>
	internal static unsafe void AssignUlongAt(acx* allocator, ulong* _Ptr, ulong* source)
	{
		*(long*)_Ptr = *(long*)source;
	}

	internal static unsafe ulong* GetUlongValue(ulong** _It)
	{
		return (ulong*)(*(long*)_It);
	}

	/// <summary>
	/// Builds a CharBuffer at _Ptr from source through ajql; the allocator is not read.
	/// </summary>
	internal static unsafe void ConstructGrAt(ads* allocator, CharBuffer* _Ptr, CharBuffer* source)
	{
		ajql(_Ptr, source);
	}

	internal static unsafe CharBuffer* GetGrValue(CharBuffer** _It)
	{
		return (CharBuffer*)(*(long*)_It);
	}

	internal static unsafe ia* GetIaValue(ia** _It)
	{
		return (ia*)(*(long*)_It);
	}

	internal static unsafe void AssignFloat(float* _Obj, float* source)
	{
		*_Obj = *source;
	}

	/// <summary>
	/// Plain float copy; the allocator argument is not used.
	/// </summary>
	internal static unsafe void AssignFloatAt(abm* allocator, float* _Ptr, float* source)
	{
		*_Ptr = *source;
	}

	/// <summary>
	/// Counts above the fixed limit make xnl run before any size is computed.
	/// </summary>
	internal static unsafe ParameterDefinition* AllocateParameterBlock(dhn* allocator, ulong _Count)
	{
		bool flag = _Count > 121360158379668102uL;
		if (flag)
		{
			xnl();
		}
		// Size is count times 152. Requests of 4096 or more go to yun, smaller non-zero ones to
		// @new, and a count of 0 returns null. Example: 2 gives 304 (@new) and 27 gives 4104
		// (yun).
		ulong num = _Count * 152uL;
		void* result = ((!(num >= 4096L)) ? ((num != 0) ? @new(num) : ((void*)0)) : yun(num));
		return (ParameterDefinition*)result;
	}

	/// <summary>
	/// Same ajqs call as ConstructParameterAt, but its returned pointer is passed back to the
	/// caller.
	/// </summary>
	internal static unsafe ParameterDefinition* MoveParameterTo(ParameterDefinition* _Location, ParameterDefinition* source)
	{
		return ajqs(_Location, source);
	}

	internal static unsafe ParameterDefinition* PassThroughParameterLocation(ParameterDefinition* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Forwards to achj, like ConstructCwmAt, and returns achj's pointer.
	/// </summary>
	internal static unsafe cwm* MoveCwmTo(cwm* _Location, cwm* source)
	{
		return achj(_Location, source);
	}

	internal static unsafe cwm* PassThroughCwmLocation(cwm* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies 8 bytes and returns the destination.
	/// </summary>
	internal static unsafe ulong* CopyUlongTo(ulong* _Location, ulong* source)
	{
		*(long*)_Location = *(long*)source;
		return _Location;
	}

	internal static unsafe ia* PassThroughIaValue(ia* _Val)
	{
		return _Val;
	}

	internal static unsafe float* CopyFloatTo(float* _Location, float* source)
	{
		*_Location = *source;
		return _Location;
	}

	/// <summary>
	/// Same count check and 152 multiplier as AllocateParameterBlock, but only the size is
	/// returned; for example, 3 gives 456.
	/// </summary>
	internal static ulong ComputeBlockSize(ulong _Count)
	{
		bool flag = _Count > 121360158379668102uL;
		if (!flag)
		{
			ulong result = _Count * 152uL;
			return result;
		}
		xnl();
		ulong result2 = _Count * 152uL;
		return result2;
	}

	internal static unsafe ParameterDefinition* PassThroughParameterArg(ParameterDefinition* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Forwards to astk; the same call backs MoveParameterRange, which also returns astk's result.
	/// </summary>
	internal static unsafe void ConstructParameterRange(dhn* allocator, ParameterDefinition* _Ptr, ParameterDefinition* source)
	{
		astk(_Ptr, source);
	}

	internal static unsafe cwm* PassThroughCwmArg(cwm* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Forwards to assa; MoveCwmRange makes the same call and returns its result.
	/// </summary>
	internal static unsafe void ConstructCwmRange(dug* allocator, cwm* _Ptr, cwm* source)
	{
		assa(_Ptr, source);
	}

	internal static unsafe ParameterDefinition* MoveParameterRange(ParameterDefinition* _Location, ParameterDefinition* source)
	{
		return astk(_Location, source);
	}

	internal static unsafe cwm* MoveCwmRange(cwm* _Location, cwm* source)
	{
		return assa(_Location, source);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ValueType GetManagedHandleTarget()
	{
		// A non-zero xiv is treated as a GCHandle address and comes back boxed as a GCHandle; 0
		// returns null.
		if (xiv != 0)
		{
			nint ptr = new nint(xiv);
			return GCHandle.FromIntPtr(ptr);
		}
		return null;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void SetManagedHandleTarget(object value)
	{
		// xiv is cleared before ajrc gets the new value, so GetManagedHandleTarget returns null
		// from then on unless something sets xiv again.
		xiv = 0L;
		ajrc(value);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasManagedHandle()
	{
		int num;
		// True when ajrd() returns a non-null object; the scope and lock methods test this first.
		num = ((ajrd() != null) ? 1 : 0);
		return num != 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterHandleScope()
	{
		// On first entry a fresh object is stored and the counter is reset to 0 before the
		// increment, so the first scope leaves xiw at 1.
		if (!HasManagedHandle())
		{
			SetManagedHandleTarget(new object());
			xiw = 0;
		}
		xiw++;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitHandleScope()
	{
		unchecked
		{
			// The decrement is unchecked. ajre runs only when the count comes back to exactly 0,
			// so two EnterHandleScope calls need two exits before it runs.
			xiw--;
			if (xiw == 0)
			{
				ajre();
			}
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterHandleLock()
	{
		// Locks the object from ajrd(). Monitor.Enter throws if that object is null, so a handle
		// must exist first; TryEnterHandleLock checks this.
		Monitor.Enter(ajrd());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitHandleLock()
	{
		// Must run on the thread that holds the lock from EnterHandleLock, because Monitor.Exit
		// throws for a thread that does not own it.
		Monitor.Exit(ajrd());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterHandleLock()
	{
		// Returns true only after the lock is taken; a false result means no handle existed and
		// nothing was locked, so ExitHandleLock must not be called.
		bool result = false;
		if (HasManagedHandle())
		{
			EnterHandleLock();
			result = true;
		}
		return result;
	}
}
