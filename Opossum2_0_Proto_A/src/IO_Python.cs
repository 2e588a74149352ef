// Solver protocol (IO_Python <-> solver program):
// - The program is started as `<pythonPath> <mopossumPath> <cmd>` when runPython
//   is set, else as `<installFolder><mopossumExePath> <cmd>`; line breaks in cmd
//   become spaces.
// - --param carries the variables as one argument without spaces:
//   `kind,lower,upper;kind,lower,upper;...` with kind `int` or `real`, numbers in
//   invariant culture.
// - Optimization: the program writes one line per candidate on stdout (invariant
//   culture numbers separated by spaces; with `--hyper True` the hypervolume of
//   the objective vectors evaluated so far comes first) and reads one answer line
//   of objective values on stdin. An answer containing nan ends the program.
// - Normalized (CMAES): the candidate values are in [0,1]; the caller maps them
//   onto the bounds, integers rounded.
// - Errors: text on stderr and a non-zero exit code.
// - Hyper: objective vectors one per line on stdin; one line back per vector, in
//   order: its Pareto rank (first front 0) and its exclusive hypervolume
//   contribution.
// - RBFOptModel: RBF interpolation through the state file's points (plus the
//   --addNodes files), one value per line of --pointFile written to --valueFile.
// - "\" in paths is read as a separator.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Starts the external solver program and talks to it through its standard streams, as the
    /// protocol at the top of this file says.
    /// </summary>
    public static class IO_Python
    {
        #region Private Fields

        /// <summary>
        /// How long the program may take to end after its standard input is closed, before it is
        /// killed.
        /// </summary>
        private const int ExitWaitMilliseconds = 10000;

        /// <summary>
        /// The last run's error text: its stderr, or why it could not be started.
        /// </summary>
        private static string _errorMessage = "";

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// The value of --param: one argument without spaces, the variables separated by ';',
        /// each "int,lower,upper" or "real,lower,upper" in invariant culture. For example an
        /// integer slider 0..10 and a real slider -1.5..2.5 give "int,0,10;real,-1.5,2.5".
        /// </summary>
        public static string PrepareVariableString(List<Variable> variables)
        {
            return string.Join(";", variables.Select(v =>
                (v.Integer ? "int" : "real") + "," +
                v.LowerB.ToString(CultureInfo.InvariantCulture) + "," +
                v.UpperB.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Runs the solver program with <paramref name="cmd"/> and answers each candidate it
        /// writes with the objective values from <paramref name="evaluate"/>, until the program
        /// ends or an answer holds NaN. Returns false only when the program could not be started;
        /// its error text is then GetPythonErrorMessage.
        /// </summary>
        /// <param name="evaluate">Called with each candidate line (with the hypervolume first
        /// when the program was given --hyper True); a NaN in the result stops the run.</param>
        /// <param name="objectiveN">Number of objectives; the answers carry what evaluate returns.</param>
        /// <param name="cmd">Arguments as the solver class builds them; line breaks become spaces.</param>
        /// <param name="installFolder">Folder of the component, used when the program runs as an executable.</param>
        /// <param name="normalized">True when the program sends values in [0,1], mapped here onto
        /// the bounds of <paramref name="variables"/> (integers rounded).</param>
        /// <param name="variables">The variables, needed when <paramref name="normalized"/> is true.</param>
        public static bool RunPythonSolver(Func<IList<decimal>, IList<double>> evaluate, int objectiveN, string cmd,
            string installFolder, bool normalized, List<Variable> variables)
        {
            var errors = new StringBuilder();
            var process = StartProgram(cmd, installFolder, errors);
            if (process == null)
                return false;

            Debug.WriteLine($"IO_Python RunPythonSolver objectives {objectiveN} normalized {normalized}");
            try
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    if (!TryParseLine(line, out var values))
                    {
                        // Not a candidate (a message from the program): it waits for no answer.
                        Debug.WriteLine("IO_Python RunPythonSolver skipped line: " + line);
                        continue;
                    }
                    if (normalized)
                        values = MapOntoBounds(values, variables);

                    var objectives = evaluate(values);
                    process.StandardInput.WriteLine(string.Join(" ", objectives.Select(o =>
                        double.IsNaN(o) ? "nan" : o.ToString("R", CultureInfo.InvariantCulture))));
                    process.StandardInput.Flush();
                    if (objectives.Any(double.IsNaN))
                        break;
                }
            }
            catch (IOException ex)
            {
                Debug.WriteLine("IO_Python: the solver program no longer reads: " + ex.Message);
            }
            finally
            {
                FinishProgram(process, errors);
            }
            return true;
        }

        /// <summary>
        /// The last run's stderr text (trimmed), or why the program could not be started; empty
        /// when there is none.
        /// </summary>
        public static string GetPythonErrorMessage()
        {
            return _errorMessage;
        }

        /// <summary>
        /// Runs the solver program with <paramref name="method"/> as its command, writes
        /// <paramref name="lines"/> to its standard input, closes it and returns the non-empty
        /// lines the program writes. Returns null when the program cannot be started.
        /// </summary>
        public static List<string> PythonExchangeMultiple(string method, IEnumerable<string> lines, string installFolder)
        {
            var errors = new StringBuilder();
            var process = StartProgram(method, installFolder, errors);
            if (process == null)
                return null;

            string output;
            try
            {
                foreach (var line in lines)
                    process.StandardInput.WriteLine(line);
                process.StandardInput.Close();
                output = process.StandardOutput.ReadToEnd();
            }
            finally
            {
                FinishProgram(process, errors);
            }

            var reply = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            Debug.WriteLine($"IO_Python PythonExchangeMultiple {method} returned {reply.Count} lines");
            return reply;
        }

        /// <summary>
        /// The Python interpreter from the settings.
        /// </summary>
        public static string GetPythonPath()
        {
            return Properties.Settings.Default.pythonPath;
        }

        /// <summary>
        /// The solver program: the script from the settings when runPython is set, else the
        /// executable below <paramref name="installFolder"/>.
        /// </summary>
        public static string GetMopossumPath(string installFolder)
        {
            return Properties.Settings.Default.runPython
                ? Properties.Settings.Default.mopossumPath
                : installFolder + Properties.Settings.Default.mopossumExePath;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Starts the program with redirected streams, stderr collected into
        /// <paramref name="errors"/>. Returns null, with the error text set, when the program
        /// cannot be started.
        /// </summary>
        private static Process StartProgram(string cmd, string installFolder, StringBuilder errors)
        {
            _errorMessage = "";
            var arguments = cmd.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim();
            var program = GetMopossumPath(installFolder).Trim('"');
            if (!File.Exists(program))
            {
                _errorMessage = $"The solver program could not be started: {program} was not found.";
                return null;
            }
            var fileName = program;
            if (Properties.Settings.Default.runPython)
            {
                fileName = GetPythonPath();
                arguments = "\"" + program + "\" " + arguments;
            }
            Debug.WriteLine("IO_Python start: " + fileName + " " + arguments);

            var process = new Process
            {
                StartInfo = new ProcessStartInfo(fileName, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            process.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    lock (errors) errors.AppendLine(e.Data);
            };
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                _errorMessage = $"The solver program could not be started: {fileName}{Environment.NewLine}{ex.Message}";
                Debug.WriteLine("IO_Python start failed: " + ex.Message);
                process.Dispose();
                return null;
            }
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Closes the input, waits a bounded time for the program to end (killing it if it does
        /// not), keeps its stderr as the error text and disposes it.
        /// </summary>
        private static void FinishProgram(Process process, StringBuilder errors)
        {
            try
            {
                process.StandardInput.Close();
            }
            catch (IOException)
            {
            }
            if (!process.WaitForExit(ExitWaitMilliseconds))
            {
                Debug.WriteLine("IO_Python: the solver program did not end; killing it");
                process.Kill();
            }
            // Without a timeout this also waits until the redirected stderr has been read.
            process.WaitForExit();
            lock (errors) _errorMessage = errors.ToString().Trim();
            if (_errorMessage.Length > 0)
                Debug.WriteLine("IO_Python stderr: " + _errorMessage);
            process.Dispose();
        }

        /// <summary>
        /// Parses one candidate line: invariant-culture numbers separated by spaces.
        /// </summary>
        private static bool TryParseLine(string line, out IList<decimal> values)
        {
            values = new List<decimal>();
            foreach (var token in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!decimal.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    return false;
                values.Add(value);
            }
            return values.Count > 0;
        }

        /// <summary>
        /// Maps values in [0,1] (clamped) onto the bounds: lower + v * (upper - lower), rounded
        /// for integer variables.
        /// </summary>
        private static IList<decimal> MapOntoBounds(IList<decimal> values, IList<Variable> variables)
        {
            return values.Select((v, i) =>
            {
                var value = variables[i].LowerB + Math.Min(Math.Max(v, 0m), 1m) * (variables[i].UpperB - variables[i].LowerB);
                return variables[i].Integer ? Math.Round(value, MidpointRounding.AwayFromZero) : value;
            }).ToList();
        }

        #endregion Private Methods
    }
}
