using System.Collections.Generic;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// The outcome of one optimization run: the best value with its parameters and objectives,
    /// the number of evaluations and why the run ended.
    /// </summary>
    public class OptLoopResults
    {
        public enum ResultType
        {
            UserStopped,
            OpossumStopped,
            SolverStopped,
            NoImprovement,
            MaximumEvals,
            MaximumTime,
            TargetObjVal,
            Unknown
        }

        public readonly double Value;
        public readonly IList<decimal> Parameters;
        public readonly IList<double> Objectives;
        public readonly int Iterations;
        public readonly ResultType Type;

        public OptLoopResults(double value, IList<decimal> parameters, IList<double> objectives, int iterations, ResultType type)
        {
            Value = value;
            Parameters = parameters;
            Objectives = objectives;
            Iterations = iterations;
            Type = type;
        }
    }
}
