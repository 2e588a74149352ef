using System;
using System.Collections.Generic;
using System.Linq;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    ///     Provides methods for deep copying dictionaries
    /// </summary>
    public static class SerializationUtility
    {
        #region Public Methods

        /// <summary>
        ///     Creates a deep copy of single objective optimization history (input dictionary).
        /// </summary>
        /// <param name="sourceDictionary">
        ///     Original values in the form of a dictionary: <Input Slider values, Output Objective
        ///     values>
        /// </param>
        /// <returns>
        ///     New dictionary containing the copy of the eliteSet
        ///     <Input Slider values, Output Objective values>
        /// </returns>
        public static IEnumerable<KeyValuePair<IList<decimal>, IList<double>>> deepCopySingleObjective(
            IEnumerable<KeyValuePair<IList<decimal>, IList<double>>> sourceDictionary)
        {
            /*Make sure the sourceSet exists and is not null*/
            var copyDict = new Dictionary<IList<decimal>, IList<double>>();

            // A null or empty source returns an empty dictionary, never null.
            if (sourceDictionary == null || sourceDictionary.Count() < 1)
            {
                return copyDict;
            }
            try
            {

                // Each key is a new List, and List equality is by reference. So Add never rejects
                // two entries with equal slider values.
                for (var i = 0; i < sourceDictionary.Count(); i++)
                {
                    var key = new List<decimal>(sourceDictionary.ElementAt(i).Key);
                    var value = new List<double>(sourceDictionary.ElementAt(i).Value);
                    copyDict.Add(key, value);
                }

            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("PJ DeepCopyUtility deepCopySingleObjective error " + e.Message);
            }
            return copyDict;
        }

        /// <summary>
        ///     Creates a deep copy of multi objective optimization history (input dictionary).
        /// </summary>
        /// <param name="sourceDictionary">
        ///     Original values in the form of a dictionary:
        ///     <Input Slider values, Output Objective values>
        /// </param>
        /// <returns>
        ///     New dictionary containing the copy of the eliteSet
        ///     <Input Slider values, Output Objective values>
        /// </returns>
        public static IEnumerable<KeyValuePair<IList<decimal>, IList<double>>> deepCopyMultipleObjective(
            IEnumerable<KeyValuePair<IList<decimal>, IList<double>>> sourceDictionary)
        {
            
                ///Make sure the sourceSet exists and is not null
                var copyDict = new Dictionary<IList<decimal>, IList<double>>();

                // A null or empty source returns an empty dictionary, never null.
                if (sourceDictionary == null || sourceDictionary.Count() < 1)
                {
                    return copyDict;
                }

                try
                {

                    for (var i = 0; i < sourceDictionary.Count(); i++)
                    {
                        var key = new List<decimal>(sourceDictionary.ElementAt(i).Key);
                        // Keys and objective values are both new lists of value types. Editing the
                        // copy leaves the source entries unchanged.
                        var value = new List<double>(sourceDictionary.ElementAt(i).Value);
                        copyDict.Add(key, value);
                    }

                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine("PJ DeepCopyUtility deepCopyMultipleObjective error " +
                                                       e.Message);
                }
                return copyDict;
            
        }

        #endregion
    }
}
