/*
 * Ties a slider effect's enabled state to whether layer detection on the current image composer
 * found sky. On construction and on each model update it reads that flag and raises the enabled
 * change through the dispatcher.
 */
using System.Threading;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.History;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Luminar.Filters.Models.Effects;

namespace Luminar4.Filters.Models.Effects
{
    public class SkyEnhancerEffect : SliderModel
    {
        private readonly IDispatcher _dispatcher;
        private readonly IImageComposerStorage _composerStorage;

        public SkyEnhancerEffect(IFilterModel parent, IEffectDTO effect, IDispatcher dispatcher, INewHistoryService historyService,
            IImageComposerStorage composerStorage) : base(parent, effect, historyService)
        {
            _dispatcher = dispatcher;
            _composerStorage = composerStorage;
            CheckHasSky();
        }

        public override void UpdateModel(IEffectDTO effect, double? customDefault = null)
        {
            base.UpdateModel(effect);

            // Raised directly, so the effect reads as disabled while the dispatched call that
            // follows is still pending.
            RaiseIsEnabledChanged(false);
            CheckHasSky();
        }

        private void CheckHasSky()
        {
            // A missing storage or composer gives false, which leaves the effect disabled.
            var hasSky = _composerStorage?.CurrentImageComposer?.LayerDetectionResults.HasSky ?? false;

            _dispatcher.InvokeAsync(() =>
            {
                RaiseIsEnabledChanged(hasSky);
            }, CancellationToken.None);
        }
    }
}
