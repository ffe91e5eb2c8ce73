// A stand-in for the Twitterizer library, which no registry serves: only the members that
// ZennoVikTwitter calls. It posts the status over HTTP, signed with OAuth 1.0 (HMAC-SHA1), to the
// address in the program's configuration (appSettings "Twitterizer.ServiceUrl").
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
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
        BadRequest,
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
            SortedDictionary<string, string> oauth = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "oauth_consumer_key", tokens.ConsumerKey ?? "" },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_token", tokens.AccessToken ?? "" },
                { "oauth_version", "1.0" }
            };
            SortedDictionary<string, string> signed = new SortedDictionary<string, string>(oauth, StringComparer.Ordinal) { { "status", text } };
            string baseString = "POST&" + Encode(url) + "&" + Encode(String.Join("&", signed.Select(p => Encode(p.Key) + "=" + Encode(p.Value))));
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(tokens.ConsumerSecret ?? "") + "&" + Encode(tokens.AccessTokenSecret ?? ""))))
            {
                oauth.Add("oauth_signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))));
            }

            TwitterResponse<TwitterStatus> response = new TwitterResponse<TwitterStatus>();
            try
            {
                WebClient client = new WebClient();
                client.Headers[HttpRequestHeader.Authorization] = "OAuth " + String.Join(", ", oauth.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\""));
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString(url, "status=" + Encode(text));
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
                response.Result = answer.StatusCode == HttpStatusCode.Unauthorized ? RequestResult.Unauthorized
                    : answer.StatusCode == HttpStatusCode.BadRequest ? RequestResult.BadRequest : RequestResult.Unknown;
                string body = new StreamReader(answer.GetResponseStream()).ReadToEnd();
                Match error = Regex.Match(body, "\"error\"\\s*:\\s*\"([^\"]*)\"");
                response.ErrorMessage = error.Success ? error.Groups[1].Value : answer.StatusDescription;
            }
            return response;
        }

        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value);
        }
    }
}
