using System;
using Grasshopper.Kernel.Geometry;

namespace Opossum2_0_Proto_B
{
    public partial class MainWindow
    {
        /// <summary>
        /// PixelInfo Datastructure handling parameters, value, canvasposition and color of pixels.
        /// </summary>
        public struct PixelInfo
        {
            #region Properties

            /// <summary>
            /// Optimizaiton Variables of Model
            /// </summary>
            public readonly double[] Parameters;

            /// <summary>
            /// Optimization Value of Model
            /// </summary>
            public double Value;

            /// <summary>
            /// Position on 2D Canvas
            /// </summary>
            public readonly Node2 CanvasPosition;

            /// <summary>
            /// Color attribute of pixel
            /// </summary>
            public readonly System.Windows.Media.Color? Color;

            #endregion

            #region Methods

            /// <summary>
            /// Custom PixelInfo constructor
            /// </summary>
            /// <param name="parameters">Array of double parameters</param>
            /// <param name="value">Value of optimization</param>
            /// <param name="position">position of point at canvas</param>
            /// <param name="color">color of pixel</param>
            public PixelInfo(double[] parameters, double value, Node2 position, System.Windows.Media.Color? color)
            {
                // Parameters holds the caller's array reference, so changes the caller makes to
                // that array later show up in this pixel.
                Parameters = parameters;
                Value = value;
                CanvasPosition = position;
                Color = color;
            }

            /// <summary>
            /// Custom PixelInfo constructor
            /// </summary>
            /// <param name="parameters">Array of double parameters</param>
            /// <param name="value">Value of optimization</param>
            public PixelInfo(double[] parameters, double value) : this()
            {
                // Chains to this() so that CanvasPosition becomes the default Node2 and Color
                // becomes null, which marks the pixel as uncoloured.
                Parameters = parameters;
                Value = value;
            }

            /// <summary>
            /// Overwrite Override
            /// </summary>
            /// <returns>returns value : color as string</returns>
            public override string ToString()
            {
                // A null Color is printed as the word "null" rather than as an empty string, so
                // uncoloured pixels stay visible in debug output.
                string color = Color?.ToString() ?? "null";

                return string.Format("Value : {0} Color: {1}", Value, color);
            }

            #endregion
        }

        /// <summary>
        /// ColorScale of Value Range and Palette
        /// </summary>
        public struct ColorScale
        {
            /// <summary>
            /// Min display value
            /// </summary>
            public double Min;

            /// <summary>
            /// Max display value
            /// </summary>
            public double Max;

            /// <summary>
            /// Log range of the colorscale, Double.Nan will result in a linear scale
            /// </summary>
            public double LogWidth;

            /// <summary>
            /// Color Palette to use
            /// </summary>
            public Visualization.ColorPalettes.Palettes Palette;
        }
    }
}
