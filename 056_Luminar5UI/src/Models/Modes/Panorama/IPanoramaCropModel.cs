/*
 * Declares the contract between the panorama crop step's model and its crop view. The model raises
 * the Action events to push mode, golden ratio, angle, rotation, reset and flip-and-rotate changes
 * to the view. It raises the Func events to ask the view for the current and initial crop and the
 * pixel-to-unit ratio. The view reports edits back through the Crop...Changed methods. Rotation
 * angles are int values, while the crop angle and flip-and-rotate angle are doubles.
 */
using System;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;

namespace Luminar5.UI.Models.Modes.Panorama
{
    /// <summary>
    /// The panorama crop step's model: the crop's size, place, angle, mode and orientation, and the
    /// notices the crop view answers.
    /// </summary>
    public interface IPanoramaCropModel
    {
        event Action RotateCrop;
        event Action<CropMode> CropModeChanging;
        event Action<bool> CropIsGoldenRatioChanging;
        event Action<double> CropAngleChanging;
        event Action<bool> CropAngleIsChanging;
        /// <summary>
        /// With several handlers attached, invoking a Func event yields only the last handler's
        /// return value.
        /// </summary>
        event Func<CropAdjustment> GetActualCropAdjustment;
        event Func<double> GetActualPixelToUnitRatio;
        event Func<CropAdjustment> GetInitialCropAdjustment;
        event Action ResetCrop;
        event Action<FlipRotateInfo> FlipRotateChanged;
        event Action FlipRotateReseted;
        event Action<CropAdjustment> CropChanged;
        event Action<bool> ModifiedChanged;

        void SetIsCropControlLoaded(bool isLoaded);
        int GetRotateAngle();
        void SetRotateAngle(int angle);
        void ResetAngle();
        ImageOrientationEnum GetImageOrientation();
        ImageOrientationEnum GetOrientationByAngle(int angle);
        bool IsOrientationChanged();
        double GetFlipRotateAngle(double angle, ImageOrientationEnum orientation);
        void CropImage(CropAdjustment cropAdjustment);
        void CropHeightChanged(int height);
        void CropWidthChanged(int width);
        void CropAngleChanged(double angle);
        void CropIsGoldenRatioChanged(bool isGoldenRatio);
        /// <summary>
        /// Takes both the old and the new location, so an implementation can work from the move
        /// itself and not only from where the crop ended up.
        /// </summary>
        void CropLocationChanged(IntPoint oldValue, IntPoint newValue);
        void CropModeChanged(CropMode cropMode);
        void InitDefaultSettings();
        void UpdateCropChanged();
    }
}
