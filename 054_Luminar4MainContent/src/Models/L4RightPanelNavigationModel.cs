/*
 * Maps right-panel modes to views for the base navigation model. The Library and Info views are
 * created on their first request and kept in fields, so every later request gets the same
 * instance. Develop, and any mode the switch does not list, gives null.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Luminar.DAM.Core.Navigation;
using Luminar.DAM.Library.Views;
using Luminar4.RightPanel.Views;

namespace Luminar4.MainContent.Models
{
    public class L4RightPanelNavigationModel : BaseRightPanelNavigationModel
    {
        private IView _libraryView;
        private IView _infoView;

        protected override IView GetView(NavigationToViewRightPanelEnum rightPanelMode)
        {
            IView view = null;
            switch (rightPanelMode)
            {
                case NavigationToViewRightPanelEnum.Library:
                    view = GetLibraryView();
                    break;
                case NavigationToViewRightPanelEnum.Develop:
                    view = GetDevelopView();
                    break;
                case NavigationToViewRightPanelEnum.Info:
                    view = GetInfoView();
                    break;
            }

            return view;
        }

        private IView GetLibraryView()
        {
            return _libraryView ?? (_libraryView = new LibraryView());
        }

        private IView GetInfoView()
        {
            return _infoView ?? (_infoView = new InfoView());
        }

        /// <summary>
        /// Always null, the same result as a mode the switch does not list.
        /// </summary>
        private IView GetDevelopView()
        {
            return null;
        }
    }
}
