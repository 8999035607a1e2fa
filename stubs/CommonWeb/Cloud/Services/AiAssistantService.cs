// Stand-in for the AI assistant's client (Common.Web.Cloud), whose server is not to be had here:
// every call answers as the client does when the service cannot be reached.
using System.Threading;
using System.Threading.Tasks;
using Common.Web.Cloud.DataModels;

namespace Common.Web.Cloud.Services
{
    /// <summary>
    /// Sends the assistant's questions and the user's feedback on its answers.
    /// </summary>
    public class AiAssistantService
    {
        private const string Unreachable = "The AI assistant service cannot be reached.";

        public Task<AiAssistantResponseModel> GetAiAssistantResponseAsync(AiAssistantRequestDataModel request, CancellationToken cancellationToken)
        {
            return Task.FromResult(Failed(request?.ImageGuid));
        }

        public Task<AiAssistantResponseModel> GetFeedbackResponseAsync(string action, string imageGuid, CancellationToken cancellationToken)
        {
            return Task.FromResult(Failed(imageGuid));
        }

        private static AiAssistantResponseModel Failed(string imageGuid)
        {
            return new AiAssistantResponseModel { Success = false, IsError = true, Message = Unreachable, ImageGuid = imageGuid };
        }
    }
}
