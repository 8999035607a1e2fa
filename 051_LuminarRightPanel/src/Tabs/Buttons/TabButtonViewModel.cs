/*
 * Defines tab buttons that each wrap one tab content object, plus a base view model for them. The
 * base stores the content, passes layer changes on to it and takes its tooltip from the content's
 * type name. It reports checked-state changes both to bindings and to the subclass through
 * SetTabIsChecked.
 */
using Common.Core.Interfaces;
using Common.MVVM;
using Luminar.RightPanel.Tabs.Content.Interfaces;

namespace Luminar.RightPanel.Tabs.Buttons
{
    /// <summary>
    /// The out modifier makes the interface covariant, so a button for a derived content type can
    /// be used where a button for its base content type is expected.
    /// </summary>
    public interface ITabButton<out T> : ITabButton where T : ITabContent
    {
        T GetTab();
        void Click();
        bool IsChecked { get; set; }
        void SetHighlight();
        void SetCurrentLayer(ILayer layer);
        void UpdateLayerInfo(ILayer layer);
    }

    public interface ITabButton
    {
        string ToolTipText { get; }
    }

    public abstract class TabButtonViewModel<TContent> : ObservableItem, ITabButton<TContent> where TContent : ITabContent
    {
        private bool _isChecked;

        protected TContent TabViewModel { get; }

        public virtual string ToolTipText => TabViewModel.TypeName;

        protected abstract void SetTabIsChecked(bool value);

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
                // Setting the same value does nothing, so SetTabIsChecked runs only on a real
                // change, after bindings have been notified.
                if (value == _isChecked) return;

                _isChecked = value;
                RaisePropertyChanged();

                SetTabIsChecked(value);
            }
        }

        public virtual void Click()
        {
        }

        public virtual void SetHighlight()
        {
        }

        public virtual void SetCurrentLayer(ILayer layer)
        {
            TabViewModel.SetCurrentLayer(layer);
        }

        public void UpdateLayerInfo(ILayer layer)
        {
            TabViewModel.UpdateLayerInfo(layer);
        }
    }
}
