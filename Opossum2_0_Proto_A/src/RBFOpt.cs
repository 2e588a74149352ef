/*
 * Single-objective solver that runs RBFOpt through IO_Python with one randomized preset. RunSolver
 * builds one command line from the variables, the preset's fixed arguments and the expert-settings
 * text, and writes the resulting iteration limit and optional target value back into OptLoop's
 * static stop criteria, so EvaluateFunction enforces them. Error text is read from IO_Python after
 * the run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Opossum2_0_Proto_A
{
    public class RBFOpt : ISolver
    {
        public bool IsMultiObjective()
        {
            return false;
        }

        /// <summary>
        /// Preset name to fixed RBFOpt arguments; the keys are the preset names that SolverList
        /// indexes.
        /// </summary>
        readonly Dictionary<string, Settings> _settings = new Dictionary<string, Settings>
        {
            {"RBFOpt ( fast and good )", new Settings("--algorithm MSRSM --global_search_method genetic", true)}
        };

        public IEnumerable<string> GetPresetNames()
        {
            return new List<string>(_settings.Keys);
        }

        /// <summary>
        /// Initial expert-settings text; RunSolver reads and may rewrite its --max_iterations
        /// number.
        /// </summary>
        public string GetDefaultCommandLineParameters()
        {
            return $"--max_iterations 10000{Environment.NewLine}--max_evaluations 10000{Environment.NewLine}--max_cycles 2000{Environment.NewLine}--do_local_search True";
        }

        public string GetExpertSettingsTooltip()
        {
            return "Use this textbox to change RBFOpt's default settings." +
                Environment.NewLine + "Local search takes some time, but typically enhances performance." +
                Environment.NewLine + "The settings for iterations, evaluations and cycles limit the algorithm's runtime." +
                Environment.NewLine + "Full settings are documented at:" +
                Environment.NewLine+ "https://github.com/coin-or/rbfopt/blob/master/src/rbfopt/rbfopt_settings.py";
        }

        public bool RunSolver(List<Variable> variables, Func<IList<decimal>, IList<double>> evaluate, string preset, string installFolder, string documentPath, GrasshopperInOut input_GH_IO)
        {
            // An unknown preset name makes the solver report that it could not start.
            if (!_settings.ContainsKey(preset))
                return false;

            var settings = _settings[preset];

            // Keeps EvaluateFunction from stripping a hypervolume off the parameters.
            input_GH_IO.Component.IsHypervolumeDisplayed = false; // Not Hypervolume Multi Objective

            // Fixed seed used when the preset does not randomize; otherwise a random nine-digit
            // seed from 100000000 to 999999999.
            var randomState = "937627691";
            if (settings.Randomize)
            {
                var rand = new Random();
                randomState = rand.Next(100000000, 1000000000).ToString();
            }

            var opossumSettings = OptLoop.ExpertSettings;
            var evaluationsValue = OptLoop.MaxIterMax;
            var evaluationsLimit = OptLoop.MaxIterMax;

            // With expert settings, a --max_iterations number in the text sets the limit; without
            // them and with BolMaxIter, the text's number is replaced by MaxIterMax. Expert text
            // "--max_iterations 500" gives MaxIter 500.
            if (OptLoop.BolUseExpertSettings)
            {
                // Without a --max_iterations number in the settings text the limit stays MaxIterMax.
                var maxIterations = Regex.Match(opossumSettings, @"(?<=--max_iterations )\d+");
                if (maxIterations.Success)
                    evaluationsLimit = int.Parse(maxIterations.Value);
            }
            if (OptLoop.BolMaxIter & !OptLoop.BolUseExpertSettings)
            {
                opossumSettings = Regex.Replace(opossumSettings, @"(?<=--max_iterations )\d+", evaluationsValue.ToString());
            }
            // From here on OptLoop always enforces the iteration limit, whatever the user chose.
            OptLoop.BolMaxIter = true;
            OptLoop.MaxIter = evaluationsLimit;
            
            // A target value in the text also becomes OptLoop's target; double.Parse uses the
            // invariant culture set on the optimization thread.
            if (opossumSettings.Contains("target_objval")) {
                OptLoop.BolTargetObjVal = true;
                OptLoop.TargetObjVal = double.Parse(Regex.Match(opossumSettings, @"(?<=--target_objval )[-+]?\d*\.?\d+").Value);
            }

            Debug.WriteLine("MZ RBFOpt opossumSettings -> " + opossumSettings);

            // Normal default setting for RBFOpt
            if (OptLoop.BolMaxIter & !OptLoop.BolUseExpertSettings)
            {
                opossumSettings = Regex.Replace(opossumSettings, @"(?<=--max_iterations )\d+", OptLoop.MaxIter.ToString());
            }
            Debug.WriteLine("MZ RBFOpt opossumSettings -> " + opossumSettings);

            // Built as --param with the variable string, the RBFOpt keyword, solver paths under
            // installFolder, the seed, preset and expert arguments, a log file,
            // --save_state_interval 10 and a state file beside the document named after the model.
            var rbfOptSettings = @"--param " + IO_Python.PrepareVariableString(variables) + " ";
            rbfOptSettings += "RBFOpt " +
                  $"--minlp_solver_path \"{installFolder}\\Solvers\\bonmin.exe\" " +
                  $"--nlp_solver_path \"{installFolder}\\Solvers\\ipopt.exe\" " +
                  $"--rand_seed {randomState}" + " " +
                  settings.RbfOptSettings + " " +
                  opossumSettings + " " + // --max_iterations from ExpertSetting window are passed by here
                  $"--log \"{installFolder}\\RBFOpt_log.txt\" " +
                  "--save_state_interval 10 " +
                  $"--save_state_file \"{Path.GetDirectoryName(documentPath)}\\{GrasshopperInOut.ModelName}\" ";

            Debug.WriteLine("MZ RBFOpt rbfOptSettings -> " + rbfOptSettings);


            // Passes the objective count and EvaluateFunction as the callback along with the
            // command line.
            return IO_Python.RunPythonSolver(evaluate, input_GH_IO.ObjectiveN,
                rbfOptSettings,
                installFolder, false, null);
        }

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

        public string GetErrorMessage()
        {
            return IO_Python.GetPythonErrorMessage();
        }
    }
}
