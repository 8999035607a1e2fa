/*
 * Keeps one bracket of images sorted by ItemEVComparer under a name, and leaves the decision to
 * add an image to its Model, which receives the bound Images list itself and inserts into it.
 */
using System.Collections.ObjectModel;
using Common.Infrastructure.Common.Collections;
using Common.MVVM;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models.Extensions;
using Luminar5.UI.Models.Panorama.HDRPanorama;

namespace Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge
{
  public class BracketViewModel : ObservableItem, IBracketViewModel
  {
    /// <summary>
    /// Virtual with a protected setter so a subclass can replace the model after this class's
    /// constructor has set it.
    /// </summary>
    virtual public BracketModel Model { get; protected set; }

    SortedObservableCollection<IBracketExtensionItem> _images;
    public SortedObservableCollection<IBracketExtensionItem> Images
    {
      get => _images;
      set => SetProperty(ref _images, value);
    }

    string _bracketName;
    public string BracketName
    {
      get => _bracketName;
      set => SetProperty(ref _bracketName, value);
    }

    public BracketViewModel()
    {
      Model = new BracketModel();
      Images = new SortedObservableCollection<IBracketExtensionItem>(new ItemEVComparer());
    }

    public bool Add(IBracketExtensionItem image)
    {
      return Model.Add((ObservableCollection<IBracketExtensionItem>)_images, image);
    }

    public bool ManualAdd(IBracketExtensionItem image)
    {
      return Model.ManualAdd((ObservableCollection<IBracketExtensionItem>)_images, image);
    }
  }
}
