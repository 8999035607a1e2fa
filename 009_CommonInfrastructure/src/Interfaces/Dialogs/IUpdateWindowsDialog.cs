namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// The dialog that asks for a Windows update; no caller uses a member of it.
    /// </summary>
    public interface IUpdateWindowsDialog
    {
    }
}
