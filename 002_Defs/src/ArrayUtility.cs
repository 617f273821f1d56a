/*
 * Compares two arrays element by element with CompareTo, so equal-valued distinct objects match;
 * two nulls are equal, one null or differing lengths are unequal, and a null element in a throws
 * NullReferenceException.
 */
using System;

public static class ArrayUtility
{
  /// <summary>
  /// a, b の中身を参照せず、参照先の列挙を比較するなら ArrayClassEquals
  /// a, b の中身を参照してデータ完全一致を比較するなら ArrayValuesEquals を使う
  /// </summary>
  public static bool ArrayClassEquals<T>(T[] a, T[] b) where T : System.IComparable
  {
    if(a != null && b != null)
    {
      if(a.Length != b.Length)
      {
        return false;
      }
      else
      {
        for(int i = 0; i < a.Length; ++i)
        {
          if(a[i].CompareTo(b[i]) != 0)
          {
            return false;
          }
        }
        return true;
      }
    }
    else if(a == null && b == null)
    {
      return true;
    }
    return false;
    
  }
}
