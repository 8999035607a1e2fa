/*
 * Empty popup item that popup lists add as a separator entry.
 */
using Luminar4.Filters.Interfaces;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class SeparatorViewModel : IPopupItem
    {
    }
}
