/*
 * Lists the two export modes: writing to disk or sending by email.
 */
namespace Luminar5.UI.Enums
{
    public enum ExportModesEnum
    {
        Disk,
        Email
    }
}
