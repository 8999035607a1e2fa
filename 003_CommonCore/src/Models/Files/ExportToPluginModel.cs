/*
 * Enables an export-to-plugin command while an editing module is shown, unless a bound handler
 * decides instead. CanExecute defers to the base class when FunctionCanExecute is set. Otherwise
 * it asks NavigationManager for the current module and returns true only for the ten editing views
 * listed.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators.Base;

namespace Common.Core.Models.Files
{
    public abstract class ExportToPluginModel : CommandMediator
    {
        public override bool CanExecute()
        {
            // A bound handler says itself when the image can go back to the host.
            if (FunctionCanExecute != null)
            {
                return base.CanExecute();
            }

            // Reached only when no handler is bound.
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
                // Any module not listed, such as a view outside the editing set, disables the
                // command.
                default:
                    break;
            }

            return result;
        }
    }
}
