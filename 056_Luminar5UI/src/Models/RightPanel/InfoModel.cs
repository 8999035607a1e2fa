using System;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Models;
using Prism.Events;

namespace Luminar5.UI.Models.RightPanel
{
    /// <summary>
    /// Follows the gallery's current image and reports each new one (null: none selected).
    /// </summary>
    public class InfoModel
    {
        public event Action<IDAMImageModel> CurrentImageChanged;

        public InfoModel(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(OnSelectedImageModelChanged);
        }

        private void OnSelectedImageModelChanged(SelectedImageChangedParameters parameters)
        {
            CurrentImageChanged?.Invoke(parameters?.SelectedModel);
        }
    }
}
