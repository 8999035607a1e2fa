// Stand-in for the generative AI service's client (Common.Web.Licensing), whose server is not to be
// had here: every request answers as the client does when the service cannot be reached.
using System.Threading;
using System.Threading.Tasks;
using Common.Web.DataModels.EvderiaAccount;

namespace Common.Web.Licensing
{
    public class GenerativeApiClient : IGenerativeApi
    {
        public Task<GenApiResponse> GetGenerativeResultAsync(GenApiRequest request, CancellationToken cancellationToken)
        {
            return Task.FromResult(new GenApiResponse { Result = new GenApiResult { Succeed = false, Error = GenerativeErrorType.ConnectionError } });
        }
    }
}
