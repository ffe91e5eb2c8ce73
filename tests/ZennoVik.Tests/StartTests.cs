using System.Windows.Forms;
using Xunit;

namespace ZennoVik.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsAboutThenTheFullScreenEditorWithTheSettings()
        {
            string about = null;
            string editor = null;
            using (new Answers().Then<About>(form => { about = Editor.Texts(form); form.Close(); }).Then<ZennoVikMain>(main =>
            {
                editor = Editor.Input(main).Font.Name + " " + Editor.Input(main).Font.Size
                    + " " + Editor.Find(main, "LeftPanel").Width + " " + Editor.Find(main, "RightPanel").Width;
                main.Close();
            }))
            {
                Application.Run(new ZennoVikMain());
            }

            Assert.Contains("Version " + Tools.GetAssemblyVersion(), about);
            Properties.Settings settings = Properties.Settings.Default;
            Assert.Equal(settings.UserFont.Name + " " + settings.UserFont.Size + " " + settings.LeftMargin + " " + settings.RightMargin, editor);
        }
    }
}
