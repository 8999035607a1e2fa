namespace Luminar.UI.DataModels
{
    /// <summary>
    /// One entry of the zoom menu: its caption and its scale (1.0 is 100%). An entry with no name is
    /// a separator.
    /// </summary>
    public class ZoomMenuItem
    {
        public string Name { get; set; }

        public double Value { get; set; }
    }
}
