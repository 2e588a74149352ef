using System;
using System.Collections.Generic;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// RunSolver returns false when the solver cannot start; evaluate returns a single NaN to make
    /// it stop.
    /// </summary>
    interface ISolver
    {
        bool RunSolver(List<Variable> variables, Func<IList<decimal>, IList<double>> evaluate, string preset, string installFolder, string documentPath, GrasshopperInOut input_GH_IO);
        bool IsMultiObjective();
        IEnumerable<string> GetPresetNames();
        string GetErrorMessage();
        string GetDefaultCommandLineParameters();
        string GetExpertSettingsTooltip();
    }
}
