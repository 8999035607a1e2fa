/*
 * Disposable manager for prompt-based image search. It is started through StartSmartSearchInit,
 * indexes the images added to it, and answers Search with a list of searchable images. Its flags
 * and events follow initialization and indexing progress.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Luminar.DAM.Core.Models;
using MiplWrapper;

namespace Luminar.DAM.Core.Interfaces
{
    public interface ISmartSearchManager : IDisposable
    {
        bool IsAlive { get; }
        bool IsInit { get; }
        bool IsIndexing { get; }
        int ImagesCount { get; }
        int SmartSearchVersion { get; }

        event Action IndexationStart;
        event Action<double> IndexationProgress;
        event Action IndexationFinish;
        event Action ModelsInitialized;

        /// <summary>
        /// Runs an action while indexing is paused, whereas StopAndWaitIndexationAsync stops
        /// indexing and lets the caller await the stop.
        /// </summary>
        void ExecuteWithPausedIndexation(Action action);
        void StopIndexation();
        Task StopAndWaitIndexationAsync();
        void StartSmartSearchInit();
        void AddImage(IDAMImageModel image);
        void AddImages(IEnumerable<IDAMImageModel> images);
        void RemoveImage(IDAMImageModel image);
        void RemoveImages(IEnumerable<IDAMImageModel> images);

        bool CheckSmartSearchDBExists();
        void ResetIndexedImages(IEnumerable<IDAMImageModel> images);
        List<MiplSearchableImage> Search(string prompt);
    }
}
