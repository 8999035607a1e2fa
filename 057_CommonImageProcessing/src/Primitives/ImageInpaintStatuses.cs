/*
 * AreaTooLargeStatus is an alias of LargeMask; both equal 2.
 */
namespace Common.ImageProcessing.Primitives;

public enum ImageInpaintStatuses
{
    Ok = 0,
    Canceled = 1,
    LargeMask = 2,
    AreaTooLargeStatus = LargeMask
}
