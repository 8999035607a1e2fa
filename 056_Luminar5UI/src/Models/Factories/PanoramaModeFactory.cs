using System;
using System.Collections.ObjectModel;
using System.Linq;
using Luminar5.UI.Enums;
using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

namespace Luminar5.UI.Models.Factories
{
    /// <summary>
    /// Makes the panorama projection menu: one item for each projection, with no icon.
    /// </summary>
    public class PanoramaModeFactory
    {
        public ObservableCollection<PanoramaModeViewModel> CreatePanoramaModeMenuItems()
        {
            return new ObservableCollection<PanoramaModeViewModel>(
                Enum.GetValues(typeof(PanoramaModesEnum)).Cast<PanoramaModesEnum>().Select(mode => new PanoramaModeViewModel(mode, null)));
        }
    }
}
