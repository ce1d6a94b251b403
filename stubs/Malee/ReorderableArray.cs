// Stand-in for Malee's ReorderableList (ReorderableArray<T>): the serialized array only; the
// inspector list is not there.
using System;

namespace Malee
{
    [Serializable]
    public class ReorderableArray<T>
    {
        public T[] Array = new T[0];
    }
}
