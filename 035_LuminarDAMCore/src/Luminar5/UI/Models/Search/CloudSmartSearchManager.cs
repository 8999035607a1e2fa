/*
 * Reports smart search as never alive, initialised or indexing, with zero images and version 0.
 * Its events are declared but never raised, and every member apart from the three below does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using MiplWrapper;

namespace Luminar5.UI.Models.Search;

/// <summary>
/// No-op implementation of <see cref="ISmartSearchManager"/>.
/// </summary>
internal sealed class CloudSmartSearchManager : ISmartSearchManager, IDisposable
{
    public bool IsAlive => false;

    public bool IsInit => false;

    public bool IsIndexing => false;

    public int ImagesCount => 0;

    public int SmartSearchVersion => 0;

    public event Action? IndexationStart;

    public event Action<double>? IndexationProgress;

    public event Action? IndexationFinish;

    public event Action? ModelsInitialized;

    public void ExecuteWithPausedIndexation(Action action)
    {
        // The action still runs, so callers that wrap work in a pause behave the same as with real
        // indexing.
        action?.Invoke();
    }

    public void StopIndexation()
    {
    }

    public Task StopAndWaitIndexationAsync()
    {
        return Task.CompletedTask;
    }

    public void StartSmartSearchInit()
    {
    }

    public void AddImage(IDAMImageModel image)
    {
    }

    public void AddImages(IEnumerable<IDAMImageModel> images)
    {
    }

    public void RemoveImage(IDAMImageModel image)
    {
    }

    public void RemoveImages(IEnumerable<IDAMImageModel> images)
    {
    }

    public bool CheckSmartSearchDBExists()
    {
        // Always reports that no database exists.
        return false;
    }

    public void ResetIndexedImages(IEnumerable<IDAMImageModel> images)
    {
    }

    public List<MiplSearchableImage> Search(string prompt)
    {
        // A fresh empty list is returned on each call, never null.
        return new List<MiplSearchableImage>();
    }

    public void Dispose()
    {
    }
}
