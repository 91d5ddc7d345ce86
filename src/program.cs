/*
 * Starts the parking client: Main logs the assembly version, hooks two global exception handlers
 * and runs the main form's message loop. Exceptions reaching either handler or Main's catch go to
 * DoHandleException, which logs the message and stack trace and shows them in an error dialog.
 */
using System;
using System.Windows.Forms;
using log4net;
using System.Threading;
using System.Text;

namespace Net2ParkingClient
{
    static class Program
    {
        static private readonly ILog m_Logger = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Receives exceptions thrown on the Windows Forms UI thread, routed here by the
        /// CatchException mode set in Main.
        /// </summary>
        static void MyThreadExeptionHandler(object sender, ThreadExceptionEventArgs ex)
        {
            DoHandleException(ex.Exception);
        } //End function MyThreadExeptionHandler

        static void MyUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs ex)
        {
            DoHandleException(ex.ExceptionObject as Exception);
        } //End function MyUnhandledExceptionHandler

        /// <summary>
        /// Writes the text to the log before showing the modal box, so the log entry exists even
        /// while the dialog waits.
        /// </summary>
        static void DoHandleException(Exception ex)
        {
            StringBuilder sbErr = new StringBuilder();
            sbErr.Append("Error: ");
            sbErr.Append(ex.Message);
            sbErr.Append("\r\n\r\n");
            sbErr.Append("Stack trace:\r\n");
            sbErr.Append(ex.StackTrace.ToString());
            sbErr.Append("\r\n");
            m_Logger.Error(sbErr.ToString());
            System.Windows.Forms.MessageBox.Show(sbErr.ToString(), "Unexpected error", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        } //End function DoHandleException

        [STAThread]
        static void Main()
        {
            try
            {
                System.Version Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

                m_Logger.InfoFormat("Application V{0} started", Version.ToString());

                Application.ThreadException += new ThreadExceptionEventHandler(MyThreadExeptionHandler);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(MyUnhandledExceptionHandler);

                // Must run before any control is created, so it comes before Application.Run.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Blocks until the main form closes.
                Application.Run(new View.MainForm());
            }
            catch (Exception ex)
            {
                DoHandleException(ex);
            }
        } //End sub Main
    } //End class Program
} //End namespace Net2ParkingClient
