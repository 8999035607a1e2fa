using System;
using System.Threading;
using Common.Core.DataModels;
using Common.Core.Managers;
using Common.Core.Models.Image;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Common.Core.Interfaces
{
	public interface IRenderManager : ICommonRenderManager, IDisposable
	{
		event Action<ImageVary> ImageOriginalChanged;
		event Action<ImageVary> ImageCurrentChanged;
		event Action<ImageVary> ImageOriginalZoomChanged;
		event Action<ImageVary> ImageCurrentZoomChanged;
		event Action<ImageVary> ImageCurrentPartZoomChanged;
		event Action<HistogramImages> HistogramImagesChanged;
		event Action<Point> PositionChanged;
		event Action<double> ScaleChanged;
		event Action<double> FitToScreenScaleChanged;
		event Action<ZoomModeEnum> ZoomModeChanged;
		event Action<bool> IsCompareVisibleChanged;
		event Action<Size> ImagesGridSizeChanged;
		new event Action<ImageStateInfo> ImageStateInfoChanged;
		event Action ImageUpdating;
		event Action ImageUpdated;

		/// <summary>
		/// Raised with the document's identifier and file when an image starts loading.
		/// </summary>
		event Action<string, string> StartLoadingImage;

		void SetStartLoadingImage(string imageGuid, string imageFilePath);

		/// <summary>
		/// The file of the image that last started loading.
		/// </summary>
		string LoadingImageFilePath { get; }

		/// <summary>
		/// Tells that the engine started a render of the image.
		/// </summary>
		void RenderStarted();

		void RenderFinished();

		void InitRender(Common.ImageProcessing.Primitives.IntSize fullImageSize);

		/// <summary>
		/// Whether the image is drawn by the GL view.
		/// </summary>
		void SetRenderGLView(bool isGLView);

		/// <summary>
		/// These are settable properties, not events. Assigning one replaces the previous delegate.
		/// Each returns a nullable long, as the RenderImage methods below do.
		/// </summary>
		Func<ImageVary, long, long?> RenderImageOriginalChanged { get; set; }

		Func<ImageVary, long, long?> RenderImageCurrentChanged { get; set; }

		Func<ImageVary, long, long?> RenderImageOriginalZoomChanged { get; set; }

		Func<ImageVary, long, long?> RenderImageCurrentZoomChanged { get; set; }

		Func<ImageVary, long, long?> RenderImageCurrentPartZoomChanged { get; set; }

		IImageStorage ImageStorage { get; }
		new IImageState ImageState { get; }
		MoveManager MoveManager { get; }
		IFlipRotateImageService FlipRotateImageService { get; }

		/// <summary>
		/// Takes the storage, processing manager, flip service and the cancellation token returned
		/// later by GetCancellationToken.
		/// </summary>
		void SetupRender(IImageStorage imageStorage, IProcessingManager processingManager, IFlipRotateImageService flipRotateImageService,
			CancellationToken cancellationToken);

		CancellationToken GetCancellationToken();

		ImageVary GetImageOriginal();
		ImageVary GetImageCurrent();
		ImageVary GetImageOriginalZoom();
		ImageVary GetImageCurrentZoom();
		HistogramImages GetHistogramImages();

		void ClearRender();

		/// <summary>
		/// Tells the views to show no image.
		/// </summary>
		void RaiseClearView();
		/// <summary>
		/// Each render call returns a nullable long, so callers must handle no value.
		/// </summary>
		long? RenderImageOriginal();
		long? RenderImageCurrent();
		long? RenderImageCurrentZoom();
		long? RenderImageOriginalZoom();

		void GenerateHistogram(BitmapSource bitmapImage);

		void SetImageOrientation(FlipRotateInfo flipRotateInfo);

		/// <summary>
		/// Обновление информации об состоянии картинки (ширина, высота, разрядность, ICC профиль)
		/// </summary>
		void UpdateImageStateInfo();

		/// <summary>
		/// Shows the preview of the presets under the pointer in place of the image, while the
		/// presets panel is open; HidePreview shows the image again.
		/// </summary>
		void ShowPreview();

		void HidePreview();
	}
}
