/*
 * Caches reflection lookups of properties and fields under a "TypeName.member" key, so each type
 * and name pair is resolved only once. A lookup tries public members first and then non-public
 * instance members. The result is stored even when it is null, so a member that is absent is not
 * searched for again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MixedGenderTroops.Utility
{
    static class ReflectionTools
    {
        private static readonly Dictionary<string, PropertyInfo> _propDict = new Dictionary<string, PropertyInfo>();
        private static readonly Dictionary<string, FieldInfo> _fieldDict = new Dictionary<string, FieldInfo>();
        private static readonly Dictionary<Type, string> _typenameDict = new Dictionary<Type, string>();

        internal static PropertyInfo GetProperty<T>(string name)
        {
            var key = MakeKey<T>(name);
            if (!_propDict.TryGetValue(key, out PropertyInfo result))
            {
                // The first call finds public static or instance members. The fallback adds only
                // non-public instance members, so a private static property is never found.
                result = typeof(T).GetProperty(name) ?? typeof(T).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance);
                // Add cannot hit a duplicate key here, because it runs only after TryGetValue has
                // missed for that key.
                _propDict.Add(key, result);
            }
            return result;
        }
        internal static FieldInfo GetField<T>(string name)
        {
            var key = MakeKey<T>(name);
            if (!_fieldDict.TryGetValue(key, out FieldInfo result))
            {
                // Uses the same public-then-non-public-instance order as GetProperty.
                result = typeof(T).GetField(name) ?? typeof(T).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                _fieldDict.Add(key, result);
            }
            return result;
        }

        /// <summary>
        /// Type names are cached too, so building the key after the first call is just a dictionary
        /// hit and a concatenation.
        /// </summary>
        private static string MakeKey<T>(string name)
        {
            if (!_typenameDict.TryGetValue(typeof(T), out string typename))
            {
                var type = typeof(T);
                // FullName is null for generic type parameters, so Name is used then, and the key
                // is still built.
                typename = type.FullName ?? type.Name;
                _typenameDict.Add(type, typename);
            }
            return typename + "." + name;
        }
    }
}
