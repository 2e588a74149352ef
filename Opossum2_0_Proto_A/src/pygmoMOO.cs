/*
 * Runs multi-objective optimization through the Python bridge with one of four presets, each
 * mapped to the algorithm keyword the Python side takes. RunSolver checks the preset and that
 * there are at least two objectives, then turns on the component's hypervolume display. It builds
 * a command line from the variables, the objective count, the keyword, the expert settings and a
 * fresh random seed, then calls IO_Python.RunPythonSolver.
 */
using System;
using System.Collections.Generic;

namespace Opossum2_0_Proto_A
{
    /// <inheritdoc />
    public class PygmoMOO : ISolver
    {
       /// <inheritdoc />
        public bool IsMultiObjective()
        {
            return true;
        }

        #region Public Methods

        /// <inheritdoc />
        public IEnumerable<string> GetPresetNames()
        {
            return new List<string>(_settings.Keys);
        }
       
        /// <inheritdoc />
        public string GetDefaultCommandLineParameters()
        {
            return "--pop_size 24";
        }

        /// <inheritdoc />
        public string GetExpertSettingsTooltip()
        {
            return 
                "'pop_size' controls the population size for algorithms from Pygmo." + Environment.NewLine +
                "For NSGA-II, 'pop_size' should be a multiple of 4, and at least 8." + Environment.NewLine +
                "For MOEA/D, 'pop_size' should be at least 21." + Environment.NewLine +
                "These algorithms are documented at https://esa.github.io/pygmo2/." + Environment.NewLine +
                "Let us know which algorithms and settings to expose!";
        }

        /// <inheritdoc />
        public bool RunSolver(List<Variable> variables, Func<IList<decimal>, IList<double>> evaluate, string preset, string installFolder, string documentPath, GrasshopperInOut input_GH_IO)
        {
            System.Diagnostics.Debug.WriteLine("Preset " + preset);
            // An unknown preset returns false before any check or message.
            if (!_settings.ContainsKey(preset))
                return false;

            var setting = _settings[preset];

            var r = new Random();
            // Next excludes its upper bound, so the seed always has nine digits, from 100000000 to
            // 999999999.
            var randomSeed = r.Next(100000000, 1000000000).ToString();
            
            // A single objective is rejected with a shown error before the display flag is
            // touched.
            if (input_GH_IO.ObjectiveN <= 1)
            {
                ErrorMessage.ShowError("Pygmo requires more than one objective.", true);
                return false;
            }

            input_GH_IO.Component.IsHypervolumeDisplayed = true;
        
            var cmd =
                "--param " + IO_Python.PrepareVariableString(variables) +
                " " +
                $"--objectiveN {input_GH_IO.ObjectiveN} " +
                setting +
                " " +
                OptLoop.ExpertSettings +
                " --seed " + randomSeed + " ";

            // The flag was set just before, so this normally appends "--hyper True".
            if (input_GH_IO.Component.IsHypervolumeDisplayed)
                cmd += "--hyper True ";

            // Passes false and no variables, unlike the single-objective solver.
            return IO_Python.RunPythonSolver(evaluate, input_GH_IO.ObjectiveN, cmd, installFolder, false, null);
        }

        /// <inheritdoc />
        public string GetErrorMessage()
        {
            return IO_Python.GetPythonErrorMessage();
        }
        #endregion Public Methods

        #region Private Fields

        /// <summary>
        /// Maps each display name shown to the user onto the algorithm keyword placed in the
        /// command line.
        /// </summary>
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>
        {
            { "NSGA-II", "NSGAII" },
            { "Particle Swarm (NSPSO)", "NSPSO " },
            { "MOEA/D", "MOEAD" },
            { "Ant Colony (MACO)", "MACO" }
        };

        #endregion Private Fields
    }
}
