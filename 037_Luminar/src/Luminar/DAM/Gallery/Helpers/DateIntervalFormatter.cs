/*
 * Turns the earliest and latest image dates into a month-and-year caption. It shows a single month
 * and year when both dates fall in the same month, and a range otherwise. The Chinese subclass
 * overrides only the two formatting hooks to append 年 after each year, and keeps the same
 * comparison.
 */
using System;

namespace Luminar.DAM.Gallery.Helpers
{
	public class DateIntervalFormatter : IDateIntervalFormatter
	{
		public string Format(DateTime minImageDate, DateTime maxImageDate)
		{
			// Day and time are ignored. With English month names, 3 March 2021 and 28 March 2021
			// give "March 2021", while 28 March 2021 and 2 April 2021 give "March 2021 - April
			// 2021".
			if (!IsSameMonthAndYear(minImageDate, maxImageDate))
			{
				return FormatFull(minImageDate, maxImageDate);
			}

			return FormatDefault(minImageDate);
		}

		protected virtual string FormatDefault(DateTime date)
		{
			return $"{date:MMMM} {date.Year}";
		}

		protected virtual string FormatFull(DateTime minDate, DateTime maxDate)
		{
			return $"{minDate:MMMM} {minDate.Year} - {maxDate:MMMM} {maxDate.Year}";
		}

		protected virtual bool IsSameMonthAndYear(DateTime minImageDate, DateTime maxImageDate)
		{
			return minImageDate.Month == maxImageDate.Month && minImageDate.Year == maxImageDate.Year;
		}
	}
	
	public class DateIntervalFormatterChinese : DateIntervalFormatter
	{
		protected override string FormatDefault(DateTime date)
		{
			return $"{date:MMMM} {date.Year}年";
		}

		protected override string FormatFull(DateTime minDate, DateTime maxDate)
		{
			return $"{minDate:MMMM} {minDate.Year}年 - {maxDate:MMMM} {maxDate.Year}年";
		}
	}
}
