using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.GUI;
using Opossum.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Opossum.Tests
{
    /// <summary>
    /// Opens the stand-in editor on a fresh example document saved in its own temporary folder,
    /// with the repository root as working folder (the settings name the solver stand-in from there).
    /// </summary>
    public sealed class TestHost : IDisposable
    {
        public GH_DocumentEditor Editor { get; }
        public ExampleDocument Example { get; }
        public string Folder { get; }

        /// <summary>
        /// Under Mono the test assembly's config is not what the settings read, so the settings
        /// that the example's App.config holds are set here: python3 runs the solver stand-in.
        /// Set for every host, since a double-click calls Settings.Upgrade, which reloads them.
        /// </summary>
        private static void UseSolverStandIn()
        {
            const string script = "stubs/solver/mopossum.py";
            Opossum2_0_Proto_A.Properties.Settings.Default["pythonPath"] = "python3";
            Opossum2_0_Proto_A.Properties.Settings.Default["mopossumPath"] = script;
            Opossum2_0_Proto_A.Properties.Settings.Default["runPython"] = true;
            Opossum2_0_Proto_B.Properties.Settings.Default["pythonPath"] = "python3";
            Opossum2_0_Proto_B.Properties.Settings.Default["mopossumPath"] = script;
            Opossum2_0_Proto_B.Properties.Settings.Default["runPython"] = true;
        }

        public TestHost()
        {
            UseSolverStandIn();
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "solver")))
                dir = dir.Parent;
            Environment.CurrentDirectory = dir.FullName;
            Folder = Path.Combine(Path.GetTempPath(), "opossum-tests", Guid.NewGuid().ToString("N"));
            Editor = new GH_DocumentEditor();
            Example = new ExampleDocument(Path.Combine(Folder, "test.gh"));
            Editor.SetDocument(Example.Document);
            Editor.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Pumps the UI thread until the condition holds; message boxes met on the way are closed
        /// and their texts kept in Messages.
        /// </summary>
        public void PumpUntil(Func<bool> condition, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) => CloseMessageBoxes();
                timer.Start();
                while (!condition())
                {
                    Assert.True(DateTime.Now < end, "Timed out waiting on the UI");
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(5);
                }
            }
        }

        public List<string> Messages { get; } = new List<string>();

        private void CloseMessageBoxes()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // Mono's MessageBoxForm paints its text itself, keeping it in a private field.
                var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                Messages.Add(text as string ?? string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                form.Close();
            }
        }

        public void Dispose()
        {
            foreach (var form in Editor.FormShepard.Forms)
                form.Dispose();
            Editor.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
