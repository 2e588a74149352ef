/*
 * Turns an optimization component's sampled points into plain arrays. GetModel reads each
 * dictionary key as a coordinate array and the first entry of each value as its result. It negates
 * the results when minimizing, drops exact duplicate points together with their results, and then
 * fills the bounds. Points, Values and the bounds stay unset until GetModel succeeds, while
 * DimensionN is read from the component on every access.
 */
using Grasshopper.Kernel.Geometry;
using GalapagosComponents;
using System.Collections.Generic;
using System.Linq;
using Opossum2_0_Proto_A;

namespace Opossum2_0_Proto_B
{
	public class OptComponentModel
	{
		private readonly OptComponent _component;

		public IList<double[]> Points { get; private set; }
		public double[] Values { get; private set; }
		public double[] LowerBounds { get; private set; }
		public double[] UpperBounds { get; private set; }
		public int DimensionN
		{
			get { return GetOptDimension(); }
		}

		public OptComponentModel(OptComponent component)
		{
			_component = component;
		}

		/// <summary>
		/// Returns false and leaves every property unchanged when the component has no points.
		/// </summary>
		public bool GetModel()
		{
			if (!GetPoints(out IList<double[]> points))
				return false;
			if (!GetValues(out double[] values))
				return false;

			// For Minimize every value changes sign, so a smaller objective becomes a larger
			// stored value.
			for(int i=0; i<values.Length; i++)
			{
				if (_component.optimizationType == OptimizationType.Minimize)
					values[i] *= -1;
			}

			// Delete Duplicates!
			var valueList = values.ToList();
			// Pairwise scan in which --k rechecks the element that shifts into slot k. For
			// example, with points A,B,A,A and i=0, slot 2 is removed, then the A that moved into
			// slot 2 is removed too.
			for (int i=0;i<points.Count-1; ++i)
			{
				for (int k=i+1; k< points.Count; ++k)
				{
					// Points are compared element by element, so only exact duplicates count as
					// equal. A duplicate is dropped from both lists together, so they stay aligned.
					if(points[i].SequenceEqual(points[k]))
					{
						points.RemoveAt(k);
						valueList.RemoveAt(k);
						--k;
					}
				}
			}

			Points = points;
			Values = valueList.ToArray();
			SetBounds();

			return true;
		}

		private bool GetPoints(out IList<double[]> points)
		{
			var pointDict= _component.Points;
			points = new List<double[]>();
			if (pointDict == null)
			{
				ErrorMessage.ShowError("Model has no Points. Run Opossum (RBFOpt) first!", true);
				return false;
			}

			foreach (var pair in pointDict)
			{
				var point = pair.Key;
				var p = new double[point.Count];
				for (int i = 0; i < point.Count; i++)
				{
					p.SetValue((double)point[i], i);
				}

				points.Add(p);
			}
			return true;
		}

		private bool GetValues(out double[] values)
		{
			var pointDict = _component.Points;
			values = new double[_component.PointsCount];
			if (pointDict == null)
			{
				ErrorMessage.ShowError("Model has no Points. Run Opossum (RBFOpt) first!", true);
				return false;
			}

			for (int i=0; i<_component.PointsCount; ++i)
			{
				// Values are read by position from the same dictionary that GetPoints enumerates,
				// and only the first entry of each value array is kept.
				values.SetValue(pointDict.ElementAt(i).Value[0], i);
			}

			return true;
		}

		private int GetOptDimension()
		{
			return _component.GhInOut.VariableN;
		}

		/// <summary>
		/// Both arrays have VariableN slots. Sliders fill the first slots in order, then each
		/// genepool fills Count consecutive slots with its own minimum and maximum. For example, 2
		/// sliders and a genepool of 3 give slots 0-1 and 2-4.
		/// </summary>
		public void GetBounds(out double[] lowerBounds, out double[] upperBounds)
		{
			lowerBounds = new double[GetOptDimension()];
			upperBounds = new double[GetOptDimension()];
			var ghIo = _component.GhInOut;
			if (ghIo.Sliders.Count > 0)
			{
				for (int i = 0; i < ghIo.Sliders.Count; i++)
				{
					var slider = ghIo.Sliders[i];
					lowerBounds[i] = (double)slider.Slider.Minimum;
					upperBounds[i] = (double)slider.Slider.Maximum;
				}
			}

			if (ghIo.Genepools.Count > 0)
			{
				int k = ghIo.Sliders.Count;
				for (int i = 0; i < ghIo.Genepools.Count; i++)
				{
					var genepool = ghIo.Genepools[i];
					for (int j = 0; j < genepool.Count; j++)
					{
						lowerBounds[k] = (double)genepool.Minimum;
						upperBounds[k] = (double)genepool.Maximum;
						k++;
					}
				}
			}
		}

		private void SetBounds()
		{
			GetBounds(out double[] lB, out double[] uB);
			LowerBounds = lB;
			UpperBounds = uB;
		}
	}
}
