using System;
using System.Collections.Generic;

namespace Opossum2_0_Proto_A
{
    /**
     * To create new algorithms, they have to implement this interface.
     */
    /// <summary>
    /// RunSolver returns false when the solver cannot start; evaluate returns a single NaN to make
    /// it stop.
    /// </summary>
    interface ISolver
    {
        bool RunSolver(List<Variable> variables, Func<IList<decimal>, IList<double>> evaluate, string preset, string installFolder, string documentPath, GrasshopperInOut input_GH_IO);
        bool IsMultiObjective();

        /**
         * When one wants to use the solver, certain settings are needed, such as which iterative method to use or random seed
         * The "presets" give short names to these settings.
         */
        IEnumerable<string> GetPresetNames();
        string GetErrorMessage();
        string GetDefaultCommandLineParameters();
        string GetExpertSettingsTooltip();
    }
}
