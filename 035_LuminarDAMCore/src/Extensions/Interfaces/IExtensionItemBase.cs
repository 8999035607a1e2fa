/*
 * Base contract for extension items: a path, a bitmap preview, a selection flag, a Prism command
 * that updates selection, and a SelectionUpdated event.
 */
using Prism.Commands;
using System;
using System.Windows.Media.Imaging;

namespace Luminar.DAM.Core.Extensions.Interfaces
{
    public interface IExtensionItemBase
    {
        event Action SelectionUpdated;

        string ImagePath { get; set; }
        BitmapSource Preview { get; set; }
        bool IsSelected { get; set; }

        DelegateCommand UpdateSelectionCommand { get; }
    }
}
