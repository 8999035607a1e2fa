/*
 * Represents one entry in the print colour-profile menu. Its display name and group are handed to
 * the menu base class. The constructor is private, and four factory methods create the entry
 * kinds: printer-managed, a working space, an ICC profile file, and a recommended ICC profile.
 * Both profile factories return null for a null description and produce colour-managed entries
 * carrying the file path. Only the recommended factory sets RecommendedProfile, so only its
 * entries report IsRecommended.
 */
using Common.Infrastructure.DataModels.Print.Enums;
using Common.UI.DataModels.Abstract;
using Luminar.UI.DataModels.Print;

namespace Luminar.UI.ViewModels.Dialogs.Print.PrintModules
{
	public class ColorProfileItemViewModel : CommonMenuItem
	{
		public PrintColorProfileKinds Kind { get; }

		public PrintWorkingSpaces WorkingSpace { get; }

		/// <summary>
		/// Empty for printer-managed and working-space entries. For both profile kinds it holds the
		/// ICC file path.
		/// </summary>
		public string ProfilePath { get; }

		public RecommendedIccProfileDescription RecommendedProfile { get; }

		/// <summary>
		/// True for entries from CreateProfile and CreateRecommendedProfile.
		/// </summary>
		public bool IsColorManaged => Kind == PrintColorProfileKinds.ColorManaged;

		public bool IsCustom { get; }

		public bool IsRecommended => RecommendedProfile != null;

		private ColorProfileItemViewModel(PrintColorProfileKinds kind, PrintWorkingSpaces workingSpace, string profilePath, string displayName, ColorProfileGroups group, RecommendedIccProfileDescription recommendedProfile = null, bool isCustom = false) : base(group, displayName)
		{
			Kind = kind;
			WorkingSpace = workingSpace;
			ProfilePath = profilePath;
			RecommendedProfile = recommendedProfile;
			IsCustom = isCustom;
		}

		/// <summary>
		/// Uses the Default working space and no file, and the name is translated on each call.
		/// </summary>
		public static ColorProfileItemViewModel CreateManagedByPrinter(ColorProfileGroups group)
		{
			return new ColorProfileItemViewModel(
				PrintColorProfileKinds.ManagedByPrinter,
				PrintWorkingSpaces.Default,
				string.Empty,
				Common.Localizer.Helpers.TranslatorExtension.Translate("Managed by Printer"),
				group);
		}

		public static ColorProfileItemViewModel CreateWorkingSpace(PrintWorkingSpaces workingSpace, string displayName, ColorProfileGroups group)
		{
			return new ColorProfileItemViewModel(
				PrintColorProfileKinds.WorkingSpace,
				workingSpace,
				string.Empty,
				displayName,
				group);
		}

		/// <summary>
		/// Callers must allow for a null result when the description is null.
		/// </summary>
		public static ColorProfileItemViewModel CreateProfile(IccProfileDescription profile, bool isCustom, ColorProfileGroups group)
		{
			if (profile == null)
				return null;

			return new ColorProfileItemViewModel(
				PrintColorProfileKinds.ColorManaged,
				PrintWorkingSpaces.Default,
				profile.FilePath,
				profile.Name,
				group,
				isCustom: isCustom);
		}

		/// <summary>
		/// Always placed in the Recommended group and never marked custom. The description is kept
		/// so IsRecommended is true.
		/// </summary>
		public static ColorProfileItemViewModel CreateRecommendedProfile(RecommendedIccProfileDescription profile)
		{
			if (profile == null)
				return null;

			return new ColorProfileItemViewModel(
				PrintColorProfileKinds.ColorManaged,
				PrintWorkingSpaces.Default,
				profile.FilePath,
				profile.Name,
				ColorProfileGroups.Recommended,
				profile);
		}
	}
}
