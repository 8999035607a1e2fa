/*
 * Button that puts the sun-rays filter into a mode for placing the sun center. When painting
 * starts, it asks the instrument collapser's current instrument, if there is one, to navigate to
 * its sun-rays view. Pressing Escape unchecks the button.
 */
using Common.Core.Interfaces.Instruments;
using Common.Core.Interfaces.Tools;
using Common.Core.Models.History;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.CommonEvents;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Logics.Special;
using Luminar4.Filters.Models.Filters;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Buttons;
using System.Windows.Input;
using Common.Localizer.Helpers;
using Common.Core.Models;

namespace Luminar4.Filters.ViewModels.Buttons
{
    public class PaintSunRaysViewModel : PaintButtonViewModel
    {
        private readonly IInstrumentCollapser _collapser;

        public PaintSunRaysViewModel(FilterModel filterModel,
            IImageOperationManager imageOperationManager, 
            IInstrumentCollapser collapser) :
            base(filterModel, TranslatorExtension.Translate("Place Sun Center"), NavigationToViewEnum.Sunrays, imageOperationManager)
        {
            _collapser = collapser;
        }

        protected override void StartPaint()
        {
            // With no current instrument, the null-conditional call does nothing and no navigation
            // happens.
            _collapser.CurrentInstrument?.NavigateToSunRays();
        }

        protected override void OnEscapeKeyDownEvent(KeyEventArgs e)
        {
            Uncheck();
        }

        public void UncheckWithoutHistory()
        {
            // Starts UncheckAsync without waiting for it, so this returns before unchecking
            // finishes.
            UncheckAsync().DontAwait();
        }
    }

}
