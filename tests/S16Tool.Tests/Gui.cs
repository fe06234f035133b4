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

        /// <summary>
        /// The device stand-in, one for the whole run: a EuroGateway with two S16 devices.
        /// </summary>
        public static readonly Lazy<DeviceStandIn.StandIn> Device = new Lazy<DeviceStandIn.StandIn>(() =>
        {
            var device = new DeviceStandIn.StandIn(2, null, 1000, 2, false, true);
            device.Start();
            return device;
        });

        /// <summary>
        /// Opens the EuroGateway mode, discovers the stand-in by its address and connects to the
        /// first device; returns once the parameters page of its description is shown.
        /// </summary>
        public static MainForm ConnectToStandIn(params string[] args)
        {
            Device.Value.GetType();
            MainForm form = Start(args);
            ClickTile(form, "EuroGateway mode");
            Run(() =>
            {
                var ip = (S16Tool.Lines.IpAddressLine)form.itsConnectionPage.FindFirstLineByName("euroGatewayIp");
                ip.IpAddress = System.Net.IPAddress.Loopback;
                ClickButton(form.connection_container, "Discover");
            });
            WaitFor(() => FindButton(form.connection_container, "Connect").Enabled);
            Run(() => ClickButton(form.connection_container, "Connect"));
            WaitFor(() => form.itsCurrentPage == form.itsParamPage && form.programState == Status.Running
                && form.itsParamPage.FindFirstLineByName("iPar") != null);
            return form;
        }

        /// <summary>
        /// The text an on-line line shows (its value can only be written).
        /// </summary>
        public static string Shown(FunctionPage page, string lineName)
        {
            Line line = page.FindFirstLineByName(lineName);
            var box = (TextBox)line.GetType().GetField("ValueUI", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(line);
            return box.Text;
        }

        /// <summary>
        /// Clicks a control as the mouse does.
        /// </summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Answers the next file and folder dialogs of the window with the path, or the file
        /// dialogs with a path of their own.
        /// </summary>
        public static void AnswerDialogs(string path, string filePath = null)
        {
            MainForm.ModalSink = dialog =>
            {
                if (dialog is FolderBrowserDialog)
                {
                    ((FolderBrowserDialog)dialog).SelectedPath = path;
                }
                else
                {
                    ((FileDialog)dialog).FileName = filePath ?? path;
                }
                return DialogResult.OK;
            };
        }

        /// <summary>
        /// Draws the next page of a print preview's document, as the preview would with a printer;
        /// true if more pages follow.
        /// </summary>
        public static bool DrawPreviewPage(object dialog, System.Drawing.Graphics graphics)
        {
            var e = new System.Drawing.Printing.PrintPageEventArgs(graphics, new System.Drawing.Rectangle(50, 50, 750, 1000),
                new System.Drawing.Rectangle(0, 0, 850, 1100), null);
            typeof(System.Drawing.Printing.PrintDocument).GetMethod("OnPrintPage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(((PrintPreviewDialog)dialog).Document, new object[] { e });
            return e.HasMorePages;
        }

        public static Button FindButton(Control parent, string text)
        {
            return All<Button>(parent).FirstOrDefault(x => x.Text == text);
        }

        public static void ClickButton(Control parent, string text)
        {
            FindButton(parent, text).PerformClick();
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T) yield return (T)child;
                foreach (T found in All<T>(child)) yield return found;
            }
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
