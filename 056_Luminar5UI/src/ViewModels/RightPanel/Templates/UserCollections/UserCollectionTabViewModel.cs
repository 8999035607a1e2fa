using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Extensions;
using Common.MVVM.Commands;
using Luminar5.Core.Templates.PurchasedTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
  /// <summary>
  /// Tab listing the user collections (membership, favourite, own, purchased, legacy, recent),
  /// each opened as its own page; navigation events are forwarded to every collection it holds.
  /// </summary>
  public class UserCollectionTabViewModel : BaseTemplatesTab
  {
    private readonly ITemplatesViewModelsFactory _templatesViewModelsFactory;
    private readonly ITemplatesTabNavigator _tabNavigator;
    private readonly IPurchasedTemplatesLoader _purchasedTemplatesLoader;
    
    private DelegateCommand _mouseLeaveCommand;
    private DelegateCommand<BaseUserTemplatesTab> _openCollectionCommand;
    private AsyncCommand _loadTemplatesFromDiskCommand;

    /// <summary>
    /// The collections the panel's factory holds, the same that Save as Preset opens.
    /// </summary>
    public List<BaseUserTemplatesTab> UserCollections => _templatesViewModelsFactory.GetUserCollections().UserCollections;
    public ICommand MouseLeaveCommand => 
      _mouseLeaveCommand ?? (_mouseLeaveCommand = new DelegateCommand(() => { }));
    /// <summary>
    /// Opens a collection's page, where its presets are applied, renamed and deleted.
    /// </summary>
    public DelegateCommand<BaseUserTemplatesTab> OpenCollectionCommand =>
      _openCollectionCommand ?? (_openCollectionCommand = new DelegateCommand<BaseUserTemplatesTab>(_tabNavigator.Navigate));
    /// <summary>
    /// Load failures are logged by the error handler rather than thrown to the caller.
    /// </summary>
    public DelegateCommandBase LoadTemplatesFromDiskCommand => _loadTemplatesFromDiskCommand ?? (_loadTemplatesFromDiskCommand = new AsyncCommand(OnLoadTemplatesFromDiskAsync, ErrorHandlersFactory.GetLogErrorHandler()));

    public UserCollectionTabViewModel(ITemplatesViewModelsFactory templatesViewModelsFactory,
      ITemplatesTabNavigator tabNavigator,
      IPurchasedTemplatesLoader purchasedTemplatesLoader) 
      : base(TemplatesButtonType.UserCollection)
    {
      _templatesViewModelsFactory = templatesViewModelsFactory;
      _tabNavigator = tabNavigator;
      _purchasedTemplatesLoader = purchasedTemplatesLoader;
    }

    public override void OnNavigateTo()
    {
      base.OnNavigateTo();
      UserCollections.ForEach(child => child.OnNavigateTo());
    }

    public override void OnNavigateFrom()
    {
      base.OnNavigateFrom();
      UserCollections.ForEach(child => child.OnNavigateFrom());
    }

    private Task OnLoadTemplatesFromDiskAsync()
    {
      return _purchasedTemplatesLoader.LoadPurchasedTemplateCollectionAsync();
    }
  }
}
