/*
 * Binary heap stored in a fixed-size array, with the item that CompareTo ranks highest at index 0.
 * Each item stores its own array position in HeapIndex, which Swap keeps in step, so Contains and
 * UpdateItem need no search. Capacity is set once by the constructor and never grows.
 */
using System;
namespace ArtificialIntelligence.Path
{
    internal partial class Heap<T> where T : IHeapItem<T>
    {
        T[] items;
        int currentItemCount;

        internal int Count { get { return currentItemCount; } }

        /// <summary>
        /// At most maxHeapSize items fit, and the array is never resized.
        /// </summary>
        internal Heap(int maxHeapSize) => items = new T[maxHeapSize];

        internal void Add(T item)
        {
            item.HeapIndex = currentItemCount;
            items[currentItemCount] = item;
            SortUp(item);
            currentItemCount++;
        }

        /// <summary>
        /// Must not be called on an empty heap. The last item moves to the root and sinks to its
        /// place, which keeps the remaining items ordered.
        /// </summary>
        internal T RemoveFirst()
        {
            //first item
            T firstItem = items[0];
            currentItemCount--;
            //swap
            items[0] = items[currentItemCount];
            items[0].HeapIndex = 0;
            //sort down
            SortDown(items[0]);
            //return first item
            return firstItem;
        }

        /// <summary>
        /// Only moves the item toward the root, so it suits changes that raise its rank, not ones
        /// that lower it.
        /// </summary>
        internal void UpdateItem(T item) => SortUp(item);

        /// <summary>
        /// Together, the index check and the equality test reject an item whose stored HeapIndex
        /// points at a slot now holding something else.
        /// </summary>
        internal bool Contains(T item) => item.HeapIndex < currentItemCount && Equals(items[item.HeapIndex], item);

        void SortUp(T item)
        {
            //parent index
            int parentIndex = (item.HeapIndex - 1) / 2;
            // At the root, (0 - 1) / 2 truncates to 0, so the item is compared with itself and the
            // loop ends when CompareTo returns 0.
            while (true)
            {
                //get parent index
                T parentItem = items[parentIndex];
                //compare parent item
                if (item.CompareTo(parentItem) > 0)
                {
                    //swap items
                    Swap(item, parentItem);
                    //update parent
                    parentIndex = (item.HeapIndex - 1) / 2;
                }
                else
                {
                    //break
                    break;
                }
            }
        }

        // Moves the item down while a child ranks higher, swapping it with the higher child.
        void SortDown(T item)
        {
            while (true)
            {
                int childIndexLeft = item.HeapIndex * 2 + 1;
                int childIndexRight = item.HeapIndex * 2 + 2;
                if (childIndexLeft >= currentItemCount)
                {
                    return;
                }
                int swapIndex = childIndexLeft;
                // Picks the higher-ranked child, and the left child wins ties.
                if (childIndexRight < currentItemCount && items[childIndexLeft].CompareTo(items[childIndexRight]) < 0)
                {
                    swapIndex = childIndexRight;
                }
                // Stops when the item ranks at least as high as that child, so equal items don't
                // move.
                if (item.CompareTo(items[swapIndex]) >= 0)
                {
                    return;
                }
                Swap(item, items[swapIndex]);
            }
        }

        void Swap(T itemA, T itemB)
        {
            // The array slots are written using the old indices before the stored indices are
            // exchanged.
            items[itemA.HeapIndex] = itemB;
            items[itemB.HeapIndex] = itemA;
            //save
            int itemAHeapIndex = itemA.HeapIndex;
            //swap items index
            itemA.HeapIndex = itemB.HeapIndex;
            itemB.HeapIndex = itemAHeapIndex;
        }
    }
}
