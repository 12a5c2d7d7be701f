/*
 * Sets up process-wide settings, the help key filter and tracing, then runs the admin main window
 * as the application's message loop.
 */
using System;
using System.Net;
using System.Windows.Forms;
using RLACommon;

namespace AdminTool
{
    static class AdminToolProgram
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Stops HttpWebRequest from sending an Expect: 100-continue header, so request
                // bodies go out without waiting for an interim reply.
                ServicePointManager.Expect100Continue = false;
                ErrorDialog.WindowTitle = MainWindow.APP_TITLE;
                System.Windows.Forms.Application.EnableVisualStyles();
                // F1 in a dialog reaches its HelpRequested under Mono too.
                Application.AddMessageFilter(new HelpKeyFilter());
                try
                {
                    // This call throws InvalidOperationException once any window exists in the
                    // process; it is ignored then.
                    System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                }
                catch (InvalidOperationException) {}
                System.Diagnostics.Trace.Listeners.Add(new RLATraceListener(null));
                AdminTool.MainWindow mainWindow;
                // Exactly four arguments are passed to the main window; any other count uses the
                // default constructor.
                if( args.Length == 4)
                    mainWindow = new AdminTool.MainWindow( args[0], args[1], args[2], args[3]);
                else
                    mainWindow = new AdminTool.MainWindow();
                Application.Run(mainWindow);
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is reported here; other exceptions leave Main
                // unhandled.
                ErrorDialog.ShowError(MainWindow.APP_TITLE + ASLang.Translate("~_encountered_an_internal_error_n_n_0_"), ex.Message);
            }
        }
    }
}
