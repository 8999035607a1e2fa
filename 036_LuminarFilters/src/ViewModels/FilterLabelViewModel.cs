/*
 * Shows a translated heading among the filter items. The title key is translated once in the
 * constructor, and SetIsVisible drives IsShowed, which starts true.
 */
using Common.Localizer.Helpers;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels
{
    [FilterItemDisplay(Margin = FilterItemMargin.NoMarginPermanent)]
    public class FilterLabelViewModel : BaseFilterItem
    {
        #region Public properties

        public bool IsShowed
        {
            get => _isShowed;
            set => SetProperty(ref _isShowed, value);
        }

        public string Title { get; }

        #endregion

        #region Private fields

        /// <summary>
        /// Initialised to true so the label is visible until SetIsVisible hides it.
        /// </summary>
        private bool _isShowed = true;

        #endregion

        public FilterLabelViewModel(string title)
        {
            Title = title.Translate();
        }

        /// <summary>
        /// Handles the base visibility hook by just setting IsShowed, which raises a change
        /// notification for the view.
        /// </summary>
        public override void SetIsVisible(bool isVisible)
        {
            IsShowed = isVisible;
        }
    }
}
