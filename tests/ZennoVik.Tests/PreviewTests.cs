/*
 * Drives the editor's preview keys and the Textile converter through their visible results. xUnit
 * builds a new instance per test, so each test gets its own started editor, which Dispose releases
 * afterwards. The F5 and F7 tests queue handlers on Answers that act on the browser or message box
 * once it opens. Page skips the editor and reads the file the converter writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZennoVik.Tests
{
    public class PreviewTests : IDisposable
    {
        private readonly ZennoVikMain main = Editor.Start();

        public void Dispose()
        {
            main.Dispose();
        }

        /// <summary>
        /// Wraps the text in a fixed header and footer, so assertions can check that both surround
        /// the converted body in order.
        /// </summary>
        private static string Page(string text)
        {
            return File.ReadAllText(new TextileConverter("<h2>Kopf</h2>", text, "<p>Fuß</p>").TempFileUri.LocalPath);
        }

        [Fact]
        public void F5ShowsTheTextAsHtmlInTheBrowser()
        {
            Editor.Input(main).Text = "h1. Titel\n\nDas ist *fett* & gut.";
            // Captured inside the handler and checked after Press returns, because the browser is
            // already closed by then.
            TextBox address = null;
            Editor.Press(main, Keys.F5, new Answers().Then<Browser>(browser =>
            {
                address = Editor.All(browser).OfType<TextBox>().Single();
                browser.Close();
            }));

            // Mono's WebBrowser has no engine here: the page it was given stands in its hidden address box.
            Assert.False(address.Visible);
            // The address holds a file URI; LocalPath turns it into a path that File can read.
            string html = File.ReadAllText(new Uri(address.Text).LocalPath);
            Assert.Contains(">Vorschau</h2>", html);
            Assert.Contains("<h1>Titel</h1>", html);
            // The bare & must come out escaped as &amp;, and *fett* as strong.
            Assert.Contains("<p>Das ist <strong>fett</strong> &amp; gut.</p>", html);
        }

        [Fact]
        public void F5WithoutTextWarns()
        {
            Answers answers = new Answers().Then<ZennoVikMessageBox>();
            Editor.Press(main, Keys.F5, answers);
            Assert.Contains("Kein Text für die Vorschau vorhanden.", answers.Shown.Single());
        }

        [Fact]
        public void F7OpensTheBrowserWithAnAddressBoxAndEscClosesIt()
        {
            Browser opened = null;
            Editor.Press(main, Keys.F7, new Answers().Then<Browser>(browser =>
            {
                opened = browser;
                TextBox address = Editor.All(browser).OfType<TextBox>().Single();
                Assert.True(address.Visible);
                address.Text = "http://127.0.0.1/";
                Editor.Key(address, Keys.Return);
                Editor.Key(browser, Keys.Escape);
            }));
            // Escape must hide the browser even after an address was confirmed with Return.
            Assert.False(opened.Visible);
        }

        [Fact]
        public void TextileBlocksListsAndInlineMarks()
        {
            string html = Page("h3. Drei\n\np. Absatz\n\nbq. Zitat\n\n* eins\n* _zwei_\n\n# erstens\n# @code@\n\nZeile\nnoch *eine*");

            Assert.Contains("<h2>Kopf</h2>\n<h3>Drei</h3>\n<p>Absatz</p>\n<blockquote><p>Zitat</p></blockquote>\n"
                + "<ul><li>eins</li><li><em>zwei</em></li></ul>\n<ol><li>erstens</li><li><code>code</code></li></ol>\n"
                + "<p>Zeile<br />noch <strong>eine</strong></p>\n<p>Fuß</p>", html);
            Assert.Contains("<meta charset=\"utf-8\" />", html);
            // Asterisks between digits and underscores inside a word must stay literal and not
            // start strong or em marks.
            Assert.Contains("<p>2*3*4 und snake_case_name</p>", Page("2*3*4 und snake_case_name"));
        }
    }
}
