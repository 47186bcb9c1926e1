// Stand-in for MyBox's CollectionWrapper (MyBox is not available here): a serializable wrapper around an array.
using System;

namespace MyBox.Internal
{
    [Serializable]
    public class CollectionWrapperBase
    {
    }
}

namespace MyBox
{
    [Serializable]
    public class CollectionWrapper<T> : MyBox.Internal.CollectionWrapperBase
    {
        public T[] Value = new T[0];
    }
}
