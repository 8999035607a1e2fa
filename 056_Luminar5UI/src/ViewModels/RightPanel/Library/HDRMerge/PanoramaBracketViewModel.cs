/*
 * A bracket view model whose model is a PanoramaBracketModel, so the inherited Add and ManualAdd
 * run the panorama model's rules.
 */
using Common.Infrastructure.Common.Collections;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models.Extensions;
using Luminar.DAM.Core.Models.Extensions.MVVMContainers;
using Luminar5.UI.Models.Panorama.HDRPanorama;
using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

namespace Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge
{
  public class PanoramaBracketViewModel : BracketViewModel
  {
    public override BracketModel Model { get; protected set; }

    public PanoramaBracketViewModel()
    {
      // The base constructor has already built the sorted Images list; this replaces the model it
      // assigned.
      Model = new PanoramaBracketModel();
    }
  }
}
