using System;
using System.Windows;

namespace CSM.Common
{
    /// <summary>
    /// Reads the values handed to an IMultiValueConverter in order. An unset or null value reads
    /// as the type's default.
    /// </summary>
    public class MultiValueConverterValues
    {
        private readonly object[] _values;
        private int _next;

        public MultiValueConverterValues(object[] values)
        {
            _values = values ?? throw new ArgumentNullException(nameof(values));
        }

        public T GetNext<T>()
        {
            if (_next >= _values.Length)
                throw new InvalidOperationException($"Only {_values.Length} values were given.");

            var value = _values[_next++];
            return value == null || value == DependencyProperty.UnsetValue ? default(T) : (T)value;
        }
    }
}
