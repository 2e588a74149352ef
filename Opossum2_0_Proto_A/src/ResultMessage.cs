using System.Diagnostics;
using System.Windows.Forms;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Static class for displaying results
    /// </summary>
    public static class ResultMessage
    {
        /// <summary>
        /// Shows the result of an optimization
        /// </summary>
        /// <param name="strResult"></param>
        /// <param name="showMessageBox"></param>
        public static void ShowResult(string strResult, bool showMessageBox = true)
        {
            Debug.WriteLine("Result: " + strResult);

            if (showMessageBox) MessageBox.Show(strResult, "Opossum Result");
        }
    }
}
