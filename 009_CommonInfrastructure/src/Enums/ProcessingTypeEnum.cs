/*
 * Names processing kinds with distinct power-of-two values from 1 to 512, one bit each.
 */
namespace Common.Infrastructure.Enums
{
    public enum ProcessingTypeEnum
    {
        FitToScreen = 1,
        Low = 2,
        Zoom = 4,
        Preset = 8,
        CopyMain = 16,
        Main = 32,
        CloneAndStamp = 64,
        Erase = 128,
        GetResultImage = 256,
        Watermark = 512
    }
}
