/*
 * Binds the shared mask commands to an IMaskManager. Init runs from the constructor, sets each
 * command's execute action, and gives all seven commands the same can-execute check, which asks
 * the mask manager. Most execute actions forward straight to the manager. Invert first checks the
 * current module and may hand off to the linear or radial invert command instead.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;

namespace Luminar.DAM.Core.Mediators.CommandManagers
{
    public class MaskMediatorCommandManager
    {
        private readonly IMaskManager _maskManager;

        public MaskMediatorCommandManager(IMaskManager maskManager)
        {
            _maskManager = maskManager;

            Init();
        }

        /// <summary>
        /// The container comes from the global mediator, so these assignments decide what the
        /// app-wide mask commands do wherever they are triggered.
        /// </summary>
        private void Init()
        {
            var maskContaner = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().MaskCommands;

            maskContaner.ClearMask.ActionExecute = ClearMaskExecute;
            maskContaner.ClearMask.FunctionCanExecute = CanExecuteMaskActions;

            maskContaner.InvertMask.ActionExecute = InvertMaskExecute;
            maskContaner.InvertMask.FunctionCanExecute = CanExecuteMaskActions;

            maskContaner.FillMask.ActionExecute = FillMaskExecute;
            maskContaner.FillMask.FunctionCanExecute = CanExecuteMaskActions;

            maskContaner.CopyMask.ActionExecute = CopyMaskExecute;
            maskContaner.CopyMask.FunctionCanExecute = CanExecuteMaskActions;

            maskContaner.PasteMask.ActionExecute = PasteMaskExecute;
            maskContaner.PasteMask.FunctionCanExecute = CanExecuteMaskActions;

            maskContaner.ShowMask.ActionExecute = ShowMaskExecute;
            maskContaner.ShowMask.FunctionCanExecute = CanExecuteMaskActions;

            maskContaner.HideMask.ActionExecute = HideMaskExecute;
            maskContaner.HideMask.FunctionCanExecute = CanExecuteMaskActions;
        }

        private void ClearMaskExecute()
        {
            _maskManager?.ClearMask();
        }

        /// <summary>
        /// In the GradientMask or RadialMask module, the matching modes command runs and the method
        /// returns early, so the mask manager's invert is not also applied. For example, with
        /// RadialMask current only InvertRadialMask executes, while in any other module the manager
        /// inverts the mask.
        /// </summary>
        private void InvertMaskExecute()
        {
            var modesContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ModesCommands;
            var currentModule = NavigationManager.Instance.GetCurrentModule();

            switch (currentModule)
            {
                case NavigationToViewEnum.GradientMask:
                    modesContainer.InvertLinearMask?.Execute();
                    return;
                case NavigationToViewEnum.RadialMask:
                    modesContainer.InvertRadialMask?.Execute();
                    return;
            }

            _maskManager?.InvertMask();
        }

        private void FillMaskExecute()
        {
            _maskManager?.FillMask();
        }

        private void CopyMaskExecute()
        {
        }

        private void PasteMaskExecute()
        {
        }

        /// <summary>
        /// Show and hide share SetShowMask and differ only by passing true or false.
        /// </summary>
        private void ShowMaskExecute()
        {
            _maskManager?.SetShowMask(true);
        }

        private void HideMaskExecute()
        {
            _maskManager?.SetShowMask(false);
        }

        private bool CanExecuteMaskActions()
        {
            return _maskManager.CanExecuteMaskActions();
        }
    }
}
