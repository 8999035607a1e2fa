/*
 * Hooks called when navigation enters or leaves an item.
 */
namespace Luminar5.Core.Templates.Navigation;

public interface INavigationItem
{
    void OnNavigateTo();

    void OnNavigateFrom();
}
