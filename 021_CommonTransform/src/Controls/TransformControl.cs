using System.Windows.Controls;

namespace Common.Transform.Controls
{
    /// <summary>
    /// The surface on which the transform view lays out the layer being transformed over the
    /// image behind it.
    /// </summary>
    public class TransformControl : Control
    {
    }
}
