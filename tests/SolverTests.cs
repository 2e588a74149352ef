/*
 * Runs every solver preset end to end on the example and tries the solver classes and the Python
 * bridge directly. Run sets each OptLoop static it relies on, clears Points and drives
 * RunOptimizationLoopMultiple on a BackgroundWorker, pumping messages until it completes.
 * AssertPoints then checks the count, the bounds and the whole n. ReadStateValues parses the
 * program's state file with regular expressions, and other tests use it to see what the program
 * received. The remaining tests cover limits taken from settings, a solver refusing one objective,
 * a program that cannot be found, error text from the program, and ranks with exclusive
 * hypervolumes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Opossum2_0_Proto_A;
using Opossum2_0_Proto_A.Solvers;
using Xunit;

namespace Opossum.Tests
{
    /// <summary>
    /// The solver presets through OptLoop, the solver classes, IO_Python and the solver stand-in,
    /// on the example's problem: x, y real in [-5, 5], n whole in [0, 10].
    /// </summary>
    public class SolverTests
    {
        /// <summary>
        /// Names must match SolverList's presets exactly; Run looks them up by IndexOf and fails on
        /// -1.
        /// </summary>
        private static readonly string[] SinglePresets =
            { "RBFOpt ( fast and good )", "CMAES ( slow but steady )", "CMAES from start point", "Random Search" };

        private static readonly string[] MultiPresets =
            { "RBFMOpt", "NSGA-II", "Particle Swarm (NSPSO)", "MOEA/D", "Ant Colony (MACO)" };

        /// <summary>
        /// Runs one preset as the optimization window does: OptLoop.RunOptimizationLoopMultiple on a
        /// BackgroundWorker whose progress 0 sets the sliders, recomputes and releases the worker.
        /// With <paramref name="multi"/> the second output f2 is linked as well.
        /// </summary>
        internal static void Run(TestHost host, string preset, bool multi, int limit, bool maximize = false, double? target = null)
        {
            var component = host.Example.Optimizer;
            var f2 = host.Example.Objectives.Params.Output[1].InstanceGuid;
            // Added only if absent, so repeated runs on one host do not link f2 twice.
            if (multi && !component.ObjectiveGuids.Contains(f2))
                component.ObjectiveGuids.Add(f2);
            // The window must exist, since the progress handler sets its GrasshopperStatus.
            component.ShowOptimizationWindow();
            component.SetupGhIO();
            Assert.Equal(multi, component.GhInOut.IsMultiObjective);

            var index = SolverList.GetPresetNames(multi).IndexOf(preset);
            Assert.True(index >= 0, "No preset " + preset);
            OptLoop.PresetIndex = index;
            OptLoop.BolMaximize = maximize;
            OptLoop.BolMaxIter = true;
            OptLoop.MaxIter = limit;
            OptLoop.MaxIterMax = limit;
            OptLoop.BolMaxIterNoProgress = false;
            OptLoop.BolMaxDuration = false;
            OptLoop.BolTargetObjVal = target.HasValue;
            // 0 when no target is given; BolTargetObjVal is false then anyway.
            OptLoop.TargetObjVal = target ?? 0;
            OptLoop.BolRuns = false;
            OptLoop.Runs = 1;
            OptLoop.BolLog = false;
            OptLoop.BolUseExpertSettings = false;
            OptLoop.ExpertSettings = SolverList.GetDefaultExpertSettingsByIndex(multi, index);
            // Cleared so that AssertPoints sees only this run's points.
            component.Points = null;

            var done = false;
            Exception error = null;
            using (var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true })
            {
                worker.DoWork += OptLoop.RunOptimizationLoopMultiple;
                worker.ProgressChanged += (s, e) =>
                {
                    // Only progress 0 is a request to evaluate.
                    if (e.ProgressPercentage != 0) return;
                    try
                    {
                        component.GhInOut.NewSolution((IList<decimal>)e.UserState);
                    }
                    finally
                    {
                        // In finally, so the request is answered even when NewSolution throws.
                        component.OptimizationWindow.GrasshopperStatus = OptimizationWindow.GrasshopperStates.RequestProcessed;
                    }
                };
                worker.RunWorkerCompleted += (s, e) =>
                {
                    error = e.Error;
                    done = true;
                };
                worker.RunWorkerAsync(component);
                // The limit passed is 120; PumpUntil returns once done is set.
                host.PumpUntil(() => done, 120);
            }
            // An exception thrown inside DoWork reaches here through RunWorkerCompleted's Error.
            Assert.Null(error);
        }

        /// <summary>
        /// The points reached the component: as many as the limit, with one value per objective,
        /// inside the slider bounds, n whole, and spread over the bounds rather than the unit cube.
        /// </summary>
        private static void AssertPoints(OptComponent component, string preset, int limit, int objectives)
        {
            Assert.NotNull(component.Points);
            var points = component.Points.ToList();
            Assert.True(limit == points.Count, $"{preset}: {points.Count} points, not {limit}");
            foreach (var point in points)
            {
                var p = point.Key;
                Assert.Equal(3, p.Count);
                Assert.Equal(objectives, point.Value.Count);
                // x and y must lie in [-5, 5] and n in [0, 10]; for a point the message lists its
                // coordinates.
                Assert.True(p[0] >= -5 && p[0] <= 5 && p[1] >= -5 && p[1] <= 5, $"{preset}: {string.Join(" ", p)}");
                // n must also be whole: 3 passes, 3.5 fails.
                Assert.True(p[2] >= 0 && p[2] <= 10 && p[2] == Math.Round(p[2]), $"{preset}: n = {p[2]}");
            }
            // If every coordinate of every point lay in [0, 1], for example (0.3, 0.7, 1), the
            // points would still be in the solver's unit scale rather than in the sliders' bounds.
            Assert.True(points.Any(p => p.Key.Any(v => v < 0 || v > 1)), $"{preset}: all points in [0,1]");
        }

        [Fact]
        public void SingleObjectivePresetsRunToTheirLimit()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                foreach (var preset in SinglePresets)
                {
                    // Read before the run, because each evaluation moves the sliders.
                    var start = host.Example.Sliders.Select(s => s.Slider.Value).ToList();
                    Run(host, preset, false, 6);
                    AssertPoints(component, preset, 6, 1);
                    // CMAES starts from the sliders' values, sent in [0,1] and mapped back.
                    if (preset == "CMAES from start point")
                    {
                        var first = component.Points.First().Key;
                        // The first evaluated point equals the slider values taken before the run,
                        // to 9 digits.
                        for (int i = 0; i < 3; i++)
                            Assert.Equal((double)start[i], (double)first[i], 9);
                    }
                }
            }
        }

        [Fact]
        public void MultiObjectivePresetsRunToTheirLimit()
        {
            using (var host = new TestHost())
            {
                foreach (var preset in MultiPresets)
                {
                    Run(host, preset, true, 6);
                    AssertPoints(host.Example.Optimizer, preset, 6, 2);
                }
                // Minimizing two objectives, the target is a hypervolume still to be reached, so the
                // first evaluation (hypervolume 0) does not stop the run.
                Run(host, MultiPresets[1], true, 6, target: 1e9);
                AssertPoints(host.Example.Optimizer, MultiPresets[1], 6, 2);
            }
        }

        /// <summary>The stand-in's state file: the points and the first objective it was answered.</summary>
        internal static List<double> ReadStateValues(string folder, out List<double[]> points)
        {
            // Reads the state file the program writes in the folder, under the model's name.
            var text = File.ReadAllText(Path.Combine(folder, GrasshopperInOut.ModelName));
            Func<string, double> parse = t => double.Parse(t, NumberStyles.Float, CultureInfo.InvariantCulture);
            // Takes the first "values" array, which has no nested brackets, and parses each entry
            // with the invariant culture; NumberStyles.Float allows the spaces left after the
            // commas.
            var values = Regex.Match(text, @"""values"":\s*\[([^\]]*)\]").Groups[1].Value
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(parse).ToList();
            // The lazy match stops at the first "]]": for "points": [[1, 2], [3, 4]] the group is
            // "[1, 2], [3, 4]", which then gives {1, 2} and {3, 4}.
            points = Regex.Matches(Regex.Match(text, @"""points"":\s*\[(.*?\])\]").Groups[1].Value, @"\[([^\]]*)\]")
                .Cast<Match>().Select(m => m.Groups[1].Value.Split(',').Select(parse).ToArray()).ToList();
            return values;
        }

        [Fact]
        public void MaximizingHandsNegatedValuesToTheProgram()
        {
            using (var host = new TestHost())
            {
                // The RBFOpt preset, maximizing, with a limit of 6.
                Run(host, SinglePresets[0], false, 6, maximize: true);
                var evaluated = host.Example.Optimizer.Points.ToList();
                var received = ReadStateValues(host.Folder, out var points);
                // The last evaluation is answered with NaN (the limit is reached), so it is not saved.
                Assert.Equal(5, received.Count);
                for (int i = 0; i < received.Count; i++)
                {
                    // Maximizing, so each first objective reaches the program negated.
                    Assert.Equal(-evaluated[i].Value[0], received[i], 9);
                    Assert.Equal(evaluated[i].Key.Select(v => (double)v), points[i], new DoubleComparer(1e-9));
                }
                // f1 is a sum of squares, so its negation is never positive; at least one negative
                // entry shows that the sign was flipped.
                Assert.Contains(received, v => v < 0);
            }
        }

        [Fact]
        public void RBFOptTakesItsLimitsFromTheSettings()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                component.SetupGhIO();
                var io = component.GhInOut;
                var solver = new RBFOpt();
                var evaluations = 0;
                // Answers each point's first coordinate for up to 50 evaluations, and NaN after
                // that.
                Func<IList<decimal>, IList<double>> evaluate = p => new List<double> { ++evaluations > 50 ? double.NaN : (double)p[0] };
                Func<string, bool> run = expert =>
                {
                    evaluations = 0;
                    OptLoop.BolUseExpertSettings = expert != null;
                    // Without expert settings the solver's default command line is used.
                    OptLoop.ExpertSettings = expert ?? solver.GetDefaultCommandLineParameters();
                    OptLoop.BolMaxIter = true;
                    // MaxIterMax 3 is the iteration limit passed to the program.
                    OptLoop.MaxIterMax = 3;
                    OptLoop.BolTargetObjVal = false;
                    return solver.RunSolver(io.Variables, evaluate, SinglePresets[0], io.ComponentFolder, io.DocumentPath, io);
                };

                // Without expert settings the iteration limit reaches the program, which stops by itself.
                Assert.True(run(null));
                // Exactly 3: the program stopped at the limit on its own, before any NaN answer.
                Assert.Equal(3, evaluations);

                // Expert settings: max_iterations even after another number, and a signed fractional target.
                var newLine = Environment.NewLine;
                // max_iterations comes after another number, and the target is negative with a
                // fraction.
                Assert.True(run($"--max_evaluations 50{newLine}--max_iterations 4{newLine}--target_objval -2.5"));
                Assert.Equal(4, OptLoop.MaxIter);
                Assert.True(OptLoop.BolTargetObjVal);
                // The target is read into OptLoop with its sign and fraction: -2.5.
                Assert.Equal(-2.5, OptLoop.TargetObjVal);
                // Without max_iterations the limit stays at MaxIterMax.
                Assert.True(run("--do_local_search True"));
                // With no max_iterations given, MaxIter falls back to MaxIterMax, here 3.
                Assert.Equal(3, OptLoop.MaxIter);
            }
        }

        [Fact]
        public void PygmoRefusesOneObjective()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                component.SetupGhIO();
                var io = component.GhInOut;
                var evaluations = 0;
                var started = true;
                // The timer that closes message boxes runs while the condition is evaluated.
                host.PumpUntil(() =>
                {
                    started = new PygmoMOO().RunSolver(io.Variables, p => { evaluations++; return new List<double> { 0 }; },
                        "NSGA-II", io.ComponentFolder, io.DocumentPath, io);
                    return true;
                });
                Assert.False(started);
                // The evaluator is never called with only one objective.
                Assert.Equal(0, evaluations);
                Assert.Contains(host.Messages, m => m.Contains("Pygmo requires more than one objective."));
            }
        }

        [Fact]
        public void MissingProgramCannotBeStarted()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                component.SetupGhIO();
                var io = component.GhInOut;
                var settings = Opossum2_0_Proto_A.Properties.Settings.Default;
                // Settings are shared by the whole process, so the old path is saved here and put
                // back in finally.
                var saved = settings["mopossumPath"];
                try
                {
                    // A path under a folder that does not exist in the fresh host folder.
                    settings["mopossumPath"] = Path.Combine(host.Folder, "missing", "mopossum.py");
                    OptLoop.ExpertSettings = new RBFOpt().GetDefaultCommandLineParameters();
                    OptLoop.BolUseExpertSettings = false;
                    var solver = new RBFOpt();
                    // RunSolver reports failure; the evaluator answers NaN but is never needed.
                    Assert.False(solver.RunSolver(io.Variables, p => new List<double> { double.NaN },
                        SinglePresets[0], io.ComponentFolder, io.DocumentPath, io));
                    Assert.Contains("could not be started", solver.GetErrorMessage());
                    // The error message names the program it could not start.
                    Assert.Contains("mopossum.py", solver.GetErrorMessage());
                }
                finally
                {
                    settings["mopossumPath"] = saved;
                }
            }
        }

        [Fact]
        public void ProgramErrorTextReachesTheSolver()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                component.SetupGhIO();
                var io = component.GhInOut;
                // Raw expert settings for CMAES, not its defaults.
                OptLoop.ExpertSettings = "--initialSigma 0.5";
                var solver = new CMAES(null);
                var evaluations = 0;
                // Lower bound above the upper one: the program rejects --param before any candidate.
                var variables = new List<Variable> { new Variable(5, -5, false) };
                // RunSolver returns true here even though the program rejected its input; the
                // error is read from GetErrorMessage instead.
                Assert.True(solver.RunSolver(variables, p => { evaluations++; return new List<double> { 0 }; },
                    "CMAES ( slow but steady )", io.ComponentFolder, io.DocumentPath, io));
                Assert.Equal(0, evaluations);
                Assert.Contains("Bad bounds in --param", solver.GetErrorMessage());

                // The bridge alone: an unknown method.
                Assert.True(IO_Python.RunPythonSolver(p => new List<double> { 0 }, 1, "NoSuchMethod", io.ComponentFolder, false, null));
                Assert.Contains("Unknown algorithm or method 'NoSuchMethod'", IO_Python.GetPythonErrorMessage());
            }
        }

        [Fact]
        public void ResultAnalysisGivesRanksAndExclusiveHypervolume()
        {
            using (var host = new TestHost())
            {
                // The analysis is given the folder of the assembly holding OptComponent.
                var folder = Path.GetDirectoryName(typeof(OptComponent).Assembly.Location);
                // Minimized: A(0,4), D(2,3) dominated by B, B(1,2), C(3,0); reference point (4,5).
                // Exclusive areas: A [0,1)x[4,5) = 1; B [1,3)x[2,4) less [2,3)x[3,4) = 3;
                // C [3,4)x[0,2) = 2; D none.
                var objectives = new[] { new[] { 0.0, 4 }, new[] { 2.0, 3 }, new[] { 1.0, 2 }, new[] { 3.0, 0 } };
                // When maximizing, the objectives are negated below, yet the same ranks and
                // volumes are expected.
                foreach (var maximize in new[] { false, true })
                {
                    var sign = maximize ? -1 : 1;
                    var points = objectives.Select((o, i) => new KeyValuePair<IList<decimal>, IList<double>>(
                        new List<decimal> { i }, o.Select(v => sign * v).ToList())).ToList();
                    var analysis = new OptResultAnalysis();
                    Assert.True(analysis.GetMOOResultAnalysisResults(points, maximize, folder));
                    // Only D has rank 1, since B at (1, 2) is better than D at (2, 3) in both
                    // objectives.
                    Assert.Equal(new[] { 0, 1, 0, 0 }, analysis.Ranks);
                    // B's square [2,3)x[3,4) is taken out because D also covers it, which leaves 4
                    // - 1 = 3.
                    Assert.Equal(new[] { 1.0, 0, 3, 2 }, analysis.Volumes, new DoubleComparer(1e-9));
                }
            }
        }

        /// <summary>
        /// Tolerance equality for sequence asserts on doubles.
        /// </summary>
        internal sealed class DoubleComparer : IEqualityComparer<double>
        {
            private readonly double _tolerance;
            public DoubleComparer(double tolerance) { _tolerance = tolerance; }
            public bool Equals(double a, double b) => Math.Abs(a - b) <= _tolerance;
            /// <summary>
            /// A constant hash puts every value in one bucket, so Equals alone decides; values
            /// within the tolerance cannot be given hashes that are always equal.
            /// </summary>
            public int GetHashCode(double value) => 0;
        }
    }
}
