/*
 * Tests the base composer and the base layer on Moq subclasses built with CallBase true, so the
 * base implementations run. Their non-public Raise methods are called through reflection. The
 * composer must keep images raised before anyone subscribes as its initial images, dispose only
 * once, and stay silent about state after Dispose. The layer must report the tool and edit
 * statuses with their own processing types.
 */
using System;
using System.Reflection;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Moq;
using Moq.Protected;
using Xunit;

namespace Tests.CommonImageProcessing
{
    public class BaseClassesTests
    {
        /// <summary>
        /// The method is looked up on the base type that declares it; Invoke passes args in order
        /// to target.
        /// </summary>
        private static void Raise(object target, Type type, string method, params object[] args)
        {
            type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        [Fact]
        public void Composer_KeepsImagesRaisedBeforeAnyoneListens_AndHandsLaterOnesToTheListener()
        {
            var composer = new Mock<BaseComposer> { CallBase = true }.Object;
            var early = Mock.Of<ICommonImageInfo>();
            var earlyCompare = Mock.Of<ICommonImageInfo>();
            var late = Mock.Of<ICommonImageInfo>();

            Raise(composer, typeof(BaseComposer), "RaiseImageDataChanged", early, earlyCompare);
            ICommonImageInfo received = null;
            // The handler keeps only the image and ignores the compare image.
            composer.ImageDataChanged += (image, compare) => received = image;
            Raise(composer, typeof(BaseComposer), "RaiseImageDataChanged", late, late);

            Assert.Same(early, composer.InitialImage);
            Assert.Same(earlyCompare, composer.InitialCompareImage);
            Assert.Same(late, received);
        }

        [Fact]
        public void Composer_DisposesOnce_AndRaisesNoStateAfterDispose()
        {
            var mock = new Mock<BaseComposer> { CallBase = true };
            var cached = new Mock<ICommonImageInfo>();
            // InitialLowRes is set so the test can see Dispose release it.
            mock.Object.InitialLowRes = cached.Object;
            int states = 0;
            mock.Object.StateChanged += state => states++;

            mock.Object.Dispose();
            // A second Dispose releases nothing more: the cached image and DisposeNative each run
            // once.
            mock.Object.Dispose();
            // A state change raised after Dispose reaches no handler.
            Raise(mock.Object, typeof(BaseComposer), "RaiseStateChanged", new CreatedImageState());

            cached.Verify(image => image.Dispose(), Times.Once());
            mock.Protected().Verify("DisposeNative", Times.Once());
            Assert.Equal(0, states);
        }

        [Fact]
        public void Layer_ReportsParameterAndAddEditStatusAsTheirOwnProcessingTypes()
        {
            var layer = new Mock<BaseLayer> { CallBase = true }.Object;
            var seen = new System.Collections.Generic.List<(ProcessingType, ProcessingStatusEnum, string)>();
            layer.ToolProcessingStatusChanged += (type, status, tool) => seen.Add((type, status, tool));

            // Worked through: integer 1 for the tool status comes out as Finish with SetParameter,
            // and integer 0 for the add-edit status comes out as Start with AddEdit.
            Raise(layer, typeof(BaseLayer), "RaiseToolProcessingStatusChanged", 1, "Exposure");
            Raise(layer, typeof(BaseLayer), "RaiseAddEditStatusChanged", 0, "Crop");

            Assert.Equal(new[] { (ProcessingType.SetParameter, ProcessingStatusEnum.Finish, "Exposure"), (ProcessingType.AddEdit, ProcessingStatusEnum.Start, "Crop") }, seen);
        }
    }
}
