using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GalapagosComponents;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Reads and sets the objects an OptComponent is linked to: the number sliders and gene pools
    /// (variables, sliders first), the numeric params (objectives) and the simulator components.
    /// </summary>
    public class GrasshopperInOut
    {
        /// <summary>
        /// File name of the solver's saved state next to the document, which the surrogate model reads.
        /// </summary>
        public static string ModelName = "RBFOpt_model.dat";

        public readonly OptComponent Component;

        public List<GH_NumberSlider> Sliders { get; } = new List<GH_NumberSlider>();
        public List<GalapagosGeneListObject> Genepools { get; } = new List<GalapagosGeneListObject>();
        public List<Variable> Variables { get; } = new List<Variable>();
        public int VariableN => Variables.Count;
        public string VariablesStr => string.Join(", ", Variables);

        public List<IGH_Param> Objectives { get; } = new List<IGH_Param>();
        public int ObjectiveN { get; private set; }
        public bool IsMultiObjective => ObjectiveN > 1;

        public List<IGH_Component> Simulators { get; } = new List<IGH_Component>();

        public GrasshopperInOut(OptComponent component)
        {
            Component = component;
        }

        private GH_Document Document => Component.OnPingDocument();

        /// <summary>
        /// The saved document file, or null when the document was never saved.
        /// </summary>
        public string DocumentPath => Document?.FilePath;

        public string DocumentName => Document?.DisplayName;

        /// <summary>
        /// The folder of the document, where the benchmark logs go.
        /// </summary>
        public string FileFolder => DocumentPath == null ? null : Path.GetDirectoryName(DocumentPath);

        /// <summary>
        /// The folder of this plug-in's assembly, the solvers' install folder.
        /// </summary>
        public string ComponentFolder => Path.GetDirectoryName(typeof(OptComponent).Assembly.Location);

        /// <summary>
        /// Collects the linked sliders, then the linked gene pools, and their variables in that
        /// order. False when nothing usable is linked.
        /// </summary>
        public bool SetInputs()
        {
            Sliders.Clear();
            Genepools.Clear();
            Variables.Clear();
            var doc = Document;
            if (doc == null) return false;

            foreach (var id in Component.VariableGuids)
            {
                var obj = doc.FindObject(id, true);
                if (obj is GH_NumberSlider slider) Sliders.Add(slider);
                else if (obj is GalapagosGeneListObject genepool) Genepools.Add(genepool);
                else Debug.WriteLine($"GrasshopperInOut SetInputs: variable {id} not found");
            }

            foreach (var slider in Sliders)
                Variables.Add(new Variable(slider.Slider.Minimum, slider.Slider.Maximum, slider.Slider.Type != GH_SliderAccuracy.Float));
            foreach (var genepool in Genepools)
                for (int i = 0; i < genepool.Count; i++)
                    Variables.Add(new Variable(genepool.Minimum, genepool.Maximum, genepool.Decimals == 0));

            return Variables.Count > 0;
        }

        /// <summary>
        /// Collects the linked objective params and counts the numbers they hold. False when none.
        /// </summary>
        public bool SetOutput()
        {
            Objectives.Clear();
            ObjectiveN = 0;
            var doc = Document;
            if (doc == null) return false;

            foreach (var id in Component.ObjectiveGuids)
            {
                if (doc.FindObject(id, false) is IGH_Param param) Objectives.Add(param);
                else Debug.WriteLine($"GrasshopperInOut SetOutput: objective {id} not found");
            }

            ObjectiveN = GetObjectiveValues().Count;
            return ObjectiveN > 0;
        }

        /// <summary>
        /// Collects the components of the linked simulator params; none linked is fine, one that
        /// cannot be found is not.
        /// </summary>
        public bool SetSimulators()
        {
            Simulators.Clear();
            var doc = Document;
            if (doc == null) return false;

            foreach (var id in Component.SimulatorGuids)
            {
                if (!(doc.FindObject(id, false)?.Attributes.Parent?.DocObject is IGH_Component simulator))
                {
                    Debug.WriteLine($"GrasshopperInOut SetSimulators: simulator {id} not found");
                    return false;
                }
                if (!Simulators.Contains(simulator)) Simulators.Add(simulator);
            }
            return true;
        }

        /// <summary>
        /// The numbers held by the objective params (the linked ones when null), in link order,
        /// as of the last solution.
        /// </summary>
        public List<double> GetObjectiveValues(IList<IGH_Param> objectives = null)
        {
            var values = new List<double>();
            foreach (var param in objectives ?? Objectives)
                foreach (var goo in param.VolatileData.AllData(true))
                    if (goo is GH_Number number) values.Add(number.Value);
            return values;
        }

        public IList<decimal> GetSliderValues()
        {
            var values = Sliders.Select(s => s.Slider.Value).ToList();
            foreach (var genepool in Genepools)
                for (int i = 0; i < genepool.Count; i++)
                    values.Add(genepool.GetGeneValue(i));
            return values;
        }

        public double[] GetSliderValuesDouble()
        {
            return GetSliderValues().Select(v => (double)v).ToArray();
        }

        /// <summary>
        /// Each variable's value mapped from its bounds onto [0,1].
        /// </summary>
        public decimal[] GetNormalizedSliderValues()
        {
            var values = GetSliderValues();
            return values.Select((v, i) => Variables[i].UpperB == Variables[i].LowerB ? 0m
                : (v - Variables[i].LowerB) / (Variables[i].UpperB - Variables[i].LowerB)).ToArray();
        }

        /// <summary>
        /// Sets the sliders, then the genes, integers kept whole, and recomputes the document.
        /// </summary>
        public void NewSolution(IList<decimal> values)
        {
            int k = 0;
            foreach (var slider in Sliders)
            {
                slider.SetSliderValue(Variables[k].Integer ? Math.Round(values[k]) : values[k]);
                k++;
            }
            foreach (var genepool in Genepools)
                for (int i = 0; i < genepool.Count; i++)
                {
                    genepool.SetGeneValue(i, Variables[k].Integer ? Math.Round(values[k]) : values[k]);
                    k++;
                }
            Document?.NewSolution(false);
        }

        /// <summary>
        /// Sets the domains of the sliders, then of the gene pools (a pool takes its first gene's bounds).
        /// </summary>
        public void SetSliderDomains(IList<decimal> lowerBounds, IList<decimal> upperBounds)
        {
            int k = 0;
            foreach (var slider in Sliders)
            {
                slider.Slider.Minimum = lowerBounds[k];
                slider.Slider.Maximum = upperBounds[k];
                k++;
            }
            foreach (var genepool in Genepools)
            {
                genepool.Minimum = lowerBounds[k];
                genepool.Maximum = upperBounds[k];
                k += genepool.Count;
            }
        }

        /// <summary>
        /// Unlocks the simulator components and recomputes the document.
        /// </summary>
        public void EnableSimulators()
        {
            foreach (var simulator in Simulators)
                simulator.Locked = false;
            Document?.NewSolution(false);
        }

        /// <summary>
        /// Locks the simulator components, so solutions skip them.
        /// </summary>
        public void DisableSimulators()
        {
            foreach (var simulator in Simulators)
                simulator.Locked = true;
        }
    }
}
