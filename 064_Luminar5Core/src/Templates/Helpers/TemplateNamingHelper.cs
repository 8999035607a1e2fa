/*
 * Makes a template name unique against existing names by giving it an " edit" or " edit N" ending.
 * Names are compared case-insensitively after any trailing edit ending is stripped from both
 * sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Common.Infrastructure.Common.Extensions;

namespace Luminar5.Core.Templates.Helpers
{
	public static class TemplateNamingHelper
	{
		private static readonly Regex Regex = new Regex(@"\sedit\s?[0-9]*$");
		private const string FirstSuffix = "edit";
		private const int FirstSuffixLengthWithSpaces = 6;

		private static string GetSuffix(string name)
		{
			var match = Regex.Match(name);
			return match.Success ? match.Value : string.Empty;
		}

		private static int GetSuffixNumberValue(string suffix)
		{
			// A bare " edit" (length 5) gives 0, and " edit 3" is cut at index 5 to " 3", which
			// parses to 3.
			return string.IsNullOrEmpty(suffix) || suffix.Length == FirstSuffix.Length + 1 ? 0 : int.TryParse(suffix.Substring(FirstSuffixLengthWithSpaces - 1).Trim(), out var number) ? number : 0;
		}

		private static string ReplaceSuffix(string name)
		{
			return string.Join(" ", name, FirstSuffix);
		}

		private static string ReplaceSuffix(string name, int? numberSuffix)
		{
			return string.Join(" ", name, FirstSuffix, numberSuffix);
		}

		/// <summary>
		/// For example, "Sky" against ["Sky"] gives "Sky edit". Against ["Sky", "Sky edit"] both
		/// ending values are 0, so the first free number is 1 and the result is "Sky edit 1".
		/// Numbers run from 1 to 255, and First throws if all of them are taken.
		/// </summary>
		public static string GetUniqueName(string name, IEnumerable<string> names)
		{
			var nameWithoutSuffix = name?.Substring(0, name.Length - GetSuffix(name).Length);
			var namesWithSameName = names.Where(x => x.Substring(0,x.Length - GetSuffix(x).Length).EqualsIgnoreCase(nameWithoutSuffix))
				.ToList();
			if (!namesWithSameName.Any())
			{
				return name;
			}

			var filteredNumbers = Enumerable.Range(1, 255).Except(namesWithSameName.Select(x => GetSuffixNumberValue(GetSuffix(x))));
			var number = filteredNumbers.First();

			return namesWithSameName.Count == 1 && string.IsNullOrEmpty(GetSuffix(namesWithSameName.First()))
				? ReplaceSuffix(nameWithoutSuffix)
				: ReplaceSuffix(nameWithoutSuffix, number);
		}
	}
}
