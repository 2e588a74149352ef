using System;
using System.IO;
using System.Windows.Forms;
using Grasshopper.GUI;

namespace Opossum.Example
{
    /// <summary>
    /// The host's part only: opens the stand-in editor on the example document.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "opossum-example", "example.gh");
            var editor = new GH_DocumentEditor();
            editor.SetDocument(new ExampleDocument(Path.GetFullPath(path)).Document);
            Application.Run(editor);
        }
    }
}
