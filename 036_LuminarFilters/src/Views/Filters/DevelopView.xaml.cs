/*
 * Partial class whose only visible member is a constructor, so every control, handler and binding
 * of this panel comes from the XAML half that is compiled alongside it.
 */
using Common.Filters;
using Common.Filters.UserControls;
using Common.Filters.ViewModels;
using System.Windows.Controls;
using Common.Core;
using Common.Core.Analytics;
using Common.Core.Auth;
using Common.Core.Contracts;
using Common.Core.LensProvider;
using Common.Core.Support;
using Common.Filters.Contracts;
using Common.Filters.Events;
using Common.Infrastructure.EditedImage;
using Common.MVVM.ViewModel.Customer;
using Common.Web;
using Luminar.Core;
using Luminar.Core.Analytics;
using Luminar.Filters.Views.Filters.RawPanel;
using Microsoft.Win32;
using Luminar.Filters.ViewModels;
using Improvements;
using Luminar.Filters.Views.Filters.ColorCorrection;
using PresetGallery;
using Common.Settings;
using System.Windows;
using Common.Infrastructure.Extensions;
using Luminar.Filters.Helpers;
using Luminar.Filters.Views.Filters.Develop;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Logika interakcji dla klasy DevelopView.xaml
    /// </summary>
    public partial class DevelopView
    {
        public DevelopView()
        {
            // InitializeComponent loads the markup and assigns the named elements. Any code added
            // to this constructor that touches those elements has to come after this call.
            InitializeComponent();       
        }
    }
}
