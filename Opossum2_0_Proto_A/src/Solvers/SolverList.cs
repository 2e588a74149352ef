/*
 * Maps the preset list shown to the user onto solver instances. Each solver contributes one entry
 * per preset name, filtered by whether it is multi-objective, so a flat preset index selects both
 * a name and its solver in GetSolverList's order. New solver instances are built on every call,
 * and only GetSolverByIndex passes slider values through to CMAES.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace Opossum2_0_Proto_A.Solvers
{
    internal static class SolverList
    {
        private static IEnumerable<ISolver> GetSolverList(IEnumerable<decimal> sliderValues)
        {
            // This order fixes every preset index; inserting a solver anywhere but the end shifts
            // the indices of those after it.
            return new List<ISolver>
            {
                new RBFOpt(),
                new CMAES(sliderValues),
                new RBFMOpt(),
                new PygmoMOO(), // Pygmo multi-objective
                new RandomSearch() // last, so no earlier preset index moves
            };
        }

        /// <summary>
        /// Yields one entry per solver, not per preset, so positions match preset indices only
        /// while each solver has a single preset.
        /// </summary>
        private static List<string> GetDefaultCommandLineParameters(bool boolMultiobjective)
        {
            List<string> list = new List<string>();
            foreach (var solver in GetSolverList(null)) { 
                if(solver.IsMultiObjective() == boolMultiobjective)
                    list.Add(solver.GetDefaultCommandLineParameters());
            }
            return list;
        }

        public static List<string> GetPresetNames(bool boolMultiobjective)
        {
            var list = new List<string>();
            foreach (var solver in GetSolverList(null))
            {
                if (solver.IsMultiObjective() == boolMultiobjective)
                    list.AddRange(solver.GetPresetNames());
            }
            return list;
        }

        private static List<ISolver> PresetSolvers(bool boolMultiobjective, decimal[] sliderValues = null)
        {
            var solvers = new List<ISolver>();
            foreach (var solver in GetSolverList(sliderValues))
            {
                if (solver.IsMultiObjective() == boolMultiobjective)
                    solvers.AddRange(solver.GetPresetNames().Select(preset => solver));
            }
            return solvers;
        }

        /// <summary>
        /// An index outside the filtered preset list throws.
        /// </summary>
        public static string GetPresetByIndex(bool boolMultiobjective, int index)
        {
            return GetPresetNames(boolMultiobjective)[index];
        }

        public static ISolver GetSolverByIndex(bool boolMultiobjective, int index, decimal[] sliderValues = null)
        {
            return PresetSolvers(boolMultiobjective, sliderValues)[index];
        }

        public static string GetDefaultExpertSettingsByIndex(bool boolMultiobjective, int index)
        {
            var solver = PresetSolvers(boolMultiobjective, null)[index];
            var defaultParameters = solver.GetDefaultCommandLineParameters();
            Debug.WriteLine($"Index {index} boolMultiobjective {boolMultiobjective} defaultParameters {defaultParameters}");
            return defaultParameters;
        }

        public static string GetExpertSettingsTooltipByIndex(bool boolMultiobjective, int index)
        {
            var solver = PresetSolvers(boolMultiobjective, null)[index];
            return solver.GetExpertSettingsTooltip();
        }
    }
}
