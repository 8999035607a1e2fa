/*
 * Runs gallery model updates on one worker task that reads an unbounded channel, and uses a
 * generation counter to discard work made obsolete by a newer replace. EnqueueReplace advances the
 * generation, cancels the token given to in-flight work, records the latest replace state and
 * enqueues a marker. Other writers call TryWrite with operations stamped from CurrentGeneration.
 * When the worker meets a marker it drains the channel, applies only the latest replace, then
 * replays the removes and current deltas it kept.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.EventArgs;
using Luminar.UI.Enums;
using Luminar.DAM.Gallery.Enums;

namespace Luminar.UI.Models;

/// <summary>
/// Coordinates gallery image model updates with a generation-based concurrency model.
/// All operations are processed in a single background thread via a shared channel.
/// Replace operations use "latest-wins" semantics: only the final state matters.
/// </summary>
internal sealed class GalleryRenderQueue : IDisposable
{
    private readonly Channel<GalleryRenderOperation> _channel;
    private readonly Task _worker;
    private readonly CancellationTokenSource _cts;
    private readonly GalleryModel _model;
    private readonly object _genLock = new object();

    private int _generation;
    private ReplaceState _latestReplaceState;
    /// <summary>
    /// Replaced on every new generation and linked to _cts, so disposing the queue also cancels it.
    /// It is read and swapped only under _genLock.
    /// </summary>
    private CancellationTokenSource _generationCts;

    private sealed class ReplaceState
    {
        public int Gen;
        public GalleryImagesUpdatedArgs Args;
    }

    public GalleryRenderQueue(GalleryModel model)
    {
        _model = model;
        _cts = new CancellationTokenSource();
        _channel = Channel.CreateUnbounded<GalleryRenderOperation>(new UnboundedChannelOptions
        {
            SingleReader = true,
            SingleWriter = false,
            AllowSynchronousContinuations = false
        });
        _generation = 0;
        _generationCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
        _worker = Task.Run(WorkerLoopAsync);
    }

    public int CurrentGeneration => Volatile.Read(ref _generation);

    public bool TryWrite(GalleryRenderOperation operation) =>
        _channel.Writer.TryWrite(operation);

    public void EnqueueReplace(GalleryImagesUpdatedArgs args)
    {
        lock (_genLock)
        {
            // NextGeneration takes _genLock again, which succeeds because Monitor locks are
            // reentrant. Holding the lock across the state update and the write keeps replace
            // markers in the channel in generation order.
            int gen = NextGeneration();
            Interlocked.Exchange(ref _latestReplaceState, new ReplaceState { Gen = gen, Args = args });
            _channel.Writer.TryWrite(GalleryRenderOperation.ForReplace(args, gen));
        }
    }

    private int NextGeneration()
    {
        int gen = Interlocked.Increment(ref _generation);

        lock (_genLock)
        {
            // Cancelling the old source signals every token GetGenerationToken handed out for the
            // previous generation, such as a delta that captured its token just before this call.
            _generationCts.Cancel();
            _generationCts.Dispose();
            _generationCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
        }

        return gen;
    }

    private async Task WorkerLoopAsync()
    {
        var stopToken = _cts.Token;

        while (await _channel.Reader.WaitToReadAsync(stopToken).ConfigureAwait(false))
        {
            while (_channel.Reader.TryRead(out var op))
            {
                if (op.Type == GalleryRenderType.Replace)
                {
                    // A marker carries no work of its own. If replaces for generations 4, 5 and 6
                    // are queued, reading marker 4 drains markers 5 and 6 and applies the
                    // generation 6 state once.
                    await ProcessReplaceCoalescedAsync().ConfigureAwait(false);
                    continue;
                }

                // Non-replace operations stamped with an older generation are skipped, except
                // removes, which go through the filtered stale-remove path.
                if (op.Generation != CurrentGeneration)
                {
                    if (op.Type == GalleryRenderType.Remove)
                    {
                        await ProcessStaleRemoveAsync(op).ConfigureAwait(false);
                    }
                    continue;
                }

                try
                {
                    var token = GetGenerationToken();
                    // The token is captured before the 50 ms delay, so a replace enqueued during
                    // the wait cancels it and ProcessDeltaAsync receives an already cancelled
                    // token.
                    await Task.Delay(50);
                    await Task.Yield();
                    await ProcessDeltaAsync(op, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) { }
                catch (Exception ex) { Log.Error(ex); }
            }
        }
    }

    private async Task ProcessReplaceCoalescedAsync()
    {
        // Draining discards older replaces and stale deltas, keeping removes and current-generation
        // deltas. The drain runs before the replace so that these are applied after the rebuild
        // and not lost.
        var pendingRemoves = DrainToLatestReplaceState();
        await ProcessLatestReplaceAsync().ConfigureAwait(false);
        foreach (var remove in pendingRemoves)
        {
            // The generation is checked again after the replace finishes, since another
            // EnqueueReplace may have advanced it. A kept delta that has become stale is dropped
            // unless it is a remove.
            if (remove.Generation != CurrentGeneration)
            {
                if (remove.Type == GalleryRenderType.Remove)
                    await ProcessStaleRemoveAsync(remove).ConfigureAwait(false);
            }
            else
            {
                try
                {
                    await ProcessDeltaAsync(remove, GetGenerationToken()).ConfigureAwait(false);
                }
                catch (OperationCanceledException) { }
                catch (Exception ex) { Log.Error(ex); }
            }
        }
    }

    private async Task ProcessLatestReplaceAsync()
    {
        var replaceState = Volatile.Read(ref _latestReplaceState);
        if (replaceState == null) return;
        // A recorded state whose generation is no longer current is skipped, because a newer
        // EnqueueReplace has advanced the counter and its marker applies the newer state.
        if (replaceState.Gen != CurrentGeneration) return;
        try
        {
            var token = GetGenerationToken();
            await _model.ProcessReplaceAsync(replaceState.Args, token).ConfigureAwait(false);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex) { Log.Error(ex); }
    }

    private async Task ProcessStaleRemoveAsync(GalleryRenderOperation operation)
    {
        var removedArgs = operation.RemovedArgs;
        // Only images the model reports as removed from the catalog pass the filter. If none pass,
        // nothing is dispatched.
        var filtered = _model.GetRemovedFromCatalogImages(removedArgs?.ImageModels);
        if (filtered.Count == 0) return;
        try
        {
            var filteredArgs = new GalleryImagesRemovedArgs(removedArgs.LuminarContainer, filtered, removedArgs.CatalogNode);
            // Stale removes use the queue-wide token, so a later generation change cannot cancel
            // them; only Dispose can.
            await _model.ProcessRemoveAsync(filteredArgs, _cts.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex) { Log.Error(ex); }
    }

    private List<GalleryRenderOperation> DrainToLatestReplaceState()
    {
        var removes = new List<GalleryRenderOperation>();
        while (_channel.Reader.TryRead(out var op))
        {
            // Removes are kept whatever their generation, and other non-replace operations are
            // kept only if they are current. Every replace marker read here is discarded because
            // the latest state is applied once.
            if (op.Type == GalleryRenderType.Remove
                || (op.Type != GalleryRenderType.Replace && op.Generation == CurrentGeneration))
            {
                removes.Add(op);
            }
        }
        return removes;
    }

    private Task ProcessDeltaAsync(GalleryRenderOperation operation, CancellationToken token)
    {
        return operation.Type switch
        {
            GalleryRenderType.Add        => _model.ProcessAddAsync(operation.AddedArgs, token),
            GalleryRenderType.AddToEnd   => _model.ProcessAddToEndAsync(operation.AddedToEndArgs, token),
            GalleryRenderType.Remove     => _model.ProcessRemoveAsync(operation.RemovedArgs, token),
            _ => Task.CompletedTask
        };
    }

    private CancellationToken GetGenerationToken()
    {
        lock (_genLock)
        {
            return _generationCts.Token;
        }
    }

    public void Dispose()
    {
        // Cancelling _cts first ends WaitToReadAsync in the worker and, through the link, the
        // current generation token. Completing the writer makes later TryWrite calls return false.
        _cts.Cancel();
        _channel.Writer.TryComplete();
        try
        {
            // Waits up to two seconds for the worker. The cancellation exception the worker ends
            // with, or a timeout, is ignored, and disposal continues.
            _worker.Wait(2000);
        }
        catch { }
        lock (_genLock)
        {
            _generationCts.Cancel();
            _generationCts.Dispose();
        }
        _cts.Dispose();
    }
}
