using System.ComponentModel;

namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Which bracket of an HDR merge ghost reduction keeps as its reference; the order is the
    /// index sent as the deghost reference setting.
    /// </summary>
    public enum ReferenceImageEv
    {
        [Description("Darkest")]
        Darkest,
        [Description("Middle")]
        Middle,
        [Description("Brightest")]
        Brightest
    }
}
