/*
 * Runs the real startup in a message loop. The About box must come first, and the main editor
 * second. While the editor is open, the handler reads its font and panel widths and closes it; the
 * test then compares them with the saved settings.
 */
using System.Windows.Forms;
using Xunit;

namespace ZennoVik.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsAboutThenTheFullScreenEditorWithTheSettings()
        {
            string editor = null;
            Answers answers = new Answers().Then<About>();
            using (answers.Then<ZennoVikMain>(main =>
            {
                editor = Editor.Input(main).Font.Name + " " + Editor.Input(main).Font.Size
                    + " " + Editor.Find(main, "LeftPanel").Width + " " + Editor.Find(main, "RightPanel").Width;
                main.Close();
            }))
            {
                // Blocks until the handler closes the main form; only then does the using dispose
                // the handler registration.
                Application.Run(new ZennoVikMain());
            }

            Assert.Contains("Version " + Tools.GetAssemblyVersion(), answers.Shown[0]);
            Properties.Settings settings = Properties.Settings.Default;
            Assert.Equal(settings.UserFont.Name + " " + settings.UserFont.Size + " " + settings.LeftMargin + " " + settings.RightMargin, editor);
        }
    }
}
