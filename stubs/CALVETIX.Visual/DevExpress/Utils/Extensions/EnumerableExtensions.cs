// Stand-in for DevExpress' extension methods (DevExpress.Utils.Extensions): the ones the plug-in uses.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
