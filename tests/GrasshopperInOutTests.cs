/*
 * Tests GrasshopperInOut, which turns the optimizer's linked Guids into solver inputs and talks
 * back to the document. SetInputs, SetOutput and SetSimulators build Variables, the objective
 * count and the simulator list from VariableGuids, ObjectiveGuids and SimulatorGuids. Each returns
 * false when its list is empty or, for simulators, names a missing object. NewSolution writes one
 * value per variable into sliders and gene genes, rounding whole ones, and recomputes;
 * GetObjectiveValues and GetSliderValues then read the results back.
 */
using System;
using System.Linq;
using GalapagosComponents;
using Opossum2_0_Proto_A;
using Xunit;

namespace Opossum.Tests
{
    public class GrasshopperInOutTests
    {
        /// <summary>Adds a gene pool of two whole genes in [0, 4] to the document and links it.</summary>
        private static GalapagosGeneListObject AddGenePool(TestHost host)
        {
            // Decimals 0 makes both genes whole, so each becomes an integer variable with bounds 0
            // and 4.
            var pool = new GalapagosGeneListObject { Minimum = 0, Maximum = 4, Decimals = 0, Count = 2 };
            host.Example.Document.AddObject(pool, false);
            host.Example.Optimizer.VariableGuids.Add(pool.InstanceGuid);
            return pool;
        }

        [Fact]
        public void SetInputsOutputAndSimulators()
        {
            using (var host = new TestHost())
            {
                var ex = host.Example;
                var component = ex.Optimizer;
                var pool = AddGenePool(host);
                // The pool is linked last but the sliders stay first; linking it first changes nothing.
                component.VariableGuids.Remove(pool.InstanceGuid);
                component.VariableGuids.Insert(0, pool.InstanceGuid);
                component.ObjectiveGuids.Add(ex.Objectives.Params.Output[1].InstanceGuid);
                component.SimulatorGuids.Add(ex.Objectives.Params.Input[0].InstanceGuid);
                var io = new GrasshopperInOut(component);

                Assert.True(io.SetInputs());
                // Three slider variables (x and y real, n whole) followed by one variable per
                // gene: five in all.
                Assert.Equal(new[] { false, false, true, true, true }, io.Variables.Select(v => v.Integer));
                Assert.Equal(new decimal[] { -5, -5, 0, 0, 0 }, io.Variables.Select(v => v.LowerB));
                Assert.Equal(new decimal[] { 5, 5, 10, 4, 4 }, io.Variables.Select(v => v.UpperB));
                Assert.True(io.SetOutput());
                // The example's linked output plus f2 makes two objectives.
                Assert.Equal(2, io.ObjectiveN);
                Assert.True(io.IsMultiObjective);
                Assert.True(io.SetSimulators());
                // The simulator linked is an input of the Objectives component, and the list holds
                // that component itself.
                Assert.Same(ex.Objectives, Assert.Single(io.Simulators));

                // A simulator that is not in the document fails; none linked is fine.
                component.SimulatorGuids.Add(Guid.NewGuid());
                // One unknown Guid fails the whole step, even with a valid simulator linked too.
                Assert.False(io.SetSimulators());
                component.SimulatorGuids.Clear();
                Assert.True(io.SetSimulators());
                Assert.Empty(io.Simulators);

                component.ObjectiveGuids.Clear();
                Assert.False(io.SetOutput());
                Assert.Equal(0, io.ObjectiveN);
                component.VariableGuids.Clear();
                Assert.False(io.SetInputs());
                Assert.Empty(io.Variables);
            }
        }

        [Fact]
        public void NewSolutionRecomputesTheObjectives()
        {
            using (var host = new TestHost())
            {
                var pool = AddGenePool(host);
                var io = new GrasshopperInOut(host.Example.Optimizer);
                Assert.True(io.SetInputs());
                Assert.True(io.SetOutput());

                // Values for x, y, n and the two genes; n and the genes are whole, so they are
                // rounded when written.
                io.NewSolution(new[] { 1.5m, -1m, 2.6m, 1.4m, 3.7m });

                // f1 = (x - 1)^2 + (y + 2)^2 + (n - 3)^2 with n = 2.6 rounded to 3.
                Assert.Equal(new[] { 1.25 }, io.GetObjectiveValues());
                Assert.Equal(3m, host.Example.Sliders[2].Slider.Value);
                // Gene values 1.4 and 3.7 are rounded to 1 and 4.
                Assert.Equal(new[] { 1m, 4m }, new[] { pool.GetGeneValue(0), pool.GetGeneValue(1) });
                // Reads back the values as they were set, rounding included, for sliders and genes
                // alike.
                Assert.Equal(new[] { 1.5m, -1m, 3m, 1m, 4m }, io.GetSliderValues());
            }
        }

        [Fact]
        public void SetupGhIONamesTheStepThatFailed()
        {
            using (var host = new TestHost())
            {
                var component = host.Example.Optimizer;

                // ShowError blocks in a modal message box, so SetupGhIO runs from the pumped queue,
                // where TestHost's timer closes the box and keeps its text.
                component.ObjectiveGuids.Clear();
                // BeginInvoke only queues the call; PumpUntil below runs it.
                host.Editor.BeginInvoke(new Action(component.SetupGhIO));
                host.PumpUntil(() => host.Messages.Count == 1);
                Assert.Contains("Getting Objective failed", host.Messages[0]);

                component.VariableGuids.Clear();
                // Both lists are empty now, and the message names Variables, so the variables step
                // is checked before the objective step.
                host.Editor.BeginInvoke(new Action(component.SetupGhIO));
                host.PumpUntil(() => host.Messages.Count == 2);
                Assert.Contains("Getting Variables failed", host.Messages[1]);
            }
        }
    }
}
