/*
 * Runs a batch of uploads through a semaphore and collects the returned ids by item index.
 * PrintingUploadResult carries the ids and an export-error flag back to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Luminar.DAM.Core.Exceptions;

namespace Luminar.DAM.Core.Models.Export;

// Uploads a batch with bounded concurrency; the first failure cancels the remaining uploads.
// `onItemUploaded` fires once per item on success only.
internal static class PrintingUploadQueue
{
	public static async Task<string[]> UploadAsync<T>(
		IReadOnlyList<T> items,
		Func<T, CancellationToken, Task<string>> upload,
		int maxConcurrentUploads,
		Action onItemUploaded,
		CancellationToken token
		)
	{
		// Indexed like items, so ids keep input order whatever the completion order.
		var imageIds = new string[items.Count];

		using var uploadCts = CancellationTokenSource.CreateLinkedTokenSource(token);
		using var slots = new SemaphoreSlim(maxConcurrentUploads);

		Exception firstError = null;

		async Task UploadItemAsync(int index)
		{
			// Waiting happens outside the try, so an item cancelled before it gets a slot releases
			// none.
			await slots.WaitAsync(uploadCts.Token).ConfigureAwait(false);

			try
			{
				imageIds[index] = await upload(items[index], uploadCts.Token).ConfigureAwait(false);
			}
			catch (Exception exception) when (!uploadCts.IsCancellationRequested)
			{
				Interlocked.CompareExchange(ref firstError, exception, null);

				uploadCts.Cancel();

				throw;
			}
			finally
			{
				slots.Release();
			}

			onItemUploaded?.Invoke();
		}

		var uploadTasks = Enumerable.Range(0, items.Count).Select(UploadItemAsync).ToList();

		try
		{
			await Task.WhenAll(uploadTasks).ConfigureAwait(false);
		}
		catch (Exception exception) when (!token.IsCancellationRequested)
		{
			// firstError is preferred because WhenAll may surface another item's cancellation
			// first; caller cancellation is not wrapped.
			throw new WebUploadException("Failed to upload photos for lab printing", firstError ?? exception);
		}

		return imageIds;
	}
}

public class PrintingUploadResult
{
	public bool HasExportErrors { get; set; }

	public List<string> ImageIds { get; } = [];
}
