/*
 * Groups a list of filter items under a titled, collapsible section and reports each expand or
 * collapse to analytics. The constructor copies the items into a list once, and GetSubItems
 * returns that list, so later changes to the source enumerable do not reach it.
 * ChangeViewStateCommand receives the new expanded state from the view, and SendAnalytics turns it
 * into an Expand or Collapse event tagged with the parent filter name and the section title.
 * Visibility lives in IsShowed, which starts true and is changed through SetIsVisible.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels
{
    [FilterItemDisplay(Margin = FilterItemMargin.NoMarginPermanent)]
    public class ExpandableFilterItemViewModel : BaseFilterItem
    {
        private readonly string _parentFilterNameOriginal;
        private readonly IAnalyticsSender _analyticsSender;

        #region Private fields

        private DelegateCommand<bool?> _changeViewStateCommand;

        #endregion

        #region Public properties

        public List<IFilterItem> Items { get; }

        public bool IsExpandedByDefault { get; set; }

        public string Title { get; }

        #region IsFirst

        private bool _isFirst;

        public bool IsFirst
        {
            get { return _isFirst; }
            set { SetProperty(ref _isFirst, value); }
        }

        #endregion

        #region IsShowed

        private bool _isShowed;

        public bool IsShowed
        {
            get { return _isShowed; }
            set { SetProperty(ref _isShowed, value); }
        }

        #endregion

        #endregion

        #region Commands

        public DelegateCommand<bool?> ChangeViewStateCommand => _changeViewStateCommand ??= new DelegateCommand<bool?>(ChangeViewStateExecute);

        #endregion

        /// <summary>
        /// isExpanded only seeds IsExpandedByDefault; toggling the section later goes through the
        /// command and does not write this property.
        /// </summary>
        public ExpandableFilterItemViewModel(IEnumerable<IFilterItem> items, IAnalyticsSender analyticsSender, string title, string parentFilterNameOriginal, bool isExpanded = false, bool isFirst = false)
        {
            Items = items.ToList();
            Title = title;
            IsExpandedByDefault = isExpanded;
            IsFirst = isFirst;

            IsShowed = true;

            _analyticsSender = analyticsSender;
            _parentFilterNameOriginal = parentFilterNameOriginal;
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, so callers that modify it change this
        /// section's contents.
        /// </summary>
        public override List<IFilterItem> GetSubItems()
        {
            return Items;
        }

        /// <summary>
        /// A null state from the view counts as false and is reported as a collapse.
        /// </summary>
        private void ChangeViewStateExecute(bool? isExpanded)
        {
            SendAnalytics(isExpanded.GetValueOrDefault());
        }

        private void SendAnalytics(bool isExpanded)
        {
            // The payload is a tuple of the parent filter name followed by this section's title,
            // in that order.
            AnalyticsEventsEnum anEvent = isExpanded ? AnalyticsEventsEnum.FilterSubParameter_Expand : AnalyticsEventsEnum.FilterSubParameter_Collapse;
            _analyticsSender.SendAnalyticsEvent(anEvent, 
                (_parentFilterNameOriginal, Title));
        }

        public override void SetIsVisible(bool isVisible)
        {
            IsShowed = isVisible;
        }
    }
}
