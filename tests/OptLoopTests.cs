/*
 * Tests the optimization loop's static state: best-value tracking and the stop test in
 * OptProgress, and a whole Random Search run through OptLoop.RunOptimizationLoopMultiple with
 * logging. OptLoop and OptProgress are static, so each test resets OptProgress and sets every
 * OptLoop flag it depends on; whatever it leaves stays for any later test in the same process. The
 * run uses a BackgroundWorker the way the optimization window does: progress 0 carries a point to
 * evaluate, and setting GrasshopperStatus to RequestProcessed answers it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Opossum2_0_Proto_A;
using Opossum2_0_Proto_A.Solvers;
using Xunit;

namespace Opossum.Tests
{
    public class OptLoopTests
    {
        /// <summary>Feeds best values through OptProgress and asks EndLoop with only the target set.</summary>
        private static List<bool> StopsAfter(bool maximize, double target, params double[] values)
        {
            // EndLoop reads the direction from OptLoop, while UpdatedBestValue is given it as an
            // argument; both are set from the same value.
            OptLoop.BolMaximize = maximize;
            OptProgress.Reset();
            var stops = new List<bool>();
            foreach (var value in values)
            {
                OptProgress.UpdatedBestValue(value, new List<decimal>(), new List<double> { value }, maximize);
                // Only the fourth flag, the target, is on; the numeric limits are zero and the
                // target is last.
                stops.Add(OptProgress.EndLoop(false, false, false, true, 0, 0, 0, target));
            }
            return stops;
        }

        [Fact]
        public void TargetStopsInTheDirectionOfTheOptimization()
        {
            using (var host = new TestHost())
            {
                // EndLoop asks the loop's component whether it has several objectives.
                host.Example.Optimizer.SetupGhIO();
                // EndLoop asks this static component about objectives, so it must be assigned and
                // set up first.
                OptLoop._component = host.Example.Optimizer;
                // Maximizing: a first value below the target does not stop, reaching it does.
                Assert.Equal(new[] { false, false, true }, StopsAfter(true, 2, -3, 1, 2.5));
                Assert.Equal(OptLoopResults.ResultType.TargetObjVal, OptProgress._resultType);
                // Minimizing (last, so BolMaximize is left false): stops once the best is at or below the target.
                Assert.Equal(new[] { false, false, true }, StopsAfter(false, 1, 5, 3, 0.5));
                Assert.Equal(OptLoopResults.ResultType.TargetObjVal, OptProgress._resultType);
            }
        }

        [Fact]
        public void FirstEvaluationStaysBestWithItsParametersAndObjectives()
        {
            // Minimizing: 1 is best, so the later 3 must not replace it or its parameters and
            // objectives.
            OptProgress.Reset();
            OptProgress.UpdatedBestValue(1, new List<decimal> { 0.5m }, new List<double> { 1 }, false);
            OptProgress.UpdatedBestValue(3, new List<decimal> { 2m }, new List<double> { 3 }, false);
            var result = OptProgress.GetResult();
            Assert.Equal(1, result.Value);
            Assert.Equal(new[] { 0.5m }, result.Parameters);
            Assert.Equal(new[] { 1.0 }, result.Objectives);
        }

        [Fact]
        public void BenchmarkLogHasOneLinePerEvaluation()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                // The window must exist, since the progress handler sets its GrasshopperStatus.
                component.ShowOptimizationWindow();
                component.SetupGhIO();

                // The last single-objective preset is expected to be Random Search; the assert
                // guards that.
                var presets = SolverList.GetPresetNames(false);
                OptLoop.PresetIndex = presets.Count - 1;
                Assert.Equal("Random Search", presets[OptLoop.PresetIndex]);
                OptLoop.ExpertSettings = SolverList.GetDefaultExpertSettingsByIndex(false, OptLoop.PresetIndex);
                OptLoop.BolMaximize = false;
                OptLoop.BolMaxIter = true;
                OptLoop.MaxIter = 5;
                // MaxIterMax is set to the same limit as MaxIter.
                OptLoop.MaxIterMax = 5;
                OptLoop.BolMaxIterNoProgress = false;
                OptLoop.BolMaxDuration = false;
                OptLoop.BolTargetObjVal = false;
                OptLoop.BolLog = true;
                // The log is written to the host folder as LogName plus ".txt".
                OptLoop.LogName = "bench";
                OptLoop.Runs = 1;
                OptLoop.BolRuns = false;

                // What the window does with the worker, without its controls.
                var done = false;
                Exception error = null;
                var ui = Thread.CurrentThread;
                var onUi = true;
                var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                worker.DoWork += OptLoop.RunOptimizationLoopMultiple;
                worker.ProgressChanged += (s, e) =>
                {
                    // BackgroundWorker raises ProgressChanged through the synchronization context
                    // current at RunWorkerAsync. Each call checks it was on the test thread, where
                    // PumpUntil runs the message loop.
                    onUi &= Thread.CurrentThread == ui;
                    // Only progress 0 is a request to evaluate; other percentages are ignored.
                    if (e.ProgressPercentage != 0) return;
                    component.GhInOut.NewSolution((IList<decimal>)e.UserState);
                    // Setting the status answers the request.
                    component.OptimizationWindow.GrasshopperStatus = OptimizationWindow.GrasshopperStates.RequestProcessed;
                };
                worker.RunWorkerCompleted += (s, e) => { error = e.Error; done = true; };
                // The component is the worker's argument, passed on to
                // RunOptimizationLoopMultiple.
                worker.RunWorkerAsync(component);
                host.PumpUntil(() => done);
                Assert.Null(error);
                Assert.True(onUi, "ProgressChanged ran off the UI thread");

                var lines = File.ReadAllLines(Path.Combine(host.Folder, "bench.txt"));
                // Five evaluations, one log line each, with no header.
                Assert.Equal(5, lines.Length);
                Assert.All(lines, l => Assert.StartsWith("test;", l));
                Assert.Equal(5, component.Points.Count());
                // After a run the component marks its points as coming from the optimizer.
                Assert.Equal(ResultSerializationStatus.ResultObtainedFromOptimizer, component.resultSerializationStatus);
                Assert.Empty(host.Messages);
            }
        }
    }
}
