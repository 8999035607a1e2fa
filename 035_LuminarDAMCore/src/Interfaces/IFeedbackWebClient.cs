using System;
using Common.Web.DataModels.EvderiaAccount;
using Common.Web.Interfaces;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The feedback page's client: hands the sent feedback on, with the selected image's preview
    /// when asked, and closes the page.
    /// </summary>
    public interface IFeedbackWebClient : IWebClient
    {
        event Action<FeedbackDataModel, string, string> SubmitFeedback;

        event Action Close;

        void HandleSubmitFeedback(FeedbackDataModel dataModel);

        void HandleClose();
    }
}
