/*
 * Checks the helpers in Utility and the Heap. It covers CalcMin4's tie rule, StrToEnum's fallback,
 * shuffling with a fixed seed, list growth, distance in x and z, grid coordinates as hash keys,
 * heap order and quad normals. Each test builds its own values; only the shuffle depends on the
 * engine's Random, which it seeds first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UtilityTests {
    private enum Declared { Second = 2, First = 1 }

    [Fact]
    public void CalcMin4GivesTiesToTheLaterValue() {
        // The result is the 1-based position of the smallest value, and a tie goes to the later
        // position: (1, 1, 2, 3) gives 2 and four 1s give 4.
        Assert.Equal(1, Utility.CalcMin4(1, 2, 3, 4));
        Assert.Equal(3, Utility.CalcMin4(5, 4, 1, 2));
        Assert.Equal(2, Utility.CalcMin4(1, 1, 2, 3));
        Assert.Equal(4, Utility.CalcMin4(3, 2, 1, 1));
        Assert.Equal(4, Utility.CalcMin4(1, 1, 1, 1));
    }

    [Fact]
    public void StrToEnumMatchesExactlyElseGivesTheLowestValue() {
        Assert.Equal(Declared.Second, Utility.StrToEnum<Declared>("Second"));
        // "second" misses by case and falls back to the lowest value, First = 1, though Second is
        // declared first.
        Assert.Equal(Declared.First, Utility.StrToEnum<Declared>("second"));
    }

    [Fact]
    public void ShuffleAndResizeKeepTheItems() {
        // A fixed seed makes the shuffle repeatable, so the not-equal check cannot fail by chance.
        Random.InitState(5);
        int[] items = Enumerable.Range(0, 50).ToArray();
        Utility.ShuffleArray(items);
        Assert.NotEqual(Enumerable.Range(0, 50), items);
        Assert.Equal(Enumerable.Range(0, 50), items.OrderBy(i => i));

        List<int> list = new List<int>(8) { 1, 2, 3 };
        List<int> original = list;
        Utility.ResizeList(ref list);
        // Capacity doubles from 8 to 16, in a new list holding the same items.
        Assert.Equal(16, list.Capacity);
        Assert.Equal(new[] { 1, 2, 3 }, list);
        Assert.NotSame(original, list);
    }

    [Fact]
    public void XZDistanceIgnoresHeight() {
        // A 3-4-5 triangle in x and z; the y values differ widely but are not counted.
        Assert.Equal(5, Utility.XZDistance(new Vector3(0, 5, 0), new Vector3(3, -40, 4)));
    }

    [Fact]
    public void GridCoordinatesWorkAsDictionaryKeys() {
        Dictionary<Utility.Vector2Int, string> byCell = new Dictionary<Utility.Vector2Int, string> {
            { new Utility.Vector2Int(1, 2), "a" }
        };
        Assert.Equal("a", byCell[new Utility.Vector2Int(1, 2)]);
        Assert.False(byCell.ContainsKey(new Utility.Vector2Int(2, 1)));
        // (0, 2 + hashMult) hashes like (1, 2), and an int equal to the hash is no coordinate.
        Assert.False(byCell.ContainsKey(new Utility.Vector2Int(0, 2 + Utility.hashMult)));
        // An int with the same value as the hash must not count as equal.
        Assert.False(new Utility.Vector2Int(1, 2).Equals(new Utility.Vector2Int(1, 2).GetHashCode()));
        HashSet<Utility.Vector3Int> points = new HashSet<Utility.Vector3Int> { new Utility.Vector3Int(1, 2, 3) };
        Assert.Contains(new Utility.Vector3Int(1, 2, 3), points);
        // The same check for three coordinates, with hashMult added to the last one.
        Assert.DoesNotContain(new Utility.Vector3Int(1, 1, 3 + Utility.hashMult), points);
    }

    [Fact]
    public void HeapPopsInComparisonOrder() {
        // With less-than as the comparison, the smallest value is on top, and duplicates are kept.
        Heap<int> heap = new Heap<int>((first, second) => first < second);
        foreach (int value in new[] { 5, 1, 9, 3, 7, 3 }) {
            heap.Push(value);
        }
        // Get(0) reads the top without removing it.
        Assert.Equal(1, heap.Get(0));
        List<int> popped = new List<int>();
        while (!heap.IsEmpty()) {
            popped.Add(heap.Pop());
        }
        Assert.Equal(new[] { 1, 3, 3, 5, 7, 9 }, popped);
    }

    [Fact]
    public void QuadNormalTiltsWithTheSlope() {
        // Corners in the order FillBiomeTilesArray passes them: bl, br, tr, tl.
        Vector3 flat = Utility.CalculateQuadNormal(new Vector3(0, 1, 0), new Vector3(4, 1, 0), new Vector3(4, 1, 4), new Vector3(0, 1, 4));
        // With this corner order, a flat quad gets the normal (0, -1, 0).
        Assert.Equal(new Vector3(0, -1, 0), flat);
        Vector3 rising = Utility.CalculateQuadNormal(new Vector3(0, 0, 0), new Vector3(4, 4, 0), new Vector3(4, 4, 4), new Vector3(0, 0, 4));
        // A slope rising 45 degrees along x tilts the normal to (0.7071, -0.7071, 0).
        Assert.Equal(0.7071f, rising.x, 1e-4);
        Assert.Equal(-0.7071f, rising.y, 1e-4);
        Assert.Equal(0, rising.z);
    }
}
