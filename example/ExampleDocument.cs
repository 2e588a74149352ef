using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Base;
using Opossum2_0_Proto_A;
using Opossum2_0_Proto_B;

namespace Opossum.Example
{
    /// <summary>
    /// The example document: three sliders feeding the objective component, the optimizer with
    /// the sliders and the first objective linked, and the explorer fed by its Surrogate output.
    /// </summary>
    public class ExampleDocument
    {
        public GH_Document Document { get; } = new GH_Document();
        public GH_NumberSlider[] Sliders { get; } = new GH_NumberSlider[3];
        public ObjectiveComponent Objectives { get; } = new ObjectiveComponent();
        public OptComponent Optimizer { get; } = new OptComponent();

        /// <summary>The explorer, or null where WPF cannot be loaded (Mono).</summary>
        public GH_Component Explorer { get; private set; }

        /// <param name="filePath">Where the document counts as saved; the solver's files go beside it.</param>
        public ExampleDocument(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            Document.FilePath = filePath;
            var names = new[] { "x", "y", "n" };
            for (int i = 0; i < 3; i++)
            {
                var slider = new GH_NumberSlider { NickName = names[i] };
                slider.Slider.Minimum = i < 2 ? -5 : 0;
                slider.Slider.Maximum = i < 2 ? 5 : 10;
                slider.Slider.Type = i < 2 ? GH_SliderAccuracy.Float : GH_SliderAccuracy.Integer;
                slider.Slider.Value = i < 2 ? 2 : 7;
                slider.Attributes.Pivot = new PointF(20, 40 + 50 * i);
                Objectives.Params.Input[i].AddSource(slider);
                Document.AddObject(slider, false);
                Sliders[i] = slider;
            }
            Objectives.Attributes.Pivot = new PointF(250, 80);
            Document.AddObject(Objectives, false);

            Optimizer.Attributes.Pivot = new PointF(300, 220);
            foreach (var slider in Sliders)
                Optimizer.VariableGuids.Add(slider.InstanceGuid);
            Optimizer.ObjectiveGuids.Add(Objectives.Params.Output[0].InstanceGuid);
            Document.AddObject(Optimizer, false);

            try
            {
                AddExplorer();
            }
            catch (TypeLoadException ex)
            {
                // The explorer's window is WPF; where WPF is missing (Mono) the explorer is left out.
                Debug.WriteLine("Example: the explorer cannot be loaded here: " + ex.Message);
            }

            Document.NewSolution(false);
        }

        /// <summary>Kept apart so that a runtime without WPF fails here and nowhere else.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddExplorer()
        {
            var explorer = new VisualizationComponent();
            explorer.Attributes.Pivot = new PointF(600, 230);
            explorer.Params.Input[0].AddSource(Optimizer.Params.Output[0]);
            Document.AddObject(explorer, false);
            Explorer = explorer;
        }
    }
}
