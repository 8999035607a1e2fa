/*
 * Checks two batch rules through direct calls: how ResizeSettings.GetSize turns an original size
 * into a target size for each resize type, and how BracketModel accepts or refuses HDR preview
 * shots. Shot builds each preview with the same size, exposure data and timestamp, so a test
 * changes only the one value it means to be refused. The bracket tests pass one collection to
 * every call, so each call sees what the earlier calls added.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Models;
using Common.BatchProcessing.ViewModels;
using Common.Infrastructure.DataModels.Export.Enums;
using MiplWrapper;
using Xunit;

namespace Tests.CommonBatchProcessing
{
    public class ResizeAndBracketTests
    {
        [Fact]
        public void Resize_KeepsProportions_ByEdgeOrWithinDimensions()
        {
            // The 4000 by 3000 original has a 4:3 ratio. A long edge of 2000 gives 2000×1500, and
            // a short edge of 1500 gives the same size. Within 1000 by 600 the height limits the
            // result: 600/3000 = 0.2, so the size is 800×600. ActualSize ignores Width.
            var original = new Size(4000, 3000);
            Assert.Equal(new Size(2000, 1500), new ResizeSettings { ResizeType = ResizeTypes.LongEdge, Width = 2000 }.GetSize(original));
            Assert.Equal(new Size(2000, 1500), new ResizeSettings { ResizeType = ResizeTypes.ShortEdge, Width = 1500 }.GetSize(original));
            Assert.Equal(new Size(800, 600), new ResizeSettings { ResizeType = ResizeTypes.Dimensions, Width = 1000, Height = 600 }.GetSize(original));
            Assert.Equal(original, new ResizeSettings { ResizeType = ResizeTypes.ActualSize, Width = 10 }.GetSize(original));
        }

        [Fact]
        public void Resize_DoesNotEnlarge_WhenSuppressed()
        {
            // A long edge of 8000 doubles a 4000 by 3000 original to 8000×6000. With
            // IsSuppressEnlarge set, GetSize returns the original size instead.
            var settings = new ResizeSettings { ResizeType = ResizeTypes.LongEdge, Width = 8000 };
            Assert.Equal(new Size(8000, 6000), settings.GetSize(new Size(4000, 3000)));
            settings.IsSuppressEnlarge = true;
            Assert.Equal(new Size(4000, 3000), settings.GetSize(new Size(4000, 3000)));
        }

        /// <summary>
        /// Every name is joined to the temp folder, so shots differ only in file name and
        /// extension. The size defaults to 6000 by 4000, and the second argument sets the
        /// timestamp's seconds.
        /// </summary>
        private static HDRPreviewViewModel Shot(string name, int second, double exposure = 0.01, Size? size = null) =>
            new HDRPreviewViewModel(Path.Combine(Path.GetTempPath(), name))
            {
                Size = size ?? new Size(6000, 4000),
                Timestamp = new DateTime(2026, 1, 1, 12, 0, second),
                ExifData = new BatchExifData { FNumber = 8, ExposureTime = exposure, ISOSpeedRatings = 100, ExposureBiasValue = 0 }
            };

        [Fact]
        public void ManualAdd_KeepsShotsInTimeOrder_AndRefusesAnotherSizeOrType()
        {
            var bracket = new BracketModel();
            var images = new ObservableCollection<PreviewViewModel>();
            Assert.True(bracket.ManualAdd(images, Shot("a.cr2", 10)));
            Assert.True(bracket.ManualAdd(images, Shot("b.cr2", 20)));
            // c is added last but its timestamp falls between a and b, so the collection is
            // ordered by timestamp, not by the order of adding.
            Assert.True(bracket.ManualAdd(images, Shot("c.cr2", 15)));
            Assert.Equal(new[] { "a.cr2", "c.cr2", "b.cr2" }, images.Select(i => Path.GetFileName(i.FileName)));

            // Once the collection holds 6000 by 4000 .cr2 shots, a shot of another size, a shot
            // with another extension and null are each refused.
            Assert.False(bracket.ManualAdd(images, Shot("d.cr2", 30, size: new Size(10, 10))));
            Assert.False(bracket.ManualAdd(images, Shot("e.jpg", 30)));
            Assert.False(bracket.ManualAdd(images, null));
        }

        [Fact]
        public void Add_RefusesAShot_OfTheSameExposure_WithoutData_OrTooLate()
        {
            var bracket = new BracketModel();
            var images = new ObservableCollection<PreviewViewModel> { Shot("a.cr2", 10) };

            // Each refused shot differs from the held one in one way: b has the same 0.01
            // exposure, c has no exif data, and d comes 16 seconds later. None of them is added.
            Assert.False(bracket.Add(images, Shot("b.cr2", 12)));
            var unknown = Shot("c.cr2", 12, exposure: 0.04);
            unknown.ExifData = null;
            Assert.False(bracket.Add(images, unknown));
            var late = Shot("d.cr2", 10, exposure: 0.04);
            late.Timestamp = late.Timestamp.AddSeconds(16);
            Assert.False(bracket.Add(images, late));
            Assert.Single(images);
        }

        [Fact]
        public void Add_RefusesAShot_TakenLongBeforeTheBracket()
        {
            var images = new ObservableCollection<PreviewViewModel> { Shot("a.cr2", 40) };
            // This shot is taken 30 seconds before the held one and is refused as well.
            Assert.False(new BracketModel().Add(images, Shot("b.cr2", 10, exposure: 0.04)));
            Assert.Single(images);
        }
    }
}
