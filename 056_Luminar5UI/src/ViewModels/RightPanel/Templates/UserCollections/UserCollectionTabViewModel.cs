using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Managers;
using Common.MVVM.Commands;
using Common.Core.Models.Presets.Models.SizeModels;
using Common.PresetsList.Models;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Navigation;
using Luminar5.Core.Templates.PurchasedTemplates;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
  /// <summary>
  /// Tab listing the favourite, purchased, own and legacy collections; navigation events are
  /// forwarded to every collection it holds.
  /// </summary>
  public class UserCollectionTabViewModel : BaseTemplatesTab
  {
    private readonly ITemplatesProvider _templatesProvider;
    private readonly ITemplateNotifier _templateNotifier;
    private readonly IDispatcher _dispatcher;
    private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;
    private readonly SinglePreviewPresetModel _singlePreviewPresetModel;
    private readonly INavigationManager _navigationManager;
    private readonly IPurchasedTemplatesLoader _purchasedTemplatesLoader;
    
    private DelegateCommand _mouseLeaveCommand;
    private AsyncCommand _loadTemplatesFromDiskCommand;

    private List<INavigationItem> _userCollections;
    private UserCollectionViewModel _userCollection;

    /// <summary>
    /// Built on first access, so the first navigation or binding creates all four collection view
    /// models.
    /// </summary>
    public List<INavigationItem> UserCollections => _userCollections ?? (_userCollections = CreateUserCollections());
    public ICommand MouseLeaveCommand => 
      _mouseLeaveCommand ?? (_mouseLeaveCommand = new DelegateCommand(() => { }));
    /// <summary>
    /// Load failures are logged by the error handler rather than thrown to the caller.
    /// </summary>
    public DelegateCommandBase LoadTemplatesFromDiskCommand => _loadTemplatesFromDiskCommand ?? (_loadTemplatesFromDiskCommand = new AsyncCommand(OnLoadTemplatesFromDiskAsync, ErrorHandlersFactory.GetLogErrorHandler()));

    public UserCollectionTabViewModel(ITemplatesProvider templatesProvider,
      ITemplateNotifier templateNotifier,
      IDispatcher dispatcher,
      IUserCollectionTemplateFactory userCollectionTemplateFactory,
      SinglePreviewPresetModel singlePreviewPresetModel,
      INavigationManager navigationManager,
      IPurchasedTemplatesLoader purchasedTemplatesLoader) 
      : base(TemplatesButtonType.UserCollection)
    {
      _templatesProvider = templatesProvider;
      _templateNotifier = templateNotifier;
      _dispatcher = dispatcher;
      _userCollectionTemplateFactory = userCollectionTemplateFactory;
      _singlePreviewPresetModel = singlePreviewPresetModel;
      _navigationManager = navigationManager;
      _purchasedTemplatesLoader = purchasedTemplatesLoader;
    }

    public override void OnNavigateTo()
    {
      base.OnNavigateTo();
      // Touching UserCollections here creates the collections if they do not exist yet, so each
      // child always receives this call.
      UserCollections.ForEach(child => child.OnNavigateTo());
      // Document events are subscribed only while the tab is shown and dropped again in
      // OnNavigateFrom; the two calls must stay paired.
      _singlePreviewPresetModel.SubscribeDocumentEvents();
    }

    public override void OnNavigateFrom()
    {
      base.OnNavigateFrom();
      UserCollections.ForEach(child => child.OnNavigateFrom());
      _singlePreviewPresetModel.UnSubscribeDocumentEvents();
    }

    public void ExpandUserCollection()
    {
      // Works before the list exists, because GetUserCollection creates the same instance the list
      // will later hold.
      GetUserCollection().IsExpanded = true;
    }

    private List<INavigationItem> CreateUserCollections()
    {
      // The order here is the display order: favourites, purchased, own, legacy.
      return new List<INavigationItem>
      {
        new FavoriteCollectionViewModel(_templatesProvider,
          _templateNotifier,
          _dispatcher,
          _userCollectionTemplateFactory),

        new PurchasedCollectionViewModel(_templatesProvider,
          _templateNotifier,
          _dispatcher,
          _userCollectionTemplateFactory,
          _purchasedTemplatesLoader),

        GetUserCollection(),

        new LegacyCollectionViewModel(_templatesProvider,
          _templateNotifier,
          _dispatcher,
          _userCollectionTemplateFactory),
      };
    }

    private UserCollectionViewModel GetUserCollection()
    {
      return _userCollection ?? (_userCollection = new UserCollectionViewModel(_templatesProvider,
        _templateNotifier,
        _dispatcher,
        _userCollectionTemplateFactory));
    }

    private Task OnLoadTemplatesFromDiskAsync()
    {
      return _purchasedTemplatesLoader.LoadPurchasedTemplateCollectionAsync();
    }
  }
}
