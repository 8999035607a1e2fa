/*
 * Describes one selectable panorama mode as immutable display data: the mode value, a localized
 * caption taken from the enum's description, and an icon path with a size that defaults to 14 by
 * 14.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar5.UI.Enums;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

public class PanoramaModeViewModel : ObservableItem
{
    public PanoramaModesEnum Mode { get; }

    public string Caption { get; }

    public string IconPath { get; }

    public double IconWidth { get; }
        
    public double IconHeight { get; }


    public PanoramaModeViewModel(PanoramaModesEnum mode, 
        string iconPath,
        double iconWidth = 14,
        double iconHeight = 14)
    {
        Mode = mode;
        // Translated once at construction, so the caption keeps the language that was active when
        // the item was created.
        Caption = mode.GetDescription().Translate();
        IconPath = iconPath;
        IconWidth = iconWidth;
        IconHeight = iconHeight;
    }
}
