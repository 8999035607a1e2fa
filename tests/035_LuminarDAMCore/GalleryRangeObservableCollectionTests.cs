/*
 * Tests the gallery's range observable collection. A full replacement must raise a single Reset,
 * and IResetGalleryProvider reports the reset kind only once. An insert with a maximum count must
 * trim the tail and report the trim before the insertion.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Luminar.DAM.Core.Collections;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces.Gallery;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class GalleryRangeObservableCollectionTests
    {
        [Fact]
        public void Replace_RaisesOneReset_AndItsKindIsReadOnce()
        {
            var collection = new GalleryRangeObservableCollection<int> { 1, 2 };
            var actions = new List<NotifyCollectionChangedAction>();
            collection.CollectionChanged += (_, e) => actions.Add(e.Action);

            // The three new items replace the two old ones in one step, not one notification per
            // item.
            collection.ReplaceFullScrollToSelected(new[] { 3, 4, 5 });

            Assert.Equal(new[] { 3, 4, 5 }, collection);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions);
            var provider = (IResetGalleryProvider)collection;
            // ConsumeResetType returns the kind set by the last replace and then clears it, so the
            // second read gets None.
            Assert.Equal(ResetGalleryType.FullScrollToSelected, provider.ConsumeResetType());
            Assert.Equal(ResetGalleryType.None, provider.ConsumeResetType());
        }

        [Fact]
        public void Insert_WithMaximum_ReportsTheTrimmedEnd()
        {
            var collection = new GalleryRangeObservableCollection<int> { 1, 2, 3 };
            var actions = new List<NotifyCollectionChangedAction>();
            collection.CollectionChanged += (_, e) => actions.Add(e.Action);

            // Inserting 9 at index 0 into {1,2,3} with a maximum of 3 pushes 3 out; the trim is
            // raised as Reset, then the insertion as Add.
            collection.Insert(0, 9, 3);

            Assert.Equal(new[] { 9, 1, 2 }, collection);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add }, actions);
        }

        [Fact]
        public void Insert_AtTheEndOfAFullCollection_AddsTheItemLast()
        {
            var collection = new GalleryRangeObservableCollection<int> { 1, 2, 3 };

            // Index 3 equals the count; with the maximum of 3 the last item is dropped and 9 is
            // placed at the end, giving {1,2,9}.
            collection.Insert(3, 9, 3);

            Assert.Equal(new[] { 1, 2, 9 }, collection);
        }
    }
}
