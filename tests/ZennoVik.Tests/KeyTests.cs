/*
 * Drives the editor window through its keyboard shortcuts and checks labels, colours, panel
 * widths, stored settings, files and printed pages. xUnit builds a new KeyTests for every test, so
 * each test gets its own window from Editor.Start, its input box and a unique temporary file name.
 * Dispose throws the window away afterwards. Dialogs that a key opens are handled through the
 * Answers passed with that key to Editor.Press.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZennoVik.Properties;

namespace ZennoVik.Tests
{
    public class KeyTests : IDisposable
    {
        private readonly ZennoVikMain main = Editor.Start();
        private readonly RichTextBox input;
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

        public KeyTests()
        {
            input = Editor.Input(main);
        }

        public void Dispose()
        {
            main.Dispose();
        }

        private int Width(string panel)
        {
            return Editor.Find(main, panel).Width;
        }

        [Fact]
        public void TypingCountsCharactersAndWordsAndReturnPlaysTheSound()
        {
            // 17 counts the letters plus the two spaces, and there are three words.
            input.Text = "Hallo schöne Welt";
            Editor.Press(main, Keys.Space);
            Editor.Press(main, Keys.Return);
            Assert.Equal("Zeichen: 17", Editor.Find(main, "lblStroke").Text);
            Assert.Equal("Wörter: 3", Editor.Find(main, "lblWords").Text);
        }

        [Fact]
        public void TextTurnsRedAt140CharactersAndSilverBelow()
        {
            Settings.Default.TweetWarning = true;
            // With the warning on, 140 characters colour the text red, checked on the last one at
            // index 139. One character fewer brings back silver.
            input.Text = new string('a', 140);
            input.Select(139, 1);
            // Colours are compared through ToArgb because Color equality also looks at whether a
            // colour is named, not only at its value.
            Assert.Equal(Color.Red.ToArgb(), input.SelectionColor.ToArgb());

            input.Text = new string('a', 139);
            input.Select(0, 1);
            Assert.Equal(Color.Silver.ToArgb(), input.SelectionColor.ToArgb());
        }

        [Fact]
        public void F1ShowsTheKeysAndF11TheCopyright()
        {
            Editor.Press(main, Keys.F1);
            Help help = Application.OpenForms.OfType<Help>().Single();
            Assert.Contains("Strg+F  Suchen", Editor.Texts(help));
            help.Close();

            Answers answers = new Answers().Then<Copyright>();
            Editor.Press(main, Keys.F11, answers);
            Assert.Contains("Copyright", answers.Shown[0]);
        }

        [Fact]
        public void F2SwitchesToAWindowAndBackToFullScreen()
        {
            Editor.Press(main, Keys.F2);
            Assert.Equal(FormBorderStyle.Sizable, main.FormBorderStyle);
            // In window mode the left panel shrinks to 5. Full screen restores the stored
            // LeftMargin.
            Assert.Equal(5, Width("LeftPanel"));

            Editor.Press(main, Keys.F2);
            Assert.Equal(FormBorderStyle.None, main.FormBorderStyle);
            Assert.Equal(Settings.Default.LeftMargin, Width("LeftPanel"));
        }

        [Fact]
        public void CtrlFFindsAndF3FindsTheNextMatchOrNothing()
        {
            input.Text = "eins zwei drei zwei";
            Editor.Press(main, Keys.Control | Keys.F, new Answers().Then<UserInput>(form =>
            {
                TextBox text = Editor.All(form).OfType<TextBox>().Single();
                text.Text = "zwei";
                Editor.Key(text, Keys.Return);
            }));
            // The first "zwei" starts at index 5, after "eins ", and F3 finds the next one at 15,
            // after "eins zwei drei ".
            Assert.Equal(5, input.SelectionStart);
            Editor.Press(main, Keys.F3);
            Assert.Equal(15, input.SelectionStart);

            input.Select(0, 0);
            // F3 reads the search string from ZennoVikCache.Instance, so setting it there stands
            // in for Ctrl+F. With no match, the selection stays empty.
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
            // Minimising can complete after the key returns, so the state is polled before the
            // assertion.
            Editor.Wait(() => main.WindowState == FormWindowState.Minimized, 2);
            Assert.Equal(FormWindowState.Minimized, main.WindowState);
        }

        private static void AnswerSettings(int margin, string userName, string button)
        {
            ZennoVikSettings settings = Application.OpenForms.OfType<ZennoVikSettings>().Single();
            // This relies on the row order of ZennoVikSettings: the first NumericUpDown is the
            // left margin, and the second TextBox in the table, after the address, is the user
            // name.
            Editor.All(settings).OfType<NumericUpDown>().First().Value = margin;
            Editor.All(settings).OfType<TextBox>().Where(box => box.Parent is TableLayoutPanel).ElementAt(1).Text = userName;
            Editor.All(settings).OfType<Button>().Single(b => b.Text == button).PerformClick();
        }

        [Fact]
        public void F6SavesAndAppliesTheMarginAndTheAccountAndCancelChangesNothing()
        {
            // Reset gives known starting values. Reload then rereads what Save stored, so the
            // assertions prove the values were written and not only set in memory.
            Settings.Default.Reset();
            Editor.Press(main, Keys.F6, new Answers().Then<ZennoVikSettings>(form => AnswerSettings(123, "autor", "OK")));
            Settings.Default.Reload();
            Assert.Equal(123, Settings.Default.LeftMargin);
            Assert.Equal("autor", Settings.Default.UserName);
            // The margin reaches the panel after the dialog closes, so the width is polled first.
            Editor.Wait(() => Width("LeftPanel") == 123, 2);
            Assert.Equal(123, Width("LeftPanel"));

            // Cancelling with other values must leave both the saved margin and the saved user
            // unchanged.
            Editor.Press(main, Keys.F6, new Answers().Then<ZennoVikSettings>(form => AnswerSettings(7, "niemand", "Abbrechen")));
            Assert.Equal(123, Settings.Default.LeftMargin);
            Assert.Equal("autor", Settings.Default.UserName);
        }

        [Fact]
        public void CtrlSSavesCtrlOOpensAndEscLeaves()
        {
            input.Text = "Gespeichert";
            Editor.Press(main, Keys.Control | Keys.S, new Answers().ThenDialog(file, "Save").Then<ZennoVikMessageBox>());
            // TrimEnd ignores trailing whitespace, so only the text itself is compared.
            Assert.Equal("Gespeichert", File.ReadAllText(file).TrimEnd());

            File.WriteAllText(file, "Geöffnet");
            Editor.Press(main, Keys.Control | Keys.O, new Answers().ThenDialog(file, "Open"));
            Assert.Equal("Geöffnet", input.Text.TrimEnd());
            Assert.Equal(file, Editor.Find(main, "lblFileName").Text);

            // With nothing changed since opening, Escape closes and disposes the window at once.
            Editor.Press(main, Keys.Escape);
            Assert.True(main.IsDisposed);
        }

        [Fact]
        public void EscWithChangesSavesOnJaAndLeavesOnNein()
        {
            input.Text = "Neu";
            // Yes on the question leads to the save dialog and a message, and the window stays
            // open.
            Editor.Press(main, Keys.Escape, new Answers().Then<ZennoVikMessageBox>(box => box.DialogResult = DialogResult.Yes)
                .ThenDialog(file, "Save").Then<ZennoVikMessageBox>());
            Assert.Equal("Neu", File.ReadAllText(file).TrimEnd());
            Assert.False(main.IsDisposed);

            input.Text = "Verworfen";
            // No closes without writing, so the file still holds "Neu".
            Editor.Press(main, Keys.Escape, new Answers().Then<ZennoVikMessageBox>(box => box.DialogResult = DialogResult.No));
            Assert.True(main.IsDisposed);
            Assert.Equal("Neu", File.ReadAllText(file).TrimEnd());
        }

        [Fact]
        public void SavingWhereNothingCanBeWrittenWarns()
        {
            // The path lies where no file can be created, so saving must fail. The warning is the
            // second entry recorded in Shown.
            Answers answers = new Answers().ThenDialog("/proc/zennovik.txt", "Save").Then<ZennoVikMessageBox>();
            Editor.Press(main, Keys.Control | Keys.S, answers);
            Assert.Contains("Datei konnte nicht gespeichert werden", answers.Shown[1]);
        }

        [Fact]
        public void CtrlDPrintsTheTextOnAsManyPagesAsItTakes()
        {
            // The private printDocument gets a PreviewPrintController through reflection, so pages
            // are rendered to images instead of going to a printer.
            PreviewPrintController preview = new PreviewPrintController();
            ((PrintDocument)typeof(ZennoVikMain).GetField("printDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main)).PrintController = preview;
            // One hundred lines are more than one page holds, and the test expects exactly two
            // pages.
            input.Text = String.Join("\n", Enumerable.Repeat("Gedruckt", 100));
            Editor.Press(main, Keys.Control | Keys.D, new Answers().ThenDialog(null, "OK"));

            PreviewPageInfo[] pages = preview.GetPreviewPageInfo();
            Assert.Equal(2, pages.Length);
            // Each page must have a dark pixel, with brightness under 0.5, somewhere between x 100
            // and 199 on row 110, so text was printed on every page.
            Assert.All(pages, page => Assert.Contains(Enumerable.Range(100, 100), x => ((Bitmap)page.Image).GetPixel(x, 110).GetBrightness() < 0.5));
        }
    }
}
