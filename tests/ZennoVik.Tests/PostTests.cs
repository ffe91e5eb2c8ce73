/*
 * Checks posting to the blog with F9 and to Twitter with F10 against a local Listener that plays
 * the server, and checks the rule for valid blog settings. Each test gets its own editor window,
 * settings that point at the listener, a sample text, and an Answers for the message box that
 * reports the outcome. Listener records what was sent, so a test can check the request and then
 * the message and the text left behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Xunit;
using ZennoVik.Properties;
using ZennoVikLibrary;

namespace ZennoVik.Tests
{
    /// <summary>
    /// Answers one request on 127.0.0.1, as the blog or Twitter would, and keeps what it was sent.
    /// </summary>
    internal sealed class Listener : IDisposable
    {
        private readonly HttpListener http = new HttpListener();

        public Listener(string prefix, int status, string answer)
        {
            // The listener is started before any client sends. BeginGetContext is called only
            // once, so only the first request is answered.
            http.Prefixes.Add(prefix);
            http.Start();
            http.BeginGetContext(result =>
            {
                HttpListenerContext context = http.EndGetContext(result);
                // Both properties are set before the response is closed, so they are filled by the
                // time a synchronous client call returns.
                Authorization = context.Request.Headers["Authorization"];
                Request = new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] data = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }, null);
        }

        public string Authorization { get; private set; }

        public string Request { get; private set; }

        public void Dispose()
        {
            // Closing stops listening, so the next test can take the same prefix again.
            http.Close();
        }
    }

    public class PostTests : IDisposable
    {
        private const string Blog = "http://127.0.0.1:8733/xmlrpc.php";
        private const string Twitter = "http://127.0.0.1:8732/1/statuses/";
        private readonly ZennoVikMain main = Editor.Start();
        private readonly RichTextBox input;
        private readonly Answers answers = new Answers().Then<ZennoVikMessageBox>();

        public PostTests()
        {
            input = Editor.Input(main);
            // The blog address points at the Listener that Publish opens on the same port.
            Settings.Default.WordpressUrl = Blog;
            Settings.Default.UserName = "admin";
            Settings.Default.UserPassword = "geheim";
            Settings.Default.TwitterAccessToken = "token";
            input.Text = "Mein *erster* Beitrag";
        }

        public void Dispose()
        {
            answers.Dispose();
            main.Dispose();
        }

        /// <summary>F9, then a title and Publish in BlogIt, against a blog that answers as given.</summary>
        private BlogIt Publish(string answer)
        {
            Editor.Press(main, Keys.F9);
            BlogIt blogIt = Application.OpenForms.OfType<BlogIt>().Single();
            // The text box is read-only, so the only editable TextBox is the title.
            Editor.All(blogIt).OfType<TextBox>().Single(box => !box.ReadOnly).Text = "Hallo Blog";
            using (Listener blog = new Listener("http://127.0.0.1:8733/", 200, "<?xml version=\"1.0\"?><methodResponse>" + answer + "</methodResponse>"))
            using (answers)
            {
                // PerformClick posts synchronously, so the listener already holds the request when
                // the assertions run. The text arrives unconverted, asterisks included.
                Editor.All(blogIt).OfType<Button>().Single().PerformClick();
                Assert.Contains("<methodName>metaWeblog.newPost</methodName>", blog.Request);
                Assert.Contains("<string>admin</string>", blog.Request);
                Assert.Contains("<string>geheim</string>", blog.Request);
                Assert.Contains("<string>Hallo Blog</string>", blog.Request);
                Assert.Contains("<string>Mein *erster* Beitrag</string>", blog.Request);
            }
            return blogIt;
        }

        [Fact]
        public void F9PostsTheTextToTheBlog()
        {
            BlogIt blogIt = Publish("<params><param><value><string>42</string></value></param></params>");
            // The id 42 from the answer appears in the single message, and success closes BlogIt.
            Assert.Contains("ID 42", answers.Shown.Single());
            Assert.True(blogIt.IsDisposed);
        }

        [Fact]
        public void F9ShowsTheBlogsFaultAndStaysOpen()
        {
            BlogIt blogIt = Publish("<fault><value><struct><member><name>faultCode</name><value><int>403</int></value></member><member>"
                + "<name>faultString</name><value><string>Falscher Benutzername oder Passwort.</string></value></member></struct></value></fault>");
            // A fault shows as a warning with its faultString, and BlogIt stays open, so the test
            // closes it itself.
            Assert.Contains("Warnung", answers.Shown.Single());
            Assert.Contains("Falscher Benutzername oder Passwort.", answers.Shown.Single());
            Assert.False(blogIt.IsDisposed);
            blogIt.Close();
        }

        [Fact]
        public void F9WithoutAValidBlogOpensTheSettings()
        {
            // An empty address fails the blog settings check, so F9 opens the settings with a
            // reason instead of BlogIt.
            Settings.Default.WordpressUrl = "";
            Answers settings = new Answers().Then<ZennoVikSettings>();
            Editor.Press(main, Keys.F9, settings);
            Assert.Contains("Bitte Einstellungen prüfen.", settings.Shown.Single());
        }

        [Fact]
        public void WordpressSettingsNeedAnHttpAddressAUserAndAPassword()
        {
            // Settings are valid only with an http or https address, a non-empty user name and a
            // non-null password. Another scheme, or none at all, fails.
            Assert.True(Utilities.IsWordpressSettingsValid("https://blog.example/xmlrpc.php", "admin", "geheim"));
            Assert.False(Utilities.IsWordpressSettingsValid("ftp://blog.example/xmlrpc.php", "admin", "geheim"));
            Assert.False(Utilities.IsWordpressSettingsValid("blog.example/xmlrpc.php", "admin", "geheim"));
            Assert.False(Utilities.IsWordpressSettingsValid(Blog, "", "geheim"));
            Assert.False(Utilities.IsWordpressSettingsValid(Blog, "admin", null));
        }

        [Fact]
        public void F10PostsTheTextToTwitterAndClearsIt()
        {
            using (Listener twitter = new Listener(Twitter, 200, "{\"id\": 1}"))
            {
                Editor.Press(main, Keys.F10, answers);
                // The body is form-encoded, with spaces as %20 and asterisks as %2A, and the token
                // from the settings appears as oauth_token.
                Assert.Equal("status=Mein%20%2Aerster%2A%20Beitrag", twitter.Request);
                Assert.Contains("oauth_token=\"token\"", twitter.Authorization);
            }
            Assert.Contains("Twitter wurde aktualisiert", answers.Shown.Single());
            // After success the editor text is cleared.
            Assert.Equal("", input.Text);
        }

        [Fact]
        public void F10RefusedKeepsTheText()
        {
            using (new Listener(Twitter, 401, "{\"error\": \"Could not authenticate you.\"}"))
            {
                Editor.Press(main, Keys.F10, answers);
            }
            // A 401 shows Twitter's error text, and the editor keeps the text for another try.
            Assert.Contains("Could not authenticate you.", answers.Shown.Single());
            Assert.Equal("Mein *erster* Beitrag", input.Text);
        }
    }
}
