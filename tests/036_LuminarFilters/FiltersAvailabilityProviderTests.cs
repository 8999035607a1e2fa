/*
 * Checks how the filters availability provider locks tools, using mocked extension and licence
 * services whose events the tests raise. Install replaces the extensions mock's available list and
 * fires FiltersInstalled. Each NotSupportedFiltersUpdated raise is counted in _updates. A Tool is
 * a minimal BaseInstrumentModel that asks the provider whether it is locked, so IsLocked follows
 * the provider's current state even for a tool made before an install.
 */
using System;
using System.Collections.Generic;
using Common.Core.Models.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Filters.Models;
using Moq;
using Xunit;

namespace Tests.LuminarFilters
{
    public class FiltersAvailabilityProviderTests
    {
        private readonly Mock<IExtensionsManager> _extensions = new Mock<IExtensionsManager>();
        private readonly Mock<ILicenseChecker> _licence = new Mock<ILicenseChecker>();
        private readonly FiltersAvailabilityProvider _provider;
        private int _updates;

        private class Tool : BaseInstrumentModel
        {
            public Tool(FilterType filterType, IFiltersAvailabilityProvider provider) : base(filterType, provider, null, null) { }
            public override string EditId => string.Empty;
        }

        public FiltersAvailabilityProviderTests()
        {
            _provider = new FiltersAvailabilityProvider(_extensions.Object, _licence.Object);
            _provider.NotSupportedFiltersUpdated += () => _updates++;
        }

        /// <summary>
        /// Each call sets the params array as the whole available list, so a later call replaces
        /// the list rather than adding to it.
        /// </summary>
        private void Install(params FilterType[] filters)
        {
            _extensions.Setup(x => x.FiltersAvailableList).Returns(filters);
            _extensions.Raise(x => x.FiltersInstalled += null);
        }

        [Fact]
        public void PaidTools_AreLocked_UntilTheirExtensionIsInstalled()
        {
            // The tools as the filters factory names them.
            var denoise = new Tool(FilterType.DenoiseAIFilter, _provider);
            // Before any install the paid tools are locked, and the unsupported names include the
            // raw denoise entry.
            Assert.True(denoise.IsLocked);
            Assert.True(new Tool(FilterType.MagicLight, _provider).IsLocked);
            Assert.True(new Tool(FilterType.NeonGlowNew, _provider).IsLocked);
            Assert.Contains("DenoiseAIRaw", _provider.NotSupportedToolsNames);

            // Installing DenoiseAI unlocks the denoise tool made earlier and raises one update;
            // deblur stays locked and stays in the extension names.
            Install(FilterType.DenoiseAI);

            Assert.False(denoise.IsLocked);
            Assert.True(new Tool(FilterType.DeblurAIFilter, _provider).IsLocked);
            Assert.DoesNotContain("DenoiseAI", _provider.NotSupportedExtensionToolsNames);
            Assert.Contains("DeblurAI", _provider.NotSupportedExtensionToolsNames);
            Assert.Equal(1, _updates);

            // Installing the same list again raises no further update.
            Install(FilterType.DenoiseAI);
            Assert.Equal(1, _updates);
        }

        [Fact]
        public void LiteLicence_KeepsLiteToolsLocked_EvenWhenInstalled()
        {
            Install(FilterType.DenoiseAI, FilterType.AIFaceDepth);
            Assert.False(new Tool(FilterType.AIFaceDepth, _provider).IsLocked);

            // Switching to lite locks AIFaceDepth despite its install, and SlimPeople and deblur
            // too, while the installed DenoiseAI stays open.
            _licence.Raise(x => x.IsLiteVersionChanged += null, true);

            Assert.True(new Tool(FilterType.AIFaceDepth, _provider).IsLocked);
            Assert.True(new Tool(FilterType.SlimPeople, _provider).IsLocked);
            Assert.True(new Tool(FilterType.DeblurAIFilter, _provider).IsLocked);
            Assert.False(new Tool(FilterType.DenoiseAI, _provider).IsLocked);
            Assert.Contains(FilterType.AIFaceDepth, _provider.NotSupportedLiteVersionFilters);
            Assert.Contains("SlimPeople_vn0_Effect", _provider.NotSupportedToolsNames);

            // Leaving lite empties the lite-version list and unlocks AIFaceDepth again.
            _licence.Raise(x => x.IsLiteVersionChanged += null, false);

            Assert.False(new Tool(FilterType.AIFaceDepth, _provider).IsLocked);
            Assert.Empty(_provider.NotSupportedLiteVersionFilters);
        }
    }
}
