using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio
{
    /// <summary>
    /// Extension of the host's configuration node: it keeps the datalog containers the project was opened from.
    /// </summary>
    public class DatalogConfiguration : LoggerObject
    {
        /// <summary>
        /// Keys are case-insensitive, so "A.ccmc" and "a.ccmc" share one reader.
        /// </summary>
        private readonly Dictionary<string, DataLogContainerReader> _containerReaders =
            new Dictionary<string, DataLogContainerReader>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The container (.ccmc) the project was opened from, empty if none.</summary>
        public string WorkspaceFileName { get; set; } = string.Empty;

        public string[] GetContainerReaderFileNames()
        {
            // Returns a copy, so later additions do not change an array already handed out.
            return _containerReaders.Keys.ToArray();
        }

        /// <summary>
        /// The reader of an opened container; the container is extracted on first use. Null if it can't be read.
        /// </summary>
        public DataLogContainerReader GetDataLogContainerReader(string fileName)
        {
            if (_containerReaders.TryGetValue(fileName, out var reader))
            {
                return reader;
            }
            reader = new DataLogContainerReader();
            // An empty import result means failure. Failed readers are not cached, so the next
            // call tries again.
            if (string.IsNullOrEmpty(reader.Import(fileName)))
            {
                return null;
            }
            _containerReaders.Add(fileName, reader);
            return reader;
        }
    }
}
