using System;
namespace ArtificialIntelligence.Path
{
    // An item of Heap: it keeps its own slot in the heap array, and the greater item by
    // CompareTo sits nearer the root.
    internal interface IHeapItem<T> : IComparable<T>
    {
        int HeapIndex { get; set; }
    }
}
