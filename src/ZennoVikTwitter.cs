using System.Configuration;
using Twitterizer;
using ZennoVik.Properties;
using ZennoVikLibrary;

namespace ZennoVik
{
    /// <summary>
    /// Posts to the Twitter account of the settings, through Twitterizer.
    /// </summary>
    public class ZennoVikTwitter
    {
        /// <summary>
        /// Posts the text as a status; on failure tells the user why.
        /// </summary>
        /// <returns>True when Twitter took the status.</returns>
        public bool PostUpdate(string text)
        {
            OAuthTokens tokens = new OAuthTokens();
            tokens.ConsumerKey = ConfigurationManager.AppSettings["TwitterConsumerKey"];
            tokens.ConsumerSecret = ConfigurationManager.AppSettings["TwitterConsumerSecret"];
            tokens.AccessToken = Settings.Default.TwitterAccessToken;
            tokens.AccessTokenSecret = Settings.Default.TwitterAccessTokenSecret;

            TwitterResponse<TwitterStatus> response = TwitterStatus.Update(tokens, text);
            if (response.Result == RequestResult.Success)
            {
                return true;
            }
            new ZennoVikMessageBox(Utilities.ZennoVikMessageBoxTypes.Warning, "Twitter wurde nicht aktualisiert: " + response.ErrorMessage).ShowDialog();
            return false;
        }
    }
}
