using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Interfaces.Tutorial;

namespace Luminar5.EducationCenter.UserControls
{
    public partial class TutorialView : UserControl
    {
        /// <summary>
        /// Empty shell; the XAML declares no content, so InitializeComponent only sets up the named
        /// root.
        /// </summary>
        public TutorialView()
        {
            InitializeComponent();
        }
    }
}
