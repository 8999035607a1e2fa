/*
 * Holds two bindable strings, Info and Recommendation, first set from the constructor. Both go
 * through SetProperty, so assigning either one later raises change notification for the view.
 */
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels
{
    public class FilterRecommendationViewModel : BaseFilterItem
    {
        #region Private fields

        private string _recommendation;
        private string _info;

        #endregion

        #region Public properties

        public string Info
        {
            get => _info;
            set => SetProperty(ref _info, value);
        }

        public string Recommendation
        {
            get => _recommendation;
            set => SetProperty(ref _recommendation, value);
        }

        #endregion

        public FilterRecommendationViewModel(string info, string recommendation)
        {
            Info = info;
            Recommendation = recommendation;
        }

    }
}
