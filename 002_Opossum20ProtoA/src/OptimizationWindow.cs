using System.Windows.Forms;

namespace Opossum2_0_Proto_A
{
    /// <summary>Placeholder while the window is written.</summary>
    public class OptimizationWindow : Form
    {
        public enum GrasshopperStates { RequestSent, RequestProcessed }
        public volatile GrasshopperStates GrasshopperStatus;
        public OptimizationWindow(OptComponent component) { }
    }
}
