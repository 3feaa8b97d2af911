/*
 * Tracks issued identifier strings in memory and hands out new GUID strings that are not already
 * tracked; ids are registered with AddGuid, drawn with CreateGuid and released with RemoveGuid.
 */
using System;
using System.Collections.Generic;

namespace EldeLio.Configuration.HelperClasses
{
    public class GuidManager
    {
        private readonly List<string> _guidList;
        private readonly Random _random;

        public GuidManager()
        {
            _guidList = new List<string>();
            _random = new Random();
        }

        public void AddGuid(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return;

            _guidList.Add(guid);
        }

        public string CreateGuid()
        {
            // Up to ten fresh GUIDs are tried; the first one not already tracked is recorded and
            // returned.
            for (int i = 0; i < 10; i++)
            {
                string newGuid = Guid.NewGuid().ToString();
                if (_guidList.Contains(newGuid))
                    continue;

                _guidList.Add(newGuid);
                return newGuid;
            }

            // Reached only after ten collisions; this fallback value is not recorded.
            return $"{Environment.MachineName.GetHashCode() + _random.Next(0, int.MaxValue)}_{DateTime.Now.ToBinary()}";
        }

        public void RemoveGuid(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return;

            _guidList.Remove(guid);
        }
    }
}
