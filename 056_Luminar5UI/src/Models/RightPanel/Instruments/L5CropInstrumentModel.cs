/*
 * Thin wrapper over the CropImageModel passed in at construction: each method forwards to the
 * matching call on that model and returns its answer unchanged. The async methods await the
 * model's tasks through FreeContext and complete with no value, so callers learn only completion
 * or failure, not a rectangle or angle.
 */
using System.Threading.Tasks;
using Common.Crop.Models;
using Common.Filters.Enums;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;

namespace Luminar5.UI.Models.RightPanel.Instruments
{
  internal class L5CropInstrumentModel
  {
    private readonly CropImageModel _cropImageModel;

    public L5CropInstrumentModel(CropImageModel cropImageModel)
    {
      _cropImageModel = cropImageModel;
    }
    
    public void ResetCrop()
    {
      _cropImageModel.OnCropReset();
    }

    public async Task GetAutoCropRectAsync()
    {
      await _cropImageModel.GetAutoCropRectAsync().FreeContext();
    }

    public async Task GetAutoHorizonAngleAsync()
    {
      await _cropImageModel.GetAutoHorizonAngleAsync().FreeContext();
    }

    public bool IsCropChanged()
    {
      return _cropImageModel.IsCropChanged();
    }

    public bool IsFlipRotateChanged()
    {
      return _cropImageModel.IsFlipRotateChanged();
    }
  }
}
