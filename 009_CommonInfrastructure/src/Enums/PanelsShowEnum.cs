/*
 * Chooses the panel to show: the right panel or the presets panel.
 */
namespace Common.Infrastructure.Enums
{
    public enum PanelsShowEnum
    {
        RightPanel = 0,
        PresetsPanel = 1
    }
}
