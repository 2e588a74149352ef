/*
 * Tests that drive the optimization window of the example's optimizer component through its
 * controls and then check the outcome. Each test builds a TestHost in a using block, so the editor
 * and its temporary folder are disposed even when an assertion fails. Open shows the window
 * through the component. RunToEnd clicks start and pumps the UI until start is enabled again and a
 * closed message box has been recorded. The assertions read the component's Points, the static
 * OptProgress state, the window's result lists, and the log files in the host folder.
 */
using System.IO;
using System.Linq;
using Opossum2_0_Proto_A;
using Xunit;

namespace Opossum.Tests
{
    /// <summary>
    /// Issue 5: the optimization window, driven through its own controls. Each test opens the
    /// window itself (the licence check stays closed) and pumps the UI until the run has ended,
    /// which the result box tells.
    /// </summary>
    public class WindowTests
    {
        private static OptimizationWindow Open(TestHost host)
        {
            host.Example.Optimizer.ShowOptimizationWindow();
            // The window is read back from the component, so the test drives the same instance the
            // component runs.
            return host.Example.Optimizer.OptimizationWindow;
        }

        private static void RunToEnd(TestHost host, OptimizationWindow window)
        {
            window.button_start.PerformClick();
            // Start turning disabled confirms the run has begun, so the following wait cannot pass
            // before any work happens.
            Assert.False(window.button_start.Enabled);
            // Both parts are needed: the re-enabled button marks the loop's end, and a recorded
            // message shows that the result box was met and closed.
            host.PumpUntil(() => window.button_start.Enabled && host.Messages.Any());
        }

        [Fact]
        public void SingleObjectiveRunStopsAtMaximumIterations()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                var window = Open(host);
                // With one objective, the preset chosen by default is an RBFOpt entry.
                Assert.StartsWith("RBFOpt", (string)window.comboBox_preset.SelectedItem);
                window.numericUpDown_maxIter.Value = 5;

                RunToEnd(host, window);

                Assert.Equal(5, component.Points.Count());
                Assert.Equal(OptLoopResults.ResultType.MaximumEvals, OptProgress._resultType);
                Assert.Contains(host.Messages, m => m.Contains("Maximum number of iterations (5) reached"));
                // The sliders hold the last point evaluated, not the example's 2, 2, 7.
                var values = host.Example.Sliders.Select(s => s.Slider.Value).ToList();
                var last = component.Points.Last().Key;
                // Each of the three sliders must lie within 0.001 of the last evaluated point,
                // which allows for rounding of slider values.
                Assert.All(Enumerable.Range(0, 3), i => Assert.InRange(values[i] - last[i], -0.001m, 0.001m));
                Assert.NotEqual(new decimal[] { 2, 2, 7 }, values);
            }
        }

        [Fact]
        public void StopEndsTheRunAsStoppedByTheUser()
        {
            using (var host = new TestHost())
            {
                var window = Open(host);
                // The largest iteration limit keeps the run from ending by itself before stop is
                // pressed.
                window.numericUpDown_maxIter.Value = window.numericUpDown_maxIter.Maximum;
                // The count is static: an earlier test's count would end the wait before this run starts.
                OptProgress.Reset();
                window.button_start.PerformClick();
                // At least three iterations have run before stop is pressed, which is what the
                // lower bound further on relies on.
                host.PumpUntil(() => OptProgress._iterations >= 3);

                window.button_stop.PerformClick();
                host.PumpUntil(() => window.button_start.Enabled && host.Messages.Any());

                Assert.Equal(OptLoopResults.ResultType.UserStopped, OptProgress._resultType);
                Assert.Contains(host.Messages, m => m.Contains("stopped by User"));
                Assert.InRange(host.Example.Optimizer.Points.Count(), 3, 1000);
            }
        }

        [Fact]
        public void TwoObjectiveRunListsRanksAndHypervolumeContributions()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                // Adding the second output as an objective makes the run two-objective, which
                // switches the default preset.
                component.ObjectiveGuids.Add(host.Example.Objectives.Params.Output[1].InstanceGuid);
                var window = Open(host);
                Assert.Equal("RBFMOpt", (string)window.comboBox_preset.SelectedItem);
                window.numericUpDown_maxIter.Value = 8;

                RunToEnd(host, window);

                Assert.Equal(8, component.Points.Count());
                Assert.Equal(8, window.MOOresults.Count);
                Assert.Equal(8, window.listView_results.Items.Count);
                Assert.All(window.MOOresults, r => Assert.Equal(2, r.Objectives.Length));
                // Points on the Pareto front (rank 0) carry the hypervolume contributions, and at
                // least one of them is positive.
                Assert.Contains(window.MOOresults, r => r.ParetoRank == 0 && r.Hypervolume > 0);
                Assert.All(window.MOOresults.Where(r => r.ParetoRank > 0), r => Assert.Equal(0, r.Hypervolume));
            }
        }

        [Fact]
        public void RunsWithLogWriteOneLogFilePerRun()
        {
            using (var host = new TestHost())
            {
                var window = Open(host);
                window.numericUpDown_maxIter.Value = 3;
                window.checkBox_runs.Checked = true;
                window.numericUpDown_runs.Value = 2;
                window.checkBox_log.Checked = true;
                // With several runs enabled, the log name "bench" gets a suffix for each run:
                // bench_1.txt and bench_2.txt.
                window.textBox_log.Text = "bench";

                RunToEnd(host, window);

                Assert.Contains(host.Messages, m => m.Contains("Finished 2 runs"));
                foreach (var name in new[] { "bench_1.txt", "bench_2.txt" })
                {
                    var path = Path.Combine(host.Folder, name);
                    Assert.True(File.Exists(path), name + " is missing");
                    // Each log holds three lines, as many as the iterations set per run.
                    Assert.Equal(3, File.ReadAllLines(path).Length);
                }
                Assert.False(File.Exists(Path.Combine(host.Folder, "bench.txt")));
            }
        }
    }
}
