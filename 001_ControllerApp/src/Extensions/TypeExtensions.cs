/*
 * Reflection and collection helpers: a test for simple value types, and a list copy made by
 * cloning each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ControllerApp.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// True for every value type, so ints, enums, structs and nullables pass. String is the
        /// only reference type in the list.
        /// </summary>
        public static bool IsSimpleType(this Type type)
        {
            return
                type.IsValueType ||
                type.IsPrimitive ||
                new Type[]
                {
                    typeof(String),
                    typeof(Decimal),
                    typeof(DateTime),
                    typeof(DateTimeOffset),
                    typeof(TimeSpan),
                    typeof(Guid)
                }.Contains(type) ||
                Convert.GetTypeCode(type) != TypeCode.Object;
        }


        /// <summary>
        /// Builds a new List from each item's Clone() result, so the depth of the copy depends on
        /// T. A null item throws.
        /// </summary>
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }

    }
}
