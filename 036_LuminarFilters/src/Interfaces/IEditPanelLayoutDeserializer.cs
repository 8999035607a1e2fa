using System.Collections.Generic;
using Luminar.Filters.DataModels.PanelItems;

namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// Reads the edit panel's buttons from the effects groups layout.
    /// </summary>
    public interface IEditPanelLayoutDeserializer
    {
        List<IButtonInfo> GetButtonsInfo();
    }
}
