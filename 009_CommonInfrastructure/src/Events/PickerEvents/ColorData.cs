using System.Windows.Media;

namespace Common.Infrastructure.Events.PickerEvents
{
    /// <summary>
    /// The colour of one pixel of the picker's matrix.
    /// </summary>
    public class ColorData
    {
        public ColorData(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }
}
