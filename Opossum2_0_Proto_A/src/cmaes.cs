/*
 * Sets up a single-objective CMA-ES run through the Python bridge. The constructor fixes two
 * presets, a plain one and one that passes the component's slider values as the initial solution.
 * RunSolver turns the chosen preset, the variables and the expert settings into one command line
 * for IO_Python.RunPythonSolver, and error text comes from the same bridge. The start-point string
 * is built once at construction, so later slider changes do not reach the second preset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Opossum2_0_Proto_A
{
    /// <inheritdoc />
    class CMAES : ISolver
    {
        #region Public Methods

        /// <inheritdoc />
        public bool IsMultiObjective()
        {
            // Marks this solver as single-objective.
            return false;
        }

        /// <inheritdoc />
        public CMAES(IEnumerable<decimal> sliderValues)
        {
            //The slider values are used to start exactly from the random start point of the componenent.
            string startingSliderValues = "";

            // With null sliders the string stays empty, so the start-point preset passes
            // "--initialSolution " with nothing after it.
            if (sliderValues != null)
            {
                // Invariant culture keeps '.' as the decimal separator on any locale, so 0.25 and
                // 3 become "0.25;3".
                startingSliderValues = String.Join(";",
                                                   sliderValues
                                                       .Select(p => p.ToString(CultureInfo.InvariantCulture))
                                                       .ToArray());
            }
            
            _settings = new Dictionary<string, Settings> { 
                { 
                    "CMAES ( slow but steady )", new Settings("", randomize:true) 
                },
                { 
                    "CMAES from start point", new Settings("--initialSolution " + startingSliderValues, randomize:true) 
                }
            };
        }

        /// <inheritdoc />
        public IEnumerable<string> GetPresetNames()
        {
            // Returns a new list, so callers cannot change the preset table's keys.
            return new List<string>(_settings.Keys);
        }
        
        /// <inheritdoc />
        public string GetDefaultCommandLineParameters()
        {
            return "--initialSigma 0.5";
        }

        /// <inheritdoc />
        public string GetExpertSettingsTooltip()
        {
            return 
                "Inital sigma is the standard deviation of the initial sampling around the (random) starting point." + Environment.NewLine + 
                "Should be larger than 0 and smaller than 1." + Environment.NewLine +
                "Smaller numbers cause a more focused search, and larger numbers a slower, more exploratory search." + Environment.NewLine +
                "Check this file for an extensive number of options and let us know which ones to expose:" + Environment.NewLine +
                "https://github.com/CMA-ES/pycma/blob/master/cma/evolution_strategy.py";
        }

        /// <inheritdoc />
        public bool RunSolver(List<Variable> variables, Func<IList<decimal>, IList<double>> evaluate, string preset, string installFolder,
            string documentPath, GrasshopperInOut input_GH_IO)
        {
            // An unknown preset returns false without starting Python.
            if (!_settings.ContainsKey(preset))
                return false;

            var setting = _settings[preset];

            // Builds "--param <variables> CMAES <preset arguments> <expert settings>", with the
            // expert settings placed last.
            var cmd =
                @" --param " + IO_Python.PrepareVariableString(variables) + " " +
                @"CMAES " + setting.CmaEsSettings + " " +
                OptLoop.ExpertSettings;

            // Passes true and the variables list, whereas the multi-objective solvers pass false
            // and null.
            return IO_Python.RunPythonSolver(evaluate, input_GH_IO.ObjectiveN, cmd, installFolder, true, variables);
        }

        /// <inheritdoc />
        public string GetErrorMessage()
        {
            return IO_Python.GetPythonErrorMessage();
        }
        #endregion Public Methods
        #region Classes

        /// <summary>
        /// Holds one preset's extra command-line arguments and a Randomize flag; ToString prints
        /// both on one line.
        /// </summary>
        private class Settings
        {
            public readonly string CmaEsSettings;
            public readonly bool Randomize;

            public Settings(string settings, bool randomize)
            {
                Randomize = randomize;
                CmaEsSettings = settings;
            }

            public override string ToString()
            {
                return $"Randomize {Randomize} CMA-ES Settings {CmaEsSettings}";
            }
        }
        #endregion Classes

        #region Private Fields

        private readonly Dictionary<string, Settings> _settings;

        #endregion Private Fields
    }
}
