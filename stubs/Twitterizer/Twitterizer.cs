// A stand-in for the Twitterizer library, which no registry serves: only the members that
// ZennoVikTwitter calls. It posts the status over HTTP, with the tokens in an OAuth header, to the
// address in the program's configuration (appSettings "Twitterizer.ServiceUrl").
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace Twitterizer
{
    /// <summary>The OAuth tokens of the application and of the account.</summary>
    public class OAuthTokens
    {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
    }

    /// <summary>How a request to Twitter ended.</summary>
    public enum RequestResult
    {
        Success,
        Unauthorized,
        ConnectionFailure,
        Unknown
    }

    /// <summary>The answer to a request to Twitter.</summary>
    public class TwitterResponse<T>
    {
        public RequestResult Result { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>A status (a tweet).</summary>
    public class TwitterStatus
    {
        /// <summary>Posts a new status for the account of the tokens.</summary>
        public static TwitterResponse<TwitterStatus> Update(OAuthTokens tokens, string text)
        {
            string url = ConfigurationManager.AppSettings["Twitterizer.ServiceUrl"];
            TwitterResponse<TwitterStatus> response = new TwitterResponse<TwitterStatus>();
            try
            {
                WebClient client = new WebClient();
                client.Headers[HttpRequestHeader.Authorization] = String.Format("OAuth oauth_consumer_key=\"{0}\", oauth_token=\"{1}\", oauth_version=\"1.0\"",
                    Uri.EscapeDataString(tokens.ConsumerKey ?? ""), Uri.EscapeDataString(tokens.AccessToken ?? ""));
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString(url, "status=" + Uri.EscapeDataString(text));
                response.Result = RequestResult.Success;
            }
            catch (WebException ex)
            {
                HttpWebResponse answer = ex.Response as HttpWebResponse;
                if (answer == null)
                {
                    response.Result = RequestResult.ConnectionFailure;
                    response.ErrorMessage = ex.Message;
                    return response;
                }
                response.Result = answer.StatusCode == HttpStatusCode.Unauthorized ? RequestResult.Unauthorized : RequestResult.Unknown;
                string body = new StreamReader(answer.GetResponseStream()).ReadToEnd();
                Match error = Regex.Match(body, "\"error\"\\s*:\\s*\"([^\"]*)\"");
                response.ErrorMessage = error.Success ? error.Groups[1].Value : answer.StatusDescription;
            }
            return response;
        }
    }
}
