/*
 * Holds one panorama source image for the extension list: its position in the sequence and its DAM
 * image model. Each setter goes through SetProperty, so bound views are notified when either value
 * changes.
 */
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Models;

namespace Luminar
{
    namespace UI.ViewModels
    {
        namespace Plugin.Extensions
        {
            public class PanoramaExtensionItemViewModel : ExtensionItemViewModelBase, IPanoramaExtensionItem
            {
                private int _index;
                private IDAMImageModel _imageModel;

                public int Index
                {
                    get => _index;
                    set => SetProperty(ref _index, value);
                }

                public IDAMImageModel ImageModel
                {
                    get => _imageModel;
                    set => SetProperty(ref _imageModel, value);
                }
            }
        }
    }
}
