using System.Threading.Tasks;

namespace Common.Infrastructure.Common.Web
{
    /// <summary>
    /// A request that is repeated on a schedule: each run tells how long to wait before the next.
    /// </summary>
    public interface ISchedulingRequest
    {
        Task<Seconds> GetNextIntervalAsync();
    }
}
