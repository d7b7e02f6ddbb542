// Stand-in for Prism (not served here): only the members this suite calls.
using System.Collections.Generic;

namespace Prism.Common
{
    public static class ParametersExtensions
    {
        /// <summary>True when the key is present with a value of type T.</summary>
        public static bool TryGetValue<T>(IDictionary<string, object> parameters, string key, out T value)
        {
            if (parameters != null && parameters.TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }
    }

    public static class MvvmHelpers
    {
        /// <summary>The object itself when it is a T, otherwise the DataContext of the view when that is a T.</summary>
        public static T GetImplementerFromViewOrViewModel<T>(object view) where T : class
        {
            return view as T ?? (view as System.Windows.FrameworkElement)?.DataContext as T;
        }
    }
}

namespace System.Collections.ObjectModel
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
