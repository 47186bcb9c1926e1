// Stand-in for MyBox's collection extensions (MyBox is not available here).
using System;
using System.Collections.Generic;

namespace MyBox
{
    public static class MyCollections
    {
        public static int IndexOfItem<T>(this IEnumerable<T> collection, T item)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            int index = 0;
            foreach (T element in collection)
            {
                if (Equals(element, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
