/*
 * Code-behind with no logic of its own: the constructor only loads the XAML, so behavior lives in
 * the markup and its assigned data context.
 */
using Common.Infrastructure.Constants;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Models;
using Common.Infrastructure.Views;
using Common.Infrastructure.Web;
using Common.Infrastructure.Web.Modules.Trial;
using Common.MVVM.Views;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace Luminar.UI.Views.Trial
{
    public partial class LoginViewCN : UserControl
    {
        public LoginViewCN()
        {
            InitializeComponent();
        }
    }
}
