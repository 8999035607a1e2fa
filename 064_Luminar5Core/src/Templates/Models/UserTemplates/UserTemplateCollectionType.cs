/*
 * Kinds of user template collections. Description attributes hold display names; Purchased and
 * Recent have none.
 */
using System.ComponentModel;

namespace Luminar5.Core.Templates.Models.UserTemplates;

public enum UserTemplateCollectionType
{
	[Description("X-Membership")]
	XMembership,
	[Description("Favorites")]
	Favorite,
	[Description("Legacy Presets")]
	Legacy,
	Purchased,
	[Description("My Presets")]
	User,
	Recent
}
