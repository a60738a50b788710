/*
 * Starts the Windows Forms application. It turns on DPI awareness on Windows 6 and later, then
 * sends unhandled exceptions from the app domain and the UI thread to one handler that logs them
 * and exits. It then tries to create the main form by class name through reflection and falls back
 * to MainView if that fails.
 */
using System;
using System.Windows.Forms;
using ICCapture.Net;
using System.Threading;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Reflection;
using Util;
using BRARERIX.ScrollZoomWindow;


namespace ICCapture.Net
{
    static class Program
    {
        /// <summary>
        /// Class name, within the ICCapture.Net namespace, that Main tries to instantiate as the
        /// main form.
        /// </summary>
        static string ApplicationFormName = "__ApplicationFormName__";

        /// <summary>
        /// Logs the exception and ends the application through Application.Exit. A null ex gets a
        /// fixed log line instead of details.
        /// </summary>
        private static void UnhandledException(System.Exception ex)
        {
            Log.WriteLine("Unhandled Exception!");
            if (ex != null)
            {
                Log.WriteException(ex);
                string message = String.Format("Unhandled Exception: {0}\r\nSee log file for details", ex.Message);
            }
            else
            {
                Log.WriteLine("Unhandled Exception. Unfortunately, no further info is available");
            }
            Application.Exit();
        }

        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // ExceptionObject need not be an Exception; in that case the as cast yields null,
            // which UnhandledException handles.
            UnhandledException(args.ExceptionObject as Exception);
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            UnhandledException(e.Exception);
        }

        private static string GetWindowsVersion()
        {
            try
            {
                // A missing key makes OpenSubKey return null, and the call on it throws; that case
                // and any other failure fall back to the text of Environment.OSVersion.
                return (string)(Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion").GetValue("productName"));
            }
            catch
            {
                return Environment.OSVersion.ToString();
            }
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern bool SetProcessDPIAware();
        }

        [STAThread]
        static void Main()
        {
            // SetProcessDPIAware is called only on major version 6 or later, and before any window
            // exists, so the first form is created DPI aware.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                NativeMethods.SetProcessDPIAware();
            }

            // Both handlers are attached before any form is built, so exceptions from form
            // construction are already covered.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
            Application.ThreadException += Application_ThreadException;
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Form form = null;
            try
            {
                // Any of three outcomes leads to MainView: CreateInstance returns null for an
                // unknown type, the as cast returns null for a non-Form type, or a constructor
                // exception is swallowed.
                form = Assembly.GetExecutingAssembly().CreateInstance("ICCapture.Net." + ApplicationFormName) as Form;
            }
            catch { }
            if (form == null) form = new MainView();

            Application.Run(form);
        }
    }
}
