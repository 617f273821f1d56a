/*
 * Keeps a set of uid values, stored as dictionary keys with true values, seeded from an array and
 * then changed one id at a time; Uids builds a new array from the keys on every read.
 */
using UnityEngine;
using System.Collections.Generic;

public class FavoriteUnitModel
{
    private Dictionary<int, bool> uids = new Dictionary<int, bool>(UnityUtility.IntComparer);
    public int[] Uids
    {
        get{
            int[] array = new int[uids.Keys.Count];
            uids.Keys.CopyTo( array, 0);
            return array;
        }

    }
    
    public FavoriteUnitModel( int[] _uids )
    {
		if (_uids == null) {
			return;
		}
		for (int i = 0; i < _uids.Length; i++)
		{
			// Dictionary.Add throws on a repeated key, so the seed array must not repeat an id,
			// unlike Add below, which just overwrites.
			uids.Add(_uids[i], true);
		}
    }
    
    public bool Contains(int uid)
    {
        return uids.GetValue(uid, false);
    }
    
    public void Add(int uid)
    {
        uids[uid] = true;
    }

    public void Remove(int uid)
    {
		if (!uids.ContainsKey(uid))
        {
            return;
        }
        uids.Remove(uid);
    }
}
