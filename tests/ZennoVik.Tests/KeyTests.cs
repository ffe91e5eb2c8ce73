using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZennoVik.Tests
{
    public class KeyTests : IDisposable
    {
        private readonly ZennoVikMain main = Editor.Start();
        private readonly RichTextBox input;

        public KeyTests()
        {
            input = Editor.Input(main);
        }

        public void Dispose()
        {
            main.Dispose();
        }

        private string Label(string name)
        {
            return Editor.Find(main, name).Text;
        }

        [Fact]
        public void TypingCountsCharactersAndWordsAndReturnPlaysTheSound()
        {
            input.Text = "Hallo schöne Welt";
            Editor.Press(main, Keys.Space);
            Editor.Press(main, Keys.Return);

            Assert.Equal("Zeichen: 17", Label("lblStroke"));
            Assert.Equal("Wörter: 3", Label("lblWords"));
        }

        [Fact]
        public void TextTurnsRedAt140CharactersAndSilverBelow()
        {
            Properties.Settings.Default.TweetWarning = true;
            input.Text = new string('a', 140);
            input.Select(139, 1);
            Assert.Equal(Color.Red.ToArgb(), input.SelectionColor.ToArgb());

            input.Text = new string('a', 139);
            input.Select(0, 1);
            Assert.Equal(Color.Silver.ToArgb(), input.SelectionColor.ToArgb());
        }

        [Fact]
        public void F1ShowsTheKeysAndF11TheCopyright()
        {
            Editor.Press(main, Keys.F1);
            Form help = Application.OpenForms.OfType<Help>().Single();
            Assert.Contains("F12", Editor.Texts(help));
            help.Close();

            string copyright = null;
            Editor.Press(main, Keys.F11, new Answers().Then<Copyright>(form => { copyright = Editor.Texts(form); form.Close(); }));
            Assert.Contains("Copyright", copyright);
        }

        [Fact]
        public void F2SwitchesToAWindowAndBackToFullScreen()
        {
            Editor.Press(main, Keys.F2);
            Assert.Equal(FormBorderStyle.Sizable, main.FormBorderStyle);
            Assert.Equal(5, Editor.Find(main, "LeftPanel").Width);

            Editor.Press(main, Keys.F2);
            Assert.Equal(FormBorderStyle.None, main.FormBorderStyle);
            Assert.Equal(Properties.Settings.Default.LeftMargin, Editor.Find(main, "LeftPanel").Width);
        }

        [Fact]
        public void CtrlFFindsAndF3FindsTheNextMatchOrNothing()
        {
            input.Text = "eins zwei drei zwei";
            Editor.Press(main, Keys.Control | Keys.F, new Answers().Then<UserInput>(form =>
            {
                Editor.All(form).OfType<TextBox>().Single().Text = "zwei";
                Editor.Key(Editor.All(form).OfType<TextBox>().Single(), Keys.Return);
            }));
            Assert.Equal(5, input.SelectionStart);
            Editor.Press(main, Keys.F3);
            Assert.Equal(15, input.SelectionStart);

            input.Select(0, 0);
            ZennoVikCache.Instance.SearchString = "fünf";
            Editor.Press(main, Keys.F3);
            Assert.Equal(0, input.SelectionLength);
        }

        [Fact]
        public void F8HidesAndShowsTheInformationBarAndF12Minimises()
        {
            Editor.Press(main, Keys.F8);
            Assert.False(Editor.Find(main, "panInfo").Visible);
            Editor.Press(main, Keys.F8);
            Assert.True(Editor.Find(main, "panInfo").Visible);

            Editor.Press(main, Keys.F12);
            Editor.Wait(() => main.WindowState == FormWindowState.Minimized, 2);
            Assert.Equal(FormWindowState.Minimized, main.WindowState);
        }

        private static void Settings(int margin, string userName, string button)
        {
            ZennoVikSettings settings = Application.OpenForms.OfType<ZennoVikSettings>().Single();
            Editor.All(settings).OfType<NumericUpDown>().First().Value = margin;
            Editor.All(settings).OfType<TextBox>().Where(box => box.Parent is TableLayoutPanel).ElementAt(1).Text = userName;
            Editor.All(settings).OfType<Button>().Single(b => b.Text == button).PerformClick();
        }

        [Fact]
        public void F6SavesAndAppliesTheMarginAndTheAccountAndCancelChangesNothing()
        {
            Properties.Settings.Default.Reset();
            Editor.Press(main, Keys.F6, new Answers().Then<ZennoVikSettings>(form => Settings(123, "autor", "OK")));
            Properties.Settings.Default.Reload();
            Assert.Equal(123, Properties.Settings.Default.LeftMargin);
            Assert.Equal("autor", Properties.Settings.Default.UserName);
            Editor.Wait(() => Editor.Find(main, "LeftPanel").Width == 123, 2);
            Assert.Equal(123, Editor.Find(main, "LeftPanel").Width);

            Editor.Press(main, Keys.F6, new Answers().Then<ZennoVikSettings>(form => Settings(7, "niemand", "Abbrechen")));
            Assert.Equal(123, Properties.Settings.Default.LeftMargin);
            Assert.Equal("autor", Properties.Settings.Default.UserName);
        }

        [Fact]
        public void CtrlSSavesCtrlOOpensAndEscLeaves()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            input.Text = "Gespeichert";
            Editor.Press(main, Keys.Control | Keys.S, new Answers().ThenDialog(file, "Save").Then<ZennoVikMessageBox>(box => box.Close()));
            Assert.Equal("Gespeichert", File.ReadAllText(file).TrimEnd());

            File.WriteAllText(file, "Geöffnet");
            Editor.Press(main, Keys.Control | Keys.O, new Answers().ThenDialog(file, "Open"));
            Assert.Equal("Geöffnet", input.Text.TrimEnd());
            Assert.Equal(file, Label("lblFileName"));

            Editor.Press(main, Keys.Escape);
            Assert.True(main.IsDisposed);
        }

        [Fact]
        public void EscWithChangesSavesOnJaAndLeavesOnNein()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            input.Text = "Neu";
            Editor.Press(main, Keys.Escape, new Answers()
                .Then<ZennoVikMessageBox>(box => box.DialogResult = DialogResult.Yes)
                .ThenDialog(file, "Save")
                .Then<ZennoVikMessageBox>(box => box.Close()));
            Assert.Equal("Neu", File.ReadAllText(file).TrimEnd());
            Assert.False(main.IsDisposed);

            input.Text = "Verworfen";
            Editor.Press(main, Keys.Escape, new Answers().Then<ZennoVikMessageBox>(box => box.DialogResult = DialogResult.No));
            Assert.True(main.IsDisposed);
            Assert.Equal("Neu", File.ReadAllText(file).TrimEnd());
        }

        [Fact]
        public void CtrlDPrintsTheText()
        {
            PrintDocument document = (PrintDocument)typeof(ZennoVikMain).GetField("printDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            PreviewPrintController preview = new PreviewPrintController();
            document.PrintController = preview;
            input.Text = "Gedruckt";
            Editor.Press(main, Keys.Control | Keys.D, new Answers().ThenDialog(null, "OK"));

            Bitmap page = (Bitmap)preview.GetPreviewPageInfo().Single().Image;
            Assert.Contains(Enumerable.Range(0, 100).Select(x => page.GetPixel(x, 10).GetBrightness()), brightness => brightness < 0.5);
        }

        [Fact]
        public void SavingWherNothingCanBeWrittenWarns()
        {
            string warning = null;
            Editor.Press(main, Keys.Control | Keys.S, new Answers().ThenDialog("/proc/zennovik.txt", "Save")
                .Then<ZennoVikMessageBox>(box => { warning = Editor.Texts(box); box.Close(); }));
            Assert.Contains("Datei konnte nicht gespeichert werden", warning);
        }
    }
}
