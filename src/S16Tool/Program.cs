/*
 * Runs the application as a single instance: a named mutex, taken without waiting, turns away a
 * second copy, and the main form runs with the command-line arguments. Any exception escaping the
 * message loop is written to an error log whose file name is shown to the user.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace S16Tool
{
    /// <summary>
    /// Program class
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Mutex mtx = new Mutex(false, "S16Tool mutex");            
            
            // WaitOne(0) returns at once; false means another process holds the mutex. This return
            // comes before the try block, so ReleaseMutex runs only when this process owns the
            // mutex.
            if (!mtx.WaitOne(0))
            {
                MessageBox.Show(Strings.T("Unable to run multiple instances of S16Tool application"), Strings.T("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Both settings must be applied before the first form is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                Application.Run(new MainForm(args));                
            }
            catch (Exception exc) /*CRITICAL ERROR*/
            {
                string fileName = Log.StopOnCriticalErrorAndCreateErrorLog(exc);
                MessageBox.Show(string.Format("A critical error occured, the S16Tool application has been terminated. For further information please check the log file ({0}) and contact the developers!", fileName), "Critical error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                mtx.ReleaseMutex();
            }
        }
    }
}
