/*
 * Returns the value of the first listed key that is present with a non-null value, or the type's
 * default when none is.
 */
using System.Collections.Generic;

namespace Common.Extensions;

public static class DictionaryExtension
{
    public static T? TryGetValue<T>(this Dictionary<string, T> dic, params string[] keys)
    {
        foreach (string key in keys)
        {
            if (dic.TryGetValue(key, out var value) && value is not null)
            {
                return value;
            }
        }

        return default;
    }
}
