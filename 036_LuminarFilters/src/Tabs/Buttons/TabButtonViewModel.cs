/*
 * Base for a tab button that owns one tab content and exposes it through GetTab. The button name
 * defaults to the content's TypeName, the key TabbedViewModel uses to decide which button is
 * checked. Changing IsChecked notifies bindings and then calls the subclass's SetTabIsChecked so
 * it can mirror the state onto its tab.
 */
using Common.Infrastructure.ImageProcessing.Layers;
using Common.MVVM;
using Luminar.Filters.Tabs.Content.Interfaces;

namespace Luminar.Filters.Tabs.Buttons;

public abstract class TabButtonViewModel<TContent> : ObservableItem, ITabButton<TContent>
    where TContent : ITabContent
{
    private bool _isChecked;

    protected TContent TabViewModel { get; }

    public virtual string TabButtonName => TabViewModel.TypeName;

    protected TabButtonViewModel(TContent tabViewModel)
    {
        TabViewModel = tabViewModel;
    }

    public TContent GetTab()
    {
        return TabViewModel;
    }

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            // Setting the same value again does nothing, so SetTabIsChecked runs only on a real
            // change and repeated assignments from tab switching cause no extra work.
            if (value != _isChecked)
            {
                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
                SetTabIsChecked(value);
            }
        }
    }

    public virtual void Click()
    {
    }

    public virtual void SetHighlight()
    {
    }

    public virtual void SetCurrentLayer(LayerInfo layerInfo)
    {
        TabViewModel.SetCurrentLayer(layerInfo);
    }

    protected abstract void SetTabIsChecked(bool value);
}
