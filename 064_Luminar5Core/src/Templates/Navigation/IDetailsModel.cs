/*
 * Navigation item that can display its own details when asked.
 */
namespace Luminar5.Core.Templates.Navigation
{
    public interface IDetailsModel : INavigationItem
    {
        void ShowDetails();
    }
}
