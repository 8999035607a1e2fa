/*
 * Builds generative erase and expand processors, keeps at most one of them as CurrentProcessor,
 * and relays that processor's events to this class's own subscribers. Each Create method resets
 * the loaded flag, disposes the previous processor, raises ProcessorLoading and gets a wrapper
 * from ComposerFactory. It then disposes the new processor if the token is already cancelled, or
 * installs it through InitCurrentProcessor. Installing subscribes the relay handlers, builds an
 * ImageContext from the render manager's image state and starts both renders. The first underlay
 * data after each creation raises ProcessorLoaded(true) once, and both data events are passed
 * through Dispatcher.
 */
using Common.Core.Interfaces;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Native.Models;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Prism.Events;
using System;
using System.Threading;
using Unity;

namespace Luminar5.Core.ImageProcessing
{
	/// <summary>
	/// Owns the lifetime of the current processor: callers get the created processor back, but it
	/// is disposed here on the next creation or on CleanCurrentProcessor.
	/// </summary>
	public class GenerativeProcessorCreator : IGenerativeProcessorCreator
	{
		/// <summary>
		/// Set only by the image-model overloads; the composer overloads leave the earlier value,
		/// which CreateImageContext may then use as its size fallback.
		/// </summary>
		private IDAMImageModel _imageModel;

		/// <summary>
		/// Cleared at the start of each creation and set inside the dispatched underlay handler, so
		/// ProcessorLoaded(true) fires once per processor.
		/// </summary>
		private bool _isLoad;

		//----------------------------------------------------------------------------------------
		public event Action<GenerativeData> ImageDataChanged;

		//----------------------------------------------------------------------------------------
		public event Action<GenerativeData> ImageZoomDataChanged;

		//----------------------------------------------------------------------------------------
		public event Action<RenderImageArgs> PreviewExportChanged;

		//----------------------------------------------------------------------------------------
		public event Action<RequestInput> RequestGenerated;

		//----------------------------------------------------------------------------------------
		public event Action<OutState> StateRestored;

		//----------------------------------------------------------------------------------------
		public event Action ProcessorLoading;

		//----------------------------------------------------------------------------------------
		public event Action<bool> ProcessorLoaded;

		//----------------------------------------------------------------------------------------
		public event Action<IExportImageInfo> ExportRequested;

		//----------------------------------------------------------------------------------------
		public IGenerativeProcessor CurrentProcessor { get; private set; }

		//----------------------------------------------------------------------------------------
		[Dependency]
		public IComposerFactory ComposerFactory { get; init; }


		//----------------------------------------------------------------------------------------
		[Dependency]
		public IStateManager StateManager { get; init; }

		//----------------------------------------------------------------------------------------
		[Dependency]
		public IPathsProvider PathsProvider { get; init; }

		//----------------------------------------------------------------------------------------
		[Dependency]
		public IDispatcher Dispatcher { get; init; }

		//----------------------------------------------------------------------------------------
		[Dependency]
		public IGenerativeRenderManager RenderManager { get; init; }


		//----------------------------------------------------------------------------------------
		public IGenEraseProcessor CreateGenEraseProcessor(IDAMImageModel imageModel, IEventAggregator eventAggregator,  CancellationToken token)
		{
			// Cleared before the old processor goes away so the new processor's first underlay
			// data raises ProcessorLoaded again.
			_isLoad = false;
			CleanCurrentProcessor();
			RaiseProcessorLoading();
			// The settings are read before _imageModel is replaced. The factory builds the wrapper
			// from the image path, these settings, the monitor color profile (or the default when
			// none is set) and the templates folder.
			var stateSetting = StateManager.GetCurrentImageStateSettings();
			_imageModel = imageModel;
			var colorProfile = MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile;
			var processor = ComposerFactory.CreateGenEraseProcessor(imageModel.GetImagePath(), stateSetting, colorProfile, PathsProvider.GetTemplatesCollectionsFolderPath());
			return CreateAndInitializeEraseProcessor(processor, eventAggregator, token);
		}

		//----------------------------------------------------------------------------------------
		public IGenEraseProcessor CreateGenEraseProcessor(IImageComposer composer, IEventAggregator eventAggregator, CancellationToken token)
		{
			// Same sequence as the image-model overload, but it wraps an existing composer and
			// touches neither the state settings nor _imageModel.
			_isLoad = false;
			CleanCurrentProcessor();
			RaiseProcessorLoading();
			var colorProfile = MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile;
			var processor = ComposerFactory.CreateGenEraseProcessor(composer, colorProfile);
			return CreateAndInitializeEraseProcessor(processor, eventAggregator, token);
		}

		//----------------------------------------------------------------------------------------
		private IGenEraseProcessor CreateAndInitializeEraseProcessor(IGenEraseWrapper genEraseWrapper, IEventAggregator eventAggregator, CancellationToken token)
		{
			// The token is checked only after the factory call and construction have finished. A
			// cancelled result is disposed here and never becomes CurrentProcessor.
			IGenEraseProcessor? newProcessor = new GenEraseProcessor(genEraseWrapper, RenderManager, eventAggregator);
			if (token.IsCancellationRequested)
			{
				newProcessor.Dispose();
				newProcessor = null;
			}
			else
			{
				InitCurrentProcessor(newProcessor);
			}

			// Callers receive null when the token was cancelled.
			return newProcessor;
		}

		//----------------------------------------------------------------------------------------
		public IGenExpandProcessor CreateGenExpandProcessor(IDAMImageModel imageModel, IEventAggregator eventAggregator, CancellationToken token)
		{
			// Mirrors the image-model erase overload, but calls the expand factory method.
			_isLoad = false;
			CleanCurrentProcessor();
			RaiseProcessorLoading();
			var stateSetting = StateManager.GetCurrentImageStateSettings();
			_imageModel = imageModel;
			var colorProfile = MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile;
			var processor = ComposerFactory.CreateGenExpandProcessor(imageModel.GetImagePath(), stateSetting, colorProfile, PathsProvider.GetTemplatesCollectionsFolderPath());
			return CreateAndInitializeExpandProcessor(processor, eventAggregator, token);
		}

		//----------------------------------------------------------------------------------------
		public IGenExpandProcessor CreateGenExpandProcessor(IImageComposer composer, IEventAggregator eventAggregator, CancellationToken token)
		{
			// Mirrors the composer erase overload with the expand factory method; _imageModel is
			// left unchanged.
			_isLoad = false;
			CleanCurrentProcessor();
			RaiseProcessorLoading();
			var colorProfile = MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile;
			var processor = ComposerFactory.CreateGenExpandProcessor(composer, colorProfile);
			return CreateAndInitializeExpandProcessor(processor, eventAggregator, token);
		}


		//----------------------------------------------------------------------------------------
		private IGenExpandProcessor CreateAndInitializeExpandProcessor(IGenExpandWrapper genExpandWrapper, IEventAggregator eventAggregator, CancellationToken token)
		{
			// Same cancellation rule as the erase path: a cancelled processor is disposed and null
			// is returned.
			IGenExpandProcessor? newProcessor = new GenExpandProcessor(genExpandWrapper, RenderManager, eventAggregator);
			if (token.IsCancellationRequested)
			{
				newProcessor.Dispose();
				newProcessor = null;
			}
			else
			{
				InitCurrentProcessor(newProcessor);
			}

			return newProcessor;
		}

		//----------------------------------------------------------------------------------------
		public void CleanCurrentProcessor()
		{
			// The property is cleared before unsubscribing and disposing, so CurrentProcessor
			// already reads null while the old processor is torn down. With no current processor
			// nothing else happens.
			var currentProcessor = CurrentProcessor;
			CurrentProcessor = null;
			if (currentProcessor is not null)
			{
				UnsubscribeCurrentComposer(currentProcessor);
				currentProcessor.Dispose();
			}
		}

		//----------------------------------------------------------------------------------------
		private void RaiseComposerLoaded(bool isLoad)
		{
			ProcessorLoaded?.Invoke(isLoad);
		}

		//----------------------------------------------------------------------------------------
		private void RaiseExportRequested(IExportImageInfo image)
		{
			ExportRequested?.Invoke(image);
		}

		//----------------------------------------------------------------------------------------
		private void SubscribeComposer(IGenerativeProcessor processor)
		{
			// Every handler added here must be removed in UnsubscribeCurrentComposer, or a
			// disposed processor would keep this class referenced and keep raising its events.
			if (processor is not null)
			{
				processor.StateRestored += RaiseStateRestored;
				// Note the mapping: DataChanged feeds ImageZoomDataChanged, while
				// UnderlayDataChanged feeds ImageDataChanged.
				processor.DataChanged += RaiseImageDataChanged;
				processor.UnderlayDataChanged += RaiseUnderlayDataChanged;
				processor.RequestGenerated += RaiseRequestGenerated;
				processor.ExportRequested += RaiseExportRequested;
			}
		}

		//----------------------------------------------------------------------------------------
		private void RaiseRequestGenerated(RequestInput request)
		{
			RequestGenerated?.Invoke(request);
		}

		//----------------------------------------------------------------------------------------
		private void RaiseStateRestored(OutState state)
		{
			StateRestored?.Invoke(state);
		}

		//----------------------------------------------------------------------------------------
		private void RaiseUnderlayDataChanged(GenerativeData generativeData)
		{
			// The flag check, ProcessorLoaded(true) and ImageDataChanged all run in the same
			// dispatched call, so the loaded notification comes before the processor's first
			// ImageDataChanged.
			Dispatcher.Invoke(() =>
			{
				if (!_isLoad)
				{
					RaiseComposerLoaded(true);
					_isLoad = true;
				}
				ImageDataChanged?.Invoke(generativeData);
			});
		}

		//----------------------------------------------------------------------------------------
		private void RaiseImageDataChanged(GenerativeData generativeData)
		{
			// Goes through the same dispatcher but leaves the loaded flag alone.
			Dispatcher.Invoke(() =>
			{
				ImageZoomDataChanged?.Invoke(generativeData);
			});
		}
		

		//----------------------------------------------------------------------------------------
		private void UnsubscribeCurrentComposer(IGenerativeProcessor oldProcessor)
		{
			// Removes exactly the five handlers added in SubscribeComposer.
			if (oldProcessor is not null)
			{
				oldProcessor.StateRestored -= RaiseStateRestored;
				oldProcessor.DataChanged-= RaiseImageDataChanged;
				oldProcessor.UnderlayDataChanged -= RaiseUnderlayDataChanged;
				oldProcessor.RequestGenerated -= RaiseRequestGenerated;
				oldProcessor.ExportRequested -= RaiseExportRequested;
			}
		}

		//----------------------------------------------------------------------------------------
		private ImageContext CreateImageContext(IImageState imageState, IDAMImageModel? imageModel)
		{
			// An empty visible rect falls back to the full image bounds, so a 6000x4000 model
			// gives IntRect(0, 0, 6000x4000). With no model the empty rect is kept as is.
			IntRect rect = imageState.GetVisibleImageRect();

			if (rect == IntRect.Empty && imageModel is not null)
				rect = new IntRect(0, 0, new IntSize(imageModel.Width, imageModel.Height));

			// The image state derives the zoom size from whichever rect was chosen.
			var zoomImageSize = imageState.GetZoomImageSize(rect.Size);
			return new ImageContext(zoomImageSize, rect);

		}

		//----------------------------------------------------------------------------------------
		private void RaiseProcessorLoading()
		{
			ProcessorLoading?.Invoke();
		}

		//----------------------------------------------------------------------------------------
		private void InitCurrentProcessor(IGenerativeProcessor currentGenProcessor)
		{
			// Repeats the cleanup each Create method already performs; with CurrentProcessor
			// already null this does nothing.
			CleanCurrentProcessor();
			CurrentProcessor = currentGenProcessor;
			// Subscribing before InitRender means any events raised while the renders start
			// already reach this class's listeners.
			SubscribeComposer(CurrentProcessor);
			// Uses _imageModel, which after a composer-based creation may still hold the model
			// from an earlier image-model creation.
			var imageContext = CreateImageContext(RenderManager.ImageState, _imageModel);

			CurrentProcessor?.InitRender(imageContext);
			// The underlay render is started only after the main render has been initialized, with
			// the fixed value 1500.
			CurrentProcessor?.InitUnderlayRender(1500);
		}
	}
}
