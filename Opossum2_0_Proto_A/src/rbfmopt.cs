using System;
using System.Collections.Generic;
using System.IO;

namespace Opossum2_0_Proto_A
{
    /// <inheritdoc />
    public class RBFMOpt : ISolver
    {
        #region Public Methods

        /// <inheritdoc />
        public bool IsMultiObjective()
        {
            return true;
        }

        /// <inheritdoc />
        public IEnumerable<string> GetPresetNames()
        {
            return new List<string>(_settings.Keys);
        }

        /// <inheritdoc />
        public string GetDefaultCommandLineParameters()
        {
            // Each option is on its own line in the default expert settings text.
            return 
                "--max_cycles 1" + Environment.NewLine +
                "--max_filter_mult 150" + Environment.NewLine +
                "--weight_method aug_tchebycheff" + Environment.NewLine +
                "--epsilon 0.1" + Environment.NewLine +
                "--weight_series low_discrepancy" + Environment.NewLine +
                "--do_init False";
        }

        /// <inheritdoc />
        public string GetExpertSettingsTooltip()
        {
            return 
                "Use this textbox to change RBFMOpt's default settings." + Environment.NewLine +
                "'max_cycles' controls how may cycles are spent on each set of weights." + Environment.NewLine +
                "'max_filter_mult' controls how many results are reused for each restart." + Environment.NewLine +
                "More results mean a more accurate RBF model, but slower local search." + Environment.NewLine +
                "'weight_method' controls how the objectives are combined." + Environment.NewLine +
                "Options are 'tchebycheff' (Tchebycheff sum), 'aug_tchebycheff' (Augmented Tchebycheff sum)," + Environment.NewLine +
                "'weighted' (weighted sum) and 'bi'(boundary interception)." + Environment.NewLine +
                "'epsilon' is used in the calculation of the augmented Tchebycheff sum." + Environment.NewLine +
                "'weight_series' controls how the weights are generated." + Environment.NewLine +
                "Options are 'low_discrenpancy' (Halton sequence) or 'random'." + Environment.NewLine +
                "'do_init' controls whether RBFOpt's initialization phase should be run at each restart." + Environment.NewLine +
                "Re-running the initalization causes a more randon search." + Environment.NewLine +
                "You can also use setting for RBFOpt:" + Environment.NewLine +
                "https://github.com/coin-or/rbfopt/blob/master/src/rbfopt/rbfopt_settings.py";
        }

        /// <inheritdoc />
        public bool RunSolver(List<Variable> variables, Func<IList<decimal>, IList<double>> evaluate, string preset, string installFolder, string documentPath, GrasshopperInOut input_GH_IO)
        {
            if (!_settings.ContainsKey(preset))
                return false;

            var setting = _settings[preset];

            // This fixed seed gives repeatable runs for a preset with Randomize false. The only
            // preset below sets it true.
            var randomSeed = "937627691";
            
            if (setting.Randomize)
            {
                var r = new Random();
                // The upper bound is exclusive, so a random seed is always nine digits, from
                // 100000000 to 999999999.
                randomSeed = r.Next(100000000, 1000000000).ToString();
            }
            
            var expertSettings = OptLoop.ExpertSettings;

            var cmd = "--param " + IO_Python.PrepareVariableString(variables) + " ";

            // Multi-objective runs show the hypervolume on the component, and the Python side is
            // asked to compute it.
            input_GH_IO.Component.IsHypervolumeDisplayed = true;
            cmd += $"--objectiveN={input_GH_IO.ObjectiveN} RBFOptWeightedSum ";

            if (input_GH_IO.Component.IsHypervolumeDisplayed)
            {
                cmd += "--hyper True ";
            }

            // Paths are quoted so an install folder with spaces reaches the solver as one
            // argument. bonmin.exe and ipopt.exe are expected in its Solvers subfolder. The state
            // interval of 100000 is above the preset's 10000 iteration cap. If documentPath is
            // null, GetDirectoryName returns null, which concatenates as empty, so the state file
            // path starts at "\" followed by the model name.
            cmd = cmd +
                  "--minlp_solver_path \"" + installFolder + @"\Solvers\bonmin.exe" + "\" " +
                  "--nlp_solver_path \"" + installFolder + @"\Solvers\ipopt.exe" + "\" " +
                  "--rand_seed " + randomSeed + " " + setting.RbfOptSettings + " " + expertSettings +
                  //--log log08.txt: log the screen output to file log08.txt
                  " --log \"" + installFolder + @"\RBFMOpt_log.txt " + "\" " +
                  // "--save_state_interval <#iter>: after every <#iter> iterations, saves
                  //  the current state in a file 'rbfopt_state.dat'.  If <#iter> is set to
                  //  0, disables saving the state.  The file can be used to restart the algorithm later
                  //   with --save_state_file option (see below).  Default: 30
                  // --save_state_file <filename>: if 'None' is left in the settings file, use
                  //  <filename> to save the state of the optimization for a later restart.
                  //  Note <filename> can contain the string 'current_time', in which case it
                  //  is replaced with a string indicating the time the process is started.
                  //  To force a restart, simply specify a file whose name contains
                  //  'current_time', e.g. state_<current_time>.dat
                  " --save_state_interval " + 100000 + " --save_state_file \"" + Path.GetDirectoryName(documentPath) + "\\" + GrasshopperInOut.ModelName + "\" ";

            // Unlike CMA-ES, no variable list is handed to the runner; the bounds travel only in
            // the "--param" string.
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
        /// Holds the rbfopt options for one preset and whether it draws a fresh random seed per
        /// run.
        /// </summary>
        private class Settings
        {
            public readonly string RbfOptSettings;
            public readonly bool Randomize;

            public Settings(string settings, bool randomize)
            {
                Randomize = randomize;
                RbfOptSettings = settings;
            }

            public override string ToString()
            {
                return $"Randomize {Randomize} RbfOptSettings {RbfOptSettings}";
            }
        }
    
        /// <summary>
        /// The single preset caps both iterations and evaluations at 10000, with local search
        /// enabled.
        /// </summary>
        private readonly Dictionary<string, Settings> _settings = new Dictionary<string, Settings>
        {
            {
                "RBFMOpt", new Settings(
                    "--algorithm MSRSM --global_search_method genetic --max_iterations 10000 --max_evaluations 10000 --do_local_search True",
                    randomize: true
                )
            }
        };
        #endregion Private Fields
    }
}
