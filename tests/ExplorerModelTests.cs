/*
 * Runs Proto B's explorer models outside WPF on the example's optimizer: OptComponentModel,
 * RbfOptModel with RadialMapping, and Utilities.GetBounds. Each test sets the component's Points
 * directly or fills them by running a solver, then calls UpdateModel before building a model from
 * the component. OptComponentModel is checked for dropping duplicate points, negating minimized
 * values and taking its bounds from the sliders. RbfOptModel is checked against the state file
 * that the solver program left in the component folder, including the failure once that file is
 * gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Geometry;
using Opossum2_0_Proto_A;
using Opossum2_0_Proto_B;
using Xunit;

namespace Opossum.Tests
{
    /// <summary>
    /// Proto B's models outside WPF: OptComponentModel and RbfOptModel on the example's optimizer.
    /// </summary>
    public class ExplorerModelTests
    {
        /// <summary>Makes Write set PointsCount, as VisualizationComponent.UpdateModel does.</summary>
        private static void UpdateModel(OptComponent component)
        {
            // Marks the points as coming from the optimizer before they are written.
            component.resultSerializationStatus = ResultSerializationStatus.ResultObtainedFromOptimizer;
            // SetupGhIO builds the component's GhInOut first, which the RBF model's folder and
            // path are later read from.
            component.SetupGhIO();
            // The chunk is thrown away; only the side effects of Write on the component matter.
            component.Write(new GH_LooseChunk(null));
        }

        [Fact]
        public void ModelDropsDuplicatePointsKeepingValuesAligned()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                // For the point (1, 2, 3), f gives 1 + 20 + 300 = 321.
                Func<decimal[], double> f = p => (double)(p[0] + 10 * p[1] + 100 * p[2]);
                // The first and third keys are equal, so the model should keep three distinct
                // points.
                var keys = new[]
                {
                    new decimal[] { 1, 2, 3 }, new decimal[] { -1.5m, 0.25m, 4 },
                    new decimal[] { 1, 2, 3 }, new decimal[] { 4, -4, 10 }
                };
                component.Points = keys.Select(k => new KeyValuePair<IList<decimal>, IList<double>>(
                    k.ToList(), new List<double> { f(k) })).ToList();
                UpdateModel(component);
                // PointsCount counts every evaluation, duplicates included.
                Assert.Equal(4, component.PointsCount);

                var model = new OptComponentModel(component);
                Assert.True(model.GetModel());
                Assert.Equal(3, model.Points.Count);
                Assert.Equal(3, model.Values.Length);
                // Minimized values are negated, so larger is better; each stays with its point.
                for (int i = 0; i < 3; i++)
                    Assert.Equal(-f(model.Points[i].Select(v => (decimal)v).ToArray()), model.Values[i], 9);
                // With the second (1, 2, 3) dropped, the last key moves up to index 2.
                Assert.Equal(new double[] { 4, -4, 10 }, model.Points[2]);
                // The bounds are the sliders' ranges, x and y in [-5, 5] and n in [0, 10], not the
                // points' extent (x only spans -1.5 to 4 here).
                Assert.Equal(new double[] { -5, -5, 0 }, model.LowerBounds);
                Assert.Equal(new double[] { 5, 5, 10 }, model.UpperBounds);
            }
        }

        [Fact]
        public void BoundsOfEqualValuesAreThatValue()
        {
            // Both directions, with one value and with three equal ones, so a zero-width range
            // gives min and max both equal to that value.
            foreach (var type in new[] { OptimizationType.Minimize, OptimizationType.Maximize })
                foreach (var values in new[] { new List<double> { 2.5 }, new List<double> { 2.5, 2.5, 2.5 } })
                {
                    // For example, the list [2.5, 2.5, 2.5] gives min 2.5 and max 2.5.
                    Utilities.GetBounds(values, type, out var min, out var max);
                    Assert.Equal(2.5, min);
                    Assert.Equal(2.5, max);
                }
        }

        [Fact]
        public void RadialMappingFlipsInsideItsPixelArea()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                // Three points that touch each slider bound; all get the same value 1, so only
                // their positions matter.
                component.Points = new[] { new decimal[] { -5, 0, 0 }, new decimal[] { 5, 5, 10 }, new decimal[] { 0, -5, 4 } }
                    .Select(k => new KeyValuePair<IList<decimal>, IList<double>>(k.ToList(), new List<double> { 1 })).ToList();
                UpdateModel(component);
                var model = new RbfOptModel(component.GhInOut.ComponentFolder, component.GhInOut.DocumentPath, GrasshopperInOut.ModelName);
                Assert.True(model.GetRbfOptCompModel(component));

                // The same area 100 pixels lower puts every point 100 pixels lower.
                var top = new RadialMapping(false, model, new Node2(0, 0), new Node2(400, 400), true).MapPoints(model.Points);
                var lower = new RadialMapping(false, model, new Node2(0, 100), new Node2(400, 500), true).MapPoints(model.Points);
                for (int i = 0; i < top.Length; i++)
                {
                    // x must not change, and y must move by exactly the shift.
                    Assert.Equal(top[i].x, lower[i].x, 9);
                    Assert.Equal(top[i].y + 100, lower[i].y, 9);
                }
            }
        }

        [Fact]
        public void SurrogateReturnsTheSavedValuesAtTheEvaluatedPoints()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;
                // Eight evaluations with the RBFOpt preset, minimizing, so the state file is
                // written by a real run.
                SolverTests.Run(host, "RBFOpt ( fast and good )", false, 8);
                UpdateModel(component);
                var io = component.GhInOut;

                var model = new RbfOptModel(io.ComponentFolder, io.DocumentPath, GrasshopperInOut.ModelName);
                Assert.True(model.GetRbfOptCompModel(component));
                Assert.Equal(8, model.Points.Count);
                // Asks the surrogate for values at the very points it was built from.
                var values = model.GetRbfOptNewValues(model.Points);
                Assert.Equal(model.Points.Count, values.Length);

                // The program saved every evaluation but the last (answered NaN at the limit).
                var saved = SolverTests.ReadStateValues(host.Folder, out var savedPoints);
                // Eight evaluations minus the last one, which was not saved.
                Assert.Equal(7, saved.Count);
                var evaluated = component.Points.ToList();
                for (int i = 0; i < saved.Count; i++)
                {
                    // The saved points match the model's points in order.
                    Assert.Equal(savedPoints[i], model.Points[i], new SolverTests.DoubleComparer(1e-9));
                    // Minimizing, so the program received each first objective unchanged.
                    Assert.Equal(evaluated[i].Value[0], saved[i], 9);
                    // At an evaluated point the surrogate returns that point's saved value, to 6
                    // digits.
                    Assert.Equal(saved[i], values[i], 6);
                }

                // Without the saved state the model cannot run: no values, not those of the previous run.
                File.Delete(Path.Combine(host.Folder, GrasshopperInOut.ModelName));
                double[] failed = null;
                // Pumped, because the failure shows a message box that the host's timer closes;
                // the condition repeats until a result comes back.
                host.PumpUntil(() => (failed = model.GetRbfOptNewValues(model.Points.Take(2))) != null);
                Assert.Equal(2, failed.Length);
                // One NaN per requested point: both are NaN, with none of the earlier run's
                // values.
                Assert.All(failed, v => Assert.True(double.IsNaN(v)));
                Assert.Contains(host.Messages, m => m.Contains("RBFOpt Model not found"));
            }
        }
    }
}
