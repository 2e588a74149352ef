/*
 * A solver with a single preset that samples by pure chance. It draws a random value for each
 * variable, passes the list to the evaluate callback and repeats until the callback answers with
 * NaN as its first value. It reports itself as single-objective and returns empty command-line
 * parameters, tooltip and error message.
 */
using System;
using System.Collections.Generic;

namespace Opossum2_0_Proto_A
{
    /**
     * Pure random search algorithm
     * Prteity stupid, but could be useful for really easy problems. Or a baseline.
     */
    class RandomSearch : ISolver
    {
        /// <summary>
        /// One generator per instance, reused for every draw, so successive samples are not
        /// reseeded.
        /// </summary>
        private readonly Random rand;

        /// <summary>
        /// The only preset key is "Random Search"; RunSolver returns false for any other name
        /// before sampling.
        /// </summary>
        private readonly Dictionary<string, Settings> _settings = new Dictionary<string, Settings>
        {
            {"Random Search", new Settings("", true)}
        };

        public RandomSearch()
        {
            rand = new Random();
        }
        public bool IsMultiObjective()
        {
            return false;
        }
        public IEnumerable<string> GetPresetNames()
        {
            return new List<string>(_settings.Keys);
        }
        public string GetDefaultCommandLineParameters()
        {
            return "";
        }
        public string GetExpertSettingsTooltip()
        {
            return "";
        }
        public List<decimal> GetVariableValues(List<Variable> variables)
        {
            var values = new List<decimal>();
            // Values come out in the same order as the variables list, which the evaluate callback
            // receives.
            foreach (var v in variables)
            {
                values.Add(v.RandomValue(rand));

            }
            return values;
        }
        public string GetErrorMessage()
        {
            return "";
        }
        
        public bool RunSolver(List<Variable> variables,
            Func<IList<decimal>, IList<double>> evaluate,
            string preset,
            string installFolder,
            string documentPath,
            GrasshopperInOut input_GH_IO)
        {
            if (!_settings.ContainsKey(preset)) return false;

            // There is no iteration limit here; stopping is left entirely to the evaluate
            // callback's NaN signal.
            for (;;)
            {
                var values = GetVariableValues(variables);

                var result = evaluate(values);

                if (Double.IsNaN(result[0])) return true; // user interrupt
            }
        }

        private class Settings
        {
            public readonly string StrSettings;
            public readonly bool Randomize;

            public Settings(string settings, bool randomize)
            {
                this.Randomize = randomize;
                this.StrSettings = settings;
            }

            public override string ToString()
            {
                return $"Randomize {Randomize} RbfOptSettings {StrSettings}";
            }
        }
    }
}
