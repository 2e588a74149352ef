/*
 * Projects n-dimensional parameter vectors onto a 2D radial plot and then into canvas pixels. The
 * constructor fixes the whole frame from the model: one unit axis per variable spread evenly
 * around the origin, per-variable bounds for normalizing, and a scale and translation taken from
 * the bounding box of the model's own points. MapPoints then runs each input through normalizing,
 * radial combining, scaling and translating, and a Y flip, so new points land in the same frame as
 * the model points.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Node2 = Grasshopper.Kernel.Geometry.Node2;

namespace Opossum2_0_Proto_B
{
    internal class RadialMapping
    {
        private readonly Vector _mapOrigin = new Vector(0,0);
        private readonly Vector[] _axes;
        private readonly bool _normalize;
        private readonly double[] _range;

        public readonly double PixelHeight;
        public readonly double PixelWidth;
        public readonly Node2 PixelCenter;
        
        private readonly double _pixelScale;
        private readonly Vector _pixelTranslation;

        private readonly double[] _lowerBounds;
        private readonly double[] _upperBounds;

        /// <summary>
        /// bolScale fits the data's extent into the pixel box minus offset; without it, one data
        /// unit becomes half the shorter pixel side. Both are then multiplied by zoomFactor.
        /// model.Points must not be empty, since Min and Max throw on an empty sequence.
        /// </summary>
        public RadialMapping(bool radViz, RbfOptModel model, Node2 upperLeftPixel, Node2 lowerRightPixel, bool bolScale, int offset = 20, double zoomFactor = 0.8)
        {
            
            PixelWidth = lowerRightPixel.x - upperLeftPixel.x;
            PixelHeight = lowerRightPixel.y - upperLeftPixel.y;
            PixelCenter = new Node2(upperLeftPixel.x + PixelWidth * 0.5, upperLeftPixel.y + PixelHeight * 0.5);
            int variableN = model.LowerBounds.Length;

            // for RadViz
            _axes = GetRadialVectors(_mapOrigin, variableN);
            _normalize = radViz;

            _lowerBounds = model.LowerBounds;
            _upperBounds = model.UpperBounds;

            _range = new double[variableN];
            for (var i = 0; i < variableN; i++)
                _range[i] = _upperBounds[i] - _lowerBounds[i];

            // get bounding box of all data with axis centre as "_mapOrigin"
            var radialCoordinates = GetRadialCoordinateArray(model.Points);
            var minX = radialCoordinates.Min(vector => vector.X);
            var maxX = radialCoordinates.Max(vector => vector.X);
            var minY = radialCoordinates.Min(vector => vector.Y);
            var maxY = radialCoordinates.Max(vector => vector.Y);

            // With the origin at (0,0), the width is twice the larger distance from the origin to
            // either X extreme, so a box centred on the origin covers every point: minX -0.3 and
            // maxX 0.8 give 0.6 and 1.6, so dataWidth is 1.6.
            var tempW = Math.Abs(_mapOrigin.X - minX) * 2;
            var tempW1 = Math.Abs(_mapOrigin.X + maxX) * 2;
            var dataWidth = tempW > tempW1 ? tempW : tempW1;

            var tempH = Math.Abs(_mapOrigin.Y - minY) * 2;
            var tempH1 = Math.Abs(_mapOrigin.Y + maxY) * 2;
            var dataHeight = tempH > tempH1 ? tempH : tempH1;

            var dataCenter = new Vector((maxX + minX) / 2, (maxY + minY) / 2);

            // Example without bolScale: a 400 by 300 pixel box gives 150, and zoomFactor 0.8 then
            // makes it 120 pixels per data unit.
            _pixelScale = bolScale 
                ? Math.Min((PixelWidth - offset) / dataWidth, (PixelHeight - offset) / dataHeight) 
                : Math.Min(PixelWidth, PixelHeight) / 2;
            
            _pixelScale = _pixelScale * zoomFactor;

            var dataOffset = Vector.Subtract(dataCenter, _mapOrigin);

            // The translation is the pixel centre minus the data centre, which is in data units
            // and is not scaled here.
            _pixelTranslation = Vector.Subtract(new Vector(PixelCenter.x, PixelCenter.y), dataOffset);
        }

        // main mapping method: for every input vector, give corresponding vector in pixel space
        public Node2[] MapPoints(System.Collections.Generic.IEnumerable<double[]> values)
        {
            Debug.WriteLine($@"DV: Mapped Values 0: {values.ElementAt(0).ElementAt(0)}");
            var radCoord = GetRadialCoordinateArray(values);
            Debug.WriteLine($@"DV: Mapped Vecs 0 : {radCoord.ElementAt(0)}");
            var pts = Utilities.ScaleAndTranslateVectorToPointD(radCoord, _pixelScale, _pixelTranslation);
            // Passing twice the centre Y mirrors the points about the pixel box's horizontal
            // middle line, so a larger data Y ends up higher on screen.
            return CorrectY(pts, 2 * PixelCenter.y);
        }

        public Node2 MapPoint(double[] value) => MapPoints(new System.Collections.Generic.List<double[]> { value })[0];

        // necessary because origin in canvas is in top-left corner, not bottom-left; the points are
        // flipped about the pixel area's middle line, so canvasHeight is the top plus the bottom y
        private static Node2[] CorrectY(Node2[] pts, double canvasHeight)
        {
            // Example: box top 100 and height 200 give a centre of 200 and canvasHeight 400, so y
            // 150 becomes 250. Points are replaced in place and the same array is returned.
            for (var j = 0; j < pts.Length; j++)
                pts[j] = new Node2(pts[j].x, canvasHeight - pts[j].y);
            return pts;
        }

        // slices the unit circle into variableN portions of angle 2pi / variableN, each rotated in 2pi/variableN and translated by Origin
        private static Vector[] GetRadialVectors(Vector origin, int varN)
        {
            // Each axis is (0,1) rotated by -2πi/varN, so axis 0 points along +Y; with varN 4 the
            // angles are 0, -90, -180 and -270 degrees.
            var rad = 2 * Math.PI / varN;
            Node2 unitVector = new Node2(0, 1);
            var units = new Vector[varN];
            var output = "";
            for (var i = 0; i < varN; i++)
            {
                units[i] = Vector.Add(origin, Utilities.RotateVector2D(unitVector, -rad * i));
                output += Utilities.RadiansToDegrees(rad * i) + " ";
            }

            return units;
        }

        /// <summary>
        /// Maps each variable to its fraction of the bounds range: lower 2, upper 6 and value 5
        /// give 0.75. Values outside the bounds fall below 0 or above 1, and equal bounds give a
        /// zero range, which in double arithmetic yields infinity or NaN rather than an exception.
        /// </summary>
        private double[] NormalizeVariables(System.Collections.Generic.IList<double> vars)
        {
            var n = vars.Count;

            Trace.Assert(n == _lowerBounds.Length, "Lower bounds don't match number of variables");
            Trace.Assert(n == _upperBounds.Length, "Upper bounds don't match number of variables");

            var normalized = new double[n];

            for (var i = 0; i < n; i++)
                normalized[i] = (vars[i] - _lowerBounds[i]) / _range[i];

            return normalized;
        }

        private Vector[] GetRadialCoordinateArray(System.Collections.Generic.IEnumerable<double[]> pointsNd)
        {
            var pts = pointsNd.ToArray();
            var arr = new Vector[pts.Length];
            Debug.WriteLine($@"DV: radial coords length = {arr.Length}");
            for (var i = 0; i < pts.Length; i++)
                arr[i] = GetRadialCoordinates(pts[i]);
            Debug.WriteLine($@"DV: radial coords 0 = {arr.ElementAt(0)}");
            return arr;
        }

        /// <summary>
        /// Each normalized value scales its own axis and the scaled axes are summed. Example with
        /// four variables normalized to (1, 0, 1, 0): axes 0 and 2 point opposite ways, so the sum
        /// is the origin.
        /// </summary>
        private Vector GetRadialCoordinates(System.Collections.Generic.IList<double> vars)
        {
            Debug.Assert(_axes.Length == vars.Count, "Axes don't match number of variables");
            Debug.WriteLine($@"DV: rad coords val 0 = {vars[0]}");

            var normalized = NormalizeVariables(vars);

            Debug.WriteLine($@"DV: rad normal val 0 = {normalized[0]}");
            var result = new Vector(_mapOrigin.X, _mapOrigin.Y);
            var vectResult = new Vector(_mapOrigin.X, _mapOrigin.Y);
            for (var i = 0; i < normalized.Length; i++)
            {
                vectResult = Vector.Multiply(_axes[i], normalized[i]);
                result = Vector.Add(result, Vector.Multiply(_axes[i], normalized[i]));
            }

            Debug.WriteLine($@"DV: test Vector = {result}");

            // In RadViz mode, dividing by the sum makes the point a weighted average of the axis
            // tips, which keeps it inside their polygon when all values lie in 0..1. A zero sum,
            // with every variable at its lower bound, skips the division and leaves the point at
            // the origin.
            var sum = normalized.Sum();
            if (_normalize && sum > 0)
                result = Vector.Multiply(result, 1 / sum);

            return result;
        }
    }
}
