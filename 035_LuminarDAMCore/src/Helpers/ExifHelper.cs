/*
 * Joins a first and second name into one full name, dropping repeated space-separated words, so
 * "Ann" with "Ann Lee" gives "Ann Lee".
 */
using System.Linq;

namespace Luminar.DAM.Core.Helpers
{
	public static class ExifHelper
	{
		public static string GetFullName(string firstName, string secondName)
		{
			if (string.IsNullOrEmpty(firstName))
			{
				return secondName;
			}

			return string.Join(" ", (firstName + " " + secondName)
			                        .Split(" ")
			                        .Distinct());
		}
	}
}
