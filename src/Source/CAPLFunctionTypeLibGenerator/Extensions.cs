namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.Collections.Generic;

    internal static class Extensions
    {
        /// <summary>
        /// Adds the generic dictionary to the base dictionary.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="dic">The base dictionary.</param>
        /// <param name="dicToAdd">The dictionary to add.</param>
        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dic, Dictionary<TKey, TValue> dicToAdd)
        {
            // Throws ArgumentException on the first duplicate key, and keys copied before it
            // remain in the target.
            dicToAdd.ForEach(x => dic.Add(x.Key, x.Value));
        }

        /// <summary>
        /// Pass each source element to the action.
        /// </summary>
        /// <typeparam name="T">Element type.</typeparam>
        /// <param name="source">The source list to iterate over.</param>
        /// <param name="action">The action.</param>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
