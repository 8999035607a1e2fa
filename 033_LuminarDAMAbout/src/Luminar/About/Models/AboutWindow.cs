using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Web.Interfaces;
using Luminar.DAM.About.Views;
using Unity;

namespace Luminar.About.Models
{
    /// <summary>
    /// Opens the About window as a dialog, with the services it needs from the program's container.
    /// </summary>
    public static class AboutWindow
    {
        public static void ShowDialog()
        {
            IUnityContainer container = IOContainer.Instance;
            new AboutLuminarWindow(container.Resolve<IApplicationInfo>(), container.Resolve<ISpecialWebHelper>(),
                container.Resolve<IPathsProvider>()).ShowDialog();
        }
    }
}
