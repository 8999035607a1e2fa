/*
 * Plain Button subclass that adds no members or behaviour.
 */
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Templates.ActiveTemplateView
{
    public class ActiveTemplateButton : Button
    {
        public ActiveTemplateButton()
        {
        }
    }
}
