/*
 * The same set logic over uid values: a null array gives an empty set, Add ignores repeats, Remove
 * ignores unknown ids, and Uids copies the keys into a new array.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewUnitModel
{
    private Dictionary<int, bool> uids = new Dictionary<int, bool>(UnityUtility.IntComparer);
    public int[] Uids
    {
        get{
            int[] uidArray = new int[uids.Keys.Count];
            uids.Keys.CopyTo( uidArray, 0);
            return uidArray;
        }

    }
    
    public NewUnitModel(int[] _uids)
    {
		if (_uids == null) {
			return;
		}
		for (int i = 0; i < _uids.Length; i++)
		{
			// Unlike Add, this throws if the array repeats an id.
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
