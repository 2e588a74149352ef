// Stand-in for the Grasshopper host: the gradient namespace, which the plug-ins import but whose
// members they do not call; one internal type keeps the namespace in existence.
namespace Grasshopper.GUI.Gradient
{
    internal static class GH_GradientNamespace
    {
    }
}
