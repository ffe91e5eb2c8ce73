using System;
using System.Collections.Specialized;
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
            http.Prefixes.Add(prefix);
            http.Start();
            http.BeginGetContext(result =>
            {
                HttpListenerContext context = http.EndGetContext(result);
                Headers = context.Request.Headers;
                Request = new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] data = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }, null);
        }

        public NameValueCollection Headers { get; private set; }

        public string Request { get; private set; }

        public void Dispose()
        {
            http.Close();
        }
    }

    public class PostTests : IDisposable
    {
        private const string Blog = "http://127.0.0.1:8733/xmlrpc.php";
        private readonly ZennoVikMain main = Editor.Start();
        private readonly RichTextBox input;
        private string message;

        public PostTests()
        {
            input = Editor.Input(main);
            Settings.Default.WordpressUrl = Blog;
            Settings.Default.UserName = "admin";
            Settings.Default.UserPassword = "geheim";
            Settings.Default.TwitterAccessToken = "token";
            Settings.Default.TwitterAccessTokenSecret = "secret";
        }

        public void Dispose()
        {
            main.Dispose();
        }

        private Answers Message()
        {
            return new Answers().Then<ZennoVikMessageBox>(box => { message = Editor.Texts(box); box.Close(); });
        }

        /// <summary>F9, then the title and Publish in BlogIt, against a blog that answers as given.</summary>
        private BlogIt Publish(Listener blog)
        {
            input.Text = "Mein *erster* Beitrag";
            Editor.Press(main, Keys.F9);
            BlogIt blogIt = Application.OpenForms.OfType<BlogIt>().Single();
            Editor.All(blogIt).OfType<TextBox>().Single(box => !box.ReadOnly).Text = "Hallo Blog";
            using (blog)
            using (Answers answers = Message())
            {
                Editor.All(blogIt).OfType<Button>().Single().PerformClick();
                Assert.True(answers.Done);
            }
            return blogIt;
        }

        [Fact]
        public void F9PostsTheTextToTheBlog()
        {
            Listener blog = new Listener("http://127.0.0.1:8733/", 200,
                "<?xml version=\"1.0\"?><methodResponse><params><param><value><string>42</string></value></param></params></methodResponse>");
            BlogIt blogIt = Publish(blog);

            Assert.Contains("<methodName>metaWeblog.newPost</methodName>", blog.Request);
            Assert.Contains("<string>admin</string>", blog.Request);
            Assert.Contains("<string>geheim</string>", blog.Request);
            Assert.Contains("<string>Hallo Blog</string>", blog.Request);
            Assert.Contains("<string>Mein *erster* Beitrag</string>", blog.Request);
            Assert.Contains("ID 42", message);
            Assert.True(blogIt.IsDisposed);
        }

        [Fact]
        public void F9ShowsTheBlogsFaultAndStaysOpen()
        {
            BlogIt blogIt = Publish(new Listener("http://127.0.0.1:8733/", 200,
                "<?xml version=\"1.0\"?><methodResponse><fault><value><struct><member><name>faultCode</name><value><int>403</int></value></member>"
                + "<member><name>faultString</name><value><string>Falscher Benutzername oder Passwort.</string></value></member></struct></value></fault></methodResponse>"));

            Assert.Contains("Warnung", message);
            Assert.Contains("Falscher Benutzername oder Passwort.", message);
            Assert.False(blogIt.IsDisposed);
            blogIt.Close();
        }

        [Fact]
        public void F9WithoutAValidBlogOpensTheSettings()
        {
            Settings.Default.WordpressUrl = "";
            input.Text = "Text";
            Editor.Press(main, Keys.F9, new Answers().Then<ZennoVikSettings>(settings => { message = Editor.Texts(settings); settings.Close(); }));
            Assert.Contains("Bitte Einstellungen prüfen.", message);
        }

        [Fact]
        public void WordpressSettingsNeedAnHttpAddressAUserAndAPassword()
        {
            Assert.True(Utilities.IsWordpressSettingsValid("https://blog.example/xmlrpc.php", "admin", "geheim"));
            Assert.False(Utilities.IsWordpressSettingsValid("ftp://blog.example/xmlrpc.php", "admin", "geheim"));
            Assert.False(Utilities.IsWordpressSettingsValid("blog.example/xmlrpc.php", "admin", "geheim"));
            Assert.False(Utilities.IsWordpressSettingsValid(Blog, "", "geheim"));
            Assert.False(Utilities.IsWordpressSettingsValid(Blog, "admin", null));
        }

        [Fact]
        public void F10PostsTheTextToTwitterAndClearsIt()
        {
            input.Text = "Hallo Twitter";
            using (Listener twitter = new Listener("http://127.0.0.1:8732/1/statuses/", 200, "{\"id\": 1}"))
            {
                Editor.Press(main, Keys.F10, Message());
                Assert.Equal("status=Hallo%20Twitter", twitter.Request);
                Assert.Contains("oauth_token=\"token\"", twitter.Headers["Authorization"]);
                Assert.Contains("oauth_signature=", twitter.Headers["Authorization"]);
            }
            Assert.Contains("Twitter wurde aktualisiert", message);
            Assert.Equal("", input.Text);
        }

        [Fact]
        public void F10RefusedKeepsTheText()
        {
            input.Text = "Hallo Twitter";
            using (new Listener("http://127.0.0.1:8732/1/statuses/", 401, "{\"error\": \"Could not authenticate you.\"}"))
            {
                Editor.Press(main, Keys.F10, Message());
            }
            Assert.Contains("Could not authenticate you.", message);
            Assert.Equal("Hallo Twitter", input.Text);
        }
    }
}
