/*
 * Loads an image into a document as a base image layer and an adjustment layer that carries a
 * filter group, and refreshes the document's original when the image load state changes. During
 * loading, the layer changes and the optional swap to a middle image happen inside one BeginUpdate
 * batch. A new document then waits for its render before the load state is stored. On a load-state
 * change, the image info is recomputed from the base layer, the state is stored, and the base
 * layer's image data replaces the original and is rendered.
 */
using Common.Core.Controllers;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using MiplWrapper;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Core.Managers.Layers
{
    /// <summary>
    /// Менеджер работы со слоями. Для Aurora
    /// </summary>
    public class AuroraLayersManager : LayersManager
    {
        private UIController _uiController;

        public AuroraLayersManager(UIController uiController, IBindManager bindManager) : base(uiController, bindManager, null, null)
        {
            // The base constructor has already received uiController before this null check runs.
            _uiController = uiController ?? throw new System.NullReferenceException();
        }

        public override async Task<ILayer> LoadImageWaitRenderAsync(IImageDocument document, string cacheNameImageFile, string layerName, MiplImageData middleImage, bool isNewDocument, CancellationToken cancellationToken)
        {
            BeginUpdate();
            AddInitialImageLayer(document, cacheNameImageFile, layerName, true);

            if (middleImage != null)
                ChangeOriginal(document, middleImage);

            var adjustmentLayer = AddInitialAdjustmentLayer(document);
            CreateFilterGroup(document, adjustmentLayer);

            // Only a new document awaits its render inside this method.
            if (isNewDocument)
                await EndUpdateWaitRenderAsync(document, cancellationToken);

            // The load state is read from the original after any awaited render, so the stored
            // state matches the original at that point.
            document.ImageStorage.ImageState.SetImageLoadState((ImageLoadState)document.Original.GetLoadState());

            return adjustmentLayer;
        }

        public override void UpdateImageOnLoadStateChanged(IImageDocument document)
        {
            var state = (ImageLoadState)document.Original.GetLoadState();
            UpdateImageInfo(document, state, CancellationToken.None);

            document.ImageStorage.ImageState.SetImageLoadState(state);

            UpdateOriginal(document);
        }

        private void UpdateImageInfo(IImageDocument document, ImageLoadState state, CancellationToken token)
        {
            var layerBase = document.Layers.FirstOrDefault(l => l.IsBaseLayer);
            // With no base layer, null is passed on to GetImageInfo.
            state.ImageInfo = document.ImageStorage.GetImageInfo(layerBase, token);
        }

        private void UpdateOriginal(IImageDocument document)
        {
            var layerBase = document.Layers.FirstOrDefault(l => l.IsBaseLayer);
            var newSource = layerBase?.ImageSource.GetImageData();
            // A missing base layer or missing image data returns before BeginUpdate, so no batch
            // is opened and nothing renders.
            if (newSource == null)
                return;

            BeginUpdate();
            ChangeOriginal(document, newSource);

            EndUpdateRenderOriginal(document);
        }
    }
}
