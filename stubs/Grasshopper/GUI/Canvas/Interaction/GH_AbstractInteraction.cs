// Stand-in for the Grasshopper host: canvas interactions, which take the mouse while they are
// the canvas's ActiveInteraction. Only the members the plug-ins call.
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Canvas.Interaction
{
    public interface IGH_MouseInteraction
    {
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public abstract class GH_AbstractInteraction : IGH_MouseInteraction
    {
        protected GH_AbstractInteraction(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent)
        {
            Canvas = canvas;
        }

        public GH_Canvas Canvas { get; }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Handled;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Handled;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Release;
    }

    /// <summary>Drags a new source wire onto an input: on release over a parameter, that becomes its only source.</summary>
    public class GH_RewireInteraction : GH_AbstractInteraction
    {
        private readonly IGH_Param _target;

        public GH_RewireInteraction(GH_Canvas canvas, GH_CanvasMouseEvent mouseEvent, IGH_Param target) : base(canvas, mouseEvent)
        {
            _target = target;
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            var document = _target.OnPingDocument();
            var source = document?.Objects
                .SelectMany(o => o is IGH_Component component ? component.Params.Output.Cast<IGH_DocumentObject>() : new[] { o })
                .OfType<IGH_Param>()
                .FirstOrDefault(p => p != _target && p.Attributes.Bounds.Contains(e.CanvasLocation));
            if (source != null)
            {
                _target.RemoveAllSources();
                _target.AddSource(source);
                document.NewSolution(false);
            }
            return GH_ObjectResponse.Release;
        }
    }
}
