using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Opossum2_0_Proto_B
{
    /// <summary>
    /// Matrix that allows to calculate 2D "slices" according to the number of variables.
    /// </summary>
    internal class ContourMatrix
    {
        private readonly int _varN;
        private readonly double[] _lowerB;
        private readonly double[] _upperB;
        private readonly double[] _range;

        public ContourMatrix(double[] lowerB, double[] upperB)
        {
            _varN = lowerB.Length;
            _lowerB = lowerB;
            _upperB = upperB;

            //Calculate single range of variables
            _range = new double[_varN];
            for (int i = 0; i < _varN; i++) _range[i] = _upperB[i] - _lowerB[i];
        }

        /// <summary>
        /// Builds the parameter sets for a varN × varN grid of plots in row-major order; GetPlots
        /// consumes values in the same order and counts, so the two must stay in step.
        /// </summary>
        public List<double[]> GetPlotParams(int maxSize, int edge, double[] baseParams)
        {
            //Calculate grid size
            int plotSize = maxSize / _varN;

            //Holds the variable collections in a single list that is later queried for the mass interpolation.
            List<double[]> paramSets = new List<double[]>();

            //Create plots for each combination of axes
            for (int row = 0; row < _varN; row++)
            {
                for (int column = 0; column < _varN; column++)
                {
                    //Check if it's the diagonal; if so propagate 1D values
                    paramSets.AddRange(row.Equals(column)
                        //Get 1D cross-sections
                        ? Get1DParams(plotSize, edge, row, baseParams)
                        //Get 2D cross sections
                        : Get2DParams(plotSize, edge, column, row, baseParams));
                }
            }

            return paramSets;
        }

        private IEnumerable<double[]> Get2DParams(int size, int edge, int dim1, int dim2, double[] baseParams)
        {
            //Calculate single steps
            double stepSize1 = _range[dim1] / (size - edge * 2 - 1);
            double stepSize2 = _range[dim2] / (size - edge * 2 - 1);

            List<double[]> varCollection = new List<double[]>();

            //Create each variable
            for (int slotIndexRow = edge; slotIndexRow < size - edge; slotIndexRow++)
            {
                for (int slotIndexColumn = edge; slotIndexColumn < size - edge; slotIndexColumn++)
                {
                    //Copy base vars, than overwrite the selected ones
                    double[] singleVar = new double[_varN];
                    // baseParams must have at least varN entries; unchanged parameters keep their
                    // base values.
                    Array.Copy(baseParams, 0, singleVar, 0, _varN);
                    singleVar[dim1] = _lowerB[dim1] + stepSize1 * (slotIndexColumn - edge);

                    //Invert y-steps since drawing area starts top left
                    singleVar[dim2] = _upperB[dim2] - stepSize2 * (slotIndexRow - edge);

                    varCollection.Add(singleVar);
                }
            }

            return varCollection;
        }

        private IEnumerable<double[]> Get1DParams(int size, int edge, int dim, double[] baseParams)
        {
            //Calculate step
            double stepSize = _range[dim] / (size - edge * 2 - 1);

            List<double[]> varCollection = new List<double[]>();

            //Create each variable
            for (int slotIndexRow = edge; slotIndexRow < size - edge; slotIndexRow++)
            {
                for (int slotIndexColumn = edge; slotIndexColumn < size - edge; slotIndexColumn++)
                {
                    //Copy base vars, than overwrite the selected ones
                    double[] singleVar = new double[_varN];
                    Array.Copy(baseParams, 0, singleVar, 0, _varN);
                    singleVar[dim] = _lowerB[dim] + stepSize * (slotIndexColumn - edge);

                    varCollection.Add(singleVar);
                }
            }

            return varCollection;
        }

        public Image[,] GetPlots(int maxSize, int edge, MainWindow.ColorScale scale, double[] newValues)
        {
            //Get number of variables
            int varN = _varN;

            //Calculate size of 2D matrix
            int plotSize = maxSize / varN;

            Image[,] images = new Image[varN, varN];

            //Number of cells per plot
            int cellN = (int)Math.Pow(plotSize - edge * 2, 2);

            int offset = 0;
            for (int row = 0; row < varN; row++)
            {
                for (int column = 0; column < varN; column++)
                {
                    double[] values = new double[cellN];
                    Array.Copy(newValues, offset, values, 0, cellN);
                    offset += cellN;

                    var colors = Get2DPlot(plotSize, edge, scale, values, column, row);
                    images[row, column] = WritePlot(colors, plotSize);
                }
            }

            return images;
        }

        private static Color[,] Get2DPlot(int size, int edge, MainWindow.ColorScale scale, IEnumerable<double> newValues, int dimX, int dimY)
        {
            Queue<double> cellQueue = new Queue<double>(newValues);
            Color[,] colors = new Color[size, size];

            for (int row = 0; row < size; row++)
            {
                for (int column = 0; column < size; column++)
                {
                    // Only the inner square takes values from the queue, in row-major order,
                    // matching the order the parameter sets were generated in.
                    if (row >= edge && row < size - edge && column >= edge && column < size - edge)
                    {
                        //Get value at each cell
                        colors[row, column] = Visualization.ColorPalettes.GetScaledColor(cellQueue.Dequeue(), scale);
                    }
                    //Mask edge values as white matte
                    else colors[row, column] = Colors.White;
                }
            }

            return colors;
        }

        /// <summary>
        /// Creates image based on Color matrix size.
        /// </summary>
        private static Image WritePlot(Color[,] colors, int size)
        {
            int width = size;
            int height = size;

            PixelFormat pixelFormat = PixelFormats.Bgr32;
            int bytesPerPixel = (pixelFormat.BitsPerPixel / 8);

            byte[] pixelData = new byte[height * width * bytesPerPixel];

            for (int row = 0; row < height; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    // Bgr32 stores bytes in B, G, R order and the fourth byte is left at zero and
                    // ignored; the stride is width × 4.
                    pixelData[row * width * bytesPerPixel + column * bytesPerPixel] = colors[row, column].B;
                    pixelData[row * width * bytesPerPixel + column * bytesPerPixel + 1] = colors[row, column].G;
                    pixelData[row * width * bytesPerPixel + column * bytesPerPixel + 2] = colors[row, column].R;
                }
            }
            var rect = new Int32Rect(0, 0, width, height);

            //Create single Image layer
            var bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
            bitmap.WritePixels(rect, pixelData, width * bytesPerPixel, 0);

            return new Image { Source = bitmap };
        }

        /// <summary>
        /// Returns infinity or NaN for a parameter whose bounds are equal.
        /// </summary>
        private double NormalizeVariable(double var, int dim) => (var - _lowerB[dim]) / _range[dim];
    }
}
