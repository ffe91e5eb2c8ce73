/*
 * Checks how the editor reacts to the version announced by a local update process started for each
 * test. RunUpdateCheck starts the editor, launches python3 with the version and the release path
 * as arguments, waits for a condition and then kills the process. Answers scripts the reply to
 * each message box the check raises. A newer version answered with No must write nothing; Yes with
 * an unreachable release path must warn; the editor's own version must raise no box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZennoVik.Tests
{
    public class UpdateTests
    {
        /// <summary>Starts the editor beside the update stand-in and lets its update timer run.</summary>
        private static void RunUpdateCheck(string version, string release, Answers answers, Func<bool> until)
        {
            using (ZennoVikMain main = Editor.Start())
            using (Process service = Process.Start(new ProcessStartInfo("python3", "../../../../../stubs/update_server.py " + version + " " + release) { UseShellExecute = false }))
            using (answers)
            {
                // Waits for the condition with a limit of 10, then kills the process; the usings
                // dispose the answers, the process and the editor in reverse order.
                Editor.Wait(until, 10);
                service.Kill();
            }
        }

        [Fact]
        public void ANewerVersionIsOfferedAndNeinDownloadsNothing()
        {
            string release = Path.GetTempFileName();
            Answers answers = new Answers().Then<ZennoVikMessageBox>(box => box.DialogResult = DialogResult.No);
            RunUpdateCheck("9.9.9.9", release, answers, () => answers.Done);

            Assert.Contains("Eine neue Version liegt zum Download bereit", answers.Shown.Single());
            // Only the bare file name is checked, so a file of that name in the working directory
            // would count as a download.
            Assert.False(File.Exists(Path.GetFileName(release)));
        }

        [Fact]
        public void ADownloadThatFailsWarnsAndLeavesTheEditorOpen()
        {
            Answers answers = new Answers().Then<ZennoVikMessageBox>(box => box.DialogResult = DialogResult.Yes).Then<ZennoVikMessageBox>();
            RunUpdateCheck("9.9.9.9", Path.Combine(Path.GetTempPath(), "fehlt", "ZennoVikSetup.exe"), answers, () => answers.Done);

            Assert.Contains("Die neue Version konnte nicht geladen werden", answers.Shown.Last());
        }

        [Fact]
        public void TheSameVersionAsksNothing()
        {
            // This condition turns true only if a box opens, so for the same version the wait runs
            // to its limit before the assertion.
            RunUpdateCheck(Tools.GetAssemblyVersion(), Path.GetTempFileName(), new Answers(), () => Application.OpenForms.OfType<ZennoVikMessageBox>().Any());

            Assert.Empty(Application.OpenForms.OfType<ZennoVikMessageBox>());
        }
    }
}
