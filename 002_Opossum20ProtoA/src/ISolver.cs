using System.Collections.Generic;

namespace Opossum2_0_Proto_A
{
    /**
     * To create new algorithms, they have to implement this interface.
     */
    interface ISolver
    {
        bool IsMultiObjective();

        /**
         * When one wants to use the solver, certain settings are needed, such as which iterative method to use or random seed
         * The "presets" give short names to these settings.
         */
        IEnumerable<string> GetPresetNames();
        string GetDefaultCommandLineParameters();
        string GetExpertSettingsTooltip();
    }
}
