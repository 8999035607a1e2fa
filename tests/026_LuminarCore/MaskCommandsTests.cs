/*
 * Builds the mask clear, copy and paste models over a minimal container and checks when clear and
 * paste are enabled. The models are created before any document exists and still react to the
 * document set later. This shows they read the container's current document at each CanExecute
 * call. Clear turns on once that document has a masks service and a current layout. Paste stays
 * off until a copy has run.
 */
using System;
using System.Collections.Generic;
using Common.Core.Containers;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Managers.Layers;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Core.Services;
using Common.Infrastructure.Enums;
using Luminar.Core.Containers;
using Luminar.Core.Documents;
using Luminar.Core.Models.Mask;
using Luminar.Core.Storages;
using MiplWrapper;
using Tests.CommonCore;
using Xunit;

namespace Tests.LuminarCore
{
    /// <summary>
    /// The mask menu's commands as the editor's mask command manager makes them: over the container's
    /// current document and its masks service.
    /// </summary>
    public class MaskCommandsTests
    {
        /// <summary>
        /// Every base constructor argument is null. Only LuminarStorage is filled, because the test
        /// sets the current document through it.
        /// </summary>
        private sealed class Container : LuminarContainer
        {
            public Container() : base(null, null, null, null, null, null, null)
            {
                LuminarStorage = new LuminarStorage();
            }
        }

        /// <summary>
        /// Fixed-valued layout, used only to give the document a CurrentLayout.
        /// </summary>
        private sealed class Layout : ILayout
        {
            public uint ID => 1;
            public string Name => "Layer";
            public List<byte> Mask { get; set; }
            public double Opacity => 1;
            public MiplBlendMode BlendMode => default;
            public bool IsBlendModeChanged => false;
            public LayerEnabledEnum LayerEnabled => default;
            public Guid State => Guid.Empty;
            public Guid MaskState => Guid.Empty;
            public bool IsMaskCached => false;
            public Guid HistoryId => Guid.Empty;
            public bool IsHidden => false;
        }

        [Fact]
        public void PasteMask_IsOffUntilAMaskWasCopied_AndEveryMaskCommandNeedsALayout()
        {
            CoreTestEnvironment.Ensure();
            var container = new Container();
            var paste = new LuminarMaskPasteModel(container);
            var clear = new LuminarMaskClearModel(container);
            // With no current document, clear is off.
            Assert.False(clear.CanExecute());

            // The processing manager and image storage are passed to both the document and the
            // mask manager. The processing manager is disposed at the end of the test.
            var processing = new ProcessingManager(AppStorages.AppSettings.ProcessingSettings);
            var storage = new ImageStorage();
            var document = new LuminarImageDocument("document", processing, storage);
            var history = new HistoryService(new HistoryManager(null, null), document, null, null, null, null);
            document.MasksService = new MasksService(history, new MaskManager(processing, storage), new LayersManager(null, null, null, null));
            container.LuminarStorage.SetCurrentImageDocument(document);
            // A document that has a masks service but no current layout still leaves clear off.
            Assert.False(clear.CanExecute());

            document.CurrentLayout = new Layout();
            Assert.True(clear.CanExecute());
            // A layout alone is not enough for paste.
            Assert.False(paste.CanExecute());

            // Copy shows its effect only through paste turning on.
            new LuminarMaskCopyModel(container).Execute();

            Assert.True(paste.CanExecute());
            processing.Dispose();
        }
    }
}
