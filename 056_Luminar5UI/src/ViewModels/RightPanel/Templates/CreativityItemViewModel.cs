/*
 * View model for one template card. It translates its texts once at construction and fills
 * BigImage in the background, leaving it null until the image arrives. Its details command
 * publishes a ShowWebScreen event carrying the card's Type.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Images;
using Common.MVVM;
using Prism.Commands;
using Prism.Events;
using Common.Localizer.Helpers;

namespace Luminar5.UI.ViewModels.RightPanel.Templates;

public class CreativityItemViewModel : ObservableItem, IDisposable
{
    private readonly LazyImageControl _image;
    private readonly IDispatcher _dispatcher;
    private readonly IEventAggregator _eventAggregator;

    private string _name;
    private string _shortDescription;
    private string _hintText;
    private WebScreenType _type;
    private IImageControl? _bigImage;
    private ICommand? _showDetailsCommand;

    public IImageControl? BigImage
    {
        get => _bigImage;
        protected set => SetProperty(ref _bigImage, value);
    }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public string ShortDescription
    {
        get => _shortDescription;
        set => SetProperty(ref _shortDescription, value);
    }

    public string HintText
    {
        get => _hintText;
        set => SetProperty(ref _hintText, value);
    }

    public WebScreenType Type
    {
        get => _type;
        set => SetProperty(ref _type, value);
    }

    public ICommand ShowDetailsCommand
    {
        get { return _showDetailsCommand ?? (_showDetailsCommand = new DelegateCommand(ShowDetailsExecute)); }
    }

    public CreativityItemViewModel(string name, string description, string hintText, WebScreenType type, LazyImageControl image, IDispatcher dispatcher,
        IEventAggregator eventAggregator)
    {
        // Only the constructor translates; later assignments to these properties store the given
        // text unchanged.
        Name = name.Translate();
        ShortDescription = description.Translate();
        HintText = hintText.Translate();
        Type = type;

        _image = image;
        _dispatcher = dispatcher;
        _eventAggregator = eventAggregator;

        // The constructor starts the load without waiting for it, so a new instance always begins
        // with BigImage null.
        InitAsync().DontAwait();
    }

    private async Task InitAsync()
    {
        var image = await _image.GetAsync().KeepContext();
        // The property is set through the dispatcher, so the change notification is raised on the
        // dispatcher's thread instead of wherever the await resumed.
        _dispatcher.BeginInvoke(() => BigImage = image);
    }

    /// <summary>
    /// Virtual, so a derived card can replace the event it publishes when its details are opened.
    /// </summary>
    protected virtual void ShowDetailsExecute()
    {
        _eventAggregator.GetEvent<ShowWebScreen>().Publish(Type);
    }

    public void Dispose()
    {
        // Clears only the image reference; the services passed in are left as they are.
        BigImage = null;
    }
}
