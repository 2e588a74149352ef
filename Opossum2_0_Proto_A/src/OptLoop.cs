/*
 * Drives an optimization on a BackgroundWorker thread through shared static state that the caller
 * fills in before starting the worker with the component as its argument.
 * RunOptimizationLoopMultiple repeats RunOptimizationLoop Runs times and keeps the best result,
 * and each run picks a solver by preset index and hands it EvaluateFunction as its callback. For
 * every candidate the solver passes, EvaluateFunction asks the UI side to recompute the
 * Grasshopper model through ReportProgress with progress 0, waits for the reply, records the
 * point, updates OptProgress and tests the stop criteria. Returning a NaN list tells the solver to
 * stop, and ShowResultsMessageBox reports _bestResult afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Opossum2_0_Proto_A.Solvers;

namespace Opossum2_0_Proto_A
{
    internal static class OptLoop
    {
        /// <summary>
        /// Stop criteria and run options read by EvaluateFunction and the solvers; each Bol flag
        /// switches on its paired value, and RBFOpt.RunSolver overwrites BolMaxIter, MaxIter and
        /// possibly the target fields.
        /// </summary>
        public static bool BolMaximize;
        public static bool BolMaxIter;
        public static int MaxIter;
        public static int MaxIterMax;
        public static bool BolMaxIterNoProgress;
        public static int MaxIterNoProgress;
        public static bool BolMaxDuration;
        public static double MaxDuration;
        public static bool BolTargetObjVal;
        public static double TargetObjVal;
        public static bool BolRuns;
        public static int Runs;
        public static int PresetIndex;
        public static bool BolUseExpertSettings = true;
        public static bool BolRandomize = true;
        public static string ExpertSettings;
        public static bool BolLog;

        /// <summary>
        /// Base log file name; a run may append a suffix, and RunOptimizationLoop writes
        /// FileFolder\LogName.txt when BolLog is set.
        /// </summary>
        public static string LogName;

        /// <summary>
        /// Component passed as the worker argument; every evaluation reads its GhInOut and
        /// OptimizationWindow.
        /// </summary>
        public static OptComponent _component;

        /// <summary>
        /// Completed runs, reported by ShowResultsMessageBox when BolRuns is set.
        /// </summary>
        private static int _finishedRuns = 0;

        public static Stopwatch _stopwatchTotal;

        /// <summary>
        /// Total-stopwatch reading at the last progress report; a new report is sent once more than
        /// _updateInterval has passed since it.
        /// </summary>
        private static double _stopwatchPreviousMilliseconds = 0;

        private static double _updateElapsed = 0.0;

        private static double _updateInterval = 100; // ms

        private static BackgroundWorker _worker;
        private static BenchmarkLog _benchmarkLog;
        private static Stopwatch _stopwatchLoop;
        /// <summary>
        /// Best result across runs; null until the first RunOptimizationLoopMultiple call, so
        /// ShowResultsMessageBox shows nothing before that.
        /// </summary>
        private static OptLoopResults _bestResult = null;
        /// <summary>
        /// Every evaluated point of the current set of runs, parameters to objectives. Keys are new
        /// lists compared by reference, so a repeated parameter set adds another entry instead of
        /// throwing.
        /// </summary>
        public static Dictionary<IList<decimal>, IList<double>> SimulatedPoints = new Dictionary<IList<decimal>, IList<double>>();

        public static void RunOptimizationLoopMultiple(object sender, DoWorkEventArgs e)
        {
            // Force InvariantCulture for all calls from the optimization loop (background thread)
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // Kept so each run can rebuild its log name from the unsuffixed original.
            var origLogName = LogName;

            // Seeded with the worst possible value for the chosen direction, so the first run with
            // a finite value replaces it.
            _bestResult = new OptLoopResults(BolMaximize ? double.NegativeInfinity : double.PositiveInfinity, new List<decimal>(), new List<double>(), 0,
                OptLoopResults.ResultType.Unknown);

            SimulatedPoints.Clear();

            // Must be set before any evaluation, since EvaluateFunction and RecalculateObjectives
            // use _worker directly.
            _worker = sender as BackgroundWorker;
            _component = (OptComponent)e.Argument;

            if (_component is null)
            {
                ErrorMessage.ShowError("Opossum Component not set to an object", true);
                return;
            }

            Debug.WriteLine("Opossum Variables | " + _component.GhInOut.VariablesStr);

            _finishedRuns = 0;
            // With Runs at 0 the loop is skipped and, with no points recorded, the method returns
            // at the check below.
            while (_finishedRuns < Runs)
            {
                if (_worker == null || _worker.CancellationPending)
                    break;
                // With BolLog and BolRuns, run 1 logs to name_1 and run 2 to name_2, each built
                // from the original name.
                if (BolLog)
                    LogName = origLogName;
                if (BolRuns)
                    LogName += $"_{_finishedRuns + 1}";

                OptLoopResults result = RunOptimizationLoop(_worker, PresetIndex);

                // Null means the run was cancelled before the solver started or the solver failed
                // to start, which ends all remaining runs.
                if (result == null)
                    break;

                // Single-objective results compare in the chosen direction; with hypervolume
                // shown, a larger hypervolume also counts as better, even when minimizing.
                if (BolMaximize && result.Value > _bestResult.Value || !BolMaximize && result.Value < _bestResult.Value )
                    _bestResult = result;
                else if (_component.GhInOut.IsMultiObjective && _component.IsHypervolumeDisplayed && result.Value > _bestResult.Value)
                    _bestResult = result;

                // Pause between runs before counting this one as finished.
                Thread.Sleep(1000);
                _finishedRuns++;
            }

            // With no evaluated points the component keeps its previous Points and serialization
            // status.
            if (SimulatedPoints.Count == 0)
                return;
            // Hand the gathered points to the component and mark them as coming from the optimizer
            // rather than from a file.
            _component.Points = SerializationUtility.deepCopyMultipleObjective(SimulatedPoints);
            _component.resultSerializationStatus = ResultSerializationStatus.ResultObtainedFromOptimizer;
            System.Diagnostics.Debug.WriteLine("PJ OptimizationLoop RunOptimizationLoopMultiple result serialization status " + _component.resultSerializationStatus.ToString());

            // Cancellation is requested only after the points are stored.
            _worker?.CancelAsync();
        }

        public static void ShowResultsMessageBox()
        {
            if (_bestResult == null)
                return;

            // A single run shows OptProgress's summary of that run; multiple runs show only the
            // count and the best value across them.
            if (!BolRuns)
                ResultMessage.ShowResult(
                    OptProgress.GetResultString(MaxIter, MaxIterNoProgress, MaxDuration, _component.GhInOut), true);
            else
                ResultMessage.ShowResult($"Finished {_finishedRuns} runs" + Environment.NewLine +
                    $"Overall best value {_bestResult.Value}", true);
        }

        private static OptLoopResults RunOptimizationLoop(BackgroundWorker worker, int presetIndex)
        {
            // OptProgress is shared static state, so it is cleared before each run.
            OptProgress.Reset();

            var variables = _component.GhInOut.Variables;
            Debug.WriteLine($"Parameter String: {variables}");

            foreach (var v in variables)
                Debug.WriteLine("PJ GhInOut.Variables " + v.ToString());

            //start the stopwatch for total runtime and loop runtime.
            _stopwatchTotal = Stopwatch.StartNew();
            _stopwatchLoop = Stopwatch.StartNew();

            _stopwatchTotal.Start();
            _updateElapsed = 0.0;
            // Starting the reference at _updateInterval delays the first progress report until the
            // total exceeds 200 ms (elapsed minus 100 must pass 100).
            _stopwatchPreviousMilliseconds = _updateInterval;

            //return if the user hits stop or escape in the meantime.
            if (worker.CancellationPending)
                return null;

            // Name and solver come from the same flattened preset index, so the name is one of
            // that solver's presets.
            var solverName = SolverList.GetPresetByIndex(_component.GhInOut.IsMultiObjective, presetIndex);
            var solver = SolverList.GetSolverByIndex(_component.GhInOut.IsMultiObjective, PresetIndex, _component.GhInOut.GetNormalizedSliderValues());
            // One log per run, closed on every return path after the solver is called.
            _benchmarkLog = BolLog ? new BenchmarkLog($"{_component.GhInOut.FileFolder}\\{LogName}.txt") : null;

            Debug.WriteLine("Starting Solver " + solverName + "!");
            // EvaluateFunction is the solver's callback; the outcome is read from OptProgress as
            // soon as this returns.
            var started = solver.RunSolver(variables, EvaluateFunction, solverName, _component.GhInOut.ComponentFolder, _component.GhInOut.DocumentPath, _component.GhInOut);
            if (!started)
            {
                ErrorMessage.ShowError("Solver " + solverName + " could not be started!", false);
                _benchmarkLog?.CloseLog();
                return null;
            }

            //give an error if the python file is not found for python solvers
            if (worker.CancellationPending)
                OptProgress._resultType = OptLoopResults.ResultType.UserStopped;
            else if(OptProgress._resultType == OptLoopResults.ResultType.SolverStopped || OptProgress._resultType == OptLoopResults.ResultType.Unknown)
            {
                var message = solver.GetErrorMessage();
                if (!String.IsNullOrEmpty(message))
                    ErrorMessage.ShowError(message,!BolRuns);
            }

            _stopwatchLoop.Stop();
            _stopwatchTotal.Stop();

            var output = OptProgress.GetResult();
            _benchmarkLog?.CloseLog();
            Debug.WriteLine($"Optimization result {output.Type} after {output.Iterations} iterations");
            return output;
        }

        /// <summary>
        /// Solver callback: takes one candidate, evaluates it in Grasshopper and returns the
        /// objectives, or a one-element NaN list that makes the solver stop.
        /// </summary>
        public static IList<double> EvaluateFunction(IList<decimal> parameterIList)
        {
            //check for nulls
            if (parameterIList == null)
            {
                // A null candidate is taken as the solver ending on its own.
                OptProgress._resultType = OptLoopResults.ResultType.SolverStopped;
                return new List<double> { Double.NaN };
            }

            var parameterValues = parameterIList.ToList();
            double hyperVolume = double.NaN;

            // Hypervolume multi-objective solvers put the current hypervolume in front of the
            // parameters: [0.73, 1.0, 2.5] gives hypervolume 0.73 and parameters [1.0, 2.5].
            if(_component.GhInOut.IsMultiObjective && _component.IsHypervolumeDisplayed)
            {
                hyperVolume = Convert.ToDouble(parameterValues[0]);
                parameterValues.RemoveAt(0);
            }

            var variablesStr = Parsing.Decimals2String(parameterValues);
            Debug.WriteLine($"OptLoop EvaluateFunction IsMultiObjectives {_component.GhInOut.IsMultiObjective} HypervolumeDisplayed {_component.IsHypervolumeDisplayed}");

            Debug.WriteLine($"OptLoop EvaluateFunction Hypervolume: {hyperVolume} Variables: {variablesStr}");

            // Time since the last progress report, compared with _updateInterval below.
            _updateElapsed = _stopwatchTotal.ElapsedMilliseconds - _stopwatchPreviousMilliseconds;

            //restart the stopwatch for the optimization loop
            _stopwatchLoop.Reset();
            _stopwatchLoop.Start();

            //recalculate the model
            var objectiveValues = RecalculateObjectives(parameterValues);
            var message = Parsing.Doubles2String(objectiveValues);
            Debug.WriteLine($"OptLoop EvaluateFunction Parameters: {variablesStr} Objectives: {message}");

            // First GH request might fail, since Input seems to get updated only after Second GH request
            if (objectiveValues == null || objectiveValues.Count != _component.GhInOut.ObjectiveN || objectiveValues.Contains(Double.NaN))
            {
                objectiveValues = RecalculateObjectives(parameterValues);
                message = Parsing.Doubles2String(objectiveValues);
                Debug.WriteLine($"OptLoop EvaluateFunction Parameters: {variablesStr} Objectives (Second attempt): {message}");
            }

            //abort if there is a mismatch between the number of objectives
            if (objectiveValues == null || objectiveValues.Count != _component.GhInOut.ObjectiveN || objectiveValues.Contains(Double.NaN))
            {
                // A cancel during recalculation yields the one-element NaN list from
                // RecalculateObjectives, so it is recorded as a user stop rather than shown as an
                // error.
                if (!_worker.CancellationPending)
                {
                    OptProgress._resultType = OptLoopResults.ResultType.OpossumStopped;
                    ErrorMessage.ShowError($"Expected {_component.GhInOut.ObjectiveN} objectives! Parameters {variablesStr} Objectives {message}", true);
                }
                else
                {
                    OptProgress._resultType = OptLoopResults.ResultType.UserStopped;
                }
                return new List<double> { Double.NaN };
            }

            //stop the loop timer when we're finished with the recalculation of the objective value
            _stopwatchLoop.Stop();

            //record the simulated point (this is done regardless of whether a logfile is configured).
            SimulatedPoints.Add(parameterValues, objectiveValues);

            //count the number of iterations
            OptProgress.UpdateIterations();

            //track improvements
            if (_component.GhInOut.IsMultiObjective)
            {
                OptProgress.UpdatedBestValue(hyperVolume, parameterValues, objectiveValues, true);
            }
            else
            {
                OptProgress.UpdatedBestValue(objectiveValues[0], parameterValues, objectiveValues, BolMaximize);
            }

            // Throttles UI updates to one per _updateInterval; this report uses progress 100 with
            // the best values, distinct from the recalculation request's progress 0.
            if (_updateElapsed > _updateInterval)
            {
                _worker.ReportProgress(100, OptProgress._bestValues);
                _updateElapsed = 0.0;
                _stopwatchPreviousMilliseconds = _stopwatchTotal.ElapsedMilliseconds;
            }

            //log benchmark
            _benchmarkLog?.LogLoggerLine(_component.GhInOut.DocumentName, parameterValues, objectiveValues);

            //end the loop if the convergence test detects stabilization
            //also end the loop if the stopwatch total elapses the duration
            //or stop if the current milliseconds have exceeded the milliseconds max.
            //or stop if the user defined value is reached

            var converged = OptProgress.EndLoop(
                    BolMaxDuration, 
                    BolMaxIter,
                    BolMaxIterNoProgress,
                    BolTargetObjVal,
                    MaxDuration,
                    MaxIter,
                    MaxIterNoProgress,
                    TargetObjVal);

            // On convergence a final report is sent and NaN returned so the solver stops.
            if (converged)
            {
                //update everything on last iteration
                _worker.ReportProgress(100, OptProgress._bestValues);
                return new List<double> { Double.NaN };
            }

            //restart the loop stopwatch
            _stopwatchLoop.Reset();
            _stopwatchLoop.Start();

            // Solvers minimize, so maximization negates each objective: 5.0 is returned as -5.0,
            // while the unnegated values are what was recorded and logged.
            if (BolMaximize)
                return objectiveValues.Select(o => -o).ToList();
            else
                return objectiveValues;
        }

        /// <summary>
        /// Hands the parameters to the UI side via ReportProgress with progress 0, spins until
        /// OptimizationWindow sets GrasshopperStatus to RequestProcessed, then reads the objectives
        /// from GhInOut. The status is set to RequestSent before the report so a fast reply cannot
        /// be overwritten.
        /// </summary>
        private static List<double> RecalculateObjectives(IList<decimal> parameters)
        {
            // On cancel the request is skipped; the single NaN fails the count check in
            // EvaluateFunction.
            if (_worker.CancellationPending)
                return new List<double> { double.NaN };
            _component.OptimizationWindow.GrasshopperStatus = OptimizationWindow.GrasshopperStates.RequestSent;
            _worker.ReportProgress(0, parameters);
            while (_component.OptimizationWindow.GrasshopperStatus != OptimizationWindow.GrasshopperStates.RequestProcessed)
            {
            }
            return _component.GhInOut.GetObjectiveValues(null);
        }
    }
}
