using System;
using System.Reflection;

namespace CSM.Common
{
    public static class ReflectionHelpers
    {
        /// <summary>
        /// The non-public instance method of that name; throws when the type has none.
        /// </summary>
        public static MethodInfo GetPrivateMethod(Type type, string name, BindingFlags flags)
        {
            var method = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | flags);
            if (method == null)
                throw new MissingMethodException(type.FullName, name);
            return method;
        }
    }
}
