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

        public Answers()
        {
            timer.Tick += (sender, e) =>
            {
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

        public static RichTextBox Input(ZennoVikMain main)
        {
            return (RichTextBox)Find(main, "richInput");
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
