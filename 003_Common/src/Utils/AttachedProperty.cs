/*
 * Attaches key-value data to arbitrary objects without changing their types, keeping one
 * dictionary per target object in a weak table. Set creates that dictionary on demand, while
 * TryGet and Get only read and never create one. Each closed generic form, such as
 * AttachedProperty<string, int>, has its own separate static storage.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Common.Utils
{
    /// <summary>
    ///     通用附加属性存储
    /// </summary>
    public static class AttachedProperty<TKey, TValue>
    {
        /// <summary>
        /// Targets are matched by reference identity and held weakly, so a target's dictionary is
        /// released once the target itself is collected.
        /// </summary>
        private static readonly ConditionalWeakTable<object, Dictionary<TKey, TValue>> Storage =
            new ConditionalWeakTable<object, Dictionary<TKey, TValue>>();

        public static void Set(object target, TKey key, TValue value)
        {
            if (target == null) throw new System.ArgumentNullException(nameof(target));
            if (key == null) throw new System.ArgumentNullException(nameof(key));

            // GetOrCreateValue is atomic, so two threads setting values on the same new target
            // share one dictionary.
            var dict = Storage.GetOrCreateValue(target);
            // Set, Get and TryGet lock the per-target dictionary.
            lock (dict)
            {
                dict[key] = value;
            }
        }

        public static TValue Get(object target, TKey key)
        {
            if (target == null) throw new System.ArgumentNullException(nameof(target));
            if (key == null) throw new System.ArgumentNullException(nameof(key));

            // Unlike TryGet, Get rejects null arguments. It returns default(TValue) both for a
            // missing key and for a stored default, so the two cases cannot be told apart.
            return TryGet(target, key, out var value) ? value : default;
        }

        public static bool TryGet(object target, TKey key, out TValue value)
        {
            value = default;
            if (target == null || key == null)
                return false;

            // A target that was never Set has no entry yet; returning here avoids creating an
            // empty dictionary on a read.
            if (!Storage.TryGetValue(target, out var dict))
                return false;
            lock (dict)
                return dict.TryGetValue(key, out value);
        }
    }
}
