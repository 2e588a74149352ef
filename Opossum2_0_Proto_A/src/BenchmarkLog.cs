using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Opossum2_0_Proto_A
{
    /// <summary>
    /// Writes one line per evaluation: time, document name, parameters and objectives.
    /// </summary>
    public class BenchmarkLog
    {
        private readonly StreamWriter _writer;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        /// <summary>
        /// Creates or overwrites the log file at path.
        /// </summary>
        public BenchmarkLog(string path)
        {
            _writer = new StreamWriter(path, false) { AutoFlush = true };
        }

        public void LogLoggerLine(string documentName, IList<decimal> parameters, IList<double> objectives)
        {
            _writer.WriteLine(string.Join(";", documentName,
                _stopwatch.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture),
                Parsing.Decimals2String(parameters), Parsing.Doubles2String(objectives)));
        }

        public void CloseLog()
        {
            _writer.Dispose();
        }
    }
}
