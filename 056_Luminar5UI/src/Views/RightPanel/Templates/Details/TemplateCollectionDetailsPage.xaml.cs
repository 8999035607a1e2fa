/*
 * Templates details page whose code-behind only loads its markup, so content and behaviour come
 * from the XAML and its data context.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Templates.Navigation;

namespace Luminar5.UI.Views.RightPanel.Templates.Details
{
    public partial class TemplateCollectionDetailsPage : Page
    {
        public TemplateCollectionDetailsPage()
        {
            InitializeComponent();
        }
    }
}
