/*
 * Collects Unity helpers that keep no state of their own: integer 2D and 3D coordinate classes
 * with value equality, an in-place array shuffle, list regrowth, string-to-enum lookup, a quad
 * normal, a four-way minimum index, an XZ-plane distance and spawning a named object from a
 * prefab. Both coordinate classes build their hashes from the shared hashInit and hashMult
 * constants. No helper calls another, so they can be used in any order.
 */
using System.Collections.Generic;
using UnityEngine;


public static class Utility
{
    /// <summary>
    /// Reference type with value equality: instances with equal x and y are Equal and hash alike,
    /// so they work as dictionary or set keys.
    /// </summary>
    public class Vector2Int
    {
        public int x;
        public int y;
        public Vector2Int()
        {
            x= 0;
            y= 0;
        }

        public Vector2Int(int i, int j)
        {
            this.x= i;
            this.y= j;
        }
        
        public override int GetHashCode()
        {
            // Seeded multiply-and-add hash; int overflow wraps in the default unchecked context
            // instead of throwing.
            int hash = Utility.hashInit;
            hash = hash * Utility.hashMult + x.GetHashCode();
            hash = hash * Utility.hashMult + y.GetHashCode();
            return hash;
        }
        
        public override bool Equals(System.Object obj)
        {
            // as yields null for null or any other type, and those then compare unequal.
            Vector2Int other = obj as Vector2Int;
            if (other != null && x == other.x && y == other.y)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

        public class Vector3Int
    {
        public int x;
        public int y;
        public int z;
        public Vector3Int()
        {
            x= 0;
            y= 0;
            z= 0;
        }

        public Vector3Int(int i, int j, int k)
        {
            this.x= i;
            this.y= j;
            this.z= k;
        }
        
        public override int GetHashCode()
        {
            int hash = Utility.hashInit;
            hash = hash * Utility.hashMult + x.GetHashCode();
            hash = hash * Utility.hashMult + y.GetHashCode();
            hash = hash * Utility.hashMult + z.GetHashCode();
            return hash;
        }
        
        public override bool Equals(System.Object obj)
        {
            Vector3Int other = obj as Vector3Int;
            if (other != null && x == other.x && y == other.y && z == other.z)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public const int hashInit = 32452843;
    public const int hashMult = 4073;
    public const int hashNeg = 49979687;

    public static void ShuffleArray<T>(T[] array)
    {
        int index;
        T tmp;
        // Fisher–Yates from the back: the int overload of Random.Range excludes its upper bound,
        // so newIndex lies in 0..index; for length 4 the first pass swaps slot 3 with one of slots
        // 0 to 3.
        for(index = array.Length - 1; index >= 0; index--)
        {
            int newIndex = Random.Range(0,index+1);

            tmp = array[newIndex];
            array[newIndex] = array[index];
            array[index] = tmp;
        }
    }

    public static void ResizeList<T>(ref List<T> original, int newSize = -1)
    {
        // The default -1 doubles the capacity, e.g. 8 becomes 16, while a capacity of 0 stays 0;
        // the caller's variable then points at the new list.
        if (newSize == -1)
        {
            newSize = original.Capacity * 2;
        }

        List<T> tmp = new List<T>(newSize);
        tmp.AddRange(original);
        original = tmp;
    }

    /// <summary>
    /// Convert str to a specific enum type
    /// </summary>
    public static TEnum StrToEnum<TEnum>(string str) where TEnum : struct, System.IConvertible, System.IFormattable
    {
        // Matching against each member's name is exact and case-sensitive; a null str matches
        // nothing.
        foreach (TEnum s in System.Enum.GetValues(typeof(TEnum)))
        {
            if (str == s.ToString())
            {
                return s;
            }
        }
        Debug.Log("Warning from Utility::StrToEnum(): could not convert " + str + " to an enum type in " + typeof(TEnum).Name + ", returning first value in enum");
        // GetValues orders members by value, not by declaration; an enum with no members throws
        // here.
        return (TEnum) System.Enum.GetValues(typeof(TEnum)).GetValue(0);
    }

    /// <summary>
    /// Get the normal direciton of a quad (trivially two triangles, where orientation matters)
    /// </summary>
    public static Vector3 CalculateQuadNormal(Vector3 bl, Vector3 br, Vector3 tr, Vector3 tl)
    {
        // u is the bl-to-tr diagonal that both triangles share.
        float ux, uy, uz, vx, vy, vz;
        // first triangle of quad
        ux = tr.x - bl.x;
        uy = tr.y - bl.y;
        uz = tr.z - bl.z;
        
        vx = tl.x - bl.x;
        vy = tl.y - bl.y;
        vz = tl.z - bl.z;

        float nx1, ny1, nz1;
        nx1 = (uy*vz)-(uz*vy);
        ny1 = (uz*vx)-(ux*vz);
        nz1 = (ux*vy)-(uy*vx);
        Vector3 normal1 = new Vector3(nx1,ny1,nz1);
        normal1.Normalize();

        // second triangle of quad
        vx = br.x - bl.x;
        vy = br.y - bl.y;
        vz = br.z - bl.z;

        float nx2, ny2, nz2;
        // Second normal is (br - bl) × u; for bl(0,0,0), br(1,0,0), tr(1,1,0), tl(0,1,0) both
        // normals come out (0,0,1), so the corners run counterclockwise seen from the side the
        // normal points to.
        nx2 = (vy*uz)-(vz*uy);
        ny2 = (vz*ux)-(vx*uz);
        nz2 = (vx*uy)-(vy*ux);
        Vector3 normal2 = new Vector3(nx2,ny2,nz2);
        // The two unit normals are averaged without renormalizing, so the result is shorter than 1
        // unless both triangles are coplanar.
        normal2.Normalize();

        // average
        return (normal1 + normal2) * 0.5f ;
    }


    /// <summary>
    /// Return 1, 2, 3, or 4 depending on which float is min
    /// </summary>
    public static int CalcMin4(float val1, float val2, float val3, float val4)
    {
        // Strict comparisons send ties to the later value: (2,2,5,7) returns 2, and four equal
        // values return 4.
        if (val1 < val2)
        {
            if (val1 < val3)
            {
                if (val1 < val4)
                {
                    return 1;
                } 
                else 
                {
                    return 4;
                }
            }
            else
            {
                if (val3 < val4)
                {
                    return 3;
                }
                else
                {
                    return 4;
                }
            }
        }
        else
        {
            if (val2 < val3)
            {
                if (val2 < val4)
                {
                    return 2;
                } 
                else 
                {
                    return 4;
                }
            }
            else
            {
                if (val3 < val4)
                {
                    return 3;
                }
                else
                {
                    return 4;
                }
            }
        }
    }

    /// <summary>
    /// Distance between v1 and v2 on the XZ plane
    /// </summary>
    public static float XZDistance(Vector3 v1, Vector3 v2)
    {
        float x = v2.x - v1.x;
        float z = v2.z - v1.z;
        // The y difference is ignored, so vertically stacked points are at distance 0.
        return Mathf.Sqrt(x*x + z*z);
    }

    public static GameObject EmptyObject(Vector3 position, string name, Quaternion rotation)
    {
        // Loads the prefab by its Resources path on every call, then replaces the clone's default
        // name with the given one.
        GameObject go = Object.Instantiate(Resources.Load("Vanilla/Prefabs/EmptyGameObject"), position, rotation) as GameObject;
        go.name = name;
        return go;
    }
}
