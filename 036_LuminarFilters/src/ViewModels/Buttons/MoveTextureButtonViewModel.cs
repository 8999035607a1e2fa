/*
 * Paint-mode button for the move-texture tool: the base class handles module navigation and
 * undoable checking, while this subclass binds it to the MoveTexturePaint view, translates its
 * caption and reports unchecking to analytics.
 */
using System;
using Luminar.Filters.Models;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.Infrastructure;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Web.Helpers;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Luminar.Filters.Tools.MoveTexture;
using Prism.Events;
using Common.UI.Events.KeyDownEvents;
using System.Windows.Input;

namespace Luminar.Filters.ViewModels.Buttons
{
    public class MoveTextureButtonViewModel : PaintButtonViewModel
    {
        public MoveTextureButtonViewModel(FilterModel filterModel, string buttonText, IImageOperationManager imageOperationManager) : 
			base(filterModel, buttonText.Translate(), NavigationToViewEnum.MoveTexturePaint, imageOperationManager)
        {
        }
        public async Task StartMoveTextureAsync()
        {
            await Task.CompletedTask;
        }
        protected override void StartPaint()
        {
            // The base calls StartPaint synchronously after navigation, so the task is handed to
            // DontAwaitLogError instead of being awaited.
            StartMoveTextureAsync().DontAwaitLogError();
        }
        protected override void OnEscapeKeyDownEvent(KeyEventArgs e)
        {
            // Escape leaves the mode through the same recorded path as pressing the button again,
            // analytics included.
            Uncheck();
        }
        public override void Uncheck()
        {
            Analytics.Send(AnalyticsEventsEnum.MoveTexturePaintUnCheck);

            base.Uncheck();
        }
    }
}
