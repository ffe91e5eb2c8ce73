using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
        private readonly Queue<KeyValuePair<Type, Action<Form>>> steps = new Queue<KeyValuePair<Type, Action<Form>>>();
        private readonly Timer timer = new Timer { Interval = 100 };
        private readonly DateTime end = DateTime.Now.AddSeconds(20);

        public Answers()
        {
            timer.Tick += (sender, e) =>
            {
                if (DateTime.Now > end)
                {
                    // A window the test did not expect, or did not find: close it so that the test ends.
                    Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
                    return;
                }
                Form form = steps.Count == 0 ? null : Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType() == steps.Peek().Key && f.Visible);
                if (form != null)
                {
                    steps.Dequeue().Value(form);
                }
            };
            timer.Start();
        }

        public Answers Then<T>(Action<T> answer) where T : Form
        {
            steps.Enqueue(new KeyValuePair<Type, Action<Form>>(typeof(T), form => answer((T)form)));
            return this;
        }

        /// <summary>Answers Mono's file or print dialog: types the file name, if any, then clicks the button.</summary>
        public Answers ThenDialog(string fileName, string button)
        {
            steps.Enqueue(new KeyValuePair<Type, Action<Form>>(typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic), form =>
            {
                if (fileName != null)
                {
                    Editor.All(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                }
                Editor.All(form).OfType<Button>().First(b => b.Text == button).PerformClick();
            }));
            return this;
        }

        public bool Done
        {
            get { return steps.Count == 0; }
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
        /// <summary>Shows the editor and closes the About window that it opens on load.</summary>
        public static ZennoVikMain Start()
        {
            ZennoVikMain main = new ZennoVikMain();
            using (new Answers().Then<About>(about => about.Close()))
            {
                main.Show();
            }
            return main;
        }

        /// <summary>Presses the keys in the editor's text, through its key handler.</summary>
        public static void Press(ZennoVikMain main, Keys keys)
        {
            typeof(ZennoVikMain).GetMethod("richInput_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(main, new object[] { Input(main), new KeyEventArgs(keys) });
        }

        /// <summary>Presses the keys while the answers answer the windows they open.</summary>
        public static void Press(ZennoVikMain main, Keys keys, Answers answers)
        {
            using (answers)
            {
                Press(main, keys);
                Assert.True(answers.Done, "a window that the test expected was not shown");
            }
        }

        /// <summary>Lets the windows work until the condition holds, for some seconds at the most.</summary>
        public static void Wait(Func<bool> until, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end && !until())
            {
                System.Threading.Thread.Sleep(50);
                Application.DoEvents();
            }
        }

        public static RichTextBox Input(ZennoVikMain main)
        {
            return (RichTextBox)Find(main, "richInput");
        }

        /// <summary>Presses the keys in a control of a window, as its KeyDown event.</summary>
        public static void Key(Control control, Keys keys)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(keys) });
        }

        public static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        /// <summary>All the texts a window shows.</summary>
        public static string Texts(Control control)
        {
            return control.Text + " " + String.Join(" ", control.Controls.Cast<Control>().Select(Texts));
        }
    }
}
