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
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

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
        /// How long to wait for the rest of the error stream once the program has ended.
        /// </summary>
        private const int ErrorDrainMilliseconds = 5000;

        private static readonly object ErrorLock = new object();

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
            if (variables == null)
                return "";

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
            var errorsDone = new ManualResetEvent(false);
            var process = StartProgram(cmd, installFolder, errors, errorsDone);
            if (process == null)
                return false;

            Debug.WriteLine($"IO_Python RunPythonSolver objectives {objectiveN} normalized {normalized}");
            string protocolError = null;
            var evaluations = 0;

            try
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0)
                        continue;

                    List<decimal> values;
                    if (!TryParseLine(line, out values))
                    {
                        // Not a candidate (a message from the program): it waits for no answer.
                        Debug.WriteLine("IO_Python RunPythonSolver skipped line: " + line);
                        continue;
                    }

                    if (normalized)
                    {
                        if (variables == null || values.Count != variables.Count)
                        {
                            protocolError = $"The solver program sent {values.Count} values for {(variables == null ? 0 : variables.Count)} variables: {line}";
                            Debug.WriteLine("IO_Python RunPythonSolver " + protocolError);
                            WriteAnswerLine(process, "nan");
                            break;
                        }
                        values = MapOntoBounds(values, variables);
                    }

                    var objectives = evaluate(values);
                    evaluations++;

                    var stop = objectives == null || objectives.Count == 0 || objectives.Any(double.IsNaN);
                    var answer = objectives == null || objectives.Count == 0 ? "nan" : FormatAnswer(objectives);
                    if (!WriteAnswerLine(process, answer) || stop)
                        break;
                }
            }
            finally
            {
                FinishProgram(process, errors, errorsDone, protocolError);
                Debug.WriteLine($"IO_Python RunPythonSolver ended after {evaluations} evaluations");
            }

            return true;
        }

        /// <summary>
        /// The last run's stderr text (trimmed), or why the program could not be started; empty
        /// when there is none.
        /// </summary>
        public static string GetPythonErrorMessage()
        {
            lock (ErrorLock)
            {
                return _errorMessage ?? "";
            }
        }

        /// <summary>
        /// Runs the solver program with <paramref name="method"/> as its command, writes
        /// <paramref name="lines"/> to its standard input, closes it and returns the non-empty
        /// lines the program writes. Returns null when the program cannot be started.
        /// </summary>
        public static List<string> PythonExchangeMultiple(string method, IEnumerable<string> lines, string installFolder)
        {
            var errors = new StringBuilder();
            var errorsDone = new ManualResetEvent(false);
            var process = StartProgram(method, installFolder, errors, errorsDone);
            if (process == null)
                return null;

            var output = new List<string>();
            try
            {
                // Read while writing, so a program that answers early cannot block on a full pipe.
                var reader = process.StandardOutput;
                var outputTask = Task.Run(() =>
                {
                    var result = new List<string>();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length > 0)
                            result.Add(line);
                    }
                    return result;
                });

                if (lines != null)
                {
                    foreach (var line in lines)
                    {
                        if (!WriteAnswerLine(process, line))
                            break;
                    }
                }
                CloseInput(process);

                output = outputTask.Result;
            }
            finally
            {
                FinishProgram(process, errors, errorsDone, null);
            }

            Debug.WriteLine($"IO_Python PythonExchangeMultiple {method} returned {output.Count} lines");
            return output;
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

        private static void SetErrorMessage(string message)
        {
            lock (ErrorLock)
            {
                _errorMessage = message ?? "";
            }
        }

        /// <summary>
        /// Starts the program with redirected streams; stderr is collected into
        /// <paramref name="errors"/> and <paramref name="errorsDone"/> is set at its end. Returns
        /// null, with the error text set, when the program cannot be started.
        /// </summary>
        private static Process StartProgram(string cmd, string installFolder, StringBuilder errors, ManualResetEvent errorsDone)
        {
            SetErrorMessage("");

            var arguments = (cmd ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim();
            string fileName;
            if (Properties.Settings.Default.runPython)
            {
                var script = GetMopossumPath(installFolder);
                if (!ResolveFile(script, false, out var scriptPath))
                {
                    SetErrorMessage($"The solver program could not be started: {Unquote(script)} was not found.");
                    return null;
                }
                fileName = GetPythonPath();
                arguments = Quote(scriptPath) + " " + arguments;
            }
            else
            {
                fileName = GetMopossumPath(installFolder);
            }

            if (!ResolveFile(fileName, true, out var programPath))
            {
                SetErrorMessage($"The solver program could not be started: {Unquote(fileName)} was not found.");
                return null;
            }

            Debug.WriteLine("IO_Python start: " + programPath + " " + arguments);

            var startInfo = new ProcessStartInfo(programPath, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,
                StandardOutputEncoding = new UTF8Encoding(false),
                StandardErrorEncoding = new UTF8Encoding(false)
            };
            startInfo.EnvironmentVariables["PYTHONIOENCODING"] = "utf-8";

            var process = new Process { StartInfo = startInfo };
            process.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    errorsDone.Set();
                    return;
                }
                lock (errors)
                {
                    errors.AppendLine(e.Data);
                }
            };

            try
            {
                if (!process.Start())
                {
                    SetErrorMessage($"The solver program could not be started: {programPath}");
                    process.Dispose();
                    return null;
                }
            }
            catch (Exception ex)
            {
                SetErrorMessage($"The solver program could not be started: {programPath}{Environment.NewLine}{ex.Message}");
                Debug.WriteLine("IO_Python start failed: " + ex.Message);
                process.Dispose();
                return null;
            }

            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Closes the input, waits a bounded time for the program to end (killing it if it does
        /// not), collects its stderr as the error text and disposes it.
        /// </summary>
        private static void FinishProgram(Process process, StringBuilder errors, ManualResetEvent errorsDone, string protocolError)
        {
            CloseInput(process);

            // Drain what the program still writes, so it cannot block on a full pipe.
            var reader = process.StandardOutput;
            Task.Run(() =>
            {
                try
                {
                    reader.ReadToEnd();
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
            });

            if (!process.WaitForExit(ExitWaitMilliseconds))
            {
                Debug.WriteLine("IO_Python: the solver program did not end; killing it");
                try
                {
                    process.Kill();
                }
                catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
                {
                }
                process.WaitForExit(ExitWaitMilliseconds);
            }

            errorsDone.WaitOne(ErrorDrainMilliseconds);

            string errorText;
            lock (errors)
            {
                errorText = errors.ToString().Trim();
            }
            if (!string.IsNullOrEmpty(protocolError))
                errorText = string.IsNullOrEmpty(errorText) ? protocolError : protocolError + Environment.NewLine + errorText;
            SetErrorMessage(errorText);

            try
            {
                if (process.HasExited)
                    Debug.WriteLine($"IO_Python: the solver program ended with exit code {process.ExitCode}");
            }
            catch (InvalidOperationException)
            {
            }
            if (errorText.Length > 0)
                Debug.WriteLine("IO_Python stderr: " + errorText);

            // errorsDone is not disposed: a late end-of-stream event may still set it.
            process.Dispose();
        }

        /// <summary>
        /// Writes one line to the program; false when the program no longer reads.
        /// </summary>
        private static bool WriteAnswerLine(Process process, string line)
        {
            try
            {
                process.StandardInput.WriteLine(line);
                process.StandardInput.Flush();
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
                Debug.WriteLine("IO_Python: the solver program no longer reads: " + ex.Message);
                return false;
            }
        }

        private static void CloseInput(Process process)
        {
            try
            {
                process.StandardInput.Close();
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Parses one candidate line: invariant-culture numbers separated by spaces. Numbers
        /// beyond the decimal range (or infinite) are clamped to it; NaN or text is no candidate.
        /// </summary>
        private static bool TryParseLine(string line, out List<decimal> values)
        {
            values = new List<decimal>();
            foreach (var token in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                decimal value;
                if (decimal.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    values.Add(value);
                    continue;
                }

                double number;
                var lower = token.ToLowerInvariant();
                if (lower == "inf" || lower == "+inf" || lower == "infinity" || lower == "+infinity")
                    number = double.PositiveInfinity;
                else if (lower == "-inf" || lower == "-infinity")
                    number = double.NegativeInfinity;
                else if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return false;

                if (double.IsNaN(number))
                    return false;
                if (number >= (double)decimal.MaxValue)
                    values.Add(decimal.MaxValue);
                else if (number <= (double)decimal.MinValue)
                    values.Add(decimal.MinValue);
                else
                    values.Add((decimal)number);
            }
            return values.Count > 0;
        }

        /// <summary>
        /// Maps values in [0,1] (clamped) onto the bounds: lower + v * (upper - lower), rounded
        /// for integer variables.
        /// </summary>
        private static List<decimal> MapOntoBounds(IList<decimal> values, IList<Variable> variables)
        {
            var mapped = new List<decimal>(values.Count);
            for (var i = 0; i < values.Count; i++)
            {
                var variable = variables[i];
                var v = Math.Min(Math.Max(values[i], 0m), 1m);
                var value = variable.LowerB + v * (variable.UpperB - variable.LowerB);
                if (variable.Integer)
                {
                    value = Math.Round(value, MidpointRounding.AwayFromZero);
                    value = Math.Min(Math.Max(value, Math.Ceiling(variable.LowerB)), Math.Floor(variable.UpperB));
                }
                mapped.Add(value);
            }
            return mapped;
        }

        /// <summary>
        /// One answer line: invariant "R" numbers separated by spaces, NaN as "nan".
        /// </summary>
        private static string FormatAnswer(IList<double> values)
        {
            return string.Join(" ", values.Select(value =>
            {
                if (double.IsNaN(value))
                    return "nan";
                if (double.IsPositiveInfinity(value))
                    return "inf";
                if (double.IsNegativeInfinity(value))
                    return "-inf";
                return value.ToString("R", CultureInfo.InvariantCulture);
            }));
        }

        /// <summary>
        /// Finds the file to start. A bare command name (no folder) is left to the system's
        /// search path when <paramref name="allowCommand"/> is true. Where '/' is the separator,
        /// a path written with '\' is also tried with '/'.
        /// </summary>
        private static bool ResolveFile(string path, bool allowCommand, out string resolved)
        {
            resolved = Unquote(path);
            if (string.IsNullOrEmpty(resolved))
                return false;

            var hasFolder = resolved.IndexOf('\\') >= 0 || resolved.IndexOf('/') >= 0;
            if (!hasFolder && allowCommand)
                return true;
            if (File.Exists(resolved))
                return true;

            if (Path.DirectorySeparatorChar == '/' && resolved.IndexOf('\\') >= 0)
            {
                var converted = resolved.Replace('\\', '/');
                if (File.Exists(converted))
                {
                    resolved = converted;
                    return true;
                }
            }
            return false;
        }

        private static string Unquote(string path)
        {
            return (path ?? "").Trim().Trim('"').Trim();
        }

        private static string Quote(string path)
        {
            return path.IndexOf(' ') >= 0 ? "\"" + path + "\"" : path;
        }

        #endregion Private Methods
    }
}
