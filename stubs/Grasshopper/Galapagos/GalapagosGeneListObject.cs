// Stand-in for the host's gene pool (Galapagos): a floating parameter holding a list of genes
// that share one domain. Only the members the plug-ins call.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace GalapagosComponents
{
    public class GalapagosGeneListObject : GH_Param<GH_Number>
    {
        private readonly List<decimal> _genes = new List<decimal>();

        public GalapagosGeneListObject() : base("Gene Pool", "Genome", "A list of genes", "Params", "Util")
        {
        }

        public override Guid ComponentGuid => new Guid("e7b1c9d2-4a3f-4b8e-9c61-2f5d8a0b7c34");

        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; } = 1;

        /// <summary>Decimal places of the genes; 0 makes them integers.</summary>
        public int Decimals { get; set; } = 2;

        /// <summary>The number of genes; new genes start at the minimum.</summary>
        public int Count
        {
            get { return _genes.Count; }
            set
            {
                while (_genes.Count < value) _genes.Add(Minimum);
                if (_genes.Count > value) _genes.RemoveRange(value, _genes.Count - value);
            }
        }

        public override string DisplayText => $"{ImpliedNickName} [{string.Join(" ", _genes)}]";

        public decimal GetGeneValue(int index) => _genes[index];

        /// <summary>Kept inside the domain and rounded to Decimals.</summary>
        public void SetGeneValue(int index, decimal value)
        {
            _genes[index] = Math.Round(Math.Max(Minimum, Math.Min(Maximum, value)), Decimals, MidpointRounding.AwayFromZero);
            Attributes.ExpireLayout();
        }

        internal override void Solve()
        {
            SetData(_genes.Select(g => new GH_Number((double)g)).ToList());
        }
    }
}
