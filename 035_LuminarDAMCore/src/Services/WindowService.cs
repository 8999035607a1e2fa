using Common.Web.Interfaces;

namespace Luminar.DAM.Core.Services;

/// <summary>
/// The windows that the web pages' view models open.
/// </summary>
public class WindowService : IWindowService
{
}
