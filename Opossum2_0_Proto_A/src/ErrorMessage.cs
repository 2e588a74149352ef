using System.Diagnostics;
using System.Windows.Forms;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Static class for displaying errors
    /// </summary>
    public static class ErrorMessage
    {
        /// <summary>
        /// Shows an generic error
        /// </summary>
        /// <param name="strError"></param>
        /// <param name="showMessageBox"></param>
        public static void ShowError(string strError, bool showMessageBox = true)
        {
            // Always written to debug output, even when the message box is suppressed.
            Debug.WriteLine("Error: " + strError);

            // MessageBox.Show blocks until dismissed, so callers passing false can report without
            // waiting on the user.
            if (showMessageBox) MessageBox.Show(strError, "Opossum Error");
        }

        /// <summary>
        /// Shows an error from within the VOpossum UI
        /// </summary>
        /// <param name="strError"></param>
        /// <param name="showMessageBox"></param>
        public static void ShowVOpossumError(string strError, bool showMessageBox = true)
        {
            Debug.WriteLine("Error: " + strError);

            if (showMessageBox) MessageBox.Show(strError, "VOpossum Error");
        }

        /// <summary>
        /// Displays an error message due to a Python error
        /// </summary>
        /// <param name="strError"></param>
        /// <param name="showMessageBox"></param>
        public static void ShowPythonError(string strError, bool showMessageBox = true)
        {
            Debug.WriteLine("Error: " + strError);

            if (showMessageBox) MessageBox.Show(strError, "Python Error");
        }
    }
}
