using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZennoVik.Tests
{
    /// <summary>
    /// Answers the windows that the editor opens, in the given order, from a timer on the test's thread.
    /// </summary>
    internal sealed class Answers : IDisposable
    {
        private readonly Queue<Tuple<Type, Action<Form>>> steps = new Queue<Tuple<Type, Action<Form>>>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
        private readonly DateTime end = DateTime.Now.AddSeconds(20);

        public Answers()
        {
            timer.Tick += (sender, e) =>
            {
                // Past the end, a window that the test did not expect is closed, so that the test ends.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible
                    && (DateTime.Now > end ? f.Modal : steps.Count > 0 && f.GetType() == steps.Peek().Item1));
                if (form != null && DateTime.Now > end)
                {
                    form.Close();
                }
                else if (form != null)
                {
                    // Answered after the tick: a window that the answer opens would stop this timer for as long as it is open.
                    form.BeginInvoke(steps.Dequeue().Item2, form);
                }
            };
        }

        public bool Done
        {
            get { return steps.Count == 0; }
        }

        /// <summary>The texts of the windows answered, in order.</summary>
        public List<string> Shown { get; } = new List<string>();

        /// <summary>Answers the next window of that type; with no answer, closes it.</summary>
        public Answers Then<T>(Action<T> answer = null) where T : Form
        {
            return Then(typeof(T), form => (answer ?? (window => window.Close()))((T)form));
        }

        /// <summary>Answers Mono's file or print dialog: types the file name, if any, and clicks the button.</summary>
        public Answers ThenDialog(string fileName, string button)
        {
            return Then(typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic), form =>
            {
                if (fileName != null)
                {
                    Editor.All(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                }
                Editor.All(form).OfType<Button>().First(b => b.Text == button).PerformClick();
            });
        }

        private Answers Then(Type type, Action<Form> answer)
        {
            steps.Enqueue(Tuple.Create<Type, Action<Form>>(type, form => { Shown.Add(Editor.Texts(form)); answer(form); }));
            return this;
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>
    /// The editor as the program starts it, and its keys.
    /// </summary>
    internal static class Editor
    {
        // Once F5 has started Mono's System.Web, it hides the test host's configuration: each start gives it back.
        private static readonly FieldInfo ConfigSystem = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly object HostConfigSystem = ConfigSystem.GetValue(null);

        public static ZennoVikMain Start()
        {
            ConfigSystem.SetValue(null, HostConfigSystem);
            ZennoVikMain main = new ZennoVikMain();
            using (new Answers().Then<About>(about => about.Close()))
            {
                main.Show();
            }
            return main;
        }

        /// <summary>Presses the keys in the editor's text, through its key handler, while the answers answer its windows.</summary>
        public static void Press(ZennoVikMain main, Keys keys, Answers answers = null)
        {
            using (answers)
            {
                typeof(ZennoVikMain).GetMethod("richInput_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(main, new object[] { Input(main), new KeyEventArgs(keys) });
                Assert.True(answers == null || answers.Done, "a window that the test expected was not shown");
            }
        }

        /// <summary>Presses the keys in a control of a window.</summary>
        public static void Key(Control control, Keys keys)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(keys) });
        }

        /// <summary>Lets the windows work until the condition holds, for some seconds at the most.</summary>
        public static void Wait(Func<bool> until, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end && !until(); Application.DoEvents())
            {
                Thread.Sleep(50);
            }
        }

        public static RichTextBox Input(ZennoVikMain main)
        {
            return (RichTextBox)Find(main, "richInput");
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        public static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>All the texts a window shows.</summary>
        public static string Texts(Control window)
        {
            return window.Text + " " + String.Join(" ", All(window).Select(c => c.Text));
        }
    }
}
