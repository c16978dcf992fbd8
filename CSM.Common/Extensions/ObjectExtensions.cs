using System;
using System.Collections.Generic;

namespace CSM.Common.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Disposes the object if it is disposable; null and anything else are ignored.
        /// </summary>
        public static void SafeDispose(this object obj)
        {
            (obj as IDisposable)?.Dispose();
        }

        public static TValue TryGetOrNull<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            where TValue : class
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : null;
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
