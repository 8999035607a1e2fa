using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Common.Infrastructure.Common.Extensions;

namespace Luminar.DAM.Core.Helpers
{
	public static class UniqueNamingHelper
	{
		/// <summary>
		/// Matches one or more whitespace characters followed by digits at the very end, so "a 12"
		/// has suffix " 12" and "a12" has none.
		/// </summary>
		private static readonly Regex Regex = new Regex(@"\s+[0-9]+$");

		private static string GetSuffix(string name)
		{
			var match = Regex.Match(name);
			if (match.Success)
			{
				return match.Value;
			}

			return string.Empty;
		}

		private static string GetTemplateName(string name)
		{
			var suffix = GetSuffix(name);
			return name.Substring(0, name.Length - suffix.Length);
		}

		private static int GetNumericFromSuffix(string suffix)
		{
			// int.TryParse accepts the leading whitespace, so " 3" yields 3; no suffix yields 0,
			// which the 1..255 search never hits.
			return int.TryParse(suffix, out var number) ? number : 0;
		}

		private static string ReplaceSuffix(string name, int? numberSuffix)
		{
			return $"{name} {numberSuffix}";
		}

		/// <summary>
		/// This function generates unique name for the given name in names list. If the name is already taken, the smallest
		/// free numeric suffix is used, so if there are names like {"a", "a 1", "a 2", "a 3"} and even {"a 5"},
		/// then {"a 4"} will be returned for the name {"a"}.
		/// </summary>
		/// <param name="name">any name, for example "b 2"</param>
		/// <param name="names">list of existing names, like {"a 1", "b", "b 1", "b 3"}</param>
		/// <returns>the name itself if it is unique, otherwise the name with the smallest free numeric suffix</returns>
		public static string GetUniqueName(string name, IEnumerable<string> names)
		{
			var nameWithoutSuffix = GetTemplateName(name);
			var matchingNames = names.Where(x => GetTemplateName(x).EqualsIgnoreCase(nameWithoutSuffix)).ToList();

			if (!matchingNames.Any())
			{
				return name;
			}

			// Only suffixes 1 to 255 are tried; if all are taken, First throws.
			var nextSuffix = Enumerable.Range(1, 255).Except(matchingNames.Select(x => GetSuffix(x)).Select(GetNumericFromSuffix)).First();

			var newSuffix = GetSuffix(name);

			// The name is kept when its own suffix is unused, so "b 2" against {"b", "b 1", "b 3"}
			// stays "b 2"; the bare "b" is taken, so it becomes "b 2".
			if (matchingNames.Any(x => GetSuffix(x) == newSuffix))
			{
				return ReplaceSuffix(nameWithoutSuffix, nextSuffix);
			}

			return name;
		}
	}
}
