namespace Common.Infrastructure.Events.EventArgs
{
    /// <summary>
    /// The infrastructure's event arguments with no data; a file names it by an alias and uses
    /// nothing of it.
    /// </summary>
    public class EventArgs : System.EventArgs
    {
    }
}
