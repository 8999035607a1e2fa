/*
 * Serialises gallery render work onto one background worker that reads an unbounded channel, so
 * model updates run one at a time in arrival order. EnqueueReplace raises a shared generation
 * number and cancels the token held by running work. The worker skips deltas stamped with an older
 * generation, and on a replace it discards queued replaces and stale entries so only the newest
 * replace renders.
 */
using System.Threading;
using System.Threading.Channels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Gallery.Enums;

namespace Luminar.DAM.Gallery.Models;

/// <summary>
/// Only the args property matching Type is set, by the factory that built it; Generation is
/// compared with CurrentGeneration before the operation runs.
/// </summary>
internal sealed class GalleryRenderOperation
{
    public GalleryRenderType Type { get; }
    public GalleryImagesUpdatedArgs UpdatedArgs { get; set; }
    public GalleryImagesAddedArgs AddedArgs { get; set; }
    public GalleryImagesAddedToEndArgs AddedToEndArgs { get; set; }
    public GalleryImagesRemovedArgs RemovedArgs { get; set; }
    public int Generation { get; }

    private GalleryRenderOperation(GalleryRenderType type, int generation)
    {
        Type = type;
        Generation = generation;
    }

    public static GalleryRenderOperation ForReplace(GalleryImagesUpdatedArgs args, int gen)
        => new(GalleryRenderType.Replace, gen) { UpdatedArgs = args };

    public static GalleryRenderOperation ForAdd(GalleryImagesAddedArgs args, int gen) => new(GalleryRenderType.Add, gen) { AddedArgs = args };

    public static GalleryRenderOperation ForAddToEnd(GalleryImagesAddedToEndArgs args, int gen) => new(GalleryRenderType.AddToEnd, gen) { AddedToEndArgs = args };

    public static GalleryRenderOperation ForRemove(GalleryImagesRemovedArgs args, int gen) => new(GalleryRenderType.Remove, gen) { RemovedArgs = args };
}

internal sealed class GalleryRenderQueue : IDisposable
{
    /// <summary>
    /// Pairs a replace request with the generation it created; it is swapped as one object so the
    /// worker never mixes one request's generation with another's args.
    /// </summary>
    private sealed class ReplaceState
    {
        public int Gen;
        public GalleryImagesUpdatedArgs Args;
    }
    
    private readonly Channel<GalleryRenderOperation> _channel;
    private readonly Task _worker;
    private readonly GalleryModel _model;
    private readonly CancellationTokenSource _cts = new();
    private int _generation;
    private readonly object _genLock = new();
    private ReplaceState _latestReplaceState;
    /// <summary>
    /// Linked to _cts, so Dispose cancelling _cts also cancels it; replaced on each new generation,
    /// always under _genLock.
    /// </summary>
    private CancellationTokenSource _generationCts;

    public GalleryRenderQueue(GalleryModel model)
    {
        _model = model;

        // SingleReader matches the one worker loop; AllowSynchronousContinuations false keeps a
        // writer's TryWrite from running the worker's continuation inline on the writer's thread.
        var options = new UnboundedChannelOptions
        {
            SingleReader = true,
            SingleWriter = false,
            AllowSynchronousContinuations = false,
        };

        _channel = Channel.CreateUnbounded<GalleryRenderOperation>(options);
        _generation = 0;
        _generationCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
        _worker = Task.Run(WorkerLoopAsync);
    }

    public int CurrentGeneration => Volatile.Read(ref _generation);

    /// <summary>
    /// Does not advance the generation; an operation whose stamp differs from CurrentGeneration
    /// when read is dropped.
    /// </summary>
    public bool TryWrite(GalleryRenderOperation operation) => _channel.Writer.TryWrite(operation);

    public void EnqueueReplace(GalleryImagesUpdatedArgs args)
    {
        var gen = NextGeneration();
        // Recorded before the write so that when the worker reads this operation the state is
        // already at least this new.
        Interlocked.Exchange(ref _latestReplaceState, new ReplaceState { Gen = gen, Args = args });
        _channel.Writer.TryWrite(GalleryRenderOperation.ForReplace(args, gen));
    }

    private int NextGeneration()
    {
        var gen = Interlocked.Increment(ref _generation);
        lock (_genLock)
        {
            // For example, going from generation 3 to 4 cancels the token a running generation-3
            // Add holds, and queued generation-3 deltas are then skipped.
            _generationCts.Cancel();
            _generationCts.Dispose();
            _generationCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
        }
        return gen;
    }

    private async Task WorkerLoopAsync()
    {
        var stopToken = _cts.Token;
        while (true)
        {
            while (_channel.Reader.TryRead(out var op))
            {
                if (op.Type == GalleryRenderType.Replace)
                {
                    await ProcessReplaceCoalescedAsync().ConfigureAwait(false);
                    continue;
                }
                if (op.Generation != CurrentGeneration)
                    continue;
                
                try
                {
                    var token = GetGenerationToken();
                    // The pause ignores the token, so a replace enqueued during it hands
                    // ProcessDeltaAsync an already cancelled token.
                    await Task.Delay(50);
                    await Task.Yield();

                    await ProcessDeltaAsync(op, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) { }
                catch (Exception) { }
            }
            // Returns false once the writer is completed and the buffer is empty, ending the loop;
            // cancelling _cts instead ends the wait with OperationCanceledException.
            if (!await _channel.Reader.WaitToReadAsync(stopToken).ConfigureAwait(false))
                break;
        }
    }

    private async Task ProcessReplaceCoalescedAsync()
    {
        DrainToLatestReplaceState();
        var state = Volatile.Read(ref _latestReplaceState);
        // A null state or one older than CurrentGeneration has been superseded by a newer request.
        if (state is null || state.Gen != CurrentGeneration)
            return;
        try
        {
            var token = GetGenerationToken();
            await _model.ProcessReplaceAsync(state.Args, token).ConfigureAwait(false);
        }
        catch (OperationCanceledException) { }
        catch (Exception) { }
    }

    private void DrainToLatestReplaceState()
    {
        while (_channel.Reader.TryPeek(out var op))
        {
            // Stops at the first current-generation delta so that delta still runs after the
            // replace.
            if (op.Type != GalleryRenderType.Replace && op.Generation == CurrentGeneration)
                break;
            _channel.Reader.TryRead(out _);
        }
    }

    private Task ProcessDeltaAsync(GalleryRenderOperation operation, CancellationToken token)
    {
        switch (operation.Type)
        {
            case GalleryRenderType.Add:
                return _model.ProcessAddAsync(operation.AddedArgs, token);

            case GalleryRenderType.AddToEnd:
                return _model.ProcessAddToEndAsync(operation.AddedToEndArgs, token);

            case GalleryRenderType.Remove:
                return _model.ProcessRemoveAsync(operation.RemovedArgs, token);

            default:
                return Task.CompletedTask;
        }
    }

    private CancellationToken GetGenerationToken()
    {
        // Read under the lock so it never sees the source while NextGeneration is swapping it.
        lock (_genLock)
            return _generationCts.Token;
    }

    public void Dispose()
    {
        _cts.Cancel();
        _channel.Writer.TryComplete();
        // Waits at most two seconds, and any exception from the worker is swallowed.
        try { _worker.Wait(2000); } catch { }
        lock (_genLock)
        {
            _generationCts.Cancel();
            _generationCts.Dispose();
        }
        _cts.Dispose();
    }
}
