using System.Threading.Tasks;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// The account views' navigation: refreshing a signed-in user's activation and showing the
    /// overdue subscription view.
    /// </summary>
    public interface IAccountNavigationModel
    {
        Task UpdateActivation(string userDataJson);

        Task ShowSubscriptionOverdueViewAsync();
    }
}
