using Common.Infrastructure.Interfaces.Dialogs;

namespace Luminar.UI.Dialogs
{
	/// <summary>
	/// The dialog that asks for a Windows update; its interface has no member that a caller uses.
	/// </summary>
	public class UpdateWindowsDialog : IUpdateWindowsDialog
	{
	}
}
