using System;
using System.Windows.Threading;
using System.Windows;

namespace BuzzGUI
{
    /// <summary>
    /// Throws up a Alert Message window with error details of an application crash
    /// </summary>
    class ExceptionHandler
    {
        /// <summary>
        /// Signature matches Dispatcher.UnhandledException, so this only sees exceptions raised on
        /// that UI thread.
        /// </summary>
        public static void Handler (object sender, DispatcherUnhandledExceptionEventArgs e)
        {                    
            MessageBox.Show(e.Exception.Message, "BuzzGUI");
            // Marking handled stops WPF from terminating the app; the failed operation is
            // abandoned but the dispatcher keeps running.
            e.Handled = true;
        }
    }
}
