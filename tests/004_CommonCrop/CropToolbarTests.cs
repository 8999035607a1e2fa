/*
 * Tests CropToolbarViewModel against a Moq ModesCommandManager whose command mediators are real
 * objects. The constructor registers the mediator container in IOContainer.Instance before
 * building the toolbar, so the toolbar finds those mediators when it is created. Toolbar commands
 * and mediator actions go out as crop events on the shared aggregator, and Record captures exactly
 * what one action publishes; events published the other way update the toolbar's properties. The
 * last two tests check MiplFlipRotateHelper's point mapping between the stored image and its
 * flipped or turned view.
 */
using System;
using System.Drawing;
using Common.Crop.ViewModels;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.CropEvents;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using MiplWrapper;
using Moq;
using Prism.Events;
using Unity;
using Xunit;
using static Common.Infrastructure.Logics.EventContainer;

namespace Tests.CommonCrop
{
    /// <summary>
    /// The crop toolbar talks to the crop view only through the aggregator's crop events. The crop
    /// view's side (CropImageModel, its view model) and the toolbar's mode picks (SetCropMode, which
    /// can open a dialog) take WPF types and are followed through the code instead.
    /// </summary>
    [Collection("IOContainer")]
    public class CropToolbarTests
    {
        /// <summary>
        /// Mocks the class itself, so only the three mediator properties set up in the constructor
        /// return objects.
        /// </summary>
        private readonly Mock<ModesCommandManager> _modes = new Mock<ModesCommandManager>();
        private readonly CropToolbarViewModel _toolbar;

        public CropToolbarTests()
        {
            _modes.SetupGet(m => m.CropDone).Returns(new CommandMediator());
            _modes.SetupGet(m => m.CropRotate).Returns(new ParametricCommandMediator<double>());
            _modes.SetupGet(m => m.ResetCropControl).Returns(new CommandMediator());
            var mediators = new Mock<ICommonCommandMediatorContainer>();
            mediators.SetupGet(m => m.ModesCommands).Returns(_modes.Object);
            // Replaces the process-wide container on every test, which is why this class shares
            // the IOContainer collection and does not run in parallel with the others in it.
            IOContainer.Instance = new UnityContainer().RegisterInstance(mediators.Object);
            // Must come after the registration above, because the toolbar reads the mediators from
            // the container.
            _toolbar = new CropToolbarViewModel();
        }

        [Fact]
        public void RotateShortcut_TurnsTheCropByTheDelta_WithinPlusMinus45()
        {
            // The angle asked for is the running total clamped to ±45: 10, then 10 + 40 = 50
            // clamped to 45, then 45 - 100 = -55 clamped to -45.
            var asked = Record<CropAngleChangingEvent, double>(() =>
            {
                _modes.Object.CropRotate.ActionExecute(10);
                _modes.Object.CropRotate.ActionExecute(40);
                _modes.Object.CropRotate.ActionExecute(-100);
            });

            Assert.Equal(new[] { 10.0, 45.0, -45.0 }, asked);
        }

        [Fact]
        public void ToolbarRequests_GoOutAsCropEvents()
        {
            _toolbar.CropWidth = 640;
            // The width set on the toolbar goes out unchanged as the requested width.
            Assert.Equal(new[] { 640 }, Record<CropWidthChangingEvent, int>(() => _toolbar.CropWidthUpdatedCommand.Execute()));
            Assert.Single(Record<CropResetEvent, bool>(() => _modes.Object.ResetCropControl.ActionExecute()));
            Assert.Equal(new[] { true }, Record<CropAngleManipulationEvent, bool>(() =>
            {
                // A null parameter publishes nothing, while true publishes one event.
                _toolbar.AngleManipulationCommand.Execute(null);
                _toolbar.AngleManipulationCommand.Execute(true);
            }));
            _toolbar.IsAngleChanging = true;
            Assert.Equal(new[] { true }, Record<CropAngleIsChangingEvent, bool>(() => _toolbar.AngleChangingCommand.Execute()));
        }

        [Fact]
        public void CropViewChanges_ShowOnTheToolbar_AndFreeModeUnlocksTheSize()
        {
            // The size is locked until a mode arrives that frees it.
            Assert.True(_toolbar.IsLockCropSize);

            // Free mode comes with NaN ratios and unlocks the size.
            EventInstance.EventAggregator.GetEvent<CropModeChangedEvent>().Publish(new CropMode(CropModeEnum.Free, double.NaN, double.NaN));
            EventInstance.EventAggregator.GetEvent<CropHeightChangedEvent>().Publish(480);
            EventInstance.EventAggregator.GetEvent<CropAngleChangedEvent>().Publish(-3.5);

            Assert.Equal(CropModeEnum.Free, _toolbar.CropMode);
            Assert.False(_toolbar.IsLockCropSize);
            Assert.Equal(480, _toolbar.CropHeight);
            Assert.Equal(-3.5, _toolbar.Angle);
        }

        [Theory]
        [InlineData(ImageOrientationEnum.kMiplImageOrientationNormalFlipX)]
        [InlineData(ImageOrientationEnum.kMiplImageOrientationNormalFlipY)]
        [InlineData(ImageOrientationEnum.kMiplImageOrientationNormalFlipXY)]
        [InlineData(ImageOrientationEnum.kMiplImageOrientationRotate90)]
        [InlineData(ImageOrientationEnum.kMiplImageOrientationRotate90Flip)]
        [InlineData(ImageOrientationEnum.kMiplImageOrientationRotate270)]
        [InlineData(ImageOrientationEnum.kMiplImageOrientationRotate270Flip)]
        public void CropCenter_OnTheTurnedImage_MapsBackToTheStoredImage(ImageOrientationEnum orientation)
        {
            var size = new Size(400, 300);
            var center = new Point(100, 50);

            // For every orientation, the visual point lies inside the turned bounds (300x400 for
            // quarter turns), differs from the stored point and maps back to it.
            var visual = MiplFlipRotateHelper.GetVisualPoint(center, size, orientation);
            var visualSize = MiplFlipRotateHelper.GetFlipRotateSize(size, orientation);

            Assert.InRange(visual.X, 0, visualSize.Width);
            Assert.InRange(visual.Y, 0, visualSize.Height);
            // (100, 50) in a 400x300 image lies on no axis of symmetry, so every listed flip or
            // turn moves it.
            Assert.NotEqual(center, visual);
            Assert.Equal(center, MiplFlipRotateHelper.GetFlipRotatePoint(visual, size, orientation));
        }

        /// <summary>
        /// A clockwise quarter turn makes the 300x400 visual image, and a point (x, y) moves to
        /// (300 - y, x); for (100, 50) that is (250, 100).
        /// </summary>
        [Fact]
        public void CropCenter_QuarterTurn_FollowsTheClockwiseTurnOfTheImage()
        {
            // The top-left part of a 400x300 image lies at the top right once turned clockwise.
            Assert.Equal(new Point(250, 100),
                MiplFlipRotateHelper.GetVisualPoint(new Point(100, 50), new Size(400, 300), ImageOrientationEnum.kMiplImageOrientationRotate90));
        }

        /// <summary>
        /// Keeps only what act publishes: it subscribes first and unsubscribes right after, so
        /// later publishes on the shared aggregator do not reach the list.
        /// </summary>
        private static System.Collections.Generic.List<T> Record<TEvent, T>(Action act) where TEvent : PubSubEvent<T>, new()
        {
            var seen = new System.Collections.Generic.List<T>();
            var pubSub = EventInstance.EventAggregator.GetEvent<TEvent>();
            // The true argument keeps a strong reference, so the subscription cannot be collected
            // while act runs.
            var token = pubSub.Subscribe(seen.Add, true);
            act();
            pubSub.Unsubscribe(token);
            return seen;
        }
    }
}
