/*
 * Extension item that adds an observable Index, for use as a focus stacking entry.
 */
using Luminar.DAM.Core.Extensions.Interfaces;
using System;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    public class FocusStackingItemViewModel : ExtensionItemViewModel, IFocusStackingItem
    {
        private int _index;

        public int Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }
    }
}
