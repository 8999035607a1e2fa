using System;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// Which view the layers panel shows, and the request to show its add layer panel.
    /// </summary>
    public interface ILayersPanelNavigationModel
    {
        event Action<IView> CurrentViewChanged;

        event Action ShowAddLayerView;

        void ShowAddLayer();
    }
}
