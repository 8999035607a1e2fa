using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Core
{
    /// <summary>
    /// How the erase tool fills in what it removes; the program sets the method when it registers
    /// this class.
    /// </summary>
    public class EraseSettingsHelper : IEraseSettings
    {
        public ImageInpaintMethodEnum ImageInpaintMethod { get; set; }
    }
}
