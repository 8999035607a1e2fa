using Common.Infrastructure.Enums.Dialogs;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// Asks the user, before the rating page, whether they like the program.
    /// </summary>
    public interface IPreRatingDialog
    {
        DialogResult ShowDialog();
    }
}
