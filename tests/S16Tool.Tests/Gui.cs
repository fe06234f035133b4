using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using S16Tool;
using S16Tool.Resources;

namespace S16Tool.Tests
{
    /// <summary>
    /// Runs the window on one message-loop thread for the whole test run, as the program does,
    /// and records the dialogs instead of showing them.
    /// </summary>
    static class Gui
    {
        static readonly Lazy<Control> theInvoker = new Lazy<Control>(StartThread);
        public static readonly List<string> Dialogs = new List<string>();
        public static bool Answer = true;

        /// <summary>
        /// The thread must not touch this class's statics while they are initialised.
        /// </summary>
        static Control StartThread()
        {
            Control invoker = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                invoker = new Control();
                invoker.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            MainForm.DialogSink = (text, caption, buttons, icon) =>
            {
                lock (Dialogs) Dialogs.Add(caption + ": " + text);
                return Answer ? DialogResult.Yes : DialogResult.No;
            };
            return invoker;
        }

        public static T Run<T>(Func<T> function)
        {
            return (T)theInvoker.Value.Invoke(function);
        }

        public static void Run(Action action)
        {
            theInvoker.Value.Invoke(action);
        }

        /// <summary>
        /// Waits while the window works; the condition is checked on the window's thread.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Run(condition))
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("Dialogs: " + string.Join(" | ", Dialogs));
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Creates and shows the main window as Program does, closing an earlier one.
        /// </summary>
        public static MainForm Start(params string[] args)
        {
            lock (Dialogs) Dialogs.Clear();
            return Run(() =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    open.Close();
                }
                var form = new MainForm(args);
                form.Show();
                return form;
            });
        }

        public static void ClickTile(MainForm form, string title)
        {
            Run(() =>
            {
                ModeButton tile = form.startpage_container.Controls.OfType<ModeButton>().First(x => x.Title == title);
                tile.ButtonClicked(tile);
            });
        }

        public static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T) return (T)child;
                T found = Find<T>(child);
                if (found != null) return found;
            }
            return null;
        }
    }
}
