using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Ranks and Volumes throw while Results is null, i.e. before a successful
    /// GetMOOResultAnalysisResults call or after a failed one.
    /// </summary>
    public class OptResultAnalysis
    {
        // The ranks of the individual results in the overal results
        public IEnumerable<int> Ranks => Results.Select(r => (int)r[0]);

        // The hypervolume contributions
        public IEnumerable<double> Volumes => Results.Select(r => r[1]);

        /// <summary>
        /// Nested list: item for each result, then pareto rank and contribution per result
        /// </summary>
        private List<List<double>> Results = null;

        public OptResultAnalysis()
        {
            
        }


            /// <summary>
        /// Takes the lines to the console output of the analysis module and parses the results
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private List<List<double>> ParseAnalysisResults(IEnumerable<string> lines)
        {
            var results = new List<List<double>>();

            foreach (var line in lines)
            {
                var vals = Parsing.StringToDoubles(line);
                // One malformed line discards the whole reply, so Results never holds partial
                // data.
                if (vals.Count() != 2)
                {
                    Debug.WriteLine($"MOO Analysis result should be exactly 2 numbers (the Pareto rank and the hypervolume contribution), not {vals.Count()}");
                    return null;
                }

                // Each entry is [rank, contribution]; Ranks truncates the rank to int.
                results.Add(vals.ToList());
            }

            return results;
        }

        /// <summary>
        /// Sends the objectives of the points to the analysis module and stores the returned ranks and contributions
        /// </summary>
        /// <param name="points"></param>
        /// <param name="bolMaximize"></param>
        /// <param name="installFolder"></param>
        /// <returns></returns>
        public bool GetMOOResultAnalysisResults(IEnumerable<KeyValuePair<IList<decimal>, IList<double>>> points, bool bolMaximize, string installFolder)
        {
            // Cleared first so a failed call leaves no results from an earlier run.
            Results = null;

            // results to send
            var resultsToSend = points.Select(point => point.Value).ToList();

            // negate the objective targets if maximize (algo works by minimizing them)
            if (bolMaximize)
            {
                // Objectives (3, 5) are sent as (-3, -5), so the minimizing analysis ranks larger
                // values better.
                for (int i = 0; i < resultsToSend.Count; i++)
                {
                    // Replaces each list instead of changing it, leaving the callers' objective
                    // lists untouched.
                    resultsToSend[i] = resultsToSend[i].Select(o => -o).ToList();
                }
            }

            // to string
            var sendStrings = resultsToSend.Select(objs => Parsing.Doubles2String(objs));


            // checks
            if (resultsToSend == null || resultsToSend.Count == 0) return false;

            // check comparing makes sense
            var objectiveCnt = resultsToSend[0].Count();
            // Only the first point's count is checked.
            if (objectiveCnt < 2)
            {
                Debug.WriteLine($"The analysis requires multiple objectives, not {objectiveCnt}!");
                return false;
            }

            // methods
            var method = "Hyper";

            // send to python
            var reply = IO_Python.PythonExchangeMultiple(method, sendStrings, installFolder);

            // sanity check
            if (reply == null) return false;
            if (reply.Count == 0) return false;


            // parse results
            Results = ParseAnalysisResults(reply);
            if (Results == null) return false;

            // report reults
            Debug.WriteLine($"Sent {sendStrings.Count()} sets of objectives, recieved {Results.Count} sets of results");

            // validate
            if (sendStrings.Count() != Results.Count)
            {
                // A count mismatch means replies cannot be paired with points by index, so nothing
                // is kept.
                Results = null;
                return false;
            }

            // all good
            return true;
        }
    }
}
