/*
 * Calls the wrapper's native glue functions in Module1 directly through pointers, on records,
 * strings, tokens, result lists and tree nodes laid out on the stack or in blocks from Module1's
 * own allocator. Helpers build narrow and wide strings and tagged values with StdString, and read
 * strings back from their pointer and size fields. Each test checks what the calls leave in those
 * fields: capacity and element counts, copied names and values, reference counts and visiting
 * order.
 */
extern alias dbcore;

using System;
using System.Text;
using DBCore.Util;
using Xunit;

namespace Tests.DBCoreWinWrapper
{
    using Module1 = dbcore::Module1;

    /// <summary>
    /// The wrapper's native glue (Module1), run against the catalogue store's stand-in.
    /// </summary>
    public unsafe class Module1Tests
    {
        private const ulong MaxRecords = 256204778801521550ul;

        /// <summary>
        /// The managed bytes stay pinned only while StdString.Copy reads them, so the returned
        /// string holds its own copy and stays valid afterwards.
        /// </summary>
        private static std.ci Narrow(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            std.ci result;
            fixed (byte* b = bytes)
            {
                StdString.Copy(&result, (sbyte*)b, (ulong)bytes.Length);
            }
            return result;
        }

        /// <summary>
        /// Reads exactly _Mysize characters from _Ptr, so the text does not need a terminator.
        /// </summary>
        private static string Read(std.ci* text) => new string(text->_Ptr, 0, (int)text->_Mysize);

        private static string Read(std.cj* text) => new string(text->_Ptr, 0, (int)text->_Mysize);

        /// <summary>
        /// The wide text is copied from the pinned managed string into the variant, so the caller
        /// owns that copy and must destroy it.
        /// </summary>
        private static dbcore.TVariant Text(string text)
        {
            dbcore.TVariant value = default;
            value._Type = dbcore.TVariant.Kind.Text;
            fixed (char* c = text)
            {
                StdString.Copy(&value._Val._Text, c, (ulong)text.Length);
            }
            return value;
        }

        private static void AddRecord(std.ff* records, string column, dbcore.TVariant value)
        {
            // The column name is passed as a terminated UTF-8 string, which is why a zero
            // character is appended.
            byte[] name = Encoding.UTF8.GetBytes(column + "\0");
            fixed (byte* n = name)
            {
                std.cv args = new std.cv { _Ptr = (sbyte*)n };
                // kjj fills the record at _Mylast from the name and value, as the later reads
                // show; _Mylast is then advanced by hand, adding one to the count.
                Module1.kjj(Module1.pys(records), records->_Mylast, &args, &value);
            }
            records->_Mylast++;
        }

        [Fact]
        public void Records_AreKeptAcrossAReserve_AndTornDownWithTheBlockLeftWhenTheFlagIsClear()
        {
            // The 24-byte block is zeroed and used as the three record pointers, so kif can tear
            // down the records inside it while the block itself is freed separately.
            var block = (dbcore.details.lh*)Module1.@new(24);
            *block = default;
            var records = (std.ff*)block;
            // Reserving 2 first gives both records room, so adding them needs no growth.
            Module1.kkq(records, 2);
            AddRecord(records, "Rating", new dbcore.TVariant { _Type = dbcore.TVariant.Kind.Integer, _Val = { _Integer = 5 } });
            dbcore.TVariant maker = Text("Nikon");
            AddRecord(records, "CameraMaker", maker);
            // The variant's text can be destroyed here because the record keeps its own copy, as
            // the read of the text value below confirms.
            StdString.Destroy(&maker._Val._Text);

            // 60 records make 4320 bytes, so the records move to a large block.
            Module1.kkq(records, 60);

            // Capacity equals the requested 60 while the count stays 2, and both records survive
            // the move with their names and values intact.
            Assert.Equal(60, records->_Myend - records->_Myfirst);
            Assert.Equal(2, records->_Mylast - records->_Myfirst);
            Assert.Equal("Rating", Read(&records->_Myfirst[0]._Name));
            Assert.Equal(5, records->_Myfirst[0]._Value._Val._Integer);
            Assert.Equal("CameraMaker", Read(&records->_Myfirst[1]._Name));
            Assert.Equal("Nikon", Read(&records->_Myfirst[1]._Value._Val._Text));

            // With the flag set to 0, the records are destroyed and all three pointers are
            // cleared, but the block is left for the delete call below.
            Module1.kif(block, 0u);

            Assert.True(records->_Myfirst == null && records->_Mylast == null && records->_Myend == null);
            // delete is given the same size as @new.
            Module1.delete(block, 24);
        }

        [Fact]
        public void Reserve_PastTheRecordLimit_ThrowsAndLeavesTheRecords()
        {
            // The records start empty; reserving 1 gives a buffer whose address is kept, to prove
            // it is unchanged after the failed reserve.
            std.ff records = default;
            std.ff* vector = &records;
            Module1.kkq(vector, 1);
            std.ik* buffer = records._Myfirst;

            // A count one past MaxRecords throws and leaves the capacity and the buffer exactly as
            // they were.
            Assert.Throws<InvalidOperationException>(() => Module1.kkq(vector, MaxRecords + 1));
            Assert.True(records._Myfirst == buffer && records._Myend == buffer + 1);
            Module1.jsh(vector);
        }

        [Fact]
        public void Allocators_GiveNoBlockForZero_AndThrowForACountPastTheirLimit()
        {
            ulong zero = 0, tooMany = MaxRecords + 1;
            ulong* count = &tooMany;

            // A count of zero yields a null block rather than an allocation, for both allocators.
            Assert.True(Module1.kjk(null, &zero) == null);
            Assert.True(Module1.kjd(null, 0) == null);
            // Past their limits both allocators throw OutOfMemoryException, unlike the reserve
            // above, which throws InvalidOperationException.
            Assert.Throws<OutOfMemoryException>(() => Module1.kjk(null, count));
            Assert.Throws<OutOfMemoryException>(() => Module1.kjd(null, 4611686018427387904ul));
        }

        [Fact]
        public void ColumnNameOrder_IsStrict_AndPutsAPrefixFirst()
        {
            // kjf is a strict less-than: equal names give false both ways, a prefix sorts before
            // its longer form, and "Color" sorts before "Rating".
            std.ci a = Narrow("Rating"), b = Narrow("Rating"), c = Narrow("RatingMax"), d = Narrow("Color");

            Assert.False(Module1.kjf(null, &a, &b));
            Assert.False(Module1.kjf(null, &b, &a));
            Assert.True(Module1.kjf(null, &a, &c));
            Assert.False(Module1.kjf(null, &c, &a));
            Assert.True(Module1.kjf(null, &d, &a));
        }

        [Fact]
        public void SelectTokens_KeepTheirOwnCopyOfAClauseOrAText()
        {
            var clause = new dbcore.DBClause { _Column = Narrow("CameraName"), _Operator = 2, _Value = Text("Z 6") };
            std.ci word = Narrow("AND");
            dbcore.token_node clauseToken, wordToken;

            // Both tokens are built before their sources are destroyed, so the reads below pass
            // only if each token copied its strings.
            Module1.kge(&clauseToken, &clause);
            Module1.kgf(&wordToken, &word);
            StdString.Destroy(&clause._Column);
            StdString.Destroy(&clause._Value._Val._Text);
            StdString.Destroy(&word);

            Assert.Equal(dbcore.token_node.Kind.Clause, clauseToken._Kind);
            Assert.Equal("CameraName", Read(&clauseToken._Clause._Column));
            Assert.Equal(2, clauseToken._Clause._Operator);
            Assert.Equal("Z 6", Read(&clauseToken._Clause._Value._Val._Text));
            Assert.Equal(dbcore.token_node.Kind.Text, wordToken._Kind);
            Assert.Equal("AND", Read(&wordToken._Text));
        }

        /// <summary>
        /// Counts calls to the destroy slot of the reference-count record; it is static because
        /// that slot takes a plain function pointer.
        /// </summary>
        private static int _destroyed;

        private static void Destroy(std._Ref_count_base* rep) => _destroyed++;

        /// <summary>
        /// Does nothing, because the count record lives on the test's stack and must not be freed.
        /// </summary>
        private static void DeleteThis(std._Ref_count_base* rep) { }

        [Fact]
        public void SelectResults_GiveBackTheAddedImagesInOrder_AndTheLastReleaseDestroysAnImage()
        {
            _destroyed = 0;
            var image = stackalloc byte[200];
            // One use and one weak reference represent the test's own shared pointer.
            var rep = new std._Ref_count_base { _Destroy = &Destroy, _Delete_this = &DeleteThis, _Uses = 1, _Weaks = 1 };
            var shared = new std.pn { _Ptr = (dbcore.DBImage*)image, _Rep = &rep };
            std.wq results = default;
            std.nw first = default, second = default;
            *(long*)&first = 1;
            *(long*)&second = 2;

            // Each added entry copies the shared pointer and raises the use count, so two adds
            // make 1 + 2 = 3.
            std.wr* added = Module1.kvh(&results, &shared, &first);
            Module1.kvh(&results, &shared, &second);

            Assert.True(results._Myfirst[0]._First._Ptr == (dbcore.DBImage*)image);
            Assert.Equal(1L, *(long*)&results._Myfirst[0]._Second);
            Assert.Equal(2L, *(long*)&results._Myfirst[1]._Second);
            Assert.Equal(3, rep._Uses);

            // Clearing the results drops the count back to 1 without destroying the image.
            Module1.kvu(&results);
            Assert.Equal(1, rep._Uses);
            Assert.Equal(0, _destroyed);
            // Releasing the last reference brings the uses to 0 and calls Destroy exactly once.
            Module1.jra((std.qx*)&shared);
            Assert.Equal(1, _destroyed);
        }

        [Fact]
        public void TreeIteration_VisitsNodesInKeyOrder_ThenTheHead()
        {
            // Builds a three-node tree with two as the root and one and three as its children.
            // Head is the sentinel, whose _Left and _Right point at the smallest and largest
            // nodes, and the leaves point back to head.
            std.xu head = default, one = default, two = default, three = default;
            head._Isnil = 1;
            head._Parent = &two;
            head._Left = &one;
            head._Right = &three;
            two = new std.xu { _Left = &one, _Parent = &head, _Right = &three };
            one = new std.xu { _Left = &head, _Parent = &two, _Right = &head };
            three = new std.xu { _Left = &head, _Parent = &two, _Right = &head };
            std.xb it = new std.xb { _Ptr = &one };

            // kwc advances the iterator: from one up to its parent two, then to three, then past
            // the largest node to head.
            Module1.kwc(&it);
            // kwd gives the address of the current node's value.
            Assert.True(Module1.kwd(&it) == &two._Myval);
            Module1.kwc(&it);
            Assert.True(Module1.kwd(&it) == &three._Myval);
            Module1.kwc(&it);
            Assert.True(it._Ptr == &head);
        }
    }
}
