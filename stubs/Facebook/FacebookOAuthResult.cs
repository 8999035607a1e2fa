// Stand-in for the Facebook client library (not served by any registry here): what the sign-in
// dialog sent back to its redirect address.
namespace Facebook
{
    public class FacebookOAuthResult
    {
        public bool IsSuccess => !string.IsNullOrEmpty(AccessToken);

        public string AccessToken { get; set; }

        public string Error { get; set; }

        public string ErrorDescription { get; set; }
    }
}
