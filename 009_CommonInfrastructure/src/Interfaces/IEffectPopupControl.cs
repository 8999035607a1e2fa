/*
 * Lets an effect popup control get and set its placement description.
 */
namespace Common.Infrastructure.Interfaces
{
    public interface IEffectPopupControl
    {
        IPopupInfo PopupInfo { get; set; }
    }
}
