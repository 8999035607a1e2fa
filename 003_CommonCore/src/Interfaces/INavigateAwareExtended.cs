using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// A tool that starts when it is navigated to and ends when it is left, told which view comes
    /// next.
    /// </summary>
    public interface INavigateAwareExtended
    {
        void OnNavigateTo();

        void OnNavigateFrom(NavigationToViewEnum destinationMode);
    }
}
