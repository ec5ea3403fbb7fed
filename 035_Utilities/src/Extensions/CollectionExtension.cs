using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Utilities.Extensions
{
    /// <summary>
    /// Collection helpers.
    /// </summary>
    public static class CollectionExtension
    {
        /// <summary>
        /// Reorders the collection in place, largest key first (true before false); items with
        /// equal keys keep their order.
        /// </summary>
        public static void Desc<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector)
        {
            var sorted = collection.OrderByDescending(keySelector).ToList();
            for (int index = 0; index < sorted.Count; index++)
            {
                int oldIndex = collection.IndexOf(sorted[index]);
                if (oldIndex != index)
                {
                    collection.Move(oldIndex, index);
                }
            }
        }
    }
}
