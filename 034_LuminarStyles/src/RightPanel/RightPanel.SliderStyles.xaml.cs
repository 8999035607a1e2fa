/*
 * An empty ResourceDictionary subclass; its constructor adds no resources itself.
 */
using System.Windows;

namespace Luminar.Styles.RightPanel
{
    public class SliderStyles : ResourceDictionary
    {
        public SliderStyles()
        {
        }
    }
}
