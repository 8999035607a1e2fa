using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.CommandManagers;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Unity;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Copy, paste, sync and reset of the edits (the current history state) between the gallery's
    /// images, in the current catalogue; handles the gallery commands of the same names. A pasted
    /// state is a new state of the target image, made current and written to the catalogue. The
    /// commands return at once: what follows the catalogue's writes comes back to the caller's (the
    /// UI) thread, where the loader that opens images opens the editor's image again.
    /// </summary>
    public class AdjustmentManager : IAdjustmentManager
    {
        private readonly MainContainer _mainContainer;
        private readonly GalleryManager _galleryManager;
        private readonly IImageComposerCreator _composerCreator;
        private readonly DAMLoader _loader;

        private IDBImageStateWrapper _copiedState;
        private IDAMImageModel _copiedFrom;

        public AdjustmentManager(MainContainer mainContainer, GalleryManager galleryManager, IImageComposerCreator composerCreator, DAMLoader loader)
        {
            _mainContainer = mainContainer;
            _galleryManager = galleryManager;
            _composerCreator = composerCreator;
            _loader = loader;

            GalleryCommandManager commands = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().GalleryCommands;
            commands.CopyAdjustment.ActionExecute = CopyAdjustmentFromSelectedImage;
            commands.CopyAdjustment.FunctionCanExecute = () => _galleryManager.CurrentSelectedModel != null;
            commands.PasteAdjustment.ActionExecute = () => PasteAdjustments(CancellationToken.None);
            commands.PasteAdjustment.FunctionCanExecute = CanPasteAdjustment;
            commands.SyncAdjustment.ActionExecute = () => SyncAdjustments(CancellationToken.None);
            commands.SyncAdjustment.FunctionCanExecute = CanSyncAdjustment;
            commands.ResetAdjustment.ActionExecute = () => ResetAdjustmentAsync(CancellationToken.None).DontAwait();
            commands.ResetAdjustment.FunctionCanExecute = CanResetAdjustment;
        }

        /// <summary>
        /// The engine's state version of the copied edits.
        /// </summary>
        public string MiplStateVersion => _copiedState?.StateVersion;

        public event Action CurrentImageStateUpdated;

        public void CopyAdjustmentFromSelectedImage()
        {
            _copiedFrom = _galleryManager.CurrentSelectedModel;
            _copiedState = _copiedFrom?.CurrentState;
        }

        public bool CanPasteAdjustment() => _copiedState != null && GetTargets(_copiedFrom).Any();

        public bool CanSyncAdjustment() => _galleryManager.CurrentSelectedModel?.CurrentState != null && GetTargets(_galleryManager.CurrentSelectedModel).Any();

        public bool CanResetAdjustment() => GetTargets(null).Any(x => !x.IsOriginalState);

        /// <summary>
        /// Gives the copied edits to the selected images other than the one they were copied from.
        /// </summary>
        public void PasteAdjustments(CancellationToken token)
        {
            if (_copiedState != null)
            {
                AddStatesToImagesAsync(GetTargets(_copiedFrom).ToDictionary(x => x, _ => _copiedState), token).DontAwaitLogError();
            }
        }

        /// <summary>
        /// Gives the current image's edits to the other selected images.
        /// </summary>
        public void SyncAdjustments(CancellationToken token)
        {
            IDAMImageModel source = _galleryManager.CurrentSelectedModel;
            if (source?.CurrentState != null)
            {
                AddStatesToImagesAsync(GetTargets(source).ToDictionary(x => x, _ => source.CurrentState), token).DontAwaitLogError();
            }
        }

        /// <summary>
        /// Takes the selected images back to their original state, the first of their states.
        /// </summary>
        public async Task ResetAdjustmentAsync(CancellationToken token)
        {
            List<IDAMImageModel> images = GetTargets(null).Where(x => !x.IsOriginalState).ToList();
            foreach (IDAMImageModel image in images)
            {
                token.ThrowIfCancellationRequested();
                IDBImageStateWrapper original = image.States.FirstOrDefault(x => x.IsOriginal);
                image.SetCurrentState(new ImageStateArgs(original, false, true));
                if (original != null)
                {
                    await _mainContainer.Current.DBManager.SetImageStatesAsync(image, image.States, image.States.IndexOf(original));
                }
            }
            await CurrentImageUpdateAsync(images);
            Common.Infrastructure.Logics.EventContainer.EventInstance.EventAggregator.GetEvent<DAMEvents.AdjustmentReset>().Publish();
        }

        /// <summary>
        /// The image open in the editor, when it is among the images given, is opened again with its
        /// new current state.
        /// </summary>
        public Task CurrentImageUpdateAsync(IList<IDAMImageModel> images)
        {
            IDAMImageModel open = images.FirstOrDefault(x => _composerCreator?.IsImageLoaded(x) == true);
            if (open != null)
            {
                _loader.Reload(open);
                CurrentImageStateUpdated?.Invoke();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each image gets a copy of its state as a new state, made current. Once written, the
        /// images that were unedited are told as edited for the first time.
        /// </summary>
        public async Task AddStatesToImagesAsync(Dictionary<IDAMImageModel, IDBImageStateWrapper> imagesStates, CancellationToken cancellationToken)
        {
            List<IDAMImageModel> firstEdited = imagesStates.Keys.Where(x => x.IsOriginalState).ToList();
            foreach (KeyValuePair<IDAMImageModel, IDBImageStateWrapper> pair in imagesStates)
            {
                cancellationToken.ThrowIfCancellationRequested();
                IDBImageStateWrapper source = pair.Value;
                IDBImageStateWrapper state = await _mainContainer.Current.DBManager.CreateImageStateAsync(source.Name, source.Data, source.Hash, Guid.NewGuid().ToString(),
                    false, source.StateVersion, source.CropInfo, source.ImageOrientation, null);
                IDAMImageModel image = pair.Key;
                image.AddStates(state.ToSingleItemList());
                image.SetCurrentState(new ImageStateArgs(state, false, true));
                await _mainContainer.Current.DBManager.SetImageStatesAsync(image, image.States, image.States.Count - 1);
            }
            ImageModelEventsGroup events = IOContainer.Instance.Resolve<IEventMediatorContainer>().GetEvents<ImageModelEventsGroup>();
            firstEdited.ForEach(x => events.ImageFirstlyChanged.Push(x));
            await CurrentImageUpdateAsync(imagesStates.Keys.ToList());
        }

        /// <summary>
        /// The selected images (the current image when none is selected) but the one given.
        /// </summary>
        private List<IDAMImageModel> GetTargets(IDAMImageModel except)
        {
            List<IDAMImageModel> images = _galleryManager.GetMultiselectedImageModels();
            if (images.Count == 0 && _galleryManager.CurrentSelectedModel != null)
            {
                images.Add(_galleryManager.CurrentSelectedModel);
            }
            return images.Where(x => x != except).ToList();
        }
    }
}
