/*
 * A Grasshopper component takes an optimization component as its only input and opens a WPF window
 * owned by the Grasshopper editor to explore its results. RbfOptModel loads that component's
 * evaluated points, values and bounds and evaluates the fitted model at new parameter sets.
 * Evaluation is file-based: parameters, and optionally extra evaluated points, are written as text
 * files into the document's folder, an external Opossum process runs against a state file there,
 * and the values file it writes is read back.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Opossum2_0_Proto_A;

namespace Opossum2_0_Proto_B
{
    /// <summary>
    ///     This class provides the "Performance Explorer" component.
    /// </summary>
    public sealed class VisualizationComponent : GH_Component
    {

        /// <summary>
        /// Set only by SolveInstance from input 0 and handed to each newly created MainWindow.
        /// </summary>
        public OptComponent OptimizationComponent;
        internal Guid OptCompGuid;
        /// <summary>
        /// Grasshopper identifies the component type in saved definitions by this GUID, so it must
        /// stay constant.
        /// </summary>
        public override Guid ComponentGuid =>
            new Guid("{FC2778DC-6E2C-4BB4-920F-7CC7787FB9CF}");

        public MainWindow MainWindow { get; private set; }

        /// <summary>
        ///     Provides an Icon for every component that will be visible in the User Interface.
        /// </summary>
        protected override Bitmap Icon => VisualizationComponentResources.mopossumNewest_32x32_logo;

        public bool IsClosed = false;

        /// <summary>
        ///     Each implementation of GH_Component must provide a public
        ///     constructor without any arguments.
        ///     Category represents the Tab in which the component will appear,
        ///     Subcategory the panel. If you use non-existing tab or panel names,
        ///     new tabs/panels will automatically be created.
        /// </summary>
        public VisualizationComponent() : base("Performance Explorer", version,
            "This component provides an interactive and intuitive user control for the fitness landscape", "Params",
            "Util") => NewInstanceGuid();

        /// <summary>
        ///     Determines in which sections the component will be displayed.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;
        /// <summary>
        /// Being static, it is set before the constructor passes it to the base class as the
        /// component's nickname.
        /// </summary>
        public static string version = "MOVOpossum 3.0.0 Performance Explorer";

        /// <summary>
        /// The one generic input is read at index 0 in SolveInstance; item access means one value
        /// per solve.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Results", "Results In", "Optimization results to visualize",
                GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        public override void CreateAttributes() => m_attributes = new VisualizationComponentAttributes(this);

        public void ShowMainWindow()
        {
            // A closed WPF window cannot be shown again, so a new one is built with whatever
            // OptimizationComponent the last solve stored.
            if (MainWindow == null || MainWindow.IsClosed)
                MainWindow = new MainWindow(OptimizationComponent);

            var editor = Grasshopper.Instances.DocumentEditor;

            // Setting Owner to the editor's handle ties the WPF window to the Grasshopper editor
            // window so it stays in front of it; the helper itself is not kept.
            var windowHelper = new WindowInteropHelper(MainWindow) { Owner = editor.Handle };
            // Removed first, so repeated calls to ShowMainWindow keep a single subscription.
            editor.EditorFoldStateChanged -= MatchOwnerFoldState;
            editor.EditorFoldStateChanged += MatchOwnerFoldState;

            // If either initialization flag is unset, the window is marked closed so that the next
            // call builds a new one, and IsolateObject is called on this component.
            try
            {
                TryShowWindow(MainWindow);
            }
            catch (Exception)
            {
                MainWindow.IsClosed = true;
                IsolateObject();
            }
        }

        /// <summary>
        ///     saves the optimization component to loose chunk for data transfer
        /// </summary>
        public void UpdateModel()
        {
            var looseChunk = new GH_LooseChunk(null);
            OptimizationComponent.Write(looseChunk);
        }

        // matches fold of document editor to fold state of mainWindow
        private void MatchOwnerFoldState(GH_DocumentEditor sender, EventArgs e)
        {
            // The cast works because the Windows Forms and WPF window-state enums share values: 0
            // normal, 1 minimized, 2 maximized.
            MainWindow.WindowState = (WindowState)sender.WindowState;
        }

        private void TryShowWindow(MainWindow window)
        {
            if (window.GhInitialized && window.ModelCalculated)
                window.Show();
            else
                throw new Exception("GH Initialization failed.");
        }

        /// <summary>
        ///     This is the method that actually does the work.
        /// </summary>
        /// <param name="da"></param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Only stores the input for the window to read later; no outputs are set.
            da.GetData(0, ref OptimizationComponent);
        }
    }

    /// <summary>
    /// Holds the evaluated points, values and variable bounds copied from an optimization component
    /// and runs the external model to get values at new points; all exchange files live in the
    /// document's folder.
    /// </summary>
    public class RbfOptModel
    {

        private readonly string _opossumPath;
        private readonly string _documentFolder;
        private readonly string _installFolder;
        private readonly string _stateFileName;

        public bool benchmarkFlag { get; set; }
        /// <summary>
        /// Points and Values are parallel, one value per point; GetRbfOptCompModel checks that
        /// their counts match.
        /// </summary>
        public System.Collections.Generic.IList<double[]> Points { get; private set; }
        public double[] Values { get; private set; }
        public double[] LowerBounds { get; private set; }
        public double[] UpperBounds { get; private set; }
        /// <summary>
        /// Throws NullReferenceException until GetRbfOptCompModel has succeeded once, since
        /// LowerBounds is unset before then.
        /// </summary>
        public int DimensionN => LowerBounds.Length;

        public RbfOptModel(string installFolder, string documentPath, string stateFileName)
        {
            // documentPath is a file path; only its folder is kept, and the state and exchange
            // files are resolved against it.
            _documentFolder = Path.GetDirectoryName(documentPath);
            _stateFileName = stateFileName;
            _installFolder = installFolder;
            benchmarkFlag = false;
        }

        public bool GetRbfOptCompModel(OptComponent comp)
        {
            var model = new OptComponentModel(comp);
            var success = model.GetModel();
           
            // On failure, the previous Points, Values and bounds stay as they were. On success
            // they are replaced before the length checks, so a thrown ArgumentException leaves the
            // new, mismatched data in place.
            if (!success) return false;

            Points = model.Points;
            Values = model.Values;
            LowerBounds = model.LowerBounds;
            UpperBounds = model.UpperBounds;

            if (LowerBounds.Length != UpperBounds.Length)
                throw new ArgumentException($"Lower bounds ({LowerBounds.Length}) and upper bounds ({UpperBounds.Length} don't have the same length");
            if (Points.Count != Values.Length)
                throw new ArgumentException($"Unequal numbers of points({Points.Count:G2}) and values({Values.Length:G2})!");

            return true;
        }

        // BIG function. AFAIK the only place we call opossum!
        // When the model cannot be run, each point gets NaN (no value) and no values file is read.
        public double[] GetRbfOptNewValues(System.Collections.Generic.IEnumerable<double[]> newParameters, System.Collections.Generic.List<SimulatedPoint> addPoints = null)
        {
            Stopwatch localWatch = null;
            Stopwatch totalWatch = null;
            Utilities.BeginLog("BEGIN RBFOptModel / GetRbfOptNewValues", ref totalWatch);
            
            Utilities.BeginLog("BEGIN RBFOptModel / GetRbfOptNewValues write points file", ref localWatch);
            // newParameters is enumerated here and again on failure, so it must yield the same
            // points each time it is read.
            WritePoints(newParameters, Path.Combine(_documentFolder, "new_model_points.txt"));
            Utilities.EndLog("END RBFOptModel / GetRbfOptNewValues write points file", ref localWatch);
            bool success;

            if (addPoints != null && addPoints.Count > 0 )
            {
                // Extra evaluated nodes go to separate point and value files, one line per point;
                // passing their names adds the --addNodes flags to the command line.
                WritePoints(addPoints.Select(point => point.Params), Path.Combine(_documentFolder, "add_model_points.txt"));
                WriteValues(addPoints.Select(point => point.Value), Path.Combine(_documentFolder, "add_model_values.txt"));
                // this is the slow call
                success = RunOpossumModel(true, "new_model_points.txt", "new_model_values.txt", "add_model_points.txt",
                    "add_model_values.txt");
            }
            else
            {
                // this is the slow call
                success = RunOpossumModel(true, "new_model_points.txt", "new_model_values.txt");
            }
            Utilities.EndLog("END RBFOptModel / GetRbfOptNewValues", ref totalWatch);
            if (!success)
                return newParameters.Select(point => double.NaN).ToArray();
            // Reads the values file written by the model and parses its lines as doubles.
            return GetFileSingleValues(Path.Combine(_documentFolder, "new_model_values.txt"));
        }

        private static void WritePoints(System.Collections.Generic.IEnumerable<double[]> newParameters, string pointPath) => 
            WriteMultipleValuesToFile(pointPath, newParameters);

        private static void WriteValues(System.Collections.Generic.IEnumerable<double> newValues, string valuePath) =>
            WriteSingleValuesToFile(valuePath, newValues);

        private static double[] GetFileSingleValues(string filepath)
        {
            var lines = ReadLinesFromFile(filepath);
            return Parsing.ParseDoubles(lines);
        }

        private static System.Collections.Generic.IEnumerable<double[]> GetFileMultipleValues(string filepath)
        {
            var lines = ReadLinesFromFile(filepath).ToList();
            // Splits on single spaces, mirroring the format WriteMultipleValuesToFile writes.
            return lines.Select(str => Array.ConvertAll(str.Split(' '), Parsing.ParseDouble)).ToList();
        }

        private static System.Collections.Generic.IEnumerable<string> ReadLinesFromFile(string filepath)
        {
            // FileMode.Open throws if the file is missing; the StreamReader's using block also
            // closes this stream.
            var fstream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            var resultList = new System.Collections.Generic.List<string>();
            using (var reader = new StreamReader(fstream, System.Text.Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    resultList.Add(line);
            }

            return resultList;
        }

        private static void WriteSingleValuesToFile(string filepath, System.Collections.Generic.IEnumerable<double> valueList)
        {
            // The invariant culture keeps '.' as the decimal separator whatever the user's locale,
            // so the external process reads the same numbers.
            var resultLines = valueList.Select(value =>
                value.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
            File.WriteAllLines(filepath, resultLines);
        }

        private static void WriteMultipleValuesToFile(string filepath, System.Collections.Generic.IEnumerable<double[]> valueList)
        {
            // One line per point with its coordinates separated by single spaces: {1.5, 2} becomes
            // "1.5 2".
            var resultLines = valueList.Select(values => values.Select(value =>
                    value.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat)))
                .Select(strings => string.Join(" ", strings)).ToList();
            File.WriteAllLines(filepath, resultLines);
        }

        private bool RunOpossumModel(bool bolApproximate, string pointFile, string valueFile, string addPointFile = null, string addValueFile = null)
        {
            Stopwatch localWatch = null;
            Stopwatch startProcessWatch = null;
            Stopwatch closeProcessWatch = null;
            var statePath = Path.Combine(_documentFolder, _stateFileName);
            // Without the state file the model cannot be loaded, so an error dialog asks the user
            // to run Opossum first, and no process is started.
            if (!File.Exists(statePath))
            {
                ErrorMessage.ShowVOpossumError($"RBFOpt Model not found{Environment.NewLine}{statePath}{Environment.NewLine}" +
                                               $"Please run Opossum first!{Environment.NewLine}" +
                                               $"(VOpossum needs at least as many evaluations as variables.)", true);
                return false;
            }

            var pythonFile = IO_Python.GetPythonPath();

            var opossumFile = IO_Python.GetMopossumPath(_installFolder);

            var paramList = "RBFOptModel ";
            if (bolApproximate)
                paramList += "--approximate ";
           
            paramList += $"--stateFile \"{_stateFileName}\" ";
            // The verbatim @"\\" puts two backslashes before the closing quote; under standard
            // Windows argument parsing, these become one literal backslash while the quote still
            // ends the argument, so C:\docs arrives as C:\docs\.
            paramList += $"--path \"{_documentFolder}" + @"\\" + "\" ";
            paramList += $"--pointFile \"{pointFile}\" ";
            paramList += $"--valueFile \"{valueFile}\" ";
            if (addPointFile != null) {
                paramList += "--addNodes ";
                // These names are not quoted; the calls in this class pass fixed names without
                // spaces.
                paramList += $"--addPointsFile {addPointFile} ";
                paramList += $"--addValuesFile {addValueFile} ";
            }


            string fileName;
            string processParams;
            // run Opossum as a Python sub-process
            if (Properties.Settings.Default.runPython)
            {
                fileName = pythonFile;
                processParams = opossumFile + " " + paramList;
                Debug.WriteLine("Python Process:");
                Debug.WriteLine(pythonFile + " " + opossumFile + " " + paramList) ;
            }
            // run Opossum as a standalone executable
            else
            {
                fileName = opossumFile;
                processParams = paramList;
                Debug.WriteLine("Opossum Process:");
                Debug.WriteLine(opossumFile + " " + paramList);
            }

            Utilities.BeginLog("BEGIN RBFOptModel / RunOpossumModel", ref localWatch);

            Utilities.BeginLog("BEGIN RBFOptModel / RunOpossumModel Start Process", ref startProcessWatch);
            // Redirecting the streams requires UseShellExecute to be false; CreateNoWindow hides
            // the console window.
            var processInfo = new ProcessStartInfo(fileName, processParams)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            // Process.Start throws if the file cannot be started and returns null if no new
            // process was started, which is treated as a failure.
            var proc = Process.Start(processInfo);
            Utilities.EndLog("END RBFOptModel / RunOpossumModel Start Process", ref startProcessWatch);
            if (proc == null)
            {
                return false;
            }

            // drain redirected output so a full pipe cannot block the process
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            // Blocks the calling thread, with no timeout, until the model process exits.
            proc.WaitForExit();
            // A non-zero exit code means the model failed and wrote no new values.
            var success = proc.ExitCode == 0;

            Utilities.BeginLog("BEGIN RBFOptModel / RunOpossumModel Close Process", ref closeProcessWatch);
            proc.Dispose();
            Utilities.EndLog("END RBFOptModel / RunOpossumModel Close Process", ref closeProcessWatch);
            Utilities.EndLog("END RBFOptModel / RunOpossumModel", ref localWatch);

            return success;
        }

        public void benchmarkRbfOptModelSingleValue(MainWindow mainWindow)
        {
            Utilities.PrintLog("QK starting benchmarkRbfOptModelSingleValue");
            System.Collections.Generic.List<double[]> paramList = new System.Collections.Generic.List<double[]>();

            // Evaluates only the current slider values as one point, so the logged timings show
            // the cost of a single model run.
            var singleParameterSet = mainWindow.GhInOut.GetSliderValuesDouble();
            paramList.Add(singleParameterSet);

            var valueArray = GetRbfOptNewValues(paramList);
            var outputValue = valueArray[0];
        }

        public void benchmarkRbfOptModelMultipleValues(MainWindow mainWindow)
        {
            Utilities.PrintLog("QK starting benchmarkRbfOptModelMultipleValues");
            var contourMatrixRes = new ContourMatrix(this.LowerBounds, this.UpperBounds);

            // The plot resolution is the shorter side of OutputBoxMap, truncated to an integer:
            // 640 by 480 gives 480.
            var plotResolutionInt = (int)(mainWindow.OutputBoxMap.Width > mainWindow.OutputBoxMap.Height ? mainWindow.OutputBoxMap.Height : mainWindow.OutputBoxMap.Width);

            var model_points = Points;
            var model_values = Values;
            var min_value = model_values.Min();
            // The grid is focused on the evaluated point with the lowest value; IndexOf picks the
            // first of equal minima, and Min throws if there are no values.
            var min_idx = Array.IndexOf(model_values,min_value);
            var parameterSetFocus = model_points[min_idx];

            var plotParameters = contourMatrixRes.GetPlotParams(plotResolutionInt, 5, parameterSetFocus);
            // All grid points go to the external model in a single run.
            var plotValues = GetRbfOptNewValues(plotParameters);
        }
    }
}
