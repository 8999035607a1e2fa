/*
 * Parses template date strings written as day.month.year and returns DateTime.MinValue for blank
 * or unparseable input instead of throwing.
 */
using Common.Infrastructure.Logics.Loggers;
using System;
using System.Globalization;

namespace Luminar5.Core.Templates.Helpers
{
    public static class TemplateDateTimeHelper
    {
        /// <summary>
        /// ParseExact accepts a string that matches either pattern, and the second pattern allows a
        /// day or month without a leading zero.
        /// </summary>
        private static readonly string[] _formats = { "dd.MM.yyyy", "d.M.yyyy", };

        public static DateTime ToDateTime(string dateTimeString)
        {
            var result = DateTime.MinValue;

            if (string.IsNullOrWhiteSpace(dateTimeString)) return result;

            try
            {
                result = DateTime.ParseExact(dateTimeString, _formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            catch (FormatException ex)
            {
                // Only FormatException is caught; the warning is logged and MinValue is returned.
                Log.Warning(ex);
            }

            return result;
        }
    }
}
