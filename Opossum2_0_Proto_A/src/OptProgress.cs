/*
 * Keeps the progress state of an optimization run in static fields, so one run's counters,
 * best-value history and best parameters are shared process-wide. Reset clears it between runs.
 * For each evaluation, UpdateIterations advances the counters and UpdatedBestValue extends the
 * history. EndLoop then checks the stop limits in a fixed order and records the first one hit in
 * _resultType. GetResult and GetResultString package the best value, its parameters and
 * objectives, the iteration count and that stop reason.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opossum2_0_Proto_A
{
    static class OptProgress
    {
        /// <summary>
        /// Total evaluations counted by UpdateIterations; EndLoop compares it with the iteration
        /// limit.
        /// </summary>
        public static int _iterations = 0;
        /// <summary>
        /// Evaluations since the last strict improvement; UpdatedBestValue resets it to 0 and
        /// EndLoop compares it with the no-progress limit.
        /// </summary>
        public static int _iterationsCurrentBest = 0;
        /// <summary>
        /// Running best after each UpdatedBestValue call, one entry per call, so the last entry is
        /// always the best so far.
        /// </summary>
        public static List<double> _bestValues = new List<double>();

        /// <summary>
        /// Clearing _resultType to Unknown matters: a run that ends without EndLoop or another
        /// setter reporting a reason is shown as an unknown stop.
        /// </summary>
        public static void Reset()
        {
            _iterations = 0;
            _iterationsCurrentBest = 0;
            _bestValues.Clear();
            _bestParams = (new List<decimal>());
            _bestObjectives = new List<double>();
            _resultType = OptLoopResults.ResultType.Unknown;
        }
        /// <summary>
        /// Prints the iteration number before incrementing, so the first evaluation logs "Iteration
        /// 0".
        /// </summary>
        public static void UpdateIterations()
        {
            Debug.WriteLine("\nIteration " + _iterations.ToString());
            _iterations++;
            _iterationsCurrentBest++;
        }

        // value keeps the model's sign (bolMaximize: larger is better)
        // objective values, not negated, also passed
        public static void UpdatedBestValue(double objective, IList<decimal> parameters, IList<double> objectives, bool bolMaximize)
        {
            // The first value is taken as best without comparison and without resetting
            // _iterationsCurrentBest.
            if (_bestValues.Count == 0)
            {
                _bestValues.Add(objective);
                _bestParams = parameters;
                _bestObjectives = objectives;
                return;
            }

            // Only a strict improvement counts; a tie re-appends the old best. Example when
            // minimizing with best 5: objective 4 appends 4 and resets the counter, then objective
            // 6 appends 5 again and the counter keeps growing.
            if ((!bolMaximize && objective < _bestValue)
                || (bolMaximize && objective > _bestValue))
            {
                _bestValues.Add(objective);
                _bestParams = parameters;
                _bestObjectives = objectives;
                _iterationsCurrentBest = 0;
            }
            else
                _bestValues.Add(_bestValue);
        }

        /// <summary>
        /// Returns 0 while no value has been recorded, so before the first update both EndLoop and
        /// GetResultString see 0 as the best value.
        /// </summary>
        public static double _bestValue
        {
            get
            {
                if (_bestValues.Count > 0)
                    return _bestValues.Last();
                else
                    return 0;
            }
        }



        // objective values for the current best iteration
        public static IList<decimal> _bestParams;
        /// <summary>
        /// Holds the lists passed to UpdatedBestValue for the current best, not new lists.
        /// </summary>
        public static IList<double> _bestObjectives;
        public static OptLoopResults.ResultType _resultType;

        /// <summary>
        /// The first limit found in the order time, iterations, no progress decides the stop
        /// reason. Example: with maxIter 100 the loop ends once _iterations reaches 100, unless the
        /// time limit is already hit.
        /// </summary>
        public static bool EndLoop(bool bolMaxDuration,
            bool bolMaxIter,
            bool bolMaxIterNoProgress,
            double maxDuration,
            int maxIter,
            int maxIterNoProgress)
        {
            // duration
            if (bolMaxDuration && OptLoop._stopwatchTotal.Elapsed.TotalSeconds >= maxDuration)
            {
                _resultType = OptLoopResults.ResultType.MaximumTime;
                Debug.WriteLine("Optimization stopped: Maximum Time");
                return true;
            }

            // num of iterations
            if (bolMaxIter && _iterations >= maxIter)
            {
                _resultType = OptLoopResults.ResultType.MaximumEvals;
                Debug.WriteLine("Optimization stopped: Maximum Evals");
                return true;
            }

            // no improvement
            if (bolMaxIterNoProgress && _iterationsCurrentBest >= maxIterNoProgress)
            {
                _resultType = OptLoopResults.ResultType.NoImprovement;
                Debug.WriteLine("Optimization stopped: No improvement");
                return true;
            }

            return false;
        }
        /// <summary>
        /// Same checks as the shorter overload, plus a target objective check made last.
        /// </summary>
        public static bool EndLoop(bool bolMaxDuration,
            bool bolMaxIter,
            bool bolMaxIterNoProgress,
            bool bolTargetObjValue,
            double maxDuration,
            int maxIter,
            int maxIterNoProgress,
            double targetObjValue)
        {
            // duration
            if (bolMaxDuration && OptLoop._stopwatchTotal.Elapsed.TotalSeconds >= maxDuration)
            {
                _resultType = OptLoopResults.ResultType.MaximumTime;
                Debug.WriteLine("Optimization stopped: Maximum Time");
                return true;
            }

            // num of iterations
            if (bolMaxIter && _iterations >= maxIter)
            {
                _resultType = OptLoopResults.ResultType.MaximumEvals;
                Debug.WriteLine("Optimization stopped: Maximum Evals");
                return true;
            }

            // no improvement
            if (bolMaxIterNoProgress && _iterationsCurrentBest >= maxIterNoProgress)
            {
                _resultType = OptLoopResults.ResultType.NoImprovement;
                Debug.WriteLine("Optimization stopped: No improvement");
                return true;
            }

            // target objective, reached from below when maximizing or for the hypervolume of several
            // objectives (best values keep the model's sign)
            if (bolTargetObjValue && (OptLoop.BolMaximize || OptLoop._component.GhInOut.IsMultiObjective ? _bestValue >= targetObjValue : _bestValue <= targetObjValue))
            {
                // The ternary binds after ||, so the test is >= when maximizing or with several
                // objectives, and <= otherwise. Example: minimizing with target 2.0, a best of 1.8
                // stops the loop.
                _resultType = OptLoopResults.ResultType.TargetObjVal;
                Debug.WriteLine("Optimization stopped: Target Objective reached");
                return true;
            }

            return false;
        }
        /// <summary>
        /// Reads the static state as it stands, so it should follow the run's final EndLoop or stop
        /// reason.
        /// </summary>
        public static OptLoopResults GetResult()
        {
            return new OptLoopResults(_bestValue, _bestParams, _bestObjectives, _iterations, _resultType);
        }
        public static string GetResultString(int maxIter,
            int maxIterNoProgress,
            double maxDuration,
            GrasshopperInOut input_GhIo)
        {
            string str;

            switch (_resultType)
            {
                case OptLoopResults.ResultType.UserStopped:
                    str = "Optimization stopped by User";
                    break;

                case OptLoopResults.ResultType.OpossumStopped:
                    str = "Optimization stopped by Opossum";
                    break;

                case OptLoopResults.ResultType.SolverStopped:
                    str = $"Optimization stopped by RBFOpt library after {_iterations} iterations";
                    break;

                case OptLoopResults.ResultType.NoImprovement:
                    str = $"No improvement after ({maxIterNoProgress}) iterations";
                    break;

                case OptLoopResults.ResultType.MaximumEvals:
                    str = $"Maximum number of iterations ({maxIter}) reached";
                    break;

                case OptLoopResults.ResultType.MaximumTime:
                    str = $"Maximum number of seconds ({maxDuration}) reached";
                    break;

                case OptLoopResults.ResultType.TargetObjVal:
                    str = $"Target Objective Value reached";
                    break;

                case OptLoopResults.ResultType.Unknown:
                    str = "Optimization stopped for an unknown reason";
                    break;

                default:
                    str = "Optimization stopped for an unknown reason";
                    break;
            }



            // For several objectives with hypervolume display on, the best value is labelled as
            // hypervolume; otherwise it is labelled as best value.
            if (input_GhIo.IsMultiObjective && input_GhIo.Component.IsHypervolumeDisplayed)
            {
                return str + Environment.NewLine + $"Hypervolume: {_bestValue}";
            } 
            else
            {
                return str + Environment.NewLine + $"Best Value: {_bestValue}";
            }
        }


    }
}
