/*
 * Checks that GetEffectsListNode finds an effect dictionary in the effects array by its Identifier
 * and treats raw and non-raw names as matching. With the raw flag set, a raw name finds the plain
 * entry, and a plain name finds a stored raw entry.
 */
using Common.Core.Interfaces;
using Luminar.Core.Documents;
using Moq;
using PListNet.Nodes;
using Xunit;

namespace Tests.LuminarCore
{
    public class DocumentSpecificTests
    {
        private static DictionaryNode Effect(string identifier) =>
            new DictionaryNode { { "Identifier", new StringNode(identifier) } };

        [Fact]
        public void EffectsList_FindsAnEffectStoredUnderItsRawOrNonRawName()
        {
            var specific = new LuminarDeserializeSpecific(Mock.Of<IImageLoader>());
            var develop = Effect("MIPLDevelopCommonEffectID");
            var rawBalance = Effect("MIPLRawWhiteBalanceEffect");
            var effects = new ArrayNode { develop, rawBalance };

            Assert.Same(develop, specific.GetEffectsListNode(effects, "MIPLDevelopCommonEffectID", false));
            Assert.Same(develop, specific.GetEffectsListNode(effects, "MIPLRawDevelopCommonEffectID", true));
            Assert.Same(rawBalance, specific.GetEffectsListNode(effects, "MIPLWhiteBalanceEffect", false));
            // An identifier with no entry under either form gives null.
            Assert.Null(specific.GetEffectsListNode(effects, "MIPLOtherEffect", false));
        }
    }
}
