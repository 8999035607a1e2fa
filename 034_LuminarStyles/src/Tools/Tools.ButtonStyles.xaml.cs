/*
 * An empty ResourceDictionary subclass; its constructor adds no resources itself.
 */
using System.Windows;

namespace Luminar.Styles.Tools
{
    public class ButtonStyles : ResourceDictionary
    {
        public ButtonStyles()
        {
        }
    }
}
