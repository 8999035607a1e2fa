/*
 * Numbers the product bundles; Unknown is 0, and Luminar4 and App_Bundle share Luminar's value
 * 113.
 */
namespace Common.Infrastructure.Logics.Special
{
    public enum BundleIdEnum
    {
        Unknown = 0,
        Aurora = 111,
        Luminar = 113,
        LuminarFlex = 119,
        Luminar3cn = 121,
        LuminarNeoWindows = 122,
        LuminarNeoWindowsUWP = 123,
        Luminar4 = Luminar,
        App_Bundle = Luminar
    }
}
