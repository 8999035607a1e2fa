/*
 * Decides whether a history step counts as active from two bound values, the selected step index
 * and the step's own index. The step is active when the selected index is at or past it, and any
 * other number of values gives false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Luminar5.UI.Converters
{
    /// <summary>
    /// Is step active
    /// </summary>
    public class HistoryStepIsActiveConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
            object parameter, CultureInfo culture)
        {
            bool isHistoryStepActive = false;

            List<object> valuesList = values.ToList();
            if (valuesList.Count == 2)
            {
                var selectedStepIndex = GetIntOrDefault(valuesList[0]);
                var currentStepIndex = GetIntOrDefault(valuesList[1]);

                // Example: selected 3 and current 2 gives true; selected 1 and current 2 gives
                // false.
                isHistoryStepActive = selectedStepIndex >= currentStepIndex;
            }

            return isHistoryStepActive;
        }

        /// <summary>
        /// Values that are not int, including null, read as 0, so a missing selected index leaves
        /// only step 0 active.
        /// </summary>
        private static int GetIntOrDefault(object value)
        {
            int result;

            if (value is int)
            {
                result = (int)value;
            }

            else
            {
                return 0;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
