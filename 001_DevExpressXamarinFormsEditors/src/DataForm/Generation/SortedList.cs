/*
 * Keeps data form items ordered by a supplied comparer as they are added, using binary search to
 * find each insertion point. Items whose RowOrder is -1 are appended at the end without any
 * comparison. The first item also goes straight in, and Sort reorders the whole list with the same
 * comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.XamarinForms.DataForm
{
    class SortedList<T> : ICollection<T> where T : DataFormItem
    {
        readonly IComparer<T> comparer;
        readonly List<T> list;

        public int Count => list.Count;

        public bool IsReadOnly => false;

        public T this[int index] => list[index];

        public SortedList(IComparer<T> comparer) {
            this.list = new List<T>();
            this.comparer = comparer;
        }
        public IEnumerator<T> GetEnumerator() {
            return list.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return list.GetEnumerator();
        }
        public void Add(T item) {
            // Null items are dropped silently rather than stored.
            if(item == null) return;
            if(list.Count == 0 || item.RowOrder == -1) {
                list.Add(item);
                return;
            }
            // For a missing key BinarySearch returns the complement of the next larger element's
            // index, so ~index is the insertion point. For example, adding order 3 to orders 1, 2,
            // 4 gives -3, then 2, producing 1, 2, 3, 4. On a match the item goes right after the
            // element found.
            int index = list.BinarySearch(item, comparer);
            int prev = 0;
            if(index < 0) prev = ~index;
            else prev = index + 1;
            if(prev >= list.Count) {
                list.Add(item);
                return;
            }
            list.Insert(prev, item);
        }
        public void Clear() {
            list.Clear();
        }
        public bool Contains(T item) {
            return list.Contains(item);
        }
        public void CopyTo(T[] array, int arrayIndex) {
            list.CopyTo(array, arrayIndex);
        }
        public bool Remove(T item) {
            return list.Remove(item);
        }
        public void Sort() {
            list.Sort(comparer);
        }
    }
}
