/*
 * Generates preset preview images with a PresetPreviewGenerator that is created lazily and stored
 * on the current image composer. Batch generation runs on a background task, processing at most
 * two templates at a time, with GenerationStarted and GenerationFinished bracketing the run.
 * Single-preset generation first waits for a composer if none exists, sharing one
 * TaskCompletionSource among all waiters under a lock, completed either by the storage's
 * ComposerInit event or at once if a composer appeared meanwhile. It then proceeds only if the
 * composer belongs to the requested image.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.ImageProcessing.Factories;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics.Loggers;
using Common.ImageProcessing.Primitives;
using Common.Core.Interfaces;
using Common.PresetsList.Models.Interfaces;
using Luminar5.Core.Templates.Interfaces;
using Luminar5.Core.Templates.Models;
using ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;

namespace Luminar5.Core.ImageProcessing
{
    public class PresetPreviewComposerCreator : IPresetPreviewComposerCreator
    {
        private readonly IComposerFactory _composerFactory;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IRenderManager _renderManager;
        /// <summary>
        /// Non-null only while a wait for composer init is pending; all concurrent waiters share
        /// it, and it is read and replaced only under _initLock.
        /// </summary>
        private TaskCompletionSource<bool> _initTaskSource;
        private readonly object _initLock = new object();

        public PresetPreviewComposerCreator(IComposerFactory composerFactory,
            IImageComposerStorage composerStorage,
            IRenderManager renderManager)
        {
            _composerFactory = composerFactory;
            _composerStorage = composerStorage;
            _renderManager = renderManager;
        }

        /// <summary>
        /// Returns at once; if no composer exists there is no generator and nothing is scheduled.
        /// </summary>
        public void GeneratePreviews(IReadOnlyCollection<INewTemplateModel> templateModels, Action previewGenerated,
            CancellationToken token)
        {
            var presetPreviewGenerator = GetPresetPreviewGenerator();
            if (presetPreviewGenerator != null)
            {
                // Passing the token to Task.Run means a cancellation before start skips the body,
                // and NotOnCanceled then skips GenerationFinished too, so Started and Finished
                // stay paired.
                Task.Run(() =>
                {
                    presetPreviewGenerator.GenerationStarted();

                    try
                    {
                        // Cancellation stops new templates from starting and surfaces as
                        // OperationCanceledException, caught below; previewGenerated is called
                        // from worker threads.
                        Parallel.ForEach(
                            templateModels,
                            new ParallelOptions
                            {
                                MaxDegreeOfParallelism = 2,
                                CancellationToken = token
                            },
                            templateModel =>
                            {
                                // A TaskCanceledException from one template is swallowed and
                                // previewGenerated is still invoked for that template.
                                try
                                {
                                    templateModel.GeneratePreview(presetPreviewGenerator, token);
                                }
                                catch (TaskCanceledException)
                                {
                                }

                                previewGenerated?.Invoke();
                            });
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        // Any other failure ends the whole batch and is only logged, so the task
                        // completes normally and the continuation still calls GenerationFinished.
                        Log.Error($"Error occured during presets preview generation", e);
                    }
                }, token).ContinueWith(task => { presetPreviewGenerator.GenerationFinished(); },
                    TaskContinuationOptions.NotOnCanceled);
            }
        }

        /// <summary>
        /// Returns the pending wait if one exists; otherwise creates it and subscribes to
        /// ComposerInit.
        /// </summary>
        private Task<bool> WaitForComposerInitAsync()
        {
            lock (_initLock)
            {
                if (_initTaskSource != null)
                {
                    return _initTaskSource.Task;
                }

                // Continuations run asynchronously so awaiting callers do not resume inline inside
                // OnComposerInit while it holds the lock.
                _initTaskSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                _composerStorage.ComposerInit += OnComposerInit;

                var initTask = _initTaskSource.Task;
                // The composer may have finished init before the handler was attached.
                if (_composerStorage.CurrentImageComposer != null)
                {
                    _composerStorage.ComposerInit -= OnComposerInit;
                    // Completes with true and resets the source so the next call starts a fresh
                    // wait.
                    _initTaskSource.TrySetResult(true);
                    _initTaskSource = null;
                }

                return initTask;
            }
        }

        public async Task GeneratePreviewAsync(
            string imageGuid,
            INewPresetItemModel presetModel,
            PresetSettings presetSettings,
            Action previewGenerated,
            CancellationToken token)
        {
            if (_composerStorage.CurrentImageComposer == null)
            {
                var initTask = WaitForComposerInitAsync();
                // The delay task finishes only when the token is cancelled, so this returns
                // quietly on cancellation without awaiting init.
                if (initTask != await Task.WhenAny(initTask, Task.Delay(Timeout.Infinite, token)))
                {
                    return;
                }

                var success = await initTask;
                if (!success)
                {
                    return;
                }
            }

            // Skips requests for another image; if init reported success but no composer is
            // current, the generator lookup below returns null and the method ends.
            if (imageGuid != _composerStorage.CurrentImageComposer?.ImageGuid)
            {
                return;
            }

            var presetPreviewGenerator = GetPresetPreviewGenerator();
            if (presetPreviewGenerator == null || presetModel == null)
            {
                return;
            }

            // The finally block guarantees GenerationFinished after GenerationStarted, even on
            // cancellation or error.
            presetPreviewGenerator.GenerationStarted();
            try
            {
                presetModel.GeneratePreview(presetPreviewGenerator, presetSettings, token, true);
                previewGenerated?.Invoke();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Log.Error("Error occurred during presets preview generation", e);
            }
            finally
            {
                presetPreviewGenerator.GenerationFinished();
            }
        }

        /// <summary>
        /// Wraps the static preset adjustment so any exception is logged and reported as false.
        /// </summary>
        public bool AdjustPresetToInternalReference(string initialPresetFile, string adjustedPresetFile, string imageId)
        {
            try
            {
                return global::ImageProcessing.PresetPreviewComposer.AdjustPresetToInternalReference(initialPresetFile,
                    adjustedPresetFile, imageId);
            }
            catch (Exception e)
            {
                Log.Error($"Error when adjusting preset to internal reference", e);
                return false;
            }
        }

        /// <summary>
        /// Unsubscribes before taking the lock, then completes the shared wait with the reported
        /// result and clears it so later waits start afresh.
        /// </summary>
        private void OnComposerInit(bool success)
        {
            _composerStorage.ComposerInit -= OnComposerInit;

            lock (_initLock)
            {
                _initTaskSource?.TrySetResult(success);
                _initTaskSource = null;
            }
        }

        /// <summary>
        /// Reuses the generator stored on the composer, creating and storing one on first use;
        /// returns null when no composer exists.
        /// </summary>
        private IPresetPreviewGenerator GetPresetPreviewGenerator()
        {
            var composer = _composerStorage.CurrentImageComposer;
            var presetPreviewGenerator = composer?.PresetPreviewGenerator;
            if (composer != null && presetPreviewGenerator == null)
            {
                presetPreviewGenerator = new PresetPreviewGenerator(_composerFactory, composer, _renderManager);
                composer.PresetPreviewGenerator = presetPreviewGenerator;
            }

            return presetPreviewGenerator;
        }
    }
}
