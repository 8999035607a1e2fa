using System.Threading;
using System.Threading.Tasks;
using Common.Web.DataModels.EvderiaAccount;

namespace Common.Web.Licensing
{
    /// <summary>
    /// Sends a generative request (image, mask, prompt) to the AI service and gives its answer.
    /// </summary>
    public interface IGenerativeApi
    {
        Task<GenApiResponse> GetGenerativeResultAsync(GenApiRequest request, CancellationToken cancellationToken);
    }
}
