/*
 * Gives an extension item its file path, a WPF preview image and the catalog image model it is
 * linked to.
 */
using Luminar.DAM.Core.Models;
using System.Windows.Media;

namespace Luminar.DAM.Core.Extensions.Interfaces
{
    public interface IExtensionItem
    {
        string ImagePath { get; set; }
        ImageSource Preview { get; set; }

        IDAMImageModel ImageModel { get; }
    }
}
