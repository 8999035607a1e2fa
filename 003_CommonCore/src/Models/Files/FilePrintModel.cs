/*
 * Prints the current rendered image, or falls back to the handler bound to the command. Execute
 * asks the subclass for a render manager through GetRenderManager. With one, it sends the
 * manager's current image to PrintHelper; without one, it runs the base command. CanExecute
 * follows the same rule as the plugin export model: a bound FunctionCanExecute decides, and
 * otherwise only the ten editing modules enable printing.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators.Base;

namespace Common.Core.Models.Files
{
    public abstract class FilePrintModel : CommandMediator
    {
        /// <summary>
        /// A subclass may return null to hand printing over to the bound handler.
        /// </summary>
        protected abstract IRenderManager GetRenderManager();

        public override void Execute()
        {
            IRenderManager renderManager = GetRenderManager();
            
            // With no render manager (the composer's editor sets none), the handler bound to the
            // command prints, when it can.
            if (renderManager == null)
            {
                base.Execute();
                return;
            }

            Print(renderManager);
        }

        private static void Print(IRenderManager renderManager)
        {
            // Prints whichever image is current in the render manager when the command executes.
            PrintHelper.Print(renderManager.GetImageCurrent().Image);
        }

        public override bool CanExecute()
        {
            // A bound handler says itself when it can print.
            if (FunctionCanExecute != null)
            {
                return base.CanExecute();
            }

            // Reached only when no handler is bound. The module list here matches the export
            // models.
            NavigationToViewEnum currentView = NavigationManager.Instance.GetCurrentModule();

            bool result = false;

            switch (currentView)
            {
                case NavigationToViewEnum.CloneAndStamp:
                case NavigationToViewEnum.Crop:
                case NavigationToViewEnum.Erase:
                case NavigationToViewEnum.Filter:
                case NavigationToViewEnum.FlipAndRotate:
                case NavigationToViewEnum.Layers:
                case NavigationToViewEnum.Info:
                case NavigationToViewEnum.Picker:
                case NavigationToViewEnum.Brush:
                case NavigationToViewEnum.Preset:
                    result = true;
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
