/*
 * Reads and writes a crop description against a state path; both calls may return null.
 */
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IFlipRotateHandler
{
    ICropAdjustment? GetCropDescription(string statePath);

    string? SetCropDescription(ICropAdjustment cropAdjustment, string statePath, string statesDirectory);
}
