using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry;
using System.Windows.Media;
using System.Diagnostics;
using Opossum2_0_Proto_A;

namespace Opossum2_0_Proto_B
{
    /// <summary>
    /// A class with utilities.
    /// </summary>
    class Utilities
    {
        /// <summary>
        /// Compile-time switch for all log output; PrintLog, BeginLog and EndLog write only when
        /// this is true.
        /// </summary>
        public const bool printLogFlag = true;
        /// <summary>
        /// Read into a local by PrintLog, which adds the timestamp whatever this holds.
        /// </summary>
        public const bool displayDateFlag = true;

        #region compare methods
        /// <summary>
        /// Rotate a vector.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Vector RotateVector2D(Node2 point, double rad)
        {
            // Standard counter-clockwise rotation about the origin, so rad = π/2 turns (1, 0) into
            // roughly (0, 1). Math.Cos(π/2) is about 6e-17, not 0, so results carry tiny residues.
            double newX = point.x * Math.Cos(rad) - point.y * Math.Sin(rad);
            double newY = point.x * Math.Sin(rad) + point.y * Math.Cos(rad);

            return new Vector(newX, newY);
        }

        /// <summary>
        /// Rotate a vector.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Vector RotateVector2D(Vector point, double rad)
        {
            // Same rotation as the Node2 overload but reads the upper-case Vector members; keep
            // the two overloads in step.
            double newX = point.X * Math.Cos(rad) - point.Y * Math.Sin(rad);
            double newY = point.X * Math.Sin(rad) + point.Y * Math.Cos(rad);

            return new Vector(newX, newY);
        }

        /// <summary>
        /// Compare vector coordinates exactly - first x, then y.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static int CompareVector2DExact(Vector a, Vector b)
        {
            // compare x values
            if (a.X < b.X)
                return -1;
            else if (a.X > b.X)
                return 1;

            // compare y values
            else if (a.Y < b.Y)
                return -1;
            else if (a.Y > b.Y)
                return 1;

            // equal values
            else
                return 0;
        }
        #endregion

        /// <summary>
        /// Scale and transalte vector coordinates to double values.
        /// </summary>
        /// <param name="vecs"></param>
        /// <param name="scale"></param>
        /// <param name="translation"></param>
        /// <returns></returns>
        public static Node2[] ScaleAndTranslateVectorToPointD(Vector[] vecs, double scale, Vector translation)
        {
            // Output has one node per input vector in the same order; an empty array gives an
            // empty result.
            Node2[] nodes = new Node2[vecs.Length];

            for (int i = 0; i < vecs.Length; i++)
            {
                // Scale is applied before translation, so translation stays in output units.
                // Example: (2, 3) with scale 10 and translation (5, 5) gives (25, 35).
                Vector scaledVec = Vector.Multiply(vecs[i], scale);
                Vector translatedVec = Vector.Add(scaledVec, translation);
                nodes[i] = new Node2(translatedVec.X, translatedVec.Y);
            }

            return nodes;
        }

        /// <summary>
        /// Correct the Y values for based on a canvas height.
        /// </summary>
        /// <param name="pts"></param>
        /// <param name="canvasHeight"></param>
        /// <returns></returns>
        public static Node2[] CorrectY(Node2[] pts, int canvasHeight)
        {
            // Flips the y axis in place, so the caller's array is changed and the same instance is
            // returned. Example: height 100 and y 30 gives y 70.
            for (int i = 0; i < pts.Length; i++)
                pts[i] = new Node2(pts[i].x, canvasHeight - pts[i].y);

            return pts;
        }

        /// <summary>
        /// Normalize a double value.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static double NormalizeValue(double val, double min, double max)
        {
            // Maps min to 0 and max to 1, and values outside the range fall outside 0..1. Example:
            // 5 in 0..10 gives 0.5. When min equals max the division gives infinity, or NaN if val
            // also equals min.
            return (val - min) / (max - min);
        }

        /// <summary>
        /// Normalize a double[] values.
        /// </summary>
        /// <param name="vals"></param>
        /// <returns></returns>
        public static double[] NormalizeValues(double[] vals, double[] mins, double[] maxs)
        {
            // mins and maxs are indexed per value, so they need at least vals.Length entries or
            // indexing throws.
            int numOfVals = vals.Length;
            double[] normVals = new double[numOfVals];

            for (int i = 0; i < numOfVals; i++)
            {
                normVals[i] = NormalizeValue(vals[i], mins[i], maxs[i]);
            }

            return normVals;
        }

        /// <summary>
        /// Unnormalize a double value.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static double UnnormalizeValue(double val, double min, double max)
        {
            // Inverse of NormalizeValue for the same min and max. Example: 0.5 in 0..10 gives 5.
            return val * ((max) - (min)) + min;
        }

        /// <summary>
        /// Convert radians to degrees.
        /// </summary>
        /// <param name="radians"></param>
        /// <returns></returns>
        public static double RadiansToDegrees(double radians)
        {
            // Example: π radians gives 180 degrees.
            return 180 / Math.PI * radians;
        }

        /// <summary>
        /// Convert a Node2 to a Point.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static System.Windows.Point Node2ToPoint(Node2 node)
        {
            return new System.Windows.Point(node.x, node.y);
        }

        /// <summary>
        /// Get a list of logical children of a parent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static List<T> GetLogicalChildCollection<T>(object parent) where T : System.Windows.DependencyObject
        {
            List<T> logicalCollection = new List<T>();
            // A parent that is not a DependencyObject reaches the helper as null.
            GetLogicalChildCollection(parent as System.Windows.DependencyObject, logicalCollection);
            return logicalCollection;
        }

        /// <summary>
        /// Get a list of logical children of a parent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="logicalCollection"></param>
        private static void GetLogicalChildCollection<T>(System.Windows.DependencyObject parent, List<T> logicalCollection) where T : System.Windows.DependencyObject
        {
            // Depth-first walk of the logical tree. Children are searched even when they are not
            // T, so matches nested under other element types are still collected, in document
            // order.
            System.Collections.IEnumerable children = System.Windows.LogicalTreeHelper.GetChildren(parent);
            foreach (object child in children)
            {
                if (child is System.Windows.DependencyObject)
                {
                    System.Windows.DependencyObject depChild = child as System.Windows.DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        public static double GetOldScale(double currentScale, double zoom)
        {
            // Reciprocal of the combined scale. Example: current 1.5 with zoom 0.5 gives 0.5. A
            // sum of 0 gives infinity.
            return (1.0 / (currentScale + zoom));
        }

        public static System.Windows.Media.TranslateTransform GetOldTranslateTransform(System.Windows.Media.TranslateTransform tt, double absoluteX, double absoluteY, System.Windows.Point relative)
        {
            System.Windows.Media.TranslateTransform transform = new TranslateTransform();
            // The new offset is the absolute position minus the current translation, minus the
            // relative point.
            transform.X = (-tt.X + absoluteX) - relative.X;
            transform.Y = (-tt.Y + absoluteY) - relative.Y;

            return transform;
        }

        public static System.Windows.Media.ScaleTransform GetOldScaleTransform(double ScaleX, double ScaleY)
        {
            System.Windows.Media.ScaleTransform scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = ScaleX;
            scaleTransform.ScaleY = ScaleY;

            return scaleTransform;
        }

        #region benchmark methods
        /// <summary>
        /// This method prints activity/debug logs to the output window. This can be deactivated before deployment easily with the printLogFlag constant.
        /// </summary>
        /// <param name="msg">This message will be printed to the output window.</param>
        public static void PrintLog(string msg)
        {
            // Copied from the constants, so the timestamp below is built even when nothing is
            // printed.
            bool printLogConst = printLogFlag;
            bool prettyPrintLogConst = displayDateFlag;

            // add time to message
            msg = System.DateTime.Now.ToString() + " " + msg;

            if (printLogConst == true)
            {
                // Debug.WriteLine is conditional on the DEBUG symbol, so release builds print
                // nothing even with the flag set.
                Debug.WriteLine(msg);
            }
        }

        /// <summary>
        /// This method prints the defined message before the performance of the benchmarked task, print the computation time of the task and a separator and decorator.
        /// The initialized stopwatch is passed by reference.
        /// </summary>
        /// <param name="msg">This message will be printed to the output window.</param>
        /// <param name="sw">The stopwatch object that handles measuring the computation time. Inits if it is null.</param>
        public static void BeginLog(string msg, ref Stopwatch sw)
        {
            bool printLogConst = printLogFlag;

            // initialize stowatch
            if (sw == null)
            {
                sw = new Stopwatch();
            }

            // start stopwatch
            if (sw != null)
            {
                // Restart zeroes the elapsed time, so a stopwatch reused across BeginLog calls
                // times only the latest task.
                sw.Restart();
                msg = (msg + System.Environment.NewLine + "Restart stopwatch" + System.Environment.NewLine + " ");
            }

            // print log
            if (printLogConst == true)
            {
                Debug.WriteLine(msg);
            }
        }

        /// <summary>
        /// This method prints the defined message before the performance of the benchmarked task, print the computation time of the task and a separator and decorator.
        /// The initialized stopwatch is passed by reference.
        /// </summary>
        /// <param name="msg">This message is printed after the calculation</param>
        /// <param name="sw">The stopwatch object that handles measuring the computation time. Might be null.</param>
        public static void EndLog(string msg, ref Stopwatch sw)
        {
            bool printLogConst = printLogFlag;

            // stop stopwatch and print result
            if (sw != null)
            {
                // A null stopwatch skips timing, and only the plain message is printed.
                sw.Stop();
                msg = msg + System.Environment.NewLine + "Stop stopwatch " + System.Environment.NewLine + "Elapsed time: " + sw.ElapsedMilliseconds.ToString() + " ms" + System.Environment.NewLine + " ";
            }

            // print log
            if (printLogConst == true)
            {
                Debug.WriteLine(msg);
            }
        }
        #endregion

        /// <summary>
        /// Get the median of the values.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double GetMedian(List<double> values)
        {
            double median = 0;

            // get not null list
            List<double> nonNullVals = new List<double>();
            // NaN entries are dropped before sorting, so they never count toward the middle
            // position.
            values.ForEach(v =>
            {
                if (!double.IsNaN(v))
                    nonNullVals.Add(v);
            });

            nonNullVals.Sort();

            int sizeNonNullVals = nonNullVals.Count;

            Debug.WriteLine(string.Format("MZ Utilities: Non null count => {0}", sizeNonNullVals));

            // With count n, an even n averages the items at n/2-1 and n/2, and an odd n takes the
            // item at (n+1)/2-1. Example: [3, 1, NaN, 2, 4] becomes 1,2,3,4 and gives (2+3)/2 =
            // 2.5. An empty or all-NaN list takes the even branch with index -1, and the list
            // indexer throws ArgumentOutOfRangeException.
            int modulo = sizeNonNullVals % 2;

            switch (modulo)
            {
                case 0:
                    // get the middle two values (generate the average)
                    int index0 = sizeNonNullVals / 2 - 1;
                    int index1 = sizeNonNullVals / 2;

                    median = (nonNullVals[index0] + nonNullVals[index1]) / 2.0;

                    break;
                case 1:
                    // get the middle value
                    int index2 = (sizeNonNullVals + 1) / 2 - 1;
                    median = nonNullVals[index2];

                    break;
                default:
                    break;
            }

            return median;
        }

        /// <summary>
        /// Get bounds based on the OptimizationType. It ignores the concept of outliers.
        /// </summary>
        /// <param name="vals"></param>
        /// <param name="optType"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public static void GetBounds(List<double> vals, OptimizationType optType, out double min, out double max)
        {
            // Sorts the caller's list in place, and the caller keeps that order.
            vals.Sort();
            int numOfVals = vals.Count;

            // split values by median into half sized subsets of the lower and upper half of the values

            List<double> lowerHalfOfVals = new List<double>();
            List<double> upperHalfOfVals = new List<double>();

            double medianOfAllVals = GetMedian(vals);

            for (int i = 0; i < numOfVals; i++)
            {
                // Values equal to the median go to the upper half, so the lower half holds only
                // values strictly below it. Example: 1,2,2,3 has median 2, so the lower half is
                // {1} and the upper half is {2,2,3}.
                if (vals[i] < medianOfAllVals)
                    lowerHalfOfVals.Add(vals[i]);
                else
                    upperHalfOfVals.Add(vals[i]);
            }

            // compute boundaries for outliers

            // The lower half is empty only when all values equal the median, as with a single value.
            double medianLowerHalf = lowerHalfOfVals.Count > 0 ? GetMedian(lowerHalfOfVals) : medianOfAllVals;
            double medianUpperHalf = GetMedian(upperHalfOfVals);

            //  diff
            double diffMid = medianUpperHalf - medianLowerHalf;

            // percentile
            double percentile = (vals.Max() - medianUpperHalf) / 100;

            // min and max non outlier values 
            double upperBound = medianUpperHalf + percentile;
            double lowerBound = medianLowerHalf - diffMid * percentile;

            // If optType matches none of the branches below, both bounds stay NaN.
            min = double.NaN;
            max = double.NaN;

            // we are looking for a maximum
            if (optType == OptimizationType.Maximize)
            {
                // use the observed lowest number, do not use the min bound 
                min = vals.Min();

                // For maximize, only the upper bound is derived; the lower bound is the observed
                // minimum.
                max = upperBound;
            }

            // we are looking for a minimum
            else if (optType == OptimizationType.Minimize)
            {
                // For minimize, only the lower bound is derived; the upper bound is the observed
                // maximum.
                min = lowerBound;

                // use the observed highest number, do not use the max bound 
                max = vals.Max();
            }

            // no direction is known: the observed range
            else if (optType == OptimizationType.Undefined)
            {
                // use the observed lowest number, do not use the min bound 
                min = vals.Min();

                // use the observed highest number, do not use the max bound 
                max = vals.Max();
            }
        }

        /// <summary>
        /// Get the standard deviation from a list of values.
        /// </summary>
        /// <param name="numbers"></param>
        /// <returns></returns>
        public static double GetStandardDeviation(List<double> numbers)
        {
            // Population form, dividing by n and not n-1: sqrt((Σx² - (Σx)²/n) / n). Example: [2,
            // 4] gives sqrt((20 - 36/2) / 2) = 1. An empty list gives 0/0 = NaN. Large values of
            // similar size can cancel and lose precision.
            return Math.Sqrt((numbers.Select(x => Math.Pow(x, 2)).ToList().Sum() - Math.Pow(numbers.Sum(), 2) / numbers.Count) / numbers.Count);
        }
    }
}
