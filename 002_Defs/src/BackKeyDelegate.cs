using System;
using UnityEngine;

public class BackKeyDelegate : MonoBehaviour
{
    Action onReturnKey;

	public void Setup(Action onReturnKey_)
	{
	    onReturnKey = onReturnKey_;
	}

	public void Clear()
	{
	    onReturnKey = null;
	}

	/// <summary>
	/// GetKey is true every frame the key is held, so the callback can fire many times per press.
	/// </summary>
	void Update ()
	{
		if (Input.GetKey(KeyCode.Escape))
		{
		    Ext.ActionUtility.SafeInvoke(onReturnKey);
		}
	}

}
