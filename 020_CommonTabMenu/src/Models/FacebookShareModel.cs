using System;
using System.IO;
using System.Windows.Media.Imaging;
using Facebook;

namespace Common.TabMenu.Models
{
    /// <summary>
    /// Signs in to Facebook through the web dialog, keeps the token for the next share, and posts the
    /// image with its caption.
    /// </summary>
    public class FacebookShareModel
    {
        /// <summary>
        /// The program's Facebook application ID, left empty.
        /// </summary>
        private const string AppId = "";
        private const string RedirectUri = "https://www.facebook.com/connect/login_success.html";
        private const string Scope = "public_profile,publish_actions";

        private static string TokenFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Common.TabMenu", "facebook.token");

        public Uri GetLoginUrl()
        {
            return new FacebookClient().GetLoginUrl(AppId, RedirectUri, Scope);
        }

        /// <summary>
        /// The sign-out page returns to the redirect page, which the browser then shows.
        /// </summary>
        public Uri GetLogOutUrl(string accessToken)
        {
            return new FacebookClient(accessToken).GetLogoutUrl(RedirectUri);
        }

        public string LoadAccessToken()
        {
            return File.Exists(TokenFilePath) ? File.ReadAllText(TokenFilePath) : null;
        }

        /// <summary>
        /// Keeps the token of a successful sign-in for the next share.
        /// </summary>
        public string GetAccessToken(FacebookOAuthResult oauthResult)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(TokenFilePath));
            File.WriteAllText(TokenFilePath, oauthResult.AccessToken);
            return oauthResult.AccessToken;
        }

        /// <summary>
        /// Null when the token is no longer valid or Facebook cannot be reached.
        /// </summary>
        public string GetUserName(string accessToken)
        {
            try
            {
                return new FacebookClient(accessToken).GetUserName();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Null when the dialog's answer is not on this address.
        /// </summary>
        public FacebookOAuthResult ParseOAuthResult(Uri url)
        {
            return new FacebookClient().TryParseOAuthCallbackUrl(url, RedirectUri, out var result) ? result : null;
        }

        /// <summary>
        /// Posts the image as a JPEG; returns null on success, else the error to show.
        /// </summary>
        public string SharePhoto(string accessToken, string message, BitmapSource image)
        {
            try
            {
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    new FacebookClient(accessToken).PostPhoto(message, stream.ToArray(), "image.jpg");
                }

                return null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }
}
