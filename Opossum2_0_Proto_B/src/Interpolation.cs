/*
 * Fills in values between known samples, either inside a triangle of three vertices or inside a
 * rectangle of four canvas pixels. The triangle helpers take three vertices and one value or
 * parameter array per vertex, in the same order. They use either barycentric weights or the plane
 * through the three (x, y, value) points. The bilinear path walks every integer canvas position
 * between the corner pixels and interpolates the scalar value, plus each parameter when all four
 * corners carry parameters. It then clamps the value to the color scale and colors the new pixel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media;
using Grasshopper.Kernel.Geometry;
using Visualization;

namespace Opossum2_0_Proto_B
{
    public static class Interpolation
    {
        /// <summary>
        /// Solves pt = u*A + v*B + w*C from the products of the edge vectors v0, v1 and v2, so u +
        /// v + w is 1 by construction. For A(0,0), B(1,0), C(0,1) and pt (0.25,0.25) the weights
        /// are 0.5, 0.25 and 0.25. Collinear vertices make den zero and the weights non-finite.
        /// </summary>
        public static double[]
            BarycentricCoordinates(Node2 pt,
                IList<Node2> ptsAbc)
        {
            var v0 = ptsAbc[1] - ptsAbc[0];
            var v1 = ptsAbc[2] - ptsAbc[0];
            var v2 = pt - ptsAbc[0];
            var d00 = v0.Multiply(v0);
            var d01 = v0.Multiply(v1);
            var d11 = v1.Multiply(v1);
            var d20 = v2.Multiply(v0);
            var d21 = v2.Multiply(v1);
            var den = d00 * d11 - d01 * d01;
            var v = (d11 * d20 - d01 * d21) / den;
            var w = (d00 * d21 - d01 * d20) / den;
            var u = 1.0 - v - w;
            return new[] { u, v, w };
        }

        /// <summary>
        /// Treats each vertex as a 3D point (x, y, value) and returns the height of that plane
        /// above pt. For A(0,0,0), B(1,0,10) and C(0,1,20), a=-10, b=-20, c=1 and d=0, so pt
        /// (0.5,0.5) gives 15. If the vertices are collinear in x and y, c is zero and the result
        /// is not finite.
        /// </summary>
        private static double
            PlaneIntersection(Node2 pt,
                IList<Node2> ptsAbc,
                IList<double> values)
        {
            var v0Abc = new[]
            {
                ptsAbc[1].x - ptsAbc[0].x,
                ptsAbc[1].y - ptsAbc[0].y,
                values[1] - values[0]
            };
            var v1Abc = new[]
            {
                ptsAbc[2].x - ptsAbc[0].x,
                ptsAbc[2].y - ptsAbc[0].y,
                values[2] - values[0]
            };
            // The cross product of the two edges is the plane normal (a, b, c); d then fixes the
            // plane through vertex A.
            var a = v0Abc[1] * v1Abc[2] - v0Abc[2] * v1Abc[1];
            var b = v0Abc[2] * v1Abc[0] - v0Abc[0] * v1Abc[2];
            var c = v0Abc[0] * v1Abc[1] - v0Abc[1] * v1Abc[0];
            var d = a * ptsAbc[0].x + b * ptsAbc[0].y + c * values[0];
            return (d - a * pt.x - b * pt.y) / c;
        }

        /// <summary>
        /// Fits a separate plane for each channel. Each result is cast to byte, so the fractional
        /// part is dropped.
        /// </summary>
        private static Color
            GetPointColorLinear(Node2 point,
                IList<Node2> points,
                IDictionary<Node2, Color> vertexColors)
        {
            //get color of vertices
            var color_1 = vertexColors[points[0]];
            var color_2 = vertexColors[points[1]];
            var color_3 = vertexColors[points[2]];
            //seperate values of each of the colors
            var r_value = new double[] { color_1.R, color_2.R, color_3.R };
            // Each array lists the three vertex colors in the order of points, which the plane fit
            // relies on.
            var b_value = new double[] { color_1.B, color_2.B, color_3.B };
            var g_value = new double[] { color_1.G, color_2.G, color_3.G };
            var a_value = new double[] { color_1.A, color_2.A, color_3.A };
            //get new color according to position
            var r = PlaneIntersection(point, points, r_value);
            var b = PlaneIntersection(point, points, b_value);
            var g = PlaneIntersection(point, points, g_value);
            var a = PlaneIntersection(point, points, a_value);
            return new Color { R = (byte)r, G = (byte)g, B = (byte)b, A = (byte)a };
        }

        /// <summary>
        /// Blends index i of the three parameter arrays with the same weights. The length comes
        /// from the first array, so the other two need at least that many entries.
        /// </summary>
        public static double[]
            InterpolateParametersBarycentric(Node2 point,
                IList<Node2> ptsAbc,
                IList<double[]> parameters)
        {
            //get coordinates within a barycentric coordinate system (a triangle)
            var bas = BarycentricCoordinates(point, ptsAbc);
            //cache amount of parameters
            var n = parameters[0].Length;
            //define an array for the parameter values of this particular point
            var parameter = new double[n];
            //define a value for every parameter
            for (var i = 0; i < n; i++)
                parameter[i] = parameters[0][i] * bas[0] + parameters[1][i] * bas[1] + parameters[2][i] * bas[2];
            return parameter;
        }

        public static double
            InterpolateValuesBarycentric(Node2 point,
                IList<Node2> ptsAbc,
                double[] values)
        {
            // For values 0, 10 and 20 and weights 0.5, 0.25 and 0.25, the result is 7.5.
            var bas = BarycentricCoordinates(point, ptsAbc);
            //get new value
            return values[0] * bas[0] + values[1] * bas[1] + values[2] * bas[2];
        }

        /// <summary>
        /// Fits one plane for each parameter index. For a non-degenerate triangle this matches the
        /// barycentric result, because both reproduce the same linear function.
        /// </summary>
        public static double[]
            InterpolateParametersPlaneIntersection(Node2 point,
                IList<Node2> points,
                IList<double[]> parameters)
        {
            //cache amount of parameters
            var n = parameters[0].Length;
            //define an array for the parameter values of this particular point
            var parameter = new double[n];
            for (var i = 0; i < n; i++)
            {
                //get values of parameter at triangle-vertices
                var pars = new[] { parameters[0][i], parameters[1][i], parameters[2][i] };
                parameter[i] = PlaneIntersection(point, points, pars);
            }

            return parameter;
        }

        /// <summary>
        ///     Interpolates all pixels within an area of four pixels.
        /// </summary>
        public static IEnumerable<MainWindow.PixelInfo>
            BilinearlyInterpolatePixels(MainWindow.PixelInfo pixel11,
                MainWindow.PixelInfo pixel21,
                MainWindow.PixelInfo pixel12,
                MainWindow.PixelInfo pixel22, MainWindow.ColorScale scale)
        {
            // The x range comes from pixel11 and pixel21, and the y range from pixel11 and
            // pixel12; the position of pixel22 is not read. Both loops include their end points,
            // so the corner pixels are emitted again with recomputed values.
            var x1 = pixel11.CanvasPosition.x;
            var x2 = pixel21.CanvasPosition.x;
            var y1 = pixel11.CanvasPosition.y;
            var y2 = pixel12.CanvasPosition.y;
            var output = new List<MainWindow.PixelInfo>();
            for (var j = y1; j <= y2; j++)
                for (var i = x1; i <= x2; i++)
                {
                    var val = BilinearlyInterpolateDouble(i, j, x1, x2, y1, y2, pixel11.Value, pixel21.Value,
                        pixel12.Value,
                        pixel22.Value);
                    // Clamping keeps the value inside the scale before the color lookup. The
                    // assert runs only in debug builds.
                    val = Math.Max(Math.Min(scale.Max, val), scale.Min);
                    Debug.Assert(val >= scale.Min && val <= scale.Max,
                        $"Value {val}");
                    // Parameters stay null unless all four corners have an array.
                    double[] parameters = null;
                    if (pixel11.Parameters != null &&
                        pixel21.Parameters != null &&
                        pixel12.Parameters != null &&
                        pixel22.Parameters != null)
                        parameters = BilinearlyInterpolateDoubleArray(i, j, x1, x2, y1, y2, pixel11.Parameters,
                            pixel21.Parameters, pixel12.Parameters,
                            pixel22.Parameters);

                    output.Add(new MainWindow.PixelInfo(parameters,
                        val,
                        new Node2(i, j), ColorPalettes.GetScaledColor(val, scale)));
                }

            return output;
        }

        /// <summary>
        ///     Interpolates double within the area of four double values.
        ///     https://en.wikipedia.org/wiki/Bilinear_interpolation#/media/File:BilinearInterpolation.svg
        ///     (q11 and q21 are swapped left-to-right, q12 and q22 are swapped upside-down, compared to the variables and image
        ///     given in Wikipedia.)
        /// </summary>
        private static double
            BilinearlyInterpolateDouble(double x,
                double y,
                double x1,
                double x2,
                double y1,
                double y2,
                double val11,
                double val21,
                double val12,
                double val22)
        {
            // Each corner value is weighted by the area of the sub-rectangle opposite it. With
            // corners 0..2 in x and y, corner values 0, 2, 4 and 6 give 3 at (1,1). Equal x1 and
            // x2, or equal y1 and y2, divide by zero.
            var num = 1 / ((x2 - x1) * (y2 - y1));
            return num * (val11 * (x2 - x) * (y2 - y) + val21 * (x - x1) * (y2 - y) + val12 * (x2 - x) * (y - y1) +
                          val22 * (x - x1) * (y - y1));
        }

        /// <summary>
        ///     Interpolates double within the area of four double values.
        ///     https://en.wikipedia.org/wiki/Bilinear_interpolation#/media/File:BilinearInterpolation.svg
        ///     (q11 and q21 are swapped left-to-right, q12 and q22 are swapped upside-down, compared to the variables and image
        ///     given in Wikipedia.)
        /// </summary>
        private static double[]
            BilinearlyInterpolateDoubleArray(double x,
                double y,
                double x1,
                double x2,
                double y1,
                double y2,
                IList<double> vals11,
                IList<double> vals21,
                IList<double> vals12,
                IList<double> vals22)
        {
            // The length comes from vals11, so the other three lists need at least that many
            // entries.
            var n = vals11.Count;
            var vals = new double[n];
            for (var i = 0; i < n; i++) vals[i] = BilinearlyInterpolateDouble(x, y, x1, x2, y1, y2, vals11[i], vals21[i], vals12[i], vals22[i]);

            return vals;
        }
    }
}
