/*
 * Declares the manager that queues processing operations and renders by target: main, all-main,
 * fit-to-screen, zoom, low, clone-and-stamp and erase. Single operations, batches and waitable
 * operations go in through Enqueue methods, and renders through AddRender methods that return an
 * IRenderResult task. Clone-and-stamp and erase each pair an Enter call, which takes its own
 * IProcessing, with an Exit call. Events on the base interface announce render start and finish,
 * failed operations, stopped processings and image load state.
 */
using Common.Core.DataModels;
using Common.Core.DataModels.History;
using Common.Core.Interfaces.History;
using Common.Core.Operations;
using Common.Core.Processing;
using Common.Infrastructure.Enums;
using MiplWrapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Common.Core.Interfaces
{
	/// <summary>
	/// Only the events and render clearing, without the queueing members below.
	/// </summary>
	public interface IProcessingManagerBase
	{
		event Action<IRenderSetting> RenderStarted;
		event Action<IRenderResult> RenderFinished;
		/// <summary>
		/// The failure is passed with its exception, a file name and the model, typed here as
		/// IDisposable.
		/// </summary>
		event Action<IPropagateExceptionEventArgs<IDisposable>> OperationFailed;
		event Action AllProcessingsStopped;
		event Action ImageLoadStateChanged;

		void ClearRender();
	}

	public interface IProcessingManager : IDisposable, IProcessingManagerBase
	{
		void EnqueueOperationAllMain(ProcessingOperation operation);
		void EnqueueOperationFitToScreen(ProcessingOperation operation);
		/// <summary>
		/// Waitable variants return a Task that completes with the operation's T, so callers can
		/// await work put on that queue.
		/// </summary>
		Task<T> EnqueueOperationFitToScreenAsync<T>(ProcessingOperationWaitable<T> operation);
		void EnqueueOperationZoomAsync(ProcessingOperation operation);
		Task<T> EnqueueOperationZoomAsync<T>(ProcessingOperationWaitable<T> operation);
		void EnqueueOperationLow(ProcessingOperation operation);
		Task<T> EnqueueOperationLowAsync<T>(ProcessingOperationWaitable<T> operation);
		void EnqueueOperationCloneAndStamp(ProcessingOperation operation);
		Task<T> EnqueueOperationCloneAndStampAsync<T>(ProcessingOperationWaitable<T> operation);
		void EnqueueOperationsAllMain(IEnumerable<ProcessingOperation> operations);
		void EnqueueOperationsZoom(IEnumerable<ProcessingOperation> operations);
		void EnqueueOperationsLow(IEnumerable<ProcessingOperation> operations);
		void EnqueueOperationsCloneAndStamp(IEnumerable<ProcessingOperation> operations);
		void EnqueueOperationErase(ProcessingOperation operation);
		Task<T> EnqueueOperationEraseAsync<T>(ProcessingOperationWaitable<T> operation);
		void EnqueueOperationsErase(IEnumerable<ProcessingOperation> operations);

		void EnqueueOperationMain(ProcessingOperation operation);
		Task<T> EnqueueOperationMainAsync<T>(ProcessingOperationWaitable<T> operation);

		void StartAddRenderOperations();
		void StopAddRenderOperations();
		Task<IRenderResult> AddRenderOperationLowAsync(RenderSetting renderSetting);

		Task<IRenderResult> AddRenderOperationZoomAsync(RenderSetting renderSetting, bool isForceRender = false);
		Task<IRenderResult> AddRenderOperationFitToScreenAsync(RenderSetting renderSetting);

		Task<IRenderResult> AddRenderOperationCloneAndStampAsync(RenderSetting renderSetting);
		Task<IRenderResult> AddRenderOperationEraseAsync(RenderSetting renderSetting);

		/// <summary>
		/// Renders with the IProcessing passed in, such as one made by CreateCopyProcessing or
		/// CloneProcessingForAnotherProcessor.
		/// </summary>
		Task<IRenderResult> AddRenderOperationCopyProcessingAsync(IProcessing processing, RenderSetting renderSetting);

		void IsRenderZoom(bool isRenderZoom);

		/// <summary>
		/// Mask display is switched per layout identifier, separately for the zoom and erase
		/// renders.
		/// </summary>
		void SetRenderMaskZoom(uint idLayout, bool isRenderMask);
		void SetRenderMaskErase(uint idLayout, bool isRenderMask);
		void EnterCloneAndStampMode(IProcessing cloneAndStampProcessing);
		void ExitCloneAndStampMode();
		void EnterEraseMode(IProcessing eraseProcessing);
		void ExitEraseMode();

		void StopProcessings();
		void RegisterProcessing(IProcessing processing);
		void UnregisterProcessing(IProcessing processing);

		/// <summary>
		/// Makes a further processing from an extended one, for a given processing type and
		/// settings; the clone method below takes settings only.
		/// </summary>
		IProcessing CreateCopyProcessing(IProcessingExtended processing, ProcessingTypeEnum type, DataModels.ProcessingSettings settings);

		/// <summary>
		/// Unlike the RenderFinished event, this handler is tied to one processing type.
		/// </summary>
		void SubscribeOnRenderFinished(Action<IRenderResult> renderFinished, ProcessingTypeEnum processingType);

		/// <summary>
		/// Создает клона процессинга с указными параметрами ProcessingSettings
		/// </summary>
		IProcessing CloneProcessingForAnotherProcessor(IProcessingExtended processing, ProcessingSettings settings);
	}

	/// <summary>
	/// The output of one render: original, current and preview images, histograms, the processing
	/// type and render kind that produced it, and the RenderID naming that render.
	/// </summary>
	public interface IRenderResult
	{
		ImageVary ImageOriginal { get; set; }
		ImageVary ImageCurrent { get; set; }
		ImageVary ImagePreview { get; set; }
		HistogramImages HistogramImages { get; set; }

		ProcessingTypeEnum ProcessingType { get; set; }
		ProcessingRenderEnum ProcessingRender { get; set; }

		long RenderID { get; }
	}

	public interface IRenderSetting
	{
		ProcessingRenderEnum ProcessingRender { get; set; }
		System.Drawing.Size ImageResultSize { get; set; }
		Common.Infrastructure.Models.FlipRotate.FlipRotateInfo FlipRotateInfo { get; }
	}

	/// <summary>
	/// Exception payload carrying the failed file name and the model involved.
	/// </summary>
	public interface IPropagateExceptionEventArgs<T>
	{
		string FileName { get; set; }
		Exception Exception { get; set; }
		T Model { get; set; }
	}
}
