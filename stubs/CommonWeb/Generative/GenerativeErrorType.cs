/*
 * Reasons a generative request can fail, with NoError for success; GenerativeApiClient here always
 * gives ConnectionError.
 */
namespace Common.Web.DataModels.EvderiaAccount
{
    public enum GenerativeErrorType
    {
        NoError,
        UnknownError,
        ConnectionError,
        InappropriateContentError,
        ServiceOverLoadedError,
        FreemiumLimitIsExceeded
    }
}
