/*
 * Contract for an extension view model that exposes its name, icon path and availability, plus
 * item setup, validation with an optional cancellation source, and an availability refresh.
 */
using System.Threading;

namespace Luminar.UI.Interfaces
{
    public interface IExtensionViewModel
    {
        string ExtensionName { get; }
        string ExtensionIconPath { get; }
        bool IsExtensionAvailable { get; }
        void ValidateItems(CancellationTokenSource cancellationTokenSource = null);
        void InitItems();
        void UpdateExtensionAvailability();
    }
}
