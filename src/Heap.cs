using System;
using System.Collections.Generic;

/// <summary>
/// Binary heap ordered by a comparison method: comp(first, second) is true when first must come out
/// before second. Get(0) is the top.
/// </summary>
public class Heap<T> {
    private readonly List<T> items = new List<T>();
    private readonly Func<T, T, bool> comp;

    public Heap(Func<T, T, bool> comparison) {
        comp = comparison;
    }

    public void Push(T item) {
        items.Add(item);
        int child = items.Count - 1;
        // Sift up while the new item must come out before its parent.
        while (child > 0 && comp(items[child], items[(child - 1) / 2])) {
            Swap(child, (child - 1) / 2);
            child = (child - 1) / 2;
        }
    }

    /// <summary>
    /// Removes and returns the top.
    /// </summary>
    public T Pop() {
        T top = items[0];
        items[0] = items[items.Count - 1];
        items.RemoveAt(items.Count - 1);

        // Sift the moved item down below every child that must come out before it.
        int parent = 0;
        while (true) {
            int first = parent;
            int left = 2 * parent + 1;
            int right = left + 1;
            if (left < items.Count && comp(items[left], items[first])) {
                first = left;
            }
            if (right < items.Count && comp(items[right], items[first])) {
                first = right;
            }
            if (first == parent) {
                return top;
            }
            Swap(parent, first);
            parent = first;
        }
    }

    public bool IsEmpty() {
        return items.Count == 0;
    }

    public void Clear() {
        items.Clear();
    }

    public T Get(int index) {
        return items[index];
    }

    private void Swap(int a, int b) {
        T tmp = items[a];
        items[a] = items[b];
        items[b] = tmp;
    }
}
