namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Enum List of possible optimization goals.
    /// </summary>
    public enum OptimizationType
    {
        Minimize,
        Maximize,
        Undefined
    }

    /// <summary>
    /// Tells whether the component's points came from a file or from an optimizer run.
    /// </summary>
    public enum ResultSerializationStatus
    {
        ResultLoadedFromFile,
        ResultObtainedFromOptimizer,
        Undefined
    }
}
