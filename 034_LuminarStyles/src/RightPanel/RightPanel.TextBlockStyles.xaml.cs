/*
 * An empty ResourceDictionary subclass; its constructor adds no resources itself.
 */
using System.Windows;

namespace Luminar.Styles.RightPanel
{
    public class TextBlockStyles : ResourceDictionary
    {
        public TextBlockStyles()
        {
        }
    }
}
