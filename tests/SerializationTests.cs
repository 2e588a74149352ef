/*
 * Round-trips the optimizer through a GH_LooseChunk: WriteAndRead links a simulator, sets Maximize
 * and points, writes, reads into a new OptComponent and compares links, type, status and points.
 * The tests vary the points: one objective, a culture with a decimal comma, and two objectives.
 * The last two asserts check NumberOfObjectives and IsHypervolumeDisplayed on the read copy.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using GH_IO.Serialization;
using Opossum2_0_Proto_A;
using Xunit;

namespace Opossum.Tests
{
    public class SerializationTests
    {
        /// <summary>Gives the example's optimizer points as after a run, writes it and reads it into a new component.</summary>
        private static OptComponent WriteAndRead(TestHost host, Dictionary<IList<decimal>, IList<double>> points)
        {
            var component = host.Example.Optimizer;
            // A simulator link is added so that SimulatorGuids is not empty and its round trip is
            // checked too.
            component.SimulatorGuids.Add(host.Example.Objectives.Params.Input[0].InstanceGuid);
            // Maximize is not the default value, so reading it back shows that the type was
            // actually stored.
            component.optimizationType = OptimizationType.Maximize;
            component.SetupGhIO();
            component.Points = points;
            // The read copy reports ResultLoadedFromFile instead.
            component.resultSerializationStatus = ResultSerializationStatus.ResultObtainedFromOptimizer;

            var chunk = new GH_LooseChunk("test");
            Assert.True(component.Write(chunk));
            // A new component outside the document; Read fills it only from the chunk.
            var read = new OptComponent();
            Assert.True(read.Read(chunk));

            // No message may be shown during write or read.
            Assert.Empty(host.Messages);
            Assert.Equal(component.VariableGuids, read.VariableGuids);
            Assert.Equal(component.ObjectiveGuids, read.ObjectiveGuids);
            Assert.Equal(component.SimulatorGuids, read.SimulatorGuids);
            Assert.Equal(OptimizationType.Maximize, read.optimizationType);
            Assert.Equal(ResultSerializationStatus.ResultLoadedFromFile, read.resultSerializationStatus);
            // Keys and values come back in the dictionary's order.
            Assert.Equal(points.Keys, read.Points.Select(p => p.Key));
            Assert.Equal(points.Values, read.Points.Select(p => p.Value));
            return read;
        }

        [Fact]
        public void SingleObjectivePointsSurviveWriteAndRead()
        {
            using (var host = new TestHost())
            {
                var read = WriteAndRead(host, new Dictionary<IList<decimal>, IList<double>>
                {
                    { new List<decimal> { 1.5m, -2m, 3m }, new List<double> { 0.25 } },
                    { new List<decimal> { 0.125m, 4m, 7m }, new List<double> { 52.765625 } },
                });
                Assert.Equal(1, read.NumberOfObjectives);
                // One objective, so no hypervolume is shown.
                Assert.False(read.IsHypervolumeDisplayed);
            }
        }

        [Fact]
        public void PointsSurviveWriteAndReadUnderADecimalCommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as its decimal separator, so 1.5, -2.25 and 0.25 only come
                // back right if writing and reading both ignore the current culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                using (var host = new TestHost())
                    WriteAndRead(host, new Dictionary<IList<decimal>, IList<double>>
                    {
                        { new List<decimal> { 1.5m, -2.25m, 3m }, new List<double> { 0.25 } },
                    });
            }
            finally
            {
                // Restored in finally so that the culture does not leak into other tests on this
                // thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MultiObjectivePointsSurviveWriteAndRead()
        {
            using (var host = new TestHost())
            {
                host.Example.Optimizer.ObjectiveGuids.Add(host.Example.Objectives.Params.Output[1].InstanceGuid);
                var read = WriteAndRead(host, new Dictionary<IList<decimal>, IList<double>>
                {
                    { new List<decimal> { 1.5m, -2m, 3m }, new List<double> { 0.25, 9.25 } },
                    { new List<decimal> { -1m, 0m, 0m }, new List<double> { 17, 0 } },
                    { new List<decimal> { 0.5m, -1m, 1m }, new List<double> { 5.25, 4.25 } },
                });
                Assert.Equal(2, read.NumberOfObjectives);
                // With two objectives the read copy shows the hypervolume.
                Assert.True(read.IsHypervolumeDisplayed);
            }
        }
    }
}
